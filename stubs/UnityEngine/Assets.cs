// Stand-in for the Unity engine: blank art assets (textures, sprites, fonts, clips) and the plain components that play them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] internal int m_Width = 2;
		[SerializeField] internal int m_Height = 2;

		public int width { get { return m_Width; } }

		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		Texture2D() { }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		// Nothing is drawn, so the sprite keeps only the texture's name.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture != null ? texture.name : "" }; }
	}

	public class Material : Object
	{
		Material() { }
	}

	public sealed class Font : Object
	{
		[SerializeField] int m_LineHeight = 16;

		public Font() { }

		public int lineHeight { get { return m_LineHeight; } }
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }

		// A blank clip: no keys, so no length.
		public float length { get { return 0; } }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip) { this.clip = clip; }

		public AnimationClip clip { get; private set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop;
		bool playing;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public bool isPlaying { get { return playing && gameObject.activeInHierarchy && enabled; } }

		public void Play() { playing = m_Clip != null; }

		public void Stop() { playing = false; }
	}

	// Clips are kept by name; playing one only reports whether it exists (nothing is animated).
	public sealed class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Animation;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(clip); }

		public bool Play() { return m_Animation != null || states.Count > 0; }

		public bool Play(string animation) { return states.ContainsKey(animation); }

		public AnimationState this[string name] { get { return states.TryGetValue(name, out var s) ? s : null; } }
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField] float m_ScaleFactor = 1;

		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }

		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	public sealed class Camera : Behaviour
	{
	}
}
