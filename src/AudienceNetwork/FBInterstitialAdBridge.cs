/*
 * Interstitial ad callback types: the public forms pass nothing or an error string, and the
 * internal forms add a leading integer id.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
