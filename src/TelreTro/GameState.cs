using UnityEngine;

namespace TelreTro
{
	/// <summary>
	/// A state (screen) or popup opened by the GameManager.
	/// </summary>
	public class GameState : Base
	{
		public virtual void Back()
		{
			gameManager.Close(this);
		}

		/// <summary>
		/// Seconds the closing state stays before it is destroyed (e.g. a closing animation).
		/// </summary>
		public virtual float PreClose()
		{
			return 0;
		}
	}
}
