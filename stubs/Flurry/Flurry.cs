// Stand-in for the Flurry Analytics plugin (global static class Flurry). Nothing is sent: events are
// kept in memory, in order, and logged.
using System.Collections.Generic;
using UnityEngine;

public static class Flurry
{
	static readonly List<string> sEvents = new List<string>();

	public static IList<string> Events
	{
		get { return sEvents.AsReadOnly(); }
	}

	public static void Init(bool _isDebug, string _apiKey)
	{
		Debug.Log("[Flurry] Init " + _apiKey);
	}

	public static void SendEvent(string _event, string _key, string _value)
	{
		string text = string.Format("{0} {1}={2}", _event, _key, _value);
		sEvents.Add(text);
		Debug.Log("[Flurry] " + text);
	}
}
