/*
 * Holds one highscore as a name plus points, kept both as the given text and as a parsed int;
 * Compare orders entries by descending points.
 */
using System;

public class HighscoreEntry {
	public string name;
	public string sPoints;
	public int points;

	public HighscoreEntry(string _name, string _points) {
		name = _name;
		sPoints = _points;
		// Convert.ToInt32 throws FormatException for text that is not an integer and gives 0 for a
		// null string.
		points = Convert.ToInt32(_points);
	}

	public HighscoreEntry(string _name, int _points) : this(_name, _points.ToString()) {
	}

	public static int Compare(HighscoreEntry _a, HighscoreEntry _b) {
		// The operands are swapped so that high scores come first: comparing a 500 entry against a
		// 300 entry gives 300.CompareTo(500), which is negative, so the 500 entry sorts ahead.
		return _b.points.CompareTo(_a.points);
	}
}
