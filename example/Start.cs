/*
 * Boots the hosted game and then runs text commands against it. Boot resets the host, sets a
 * 1024×768 screen, creates the data directory, seeds the host, builds the highscore URLs,
 * registers the scenes and boots; it must run before Run. Each call to Run handles one line: it
 * steps frames, injects clicks, keys, touches, tilt or typed text, or prints GUI records, object
 * state or game status. Run returns false once the host has quit.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Start
{
	public static void Boot(string _dataPath, string _highscoreUrl, int _seed)
	{
		Host.Reset();
		Host.SetScreen(1024, 768);
		Directory.CreateDirectory(_dataPath);
		Host.SetPaths(AppContext.BaseDirectory, _dataPath);
		Host.Seed(_seed);
		// The base is used as a plain prefix, so it needs a trailing slash to give base +
		// gethighscore.php.
		Game.urlGetHighscore = _highscoreUrl + "gethighscore.php";
		Game.urlSetHighscore = _highscoreUrl + "sethighscore.php";
		Scenes.Register();
		Host.Boot();
	}

	public static bool Run(string _line, TextWriter _out)
	{
		// Runs of spaces collapse, so "frames   5" still gives two arguments.
		string[] args = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing; once the host has quit, every command
		// is ignored and false is returned.
		if(Host.quit || args.Length == 0 || args[0].StartsWith("#")) {
			return !Host.quit;
		}
		switch(args[0]) {
			case "frames":
				// Defaults to one frame and stops early if a frame quits the host.
				int count = args.Length > 1 ? int.Parse(args[1]) : 1;
				for(int i = 0; i < count && !Host.quit; i++) {
					Host.Step();
				}
				break;
			case "click":
				Host.Click(Number(args[1]), Number(args[2]));
				break;
			case "key":
				// Key names ignore case, so "key space down" presses Space; any state other than
				// down releases the key.
				Host.SetKey(Enum.Parse<KeyCode>(args[1], true), args[2] == "down");
				break;
			case "touch":
				TouchPhase phase = args[2] == "down" ? TouchPhase.Began : args[2] == "move" ? TouchPhase.Moved : args[2] == "up" ? TouchPhase.Ended : throw new FormatException("down, move or up");
				Host.SetTouch(int.Parse(args[1]), phase, new Vector2(Number(args[3]), Number(args[4])));
				break;
			case "tilt":
				Host.SetAcceleration(new Vector3(Number(args[1]), Number(args[2]), Number(args[3])));
				break;
			case "type":
				// Substring(4) drops the command word and keeps inner spacing: "type  hello
				// world" sends "hello  world".
				Host.Type(_line.Trim().Substring(4).TrimStart());
				break;
			case "screen":
				foreach(GUIRecord record in Host.gui) {
					_out.WriteLine(record.kind + " \"" + record.text + "\" " + Text(record.rect.x) + " " + Text(record.rect.y) + " " + Text(record.rect.width) + " " + Text(record.rect.height) + " alpha " + Text(record.alpha));
				}
				break;
			case "find":
				Find(_line.Trim().Substring(4).TrimStart(), _out);
				break;
			case "status":
				Status(_out);
				break;
			case "quit":
				Application.Quit();
				// One frame is stepped after the quit request, before Run reads Host.quit for its
				// result.
				Host.Step();
				break;
			default:
				_out.WriteLine("unknown command: " + args[0]);
				break;
		}
		return !Host.quit;
	}

	static void Find(string _name, TextWriter _out)
	{
		GameObject go = Host.Find(_name);
		if(go == null) {
			_out.WriteLine(_name + " not found");
			return;
		}
		_out.WriteLine(_name + " active " + go.active + " position " + Text(go.transform.position));
		foreach(Renderer renderer in go.GetComponentsInChildren(typeof(Renderer), true)) {
			_out.WriteLine("  renderer " + renderer.gameObject.name + " enabled " + renderer.enabled);
		}
		AudioSource audio = (AudioSource)go.GetComponent(typeof(AudioSource));
		if(audio != null) {
			_out.WriteLine("  audio clip " + Name(audio.clip) + " playing " + audio.isPlaying + " oneshot " + Name(audio.lastOneShot));
		}
		Animation animation = (Animation)go.GetComponent(typeof(Animation));
		if(animation != null) {
			_out.WriteLine("  animation playing " + (animation.playing ?? "-"));
		}
	}

	static void Status(TextWriter _out)
	{
		// Prints no game until a Game instance exists and at least one frame has run.
		if(Game.instance == null || Host.frameCount == 0) {
			_out.WriteLine("no game");
			return;
		}
		LevelData level = Game.GetLevelData();
		MainMenu menu = (MainMenu)UnityEngine.Object.FindObjectOfType(typeof(MainMenu));
		string text = "state " + Game.GetState() + " paused " + Game.paused;
		// The section is -1 when there is no MainMenu or when the current section is not among its
		// level buttons.
		text += " section " + (menu != null ? menu.levelButtons.IndexOf(Game.GetSectionData()) : -1);
		text += " level " + (level == null ? "-" : level.menuBG ? "menu" : level.id.ToString());
		Pumpkin pumpkin = Game.GetPumpkin();
		if(pumpkin == null) {
			text += " pumpkin -";
		} else {
			text += " pumpkin " + Text(pumpkin.transform.position) + " health " + Text(pumpkin.health) + " energy " + Text(pumpkin.energy);
			text += " diamonds " + pumpkin.diamonds + " keys " + pumpkin.keys + " dead " + pumpkin.dead;
		}
		_out.WriteLine(text + " saved diamonds " + Game.GetDiamonds() + " keys " + Game.GetKeys());
	}

	static float Number(string _text)
	{
		return float.Parse(_text, CultureInfo.InvariantCulture);
	}

	static string Text(float _value)
	{
		// At most two decimals and no trailing zeros: 2.0 prints 2, 1.5 prints 1.5, and 0.126
		// prints 0.13.
		return _value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string Text(Vector3 _value)
	{
		return "(" + Text(_value.x) + ", " + Text(_value.y) + ", " + Text(_value.z) + ")";
	}

	static string Name(UnityEngine.Object _object)
	{
		return _object == null ? "-" : _object.name;
	}
}
