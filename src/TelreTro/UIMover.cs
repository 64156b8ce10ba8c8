using UnityEngine;

/// <summary>
/// Moves its RectTransform smoothly towards Destination.
/// </summary>
public class UIMover : Base
{
	private BlenderVector2 position = new BlenderVector2(0, 0, 10, BlenderVector2.BlendMode.Acceleration);

	public Vector3 Destination
	{
		get { return new Vector3(position.value.x, position.value.y, 0); }
		set { position.value = new Vector2(value.x, value.y); }
	}

	/// <summary>
	/// Starts from this position, which is also the destination until it is moved.
	/// </summary>
	public void Setup(Vector2 start)
	{
		position = new BlenderVector2(start.x, start.y, 10, BlenderVector2.BlendMode.Acceleration);
	}

	private void Update()
	{
		if (position.Update(Time.deltaTime))
			rectTransform.anchoredPosition = position.current;
	}
}
