// Stand-in for the AppLovin Unity plugin (global static class AppLovin). No ad network here: loads
// fail, nothing is ever ready, and a shown ad closes at once unwatched. Events go, as the plugin's
// do, by message to the listener GameObject's onAppLovinEventReceived(string).
using UnityEngine;

public static class AppLovin
{
	static string sListener;

	public static void InitializeSdk()
	{
		Debug.Log("[AppLovin] InitializeSdk");
	}

	public static void SetUnityAdListener(string _gameObjectName)
	{
		sListener = _gameObjectName;
	}

	public static void PreloadInterstitial(string _zoneId)
	{
		Send("LOADINTERFAILED");
	}

	public static bool HasPreloadedInterstitial(string _zoneId)
	{
		return false;
	}

	public static void ShowInterstitial()
	{
		Send("HIDDENINTER");
	}

	public static void LoadRewardedInterstitial(string _zoneId)
	{
		Send("LOADREWARDEDFAILED");
	}

	public static bool IsIncentInterstitialReady(string _zoneId)
	{
		return false;
	}

	public static void ShowRewardedInterstitial()
	{
		Send("USERCLOSEDEARLY");
		Send("HIDDENREWARDED");
	}

	static void Send(string _event)
	{
		GameObject listener = string.IsNullOrEmpty(sListener) ? null : GameObject.Find(sListener);
		if (listener != null)
			listener.SendMessage("onAppLovinEventReceived", _event, SendMessageOptions.DontRequireReceiver);
	}
}
