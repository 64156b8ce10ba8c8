/*
 * Two sides, Friend and Enemy, given fixed values eight and nine.
 */
using UnityEngine;

namespace TelreTro
{
	public enum Party {
		Friend = 8,
		Enemy = 9
	}
}
