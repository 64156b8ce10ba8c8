/*
 * Two navigation settings, with Auto fixed at zero and Manual at one.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto = 0,
        Manual = 1,
    }
}
