/*
 * Boots the game host into a data folder with its log captured, then drives it through text
 * commands and finds or clicks controls recorded in Host.gui.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class Driver
{
	public static StringBuilder log = new StringBuilder();

	/// <summary>
	/// Without a path each boot gets a new GUID-named temp folder, so saved state does not pass
	/// between boots.
	/// </summary>
	public static string Boot(string _dataPath = null)
	{
		_dataPath = _dataPath ?? Path.Combine(Path.GetTempPath(), "castle-test-" + Guid.NewGuid().ToString("N"));
		log.Clear();
		Host.log = _line => log.AppendLine(_line);
		Start.Boot(_dataPath, "http://127.0.0.1:9/", 1);
		return _dataPath;
	}

	public static string Run(params string[] _lines)
	{
		StringWriter output = new StringWriter();
		foreach(string line in _lines) {
			Start.Run(line, output);
		}
		return output.ToString();
	}

	public static GUIRecord Control(string _text)
	{
		return Host.gui.Find(_record => _record.text == _text);
	}

	/// <summary>
	/// Clicks the rect's center, written with invariant culture so decimals keep a dot, then runs
	/// two frames.
	/// </summary>
	public static void Click(string _text)
	{
		GUIRecord record = Control(_text);
		if(record == null) {
			throw new InvalidOperationException("no control " + _text + " on screen:\n" + Run("screen"));
		}
		Run(FormattableString.Invariant($"click {record.rect.center.x} {record.rect.center.y}"), "frames 2");
	}

	public static string ToMenu(string _dataPath = null)
	{
		string dataPath = Boot(_dataPath);
		Run("frames 5", "key Escape down", "frames 1", "key Escape up", "frames 120");
		return dataPath;
	}
}
