/*
 * Serializable pair identifying one ad by its id and zone.
 */
using UnityEngine;

namespace TapsellSDK
{
    [System.Serializable]
    public class TapsellAd
    {
        public string adId;
        public string zoneId;
    }
}
