/*
 * Checks how the game writes and reads its savegame. The file holds a clear version line, then the
 * payload encrypted by RC4Engine with Game.GetCryptKey(), all stored as UTF-16 text. Write and
 * Read build and parse that format directly, so tests can plant files in versions 5 to 8 and
 * inspect what the game saves back on quit. The payload is newline-separated lines, and a section
 * line holds its fields separated by carriage returns. Each file the game writes on quit must be
 * version 9.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class SavegameTests
{
	static string Path()
	{
		return Game.GetPath(Game.instance.savegameName);
	}

	/// <summary>
	/// Encrypts the payload as given, so _payload must already follow the layout of _version; only
	/// the version line stays readable.
	/// </summary>
	static void Write(int _version, string _payload)
	{
		RC4Engine rc4 = new RC4Engine(Game.GetCryptKey());
		rc4.InClearText = _payload;
		rc4.Encrypt();
		File.WriteAllText(Path(), _version + "\n" + rc4.CryptedText, Encoding.Unicode);
	}

	/// <summary>
	/// Fails unless the first line is 9, then decrypts everything after the first newline and
	/// splits it into lines.
	/// </summary>
	static string[] Read()
	{
		string text = File.ReadAllText(Path(), Encoding.Unicode);
		Assert.Equal("9", text.Substring(0, text.IndexOf('\n')));
		RC4Engine rc4 = new RC4Engine(Game.GetCryptKey());
		rc4.CryptedText = text.Substring(text.IndexOf('\n') + 1);
		rc4.Decrypt();
		return rc4.InClearText.Split('\n');
	}

	/// <summary>
	/// Values come out through their ToString, so a bool is written as True or False.
	/// </summary>
	static string Section(params object[] _values)
	{
		return string.Join("\r", _values) + "\n";
	}

	// Boots a fresh data dir, quits, replaces its save by the given file and boots again to the menu.
	static void LoadFile(int _version, string _payload)
	{
		string dataPath = Driver.ToMenu();
		Driver.Run("quit");
		Write(_version, _payload);
		Driver.ToMenu(dataPath);
	}

	// Quits and returns section 0's fields as saved again in version 9.
	static string[] Resaved(int _line)
	{
		Driver.Run("quit");
		// Goes through Read, so this also fails if the rewritten file isn't version 9.
		return Read()[_line].Split('\r');
	}

	[Fact]
	public void Version9RoundTripsThroughQuitAndStart()
	{
		// Sets touch steering, left-handed play and one brightness step up, plays through level 0
		// into level 1, then records a trigger, a name and a score. The test restarts the level
		// and quits, and each value must come back after booting the same data dir.
		string dataPath = Driver.ToMenu();
		Assert.NotNull(Driver.Control("Options"));
		string guid = Game.GetGUID();
		Driver.Click("Touch");
		Driver.Click("Left-handed");
		Driver.Click("styleOptionsButtonBrightnessPlus");
		Driver.Click("styleButtonPlay");
		Driver.Click("styleButtonPlay");
		Driver.Run("frames 200", "key RightArrow down", "frames 200", "key RightArrow up", "frames 50");
		Assert.Equal(1, Game.GetLevelData().id);
		Game.SetTriggerID("gate");
		Game.SetLastUsedName("Zed");
		Game.AddSectionScore(0, "Zed", 1234);
		Game.RestartLevel();
		Driver.Run("frames 100");
		Driver.Run("quit");
		float playTime = Game.GetActPlayTime();
		Assert.StartsWith("9\n", File.ReadAllText(Path(), Encoding.Unicode));

		Driver.ToMenu(dataPath);
		// A fresh data dir and the version 6 file open the menu on Options; this reload does not.
		Assert.Null(Driver.Control("Options"));
		Assert.Equal(guid, Game.GetGUID());
		Assert.Equal(1, Game.GetSteering());
		Assert.Equal(1, Game.GetSteeringLeft());
		// One plus step from 1.0 gives 1.1.
		Assert.Equal(1.1f, Game.brightness, 3);
		Assert.Equal("Zed", Game.GetLastUsedName());
		Assert.Equal(1234, Game.GetSectionHighscore(0)[0].points);
		// The diamond, key and candle were collected on the way through level 0 and kept at its
		// exit.
		Assert.Equal(1, Game.GetDiamonds());
		Assert.Equal(1, Game.GetKeys());
		Assert.True(Game.WasItemCollected("item_candle"));
		Assert.True(Game.WasTriggerSet("gate"));
		Assert.Equal(playTime, Game.GetActPlayTime(), 3);
		Driver.Click("styleButtonPlay");
		Driver.Run("frames 200");
		Assert.Equal(1, Game.GetLevelData().id);
		Assert.Equal(2.0f, Game.GetPumpkin().transform.position.x, 1);
		Assert.Equal("1", Resaved(6)[4]);
	}

	[Fact]
	public void LoadsVersion6()
	{
		// Version 6 has four header lines, starting with guid, last name and steering. Its section
		// line has ten fields: two flags, a number, an entry name, a number, play time, diamonds,
		// keys, items each ended by a bar, and high scores. Each score joins name and points with
		// U+0008 and ends with U+0007.
		LoadFile(6, "guid6\nBob\n2\n0\n" + Section(true, false, 1, "FromLevel0", 3, 12.5, 4, 2, "a|b|", "Bob\u0008700\u0007Al\u0008300\u0007"));
		Assert.NotNull(Driver.Control("Options"));
		Assert.Equal("guid6", Game.GetGUID());
		Assert.Equal("Bob", Game.GetLastUsedName());
		Assert.Equal(2, Game.GetSteering());
		Assert.Equal(0, Game.GetSteeringLeft());
		Assert.Equal(1.0f, Game.brightness);
		Assert.Equal(4, Game.GetDiamonds());
		Assert.Equal(2, Game.GetKeys());
		Assert.True(Game.WasItemCollected("b"));
		Assert.Equal(12.5f, Game.GetActPlayTime());
		Assert.Equal(2, Game.GetSectionHighscore(0).Count);
		Assert.Equal("Al", Game.GetSectionHighscore(0)[1].name);
		// After quit, the first five section fields are written back unchanged in version 9.
		Assert.Equal(new[] { "True", "False", "1", "FromLevel0", "3" }, Resaved(6)[0..5]);
	}

	[Fact]
	public void LoadsVersion7()
	{
		// Version 7 adds a trigger list after the items, giving eleven section fields. Here the
		// flags are false and true, and section 0 loads as finished.
		LoadFile(7, "guid7\nCy\n1\n0\n" + Section(false, true, 2, "p", 5, 3.25, 7, 1, "x|", "t1|t2|", "Cy\u000890\u0007"));
		Assert.Null(Driver.Control("Options"));
		Assert.Equal("guid7", Game.GetGUID());
		Assert.Equal("Cy", Game.GetLastUsedName());
		Assert.Equal(1, Game.GetSteering());
		Assert.Equal(0, Game.GetSteeringLeft());
		Assert.Equal(7, Game.GetDiamonds());
		Assert.True(Game.WasItemCollected("x"));
		Assert.True(Game.WasTriggerSet("t2"));
		Assert.True(Game.IsSectionFinished(0));
		Assert.Equal(3.25f, Game.GetActPlayTime());
		Assert.Equal(90, Game.GetSectionHighscore(0)[0].points);
		Assert.Equal(new[] { "False", "True", "2", "p", "5" }, Resaved(6)[0..5]);
	}

	[Fact]
	public void LoadsVersion8()
	{
		// Version 8 has five header lines, here with steering 2 and left-handed 1. An empty high
		// score field loads as an empty list.
		LoadFile(8, "guid8\nDi\n2\n1\n0\n" + Section(true, false, 0, string.Empty, 0, 1.5, 9, 3, "y|", "t3|", string.Empty));
		Assert.Null(Driver.Control("Options"));
		Assert.Equal("guid8", Game.GetGUID());
		Assert.Equal("Di", Game.GetLastUsedName());
		Assert.Equal(2, Game.GetSteering());
		Assert.Equal(1, Game.GetSteeringLeft());
		Assert.Equal(1.0f, Game.brightness);
		Assert.Equal(9, Game.GetDiamonds());
		Assert.Equal(3, Game.GetKeys());
		Assert.True(Game.WasTriggerSet("t3"));
		Assert.Empty(Game.GetSectionHighscore(0));
		Assert.Equal(1.5f, Game.GetActPlayTime());
	}

	[Fact]
	public void MissingFileAndUnknownVersionStartFreshWithNewIds()
	{
		// A fresh data dir has no save, so defaults apply and a non-empty GUID is made; quitting
		// writes it as the first payload line.
		string dataPath = Driver.ToMenu();
		Assert.NotNull(Driver.Control("Options"));
		string guid = Game.GetGUID();
		Assert.False(string.IsNullOrEmpty(guid));
		Assert.Equal(string.Empty, Game.GetLastUsedName());
		Assert.Equal(0, Game.GetSteering());
		Assert.Equal(0, Game.GetDiamonds());
		Assert.Equal(1.0f, Game.brightness);
		Driver.Run("quit");
		Assert.Equal(guid, Read()[0]);

		// A version 5 file isn't loaded: the game starts fresh with a GUID other than old, default
		// settings and no collected items.
		Write(5, "old\nEd\n1\n1\n0\n" + Section(true, true, 1, "p", 1, 1.0, 5, 5, "z|", "t|", string.Empty));
		Driver.ToMenu(dataPath);
		Assert.NotNull(Driver.Control("Options"));
		Assert.False(string.IsNullOrEmpty(Game.GetGUID()));
		Assert.NotEqual("old", Game.GetGUID());
		Assert.Equal(0, Game.GetSteering());
		Assert.Equal(0, Game.GetDiamonds());
		Assert.False(Game.WasItemCollected("z"));
		Assert.Equal(1.0f, Game.brightness);
	}
}
