// Stand-in for the Facebook Audience Network SDK's AudienceNetwork.InterstitialAd. No ad network
// here: a load fails (no fill) and a shown ad closes at once. The callbacks take System.Action types,
// as the SDK's own delegates (src/AudienceNetwork) live in the game assembly, which this one can't see.
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public class InterstitialAd : IDisposable
	{
		readonly string mPlacementId;

		public Action InterstitialAdDidLoad { get; set; }
		public Action<string> InterstitialAdDidFailWithError { get; set; }
		public Action InterstitialAdDidClose { get; set; }

		public InterstitialAd(string _placementId)
		{
			mPlacementId = _placementId;
		}

		// The SDK routes its native events through this object.
		public void Register(GameObject _gameObject) { }

		public void LoadAd()
		{
			Debug.Log("[Audience Network] no fill for " + mPlacementId);
			if (InterstitialAdDidFailWithError != null) InterstitialAdDidFailWithError("No fill");
		}

		public bool Show()
		{
			if (InterstitialAdDidClose != null) InterstitialAdDidClose();
			return true;
		}

		public void Dispose() { }
	}
}
