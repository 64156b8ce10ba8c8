/*
 * Serializable result for one ad, with separate completed and rewarded flags.
 */
using UnityEngine;

namespace TapsellSDK
{
    [System.Serializable]
    public class TapsellAdFinishedResult
    {
        public string adId;
        public string zoneId;
        public bool completed;
        public bool rewarded;
    }
}
