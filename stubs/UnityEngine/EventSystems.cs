// Stand-in for the Unity engine: pointer event data and the drag/pointer handler interfaces (the host sends the events).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }

		public List<GameObject> hovered = new List<GameObject>();

		public Vector2 delta { get; set; }

		public Vector2 position { get; set; }

		public Camera enterEventCamera { get { return null; } }

		public Camera pressEventCamera { get { return null; } }
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
