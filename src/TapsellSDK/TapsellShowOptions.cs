/*
 * Options for showing an ad: rotation codes 1 to 5 plus per-instance settings.
 */
using UnityEngine;

namespace TapsellSDK
{
    public class TapsellShowOptions
    {
        public static int ROTATION_LOCKED_PORTRAIT = 1;
        public static int ROTATION_LOCKED_LANDSCAPE = 2;
        public static int ROTATION_UNLOCKED = 3;
        public static int ROTATION_LOCKED_REVERSED_PORTRAIT = 4;
        public static int ROTATION_LOCKED_REVERSED_LANDSCAPE = 5;

        /// <summary>
        /// Each new instance reads the static value at construction, so it starts unlocked (3).
        /// </summary>
        public int rotationMode = ROTATION_UNLOCKED;
        public bool backDisabled = false;
        public bool immersiveMode = false;
        public bool showDialog = false;
    }
}
