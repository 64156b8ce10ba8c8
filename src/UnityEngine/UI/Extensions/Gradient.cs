/*
 * Two enums choosing a gradient's span, global or local, and its direction.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public enum GradientMode
	{
		Global,
		Local
	}

	public enum GradientDir
	{
		Vertical,
		Horizontal,
		DiagonalLeftToRight,
		DiagonalRightToLeft
	}
}
