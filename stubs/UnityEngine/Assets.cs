// Stand-in for the Unity engine: blank art assets (textures, sprites, fonts, clips) and the plain components that play them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		Texture2D() : this(2, 2) { }

		public int width { get; }

		public int height { get; }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		// Nothing is drawn, so the sprite keeps only the texture's name.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
	}

	public class Material : Object
	{
		Material() { }
	}

	public sealed class Font : Object
	{
		public int lineHeight { get { return 16; } }
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
	}

	public sealed class AnimationClip : Object
	{
		// A blank clip: no keys, so no length.
		public float length { get { return 0; } }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip) { this.clip = clip; }

		public AnimationClip clip { get; }
	}

	// Nothing is heard, so the volume of all sound is only kept.
	public sealed class AudioListener : Component
	{
		public static float volume { get; set; } = 1;
	}

	public sealed class AudioSource : Component
	{
		[SerializeField] float m_Volume = 1;

		// Nothing is heard, so the clip and the loop flag are only kept.
		public AudioClip clip { get; set; }

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public bool loop { get; set; }

		public void Play() { }
	}

	// Clips are kept by name; playing one only reports whether it exists (nothing is animated).
	public sealed class Animation : Component
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(clip); }

		public bool Play() { return states.Count > 0; }

		public bool Play(string animation) { return states.ContainsKey(animation); }

		public AnimationState this[string name] { get { return states.TryGetValue(name, out var s) ? s : null; } }
	}

	public sealed class Canvas : Component
	{
		public float scaleFactor { get { return 1; } }

		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Component
	{
		[SerializeField] float m_Alpha = 1;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}

	public sealed class Camera : Component
	{
	}
}
