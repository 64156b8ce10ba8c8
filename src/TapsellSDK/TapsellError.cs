/*
 * Serializable error message paired with the zone it concerns.
 */
using UnityEngine;

namespace TapsellSDK
{
    [System.Serializable]
    public class TapsellError
    {
        public string error;
        public string zoneId;
    }
}
