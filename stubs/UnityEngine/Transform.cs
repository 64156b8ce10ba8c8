// Stand-in for the Unity engine: Transform / RectTransform hierarchy, sibling order and 2-D layout values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		[SerializeField] internal Vector3 m_LocalPosition;

		public Transform parent { get { return parentTransform; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		// World position: the sum of the local positions up the hierarchy (scale and rotation are ignored).
		public Vector3 position
		{
			get { return parentTransform == null ? m_LocalPosition : parentTransform.position + m_LocalPosition; }
			set { m_LocalPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Nothing is drawn, so a rotation is not kept.
		public void Rotate(float xAngle, float yAngle, float zAngle) { }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentTransform) return;
			var go = gameObject;
			bool was = go.activeInHierarchy;
			var pos = position;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = null;
			if (parent != null) Attach(parent);
			if (worldPositionStays) position = pos;
			Engine.ActivationChanged(go, was);
		}

		// Puts this last under parent without life-cycle messages (for objects being built).
		internal void Attach(Transform parent)
		{
			parentTransform = parent;
			parent.children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}
	}

	// Pivot and anchors are fixed at the centre: rect comes from sizeDelta, localPosition follows anchoredPosition.
	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Rect rect { get { return new Rect(Vector2.zero, m_SizeDelta); } }

		// Moving one edge by d changes the size by d and moves the centre by d / 2.
		public Vector2 offsetMin
		{
			get { return anchoredPosition - m_SizeDelta / 2; }
			set
			{
				var change = value - offsetMin;
				m_SizeDelta = m_SizeDelta - change;
				anchoredPosition = anchoredPosition + change / 2;
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + m_SizeDelta / 2; }
			set
			{
				var change = value - offsetMax;
				m_SizeDelta = m_SizeDelta + change;
				anchoredPosition = anchoredPosition + change / 2;
			}
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			var p = rect.position;
			localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
			return true;
		}
	}
}
