using UnityEngine;

/// <summary>
/// A number that moves towards its target value (set value; read current).
/// </summary>
public class BlenderValue
{
	public float speed = 1;
	public float value;

	public float current { get; private set; }

	public void Setup(float start)
	{
		current = value = start;
	}

	/// <summary>
	/// Moves current towards value; answers whether it moved.
	/// </summary>
	public bool Update(float deltaTime)
	{
		var last = current;
		current = Blend(current, value, speed * deltaTime, true);
		return current != last;
	}

	/// <summary>
	/// With acceleration it covers a share of the way (fast when far, slow when near), else a steady step.
	/// Near the target it lands on it.
	/// </summary>
	internal static float Blend(float current, float target, float step, bool acceleration)
	{
		var next = acceleration ? current + (target - current) * Mathf.Clamp01(step) : current + Mathf.Clamp(target - current, -step, step);
		return Mathf.Abs(target - next) < 0.01f ? target : next;
	}
}

/// <summary>
/// A position that moves towards its target value (set value, or its x and y; read current).
/// </summary>
public class BlenderVector2
{
	public enum BlendMode { Acceleration, StaticSpeed }

	public Vector2 value;
	public float speed;
	public BlendMode blendMode;

	public Vector2 current { get; private set; }

	public BlenderVector2(float x, float y, float speed, BlendMode mode)
	{
		current = value = new Vector2(x, y);
		this.speed = speed;
		blendMode = mode;
	}

	public bool Update(float deltaTime)
	{
		var last = current;
		var acceleration = blendMode == BlendMode.Acceleration;
		current = new Vector2(BlenderValue.Blend(last.x, value.x, speed * deltaTime, acceleration), BlenderValue.Blend(last.y, value.y, speed * deltaTime, acceleration));
		return current.x != last.x || current.y != last.y;
	}
}
