using UnityEngine;

namespace UnityEngine.UI.Extensions.ColorPicker
{
    /// <summary>
    /// Colour type Slider Values
    /// </summary>
    public enum ColorValues { R, G, B, A, Hue, Saturation, Value}
}
