// Stand-in of the Flurry analytics plug-in: events go to Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryHandler
{
	public static void LogEvent(string _eventName, string _paramName, string _paramValue) {
		LogEvent(_eventName, new Dictionary<string, string> { { _paramName, _paramValue } });
	}

	public static void LogEvent(string _eventName, Dictionary<string, string> _parameters) {
		Debug.Log("Flurry event " + _eventName + ": " + string.Join(", ", _parameters.Select(p => p.Key + "=" + p.Value)));
	}
}
