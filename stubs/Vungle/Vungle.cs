// Stand-in for the Vungle Unity plugin (global static class Vungle). No ad network here: init
// succeeds, a load reports the placement not playable, and playing an ad finishes at once unwatched.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
	public bool IsCompletedView { get; set; }
}

public static class Vungle
{
	public static event Action onInitializeEvent;
	public static event Action<string, bool> adPlayableEvent;
	public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

	static readonly HashSet<string> sPlacements = new HashSet<string>();

	public static void init(string _appId, string[] _placements)
	{
		sPlacements.Clear();
		if (_placements != null) sPlacements.UnionWith(_placements);
		Debug.Log("[Vungle] init " + _appId);
		if (onInitializeEvent != null) onInitializeEvent();
	}

	public static void loadAd(string _placementId)
	{
		if (!sPlacements.Contains(_placementId))
			Debug.Log("[Vungle] unknown placement " + _placementId);
		if (adPlayableEvent != null) adPlayableEvent(_placementId, false);
	}

	public static bool isAdvertAvailable(string _placementId)
	{
		return false;
	}

	public static void playAd(string _placementId)
	{
		if (onAdFinishedEvent != null) onAdFinishedEvent(_placementId, new AdFinishedEventArgs());
	}
}
