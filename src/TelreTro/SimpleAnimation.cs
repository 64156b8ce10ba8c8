using UnityEngine;

/// <summary>
/// Plays the clips of its Animation by their number.
/// </summary>
public class SimpleAnimation : MonoBehaviour
{
	public AnimationClip[] clips;

	public AnimationState PlayById(int id)
	{
		var animation = GetComponent<Animation>() ?? gameObject.AddComponent<Animation>();
		var clip = clips[id];
		if (animation[clip.name] == null) animation.AddClip(clip, clip.name);
		animation.Play(clip.name);
		return animation[clip.name];
	}
}
