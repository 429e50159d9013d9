namespace SOLVITIX
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Vungle interstitial and rewarded video. Usable only after the SDK reports it is initialised;
	/// each stored callback runs at most once.
	/// </summary>
	public class VungleMgr : Singleton<VungleMgr>
	{
		public static bool IsUseable { get; private set; }

		private string mInterstitialPlacement = null;
		private Action<bool> mOnInterstitialLoaded = null;
		private Action mOnInterstitialFinish = null;
		private Action<bool> mOnRewardVideoFinish = null;

		public void Init(string _appID, string[] _placements)
		{
			Vungle.onInitializeEvent += OnInitialized;
			Vungle.adPlayableEvent += OnAdPlayable;
			Vungle.onAdFinishedEvent += OnAdFinished;
			Vungle.init(_appID, _placements);
		}

		public void RequestInterstitial(string _placement, Action<bool> _onLoaded)
		{
			mInterstitialPlacement = _placement;
			if (Vungle.isAdvertAvailable(_placement))
			{
				_onLoaded(true);
				return;
			}
			mOnInterstitialLoaded = _onLoaded;
			Vungle.loadAd(_placement);
		}

		public bool ShowInterstitial(Action _onFinish)
		{
			if (mInterstitialPlacement != null && Vungle.isAdvertAvailable(mInterstitialPlacement))
			{
				mOnInterstitialFinish = _onFinish;
				Vungle.playAd(mInterstitialPlacement);
				return true;
			}
			_onFinish();
			return false;
		}

		/// <summary>
		/// Rewards only a completed view. When no ad is ready the callback gets false at once and the
		/// next ad is loaded.
		/// </summary>
		public bool PlayAd(string _placement, Action<bool> _onFinish)
		{
			if (Vungle.isAdvertAvailable(_placement))
			{
				mOnRewardVideoFinish = _onFinish;
				Vungle.playAd(_placement);
				return true;
			}
			_onFinish(false);
			Vungle.loadAd(_placement);
			return false;
		}

		private void OnInitialized()
		{
			IsUseable = true;
		}

		private void OnAdPlayable(string _placement, bool _playable)
		{
			if (_placement != mInterstitialPlacement) return;
			if (mOnInterstitialLoaded != null) mOnInterstitialLoaded(_playable);
			mOnInterstitialLoaded = null;
		}

		private void OnAdFinished(string _placement, AdFinishedEventArgs _args)
		{
			if (_placement == mInterstitialPlacement && mOnInterstitialFinish != null)
			{
				mOnInterstitialFinish();
				mOnInterstitialFinish = null;
			}
			else if (mOnRewardVideoFinish != null)
			{
				mOnRewardVideoFinish(_args.IsCompletedView);
				mOnRewardVideoFinish = null;
			}
		}
	}
}
