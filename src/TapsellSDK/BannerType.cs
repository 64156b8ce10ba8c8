/*
 * Integer codes for ad banner sizes, each named by its width and height.
 */
using UnityEngine;

namespace TapsellSDK
{
    public class BannerType
    {
        public static int BANNER_320x50 = 1;
        public static int BANNER_320x100 = 2;
        public static int BANNER_250x250 = 3;
        public static int BANNER_300x250 = 4;
    }
}
