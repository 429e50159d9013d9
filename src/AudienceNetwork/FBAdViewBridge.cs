/*
 * Ad view callback signatures; the internal variants also carry an integer id that names the ad
 * the event belongs to.
 */
using UnityEngine;


namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);

    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
}
