/*
 * Internal tween contract: apply a progress fraction, expose duration and time-scale flag,
 * validate, finish.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Tweens
{
	internal interface ITweenValue
	{
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();
        void Finished();
    }
}
