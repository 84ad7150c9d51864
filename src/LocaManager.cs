/*
 * Returns the localized text for an id. On the first call it loads the "loca" text resource once
 * into a dictionary of id=text lines, and an id with no entry is returned unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LocaManager {
	private static Dictionary<string, string> strings;

	public static string GetString(string _id) {
		if(strings == null) {
			strings = new Dictionary<string, string>();
			foreach(string line in ((TextAsset)Resources.Load("loca")).text.Split('\n')) {
				int pos = line.IndexOf('=');
				// pos > 0 skips lines that have no '=' and lines that start with one. A repeated
				// id keeps its last value, and the value may itself contain '='. Only trailing
				// '\r' is trimmed from the value, so ids keep any spaces.
				if(pos > 0)
					strings[line.Substring(0, pos)] = line.Substring(pos + 1).TrimEnd('\r');
			}
		}
		string text;
		return strings.TryGetValue(_id, out text) ? text : _id;
	}
}
