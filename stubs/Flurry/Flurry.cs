// Stand-in for the Flurry Analytics plugin (global static class Flurry). Nothing is sent: events are
// logged.
using UnityEngine;

public static class Flurry
{
	public static void Init(bool _isDebug, string _apiKey)
	{
		Debug.Log("[Flurry] Init " + _apiKey);
	}

	public static void SendEvent(string _event, string _key, string _value)
	{
		Debug.Log(string.Format("[Flurry] {0} {1}={2}", _event, _key, _value));
	}
}
