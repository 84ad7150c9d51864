/*
 * Runs the game's top-level flow as one MonoBehaviour whose static members the rest of the program
 * calls. StartSection, LoadLevel, ShowTrigger and SetNextState only record a pending nextState.
 * Update applies that state once the ScreenOverlay is nearly opaque, then loads a scene, moves the
 * camera or resumes play. OnLevelWasLoaded sets up each new level's pumpkin, start point and
 * collision shapes, then queues play. Per-section progress lives in savegame: Load reads it after
 * Start finds the menu's level buttons, and Save writes it encrypted when the object is destroyed.
 * Awake must run first, because every static accessor goes through instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class Game : MonoBehaviour {
	public enum GUISize
	{
		auto = -1,
		small = 0,
		medium = 1,
		large = 2
	};

	/// <summary>
	/// Bounds used by AddBrightness to clamp the brightness setting.
	/// </summary>
	public static float brightnessMin = 0.5f;
	public static float brightnessMax = 3.0f;

	/// <summary>
	/// The states Update steps through; state is the active one, and nextState is the one waiting
	/// for the fade to finish.
	/// </summary>
	public enum State
	{
		start,
		mainMenu,
		leaveLevel,
		play,
		death,
		showTrigger,
		sectionStatistics,
		intro,
		loadingLevel,
		loadingMenu
	};

	/// <summary>
	/// Set in Awake with width taken as the longer screen side, so the values describe landscape
	/// even when the device reports portrait.
	/// </summary>
	public static float	screenWidth { get; private set; }
	public static float	screenHeight { get; private set; }
	public static float	scaledScreenWidth { get; private set; }
	public static float	scaledScreenHeight { get; private set; }
	/// <summary>
	/// Scale that maps a 1024x768 layout onto the real screen; SetFontScale applies it to GUI
	/// drawing and IsFingerPosInFontScaledRect inverts it.
	/// </summary>
	public static float	fontScaleFactor { get; protected set; }
	public static float	brightness { get; protected set; }
	public static Rect	screenRect { get; private set; }
	public static AtmoPlayer	atmoPlayer { get; protected set; }
	public static bool	paused { get; set; }
	public static HUD	hud { get; private set; }
	public CollisionResolver	collisionResolver { get; private set; }
	public static bool firstStart { get; private set; }

	[HideInInspector]
	public static Game instance;
	public static bool DEBUG = false;

	public static bool IsStereo = false;

	public GameObject[] prefabsParticleEffect;	
	public GameObject prefabPumpkin;
	public AudioClip buttonSound;
	public string savegameName = string.Empty;
	public string savegameKey = string.Empty;
	public float[] fontScale = new float[3];
	public float gravity;

	public static string urlSetHighscore = "http://highscore.example/dev/creepy_castle/sethighscore.php";
	public static string urlGetHighscore = "http://highscore.example/dev/creepy_castle/gethighscore.php";
	public string urlGoogle = "market://details?id=";

	private ScreenOverlay overlay;
	/// <summary>
	/// Starts as intro, so Update treats the game as already in a transition until something sets a
	/// real target.
	/// </summary>
	private State nextState = State.intro;
	/// <summary>
	/// Holds the menu state to enter after the menu scene loads; SetNextState fills it and
	/// SetMenuLevel moves it into nextState.
	/// </summary>
	private State nextMenuState = State.intro;
	private Matrix4x4 fontScaleMatrix;
	private LevelData actLevel;
	private int actSection = 0;
	private int triggerLevel;
	private float triggerCamDistance;
	private string triggerName;
	private Trigger triggerTrigger;
	private string nextLevelStartPoint;
	private Pumpkin actPumpkin;
	private List<LevelButton> sections;
	private State state;
	/// <summary>
	/// Per-type powerup counts for the current level, indexed by the integer value of Powerup.Type;
	/// both arrays are replaced when a level starts loading.
	/// </summary>
	private int[] numPowerupTypes = new int[9];
	private int[] numPowerupTypesCollected = new int[9];

	/// <summary>
	/// Per-player and per-section progress that Load fills and Save writes; most accessors index
	/// its sections with actSection.
	/// </summary>
	private SavegameInfo savegame = new SavegameInfo();

	public void Awake()
	{
		// It's a singleton!
		Game.instance = this;
		Game.firstStart = true;
	
		// Swaps the dimensions when the device reports portrait, so screenWidth is always the
		// longer side.
		if (Screen.width > Screen.height) {
			screenWidth = UnityEngine.Screen.width;
			screenHeight = UnityEngine.Screen.height;
		} else {
			screenWidth = UnityEngine.Screen.height;
			screenHeight = UnityEngine.Screen.width;
		}

		// In stereo mode each eye gets half the width, and every later value is based on that
		// half.
		if (IsStereo)
			screenWidth *= 0.5f;

		screenRect = new Rect(0, 0, screenWidth, screenHeight);		

		// calculate font scale factor, depending on screen dimensions
		fontScaleFactor = ((screenHeight / 768.0f <= screenWidth / 1024.0f) ? (screenHeight / 768.0f) : (screenWidth / 1024.0f));
								
		// Example for a 1280x720 screen: 720/768 = 0.9375 is smaller than 1280/1024 = 1.25, so the
		// factor is 0.9375. The scaled size is then about 1365.3 x 768, and the shorter axis
		// always maps to exactly 768 or 1024.
		scaledScreenWidth = screenWidth / fontScaleFactor;
		scaledScreenHeight = screenHeight / fontScaleFactor;
		fontScaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(fontScaleFactor, fontScaleFactor, 1.0f));
		
		collisionResolver = GetComponent<CollisionResolver>();
		hud = GetComponent<HUD>();
		// Takes the HUDFPS component off MainCamera, and the object named global is kept alive
		// across scene loads. Both lookups use GameObject.Find and expect those objects to exist
		// in the first scene.
		UnityEngine.GameObject.Destroy(GameObject.Find("MainCamera").GetComponent(typeof(HUDFPS)));
		Game.atmoPlayer = ((AtmoPlayer)(GameObject.Find("AtmoPlayer").GetComponent(typeof(AtmoPlayer))));
		DontDestroyOnLoad(GameObject.Find("global"));
		actLevel = null;
	}
		
	public void Start() {
		
		// sections comes from the menu's level buttons. Load sizes the savegame arrays from
		// sections.Count, so it has to run after this lookup.
		GameObject	oMainMenu = GameObject.Find("Menu");
		if(oMainMenu != null) {
			MainMenu	oMenu = (MainMenu)oMainMenu.GetComponent(typeof(MainMenu));
			if(oMenu != null) {
				sections = oMenu.levelButtons;
			}
		}
		
		// needs at least one section
		if(sections == null) {
			UnityEngine.Debug.LogError("SectionData not found!");
		}

		// load savegame informations
		Load();
	}
	
	void	OnDestroy()
	{
		// Writes the savegame whenever this component is destroyed, including when the application
		// quits.
		Save();
	}

	void Update()
	{
		// The overlay is fetched lazily on the first Update rather than in Awake.
		if(overlay == null)
			overlay = (ScreenOverlay)instance.GetComponent(typeof(ScreenOverlay));

		
		// No transition is pending, so the overlay fades back. Once it is fully clear, the waiting
		// trigger gets OnCamAtTarget a single time and is then dropped.
		if(state == nextState) {
			overlay.FadeOut(true);
			if(instance.triggerTrigger != null && overlay.GetAlpha() <= 0.0f) {
				instance.triggerTrigger.OnCamAtTarget();
				instance.triggerTrigger = null;
			}
		} else {

			// The switch runs only when the screen is at least 99% covered, so scene loads and
			// camera jumps happen out of view. Until then the fade below keeps darkening the
			// screen each frame.
			if(overlay.GetAlpha() >= 0.99f) {
				switch (nextState) {
					case State.intro: 
					break;
					case State.mainMenu: {
						GameObject	oMainMenu = GameObject.Find("Menu");
						// A negative actSection skips section selection in the menu.
						if(oMainMenu != null && instance.actSection >= 0) {
							MainMenu mainMenu = (MainMenu)oMainMenu.GetComponent(typeof(MainMenu));
							if(mainMenu != null) {
								mainMenu.SelectSection(instance.actSection, true);

								// first start, show options
								if(Game.firstStart) {
									mainMenu.ShowOptions();
									Game.firstStart = false;
								}
							}
						}
						break;
					}
					case State.sectionStatistics: {
						break;
					}
					case State.play: {
						// Leaving showTrigger hands the camera back to the pumpkin after it was
						// pinned at the trigger position.
						audio.Stop();
						if (state == State.showTrigger)
							Cam.SetPumpkin(instance.actPumpkin);
						Game.paused = false;
						break;
					}
					case State.death: {
						// RestartLevel sets nextState to loadingLevel, which must stay pending.
						RestartLevel();
						state = State.death;
						return;
					}
					// Places the camera at the trigger's x and y, using the distance passed to
					// ShowTrigger as z.
					case State.showTrigger: {
	
						GameObject levelTrigger = instance.actLevel.GetChild(instance.triggerName);
						if(levelTrigger != null) {
							Cam.SetFixedPosition(new Vector3(levelTrigger.transform.position.x, levelTrigger.transform.position.y, instance.triggerCamDistance));
						} else {
							UnityEngine.Debug.LogError("Trigger \"" + instance.triggerName + "\" in Level \"" + actLevel.id.ToString() + "\" not found!");
						}
						break;
					}
					case State.loadingLevel: {
						instance.actPumpkin = null;

						// load new level
						instance.collisionResolver.Reset();

						// The scene index is lastLevel + 1 because index 0 is the scene that
						// loadingMenu loads. For example, lastLevel 3 loads scene 4.
						UnityEngine.Application.LoadLevel(instance.savegame.sections[instance.actSection].lastLevel + 1);
						numPowerupTypes = new int[9];
						numPowerupTypesCollected = new int[9];
						break;
					}
					// When leaving the intro, its Intro component is removed before the menu scene
					// loads.
					case State.loadingMenu: {
						if (state == State.intro) {
							Intro intro = (Intro)gameObject.GetComponent(typeof(Intro));
							if (intro != null)
								Destroy(intro);
						}
						instance.actPumpkin = null;

						// load new level
						instance.collisionResolver.Reset();

						UnityEngine.Application.LoadLevel(0);
						break;
					}
				}
				state = nextState;
			}
			
			// fade out
			if(state != State.loadingLevel && state != State.loadingMenu) {
				overlay.FadeOut(false);
			}
		}

		// Play time for the current section grows only while playing or showing a trigger and not
		// paused.
		if(state == State.play || state == State.showTrigger) {
			if(paused == false) {
				savegame.sections[this.actSection].playTime += Time.deltaTime;
			}
		}
	}

	void FixedUpdate() {
		// Collisions are resolved only during unpaused play with a level present.
		if(instance.actLevel != null && instance.state == State.play && !Game.paused) {
				// let the collision resolver do his work
				instance.collisionResolver.ResolveCollisions();
		}
	}

	/// <summary>
	/// Runs after every scene load. Menu background levels return early; all others get the full
	/// gameplay setup and end by queuing play.
	/// </summary>
	void OnLevelWasLoaded(int _level) {

		// get new level data
		instance.actLevel = (LevelData)GameObject.FindObjectOfType(typeof(LevelData));

		// menu background? skip fancy stuff...
		if(instance.actLevel.menuBG) {
			return;
		}

		// collect level's static collision shapes
		instance.collisionResolver.CollectStaticCollisionShapes(instance.actLevel.gameObject);

		// Logs the level start as an analytics event through FlurryHandler.
		FlurryHandler.LogEvent("StartLevel", "level", instance.actLevel.ToString());
		
		// get pumpkin
		instance.actPumpkin = (Pumpkin)GameObject.FindObjectOfType(typeof(Pumpkin));		
		// Uses a pumpkin already placed in the scene, or creates one from prefabPumpkin.
		if(instance.actPumpkin == null) {
			GameObject newPumpkin = (GameObject)UnityEngine.Object.Instantiate(instance.prefabPumpkin);
			newPumpkin.name = "Pumpkin";
			instance.actPumpkin = (Pumpkin)newPumpkin.GetComponent(typeof(Pumpkin));
		}
		
		// find actual startpoint
		GameObject startPoint = null;
		// The stored start point from the savegame wins. An empty or unknown name falls back to
		// the child called StartPosition, which is what a fresh or restarted section uses.
		if(instance.savegame.sections[instance.actSection].lastStartPoint != null && instance.savegame.sections[instance.actSection].lastStartPoint.Length > 0) {
			startPoint = instance.actLevel.GetChild(instance.savegame.sections[instance.actSection].lastStartPoint);
		}
		if(startPoint == null) {
			startPoint = instance.actLevel.GetChild("StartPosition");
		}
			
		instance.actPumpkin.SetStartPosition(startPoint.transform);
		instance.collisionResolver.AddDynamicCollisionShape((CollisionShape)instance.actPumpkin.GetComponent(typeof(CollisionShape)));
		
		// set pumpkin
		Cam.SetPumpkin(instance.actPumpkin);

		// set death level
		instance.actPumpkin.SetDeathLevel(instance.actLevel.death + instance.actLevel.transform.position.y);
		// The death height is stored relative to the level object, so adding the level's world y
		// gives an absolute height.
		instance.actPumpkin.SetLevelActive(true);

		instance.nextState = State.play;
	}

	/// <summary>
	/// Records the target level and start point in the savegame itself, so a save taken before the
	/// load still resumes there. Update performs the actual scene load once the fade covers the
	/// screen.
	/// </summary>
	public static void LoadLevel(int _level, string _start) {
		instance.savegame.sections[instance.actSection].lastLevel = _level;
		instance.savegame.sections[instance.actSection].lastStartPoint = _start;
		instance.nextState = State.loadingLevel;
	}

	/// <summary>
	/// Builds fresh default section states first, so anything the file does not supply keeps its
	/// defaults. A missing file gets a newly generated GUID and an empty player name. An unknown
	/// version number also gets a new GUID, but keeps the defaults.
	/// </summary>
	private void Load() {

		// create entries for all sections
		savegame.sections = new SectionState[sections.Count];
		for(int i=0; i<savegame.sections.Length; ++i) {
			savegame.sections[i] = new SectionState();
		}

		// create new player's guid
		string		newGUID = CreateUniqueID();

		// set defaults
		Game.firstStart = true;
		Game.brightness = 1.0f;

		if(!System.IO.File.Exists(GetPath(savegameName))) {
			savegame.guid = newGUID;
			savegame.lastPlayerName = string.Empty;
		} else  {
			// load encrypted savegame
			RC4Engine rc4 = new RC4Engine(savegameKey);
			
			System.IO.StreamReader sr = new System.IO.StreamReader(GetPath(savegameName), System.Text.Encoding.Unicode);
			string saveString = sr.ReadToEnd();
			sr.Close();

			// The first line is the plain-text format version; everything after the first newline
			// is the RC4Engine ciphertext keyed with savegameKey.
			int version = Convert.ToInt32(saveString.Split('\n')[0]);
			int pos = saveString.IndexOf('\n');
			string data = saveString.Remove(0, pos+1);
			
			// decrypt text
			rc4.CryptedText = data;
			rc4.Decrypt();
			data = rc4.InClearText;

			// Decrypted layout: header lines separated by newline, then one line per section with
			// fields split by carriage return. Versions 6 and 7 have four header lines, 8 adds
			// steeringLeft for five, and 9 adds brightness for six.
			string[] temp = data.Split('\n');
			if (temp.Length > 0) {
				switch (version) {
				case 6: {
					savegame.guid = temp[0];
					savegame.lastPlayerName = temp[1];
					savegame.steering = Convert.ToInt32(temp[2]);
					instance.actSection = Convert.ToInt32(temp[3]);
					for(int i=0; i<sections.Count; ++i) {
						if((2+i) >= temp.Length)
							break;
										
						// Version 6 section lines have 10 fields and no trigger list; a line with
						// fewer fields stops reading the remaining sections.
						string[] values = temp[4+i].Split('\r');
						if(values.Length < 10)
							break;

						savegame.sections[i].available = Convert.ToBoolean(values[0]);
						savegame.sections[i].finished = Convert.ToBoolean(values[1]);
						savegame.sections[i].lastLevel = Convert.ToInt32(values[2]);
						savegame.sections[i].lastStartPoint = values[3];
						savegame.sections[i].numDeath = Convert.ToInt32(values[4]);
						savegame.sections[i].playTime = Convert.ToDouble(values[5]);
						savegame.sections[i].diamonds = Convert.ToInt32(values[6]);
						savegame.sections[i].keys = Convert.ToInt32(values[7]);
						// Save ends every entry with '|', so the empty string after the last one is
						// dropped.
						string[] items = values[8].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
										 
						for(int j=0; j<items.Length; ++j) {
							savegame.sections[i].items.Add(items[j]);
						}
										
						string[] scores = values[9].Split('\u0007');
						for(int j=0; j<scores.Length; ++j) {
							string[] scoreValues = scores[j].Split('\u0008');
							if(scoreValues.Length < 2)
								break;
							savegame.sections[i].highscore.Add(new HighscoreEntry(scoreValues[0], scoreValues[1]));
						}
					}
					break;
				}
				// Version 7 adds the trigger list as field 9, moving the highscores to field 10,
				// so section lines need 11 fields.
				case 7: {
					savegame.guid = temp[0];
					savegame.lastPlayerName = temp[1];
					savegame.steering = Convert.ToInt32(temp[2]);
					instance.actSection = Convert.ToInt32(temp[3]);
					for(int i=0; i<sections.Count; ++i) {
						if((2+i) >= temp.Length)
							break;
										
						string[] values = temp[4+i].Split('\r');
						if(values.Length < 11)
							break;

						savegame.sections[i].available = Convert.ToBoolean(values[0]);
						savegame.sections[i].finished = Convert.ToBoolean(values[1]);
						savegame.sections[i].lastLevel = Convert.ToInt32(values[2]);
						savegame.sections[i].lastStartPoint = values[3];
						savegame.sections[i].numDeath = Convert.ToInt32(values[4]);
						savegame.sections[i].playTime = Convert.ToDouble(values[5]);
						savegame.sections[i].diamonds = Convert.ToInt32(values[6]);
						savegame.sections[i].keys = Convert.ToInt32(values[7]);
						string[] items = values[8].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
										
						for(int j=0; j<items.Length; ++j) {
							savegame.sections[i].items.Add(items[j]);
						}
										
						string[] triggers = values[9].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						for(int j=0; j<triggers.Length; ++j) {
							savegame.sections[i].triggers.Add(triggers[j]);
						}
										
						string[] scores = values[10].Split('\u0007');
						for(int j=0; j<scores.Length; ++j) {
							string[] scoreValues = scores[j].Split('\u0008');
							if(scoreValues.Length < 2)
								break;
							savegame.sections[i].highscore.Add(new HighscoreEntry(scoreValues[0], scoreValues[1]));
						}

						firstStart = false;
					}
					break;
				}
				case 8: {
					savegame.guid = temp[0];
					savegame.lastPlayerName = temp[1];
					savegame.steering = Convert.ToInt32(temp[2]);
					savegame.steeringLeft = Convert.ToInt32(temp[3]);
					instance.actSection = Convert.ToInt32(temp[4]);
					for(int i=0; i<sections.Count; ++i) {
						if((2+i) >= temp.Length)
							break;
										
						string[] values = temp[5+i].Split('\r');
						if(values.Length < 11)
							break;

						savegame.sections[i].available = Convert.ToBoolean(values[0]);
						savegame.sections[i].finished = Convert.ToBoolean(values[1]);
						savegame.sections[i].lastLevel = Convert.ToInt32(values[2]);
						savegame.sections[i].lastStartPoint = values[3];
						savegame.sections[i].numDeath = Convert.ToInt32(values[4]);
						savegame.sections[i].playTime = Convert.ToDouble(values[5]);
						savegame.sections[i].diamonds = Convert.ToInt32(values[6]);
						savegame.sections[i].keys = Convert.ToInt32(values[7]);
						string[] items = values[8].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
										
						for(int j=0; j<items.Length; ++j) {
							savegame.sections[i].items.Add(items[j]);
						}
										
						string[] triggers = values[9].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						for(int j=0; j<triggers.Length; ++j) {
							savegame.sections[i].triggers.Add(triggers[j]);
						}
										
						string[] scores = values[10].Split('\u0007');
						for(int j=0; j<scores.Length; ++j) {
							string[] scoreValues = scores[j].Split('\u0008');
							if(scoreValues.Length < 2)
								break;
							savegame.sections[i].highscore.Add(new HighscoreEntry(scoreValues[0], scoreValues[1]));
						}

						firstStart = false;
					}
					break;
				}
				case 9: {
					savegame.guid = temp[0];
					savegame.lastPlayerName = temp[1];
					savegame.steering = Convert.ToInt32(temp[2]);
					savegame.steeringLeft = Convert.ToInt32(temp[3]);
					Game.brightness = (float)Convert.ToDouble(temp[4]);
					instance.actSection = Convert.ToInt32(temp[5]);
					for(int i=0; i<sections.Count; ++i) {
						if((2+i) >= temp.Length)
							break;

						string[] values = temp[6+i].Split('\r');
						if(values.Length < 11)
							break;

						savegame.sections[i].available = Convert.ToBoolean(values[0]);
						savegame.sections[i].finished = Convert.ToBoolean(values[1]);
						savegame.sections[i].lastLevel = Convert.ToInt32(values[2]);
						savegame.sections[i].lastStartPoint = values[3];
						savegame.sections[i].numDeath = Convert.ToInt32(values[4]);
						savegame.sections[i].playTime = Convert.ToDouble(values[5]);
						savegame.sections[i].diamonds = Convert.ToInt32(values[6]);
						savegame.sections[i].keys = Convert.ToInt32(values[7]);
						string[] items = values[8].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
									
						for(int j=0; j<items.Length; ++j) {
							savegame.sections[i].items.Add(items[j]);
						}
									
						string[] triggers = values[9].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						for(int j=0; j<triggers.Length; ++j) {
							savegame.sections[i].triggers.Add(triggers[j]);
						}
									
						string[] scores = values[10].Split('\u0007');
						for(int j=0; j<scores.Length; ++j) {
							string[] scoreValues = scores[j].Split('\u0008');
							if(scoreValues.Length < 2)
								break;
							savegame.sections[i].highscore.Add(new HighscoreEntry(scoreValues[0], scoreValues[1]));
						}

						firstStart = false;
					}
					break;
				}
				default:
					savegame.guid = newGUID;
					break;
				}
			}
		}

		// init hud with steering type
		hud.Init(savegame.steering, savegame.steeringLeft);
	}

	/// <summary>
	/// Deletes the old file and rewrites it in UTF-16. The version line stays plain text and the
	/// rest is encrypted with the same key Load uses. The field order below must match case 9 in
	/// Load.
	/// </summary>
	public static void Save() {
		System.IO.StreamWriter str;
		FileInfo fi = new FileInfo(GetPath(Game.instance.savegameName));
		RC4Engine rc4 = new RC4Engine(Game.instance.savegameKey);

		if (fi.Exists) {
			fi.Delete();
		}

		str = new System.IO.StreamWriter(GetPath(Game.instance.savegameName), false, System.Text.Encoding.Unicode);

		// save version
		str.Write("9" + "\n");

		// build save string
		string	out_data = string.Empty;
		out_data += Game.instance.savegame.guid + "\n";
		out_data += Game.instance.savegame.lastPlayerName + "\n";
		out_data += Game.instance.savegame.steering.ToString() + "\n";
		out_data += Game.instance.savegame.steeringLeft.ToString() + "\n";
		out_data += Game.brightness.ToString() + "\n";
		out_data += Game.instance.actSection.ToString() + "\n";
		for(int s=0; s<Game.instance.savegame.sections.Length; ++s) {
			out_data += Game.instance.savegame.sections[s].available.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].finished.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].lastLevel.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].lastStartPoint + "\r";
			out_data += Game.instance.savegame.sections[s].numDeath.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].playTime.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].diamonds.ToString() + "\r";
			out_data += Game.instance.savegame.sections[s].keys.ToString() + "\r";
			// Each item and trigger is followed by a separator, including the last one, which Load
			// drops by removing empty entries.
			for(int i=0; i<Game.instance.savegame.sections[s].items.Count; ++i) {
				out_data += Game.instance.savegame.sections[s].items[i] + "|";
			}
			out_data += "\r";
			for(int i=0; i<Game.instance.savegame.sections[s].triggers.Count; ++i) {
				out_data += Game.instance.savegame.sections[s].triggers[i] + "|";
			}
			out_data += "\r";
			foreach(HighscoreEntry entry in Game.instance.savegame.sections[s].highscore) {
				
				out_data += entry.name + "\u0008" + entry.sPoints + "\u0007";
			}
			out_data += "\n";
		}
		
		// encrypt
		rc4.InClearText = out_data;
		rc4.Encrypt();
		
		// save encrypted
		str.Write(rc4.CryptedText);		
		str.Close();
	}

	public static void SetFontScale() {
		// The matrix scales GUI drawing by fontScaleFactor; ResetFontScale restores identity
		// afterwards.
		GUI.matrix = Game.instance.fontScaleMatrix;
	}

	public static void ResetFontScale() {
		GUI.matrix = Matrix4x4.identity;
	}	

	/// <summary>
	/// In the editor, saves go to a Savegames folder beside the project's Assets folder; on devices
	/// they go to persistentDataPath.
	/// </summary>
	public static string GetPath(string fileName) {
		if(UnityEngine.Application.isEditor) {
			return UnityEngine.Application.dataPath + "/../Savegames/" + fileName;
		} else return UnityEngine.Application.persistentDataPath + "/" + fileName;
	}

	/// <summary>
	/// Returns a new instance of the first prefab whose name compares equal to _name. An empty name
	/// returns null without logging, and an unmatched name logs and returns null.
	/// </summary>
	public static GameObject InstantiateParticleEffect(string _name) {
		if(_name.Length <= 0)
			return null;

		for(int i=0; i<instance.prefabsParticleEffect.Length; ++i) {
			if(_name.CompareTo(instance.prefabsParticleEffect[i].name) == 0) {
				return (GameObject)UnityEngine.Object.Instantiate(instance.prefabsParticleEffect[i]);
			}
		}

		UnityEngine.Debug.Log("ParticleEffect" + _name + " not found!: ");
		return null;
	}
	
	public static Vector2 WorldToScreenPoint(Vector3 _pos) {
		Vector2 pos = (Vector2)Camera.main.WorldToScreenPoint(_pos);
		// Flips y from Unity's bottom-up screen space to the top-down space GUI code uses.
		pos.y = screenHeight - pos.y;
		return pos;
	}

	/// <summary>
	/// Turns a bottom-up touch position into the 1024x768-based GUI space before testing the rect,
	/// edges included. Example with factor 2 and screenHeight 1536: touch (300, 1336) against rect
	/// (100, 50, 200, 100) gives x = 150 - 100 = 50 and y = 200/2 - 50 = 50, so it is inside.
	/// </summary>
	public static bool IsFingerPosInFontScaledRect(Vector2 _pos, Rect _rect) {
		Vector2 pos = new Vector2(_pos.x / fontScaleFactor - _rect.x, (screenHeight - _pos.y) / fontScaleFactor - _rect.y);

		if(pos.x < 0.0f || pos.x > _rect.width) {
			return false;
		}
		if(pos.y < 0.0f || pos.y > _rect.height) {
			return false;
		}

		return true;
	}  

	public static AudioSource GetAudio() {
		return instance.audio;
	}

	public static void PlayButtonSound() {
		instance.audio.PlayOneShot(instance.buttonSound);
	}
	
	/// <summary>
	/// When the device is upright or lying flat, forces landscape-left for half a second and then
	/// re-enables auto-rotation.
	/// </summary>
	IEnumerator FixRotation()
	{
		switch (Input.deviceOrientation)
		{
		case DeviceOrientation.Portrait:
		case DeviceOrientation.PortraitUpsideDown:
		case DeviceOrientation.FaceUp:
		case DeviceOrientation.FaceDown:
			
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			
			yield return new WaitForSeconds(0.5f);
			
			Screen.orientation = ScreenOrientation.AutoRotation;			
			break;
		}
		yield return null;
	}

	public static float GetGravity()
	{
		return instance.gravity;
	}
	
	public static LevelData	GetLevelData() {
		if(instance == null)
			return null;

		return instance.actLevel;
	}

	public static LevelButton GetSectionData() {
		if(instance == null)
			return null;

		// Returns the menu's level button for the current section; it needs sections from Start
		// and a valid actSection.
		return instance.sections[instance.actSection];
	}
	
	public static Pumpkin	GetPumpkin() {
		return instance.actPumpkin;
	}
	
	public static CollisionResolver	GetCollision() {
		return instance.collisionResolver;
	}

	public static Game.State GetState() {
		return instance.state;
	}

	/// <summary>
	/// A main-menu request first loads scene 0 through loadingMenu. SetMenuLevel later switches to
	/// the remembered nextMenuState.
	/// </summary>
	public static void SetNextState(Game.State _state) {
		// main menu? load level 0!
		if(_state == Game.State.mainMenu) {
			instance.nextState = Game.State.loadingMenu;
			instance.nextMenuState = _state;
		} else {
			instance.nextState = _state;
		}	
	}
	 
	public static void	AddItem(string _item) {
		instance.savegame.sections[instance.actSection].items.Add(_item);
	}
	
	public static void	SetTriggerID(string _id) {
		instance.savegame.sections[instance.actSection].triggers.Add(_id);
	}
	
	public static void	AddDiamonds(int _num) {
		instance.savegame.sections[instance.actSection].diamonds += _num;
	}
	
	public static void	AddKeys(int _num) {
		instance.savegame.sections[instance.actSection].keys += _num;
	}
	
	public static int GetDiamonds() {
		return instance.savegame.sections[instance.actSection].diamonds;
	}
	
	public static int GetKeys() {
		return instance.savegame.sections[instance.actSection].keys;
	}
			
	public static bool WasItemCollected(string _item) {
		return instance.savegame.sections[instance.actSection].items.Contains(_item);
	}
	
	public static bool WasTriggerSet(string _id) {
		return instance.savegame.sections[instance.actSection].triggers.Contains(_id);
	}
	
	/// <summary>
	/// The trigger id is not used; a call only ends a trigger view that is showing, by resuming
	/// play.
	/// </summary>
	public static void	OnTrigger(string _triggerID) {
		if(instance.state == State.showTrigger) {
			SetNextState(State.play);
		}
	}

	/// <summary>
	/// Stores what Update needs for the camera move and the OnCamAtTarget callback, then requests
	/// showTrigger.
	/// </summary>
	public static void	ShowTrigger(Trigger _trigger, string _triggerName, int _level, float _triggerCamDistance) {
		instance.triggerTrigger = _trigger;
		instance.triggerLevel = _level;
		instance.triggerName = _triggerName;
		instance.triggerCamDistance = _triggerCamDistance;
		SetNextState(State.showTrigger);
	}
	
	/// <summary>
	/// Pads to two digits: level 5 gives Level_05, and level 10 gives Level_10.
	/// </summary>
	private static string GetLevelName(int _level) {
		return "Level_" + (_level <= 9 ? "0" : string.Empty) + _level.ToString();
	}
	
	public static void RestartSection() {
		StartSection(instance.actSection, true);
		FlurryHandler.LogEvent("RestartSection", "section", instance.actSection.ToString());
	}

	/// <summary>
	/// A section never started (lastLevel below zero), or a forced start, is cleared and begins at
	/// its levelToStart with an empty start point. Otherwise it resumes where it was saved. Setting
	/// state to leaveLevel here ensures Update sees a pending transition to loadingLevel.
	/// </summary>
	public static void StartSection(int _section, bool _forceStart) {
		if(instance.savegame.sections[_section].lastLevel < 0 || _forceStart) {
			instance.savegame.sections[_section].Clear();
			instance.savegame.sections[_section].lastLevel = instance.sections[_section].levelToStart;
			instance.savegame.sections[_section].lastStartPoint = string.Empty;
		} 
		instance.actSection = _section;

		FlurryHandler.LogEvent("StartSection", "section", instance.actSection.ToString());

		// begin transition
		instance.state = State.leaveLevel;
		LoadLevel(instance.savegame.sections[_section].lastLevel, instance.savegame.sections[_section].lastStartPoint);
	}
	
	/// <summary>
	/// Statistics are generated from the section state before Clear wipes its items and triggers. A
	/// steering value of 0 is reported as gyro, and any other value as joystick.
	/// </summary>
	public static void	OnSectionComplete() {
		instance.savegame.sections[instance.actSection].finished = true;

		GameObject oMenu = GameObject.Find("Menu");
		if(oMenu != null) {
			SectionStatistics	cStats = (SectionStatistics)oMenu.GetComponent(typeof(SectionStatistics));		
			if(cStats != null) {
				cStats.GenerateStatistics(instance.actSection , instance.sections[instance.actSection], instance.savegame.sections[instance.actSection]);
			}
		}

		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("section", instance.actSection.ToString());
		eventParams.Add("steering", instance.savegame.steering == 0 ? "gyro" : "joystick");
		eventParams.Add("seconds", Mathf.FloorToInt((float)instance.savegame.sections[instance.actSection].playTime).ToString());
		eventParams.Add("deaths", instance.savegame.sections[instance.actSection].numDeath.ToString());
		eventParams.Add("diamonds", instance.savegame.sections[instance.actSection].diamonds.ToString());
		FlurryHandler.LogEvent("SectionComplete", eventParams);

		// clear saved items and triggers
		instance.savegame.sections[instance.actSection].Clear();

		// end transition
		SetNextState(State.sectionStatistics);
	}
	
	/// <summary>
	/// Counts a death and reloads the last level at the last start point reached.
	/// </summary>
	public static void	RestartLevel() {
		instance.savegame.sections[instance.actSection].numDeath++;
		LoadLevel(instance.savegame.sections[instance.actSection].lastLevel, instance.savegame.sections[instance.actSection].lastStartPoint);
		FlurryHandler.LogEvent("Death", "level", instance.savegame.sections[instance.actSection].lastLevel.ToString());
	}

	public static bool	IsSectionFinished(int _section) {
		return instance.savegame.sections[_section].finished;
	}
	
	/// <summary>
	/// Keeps the list sorted by HighscoreEntry.Compare and capped at 100. Once a 101st entry is
	/// added, the one sorted last, at position 100, is removed.
	/// </summary>
	public static void	AddSectionScore(int _section, string _name, int _points) {
		instance.savegame.sections[_section].highscore.Add(new HighscoreEntry(_name, _points));
		instance.savegame.sections[_section].highscore.Sort(HighscoreEntry.Compare);
		
		if (instance.savegame.sections[_section].highscore.Count > 100) {
			instance.savegame.sections[_section].highscore.RemoveAt(100);
		}
	}
	
	public static List<HighscoreEntry>	GetSectionHighscore(int _section) {
		return instance.savegame.sections[_section].highscore;
	}

	public static float	GetActPlayTime() {
		return (float)instance.savegame.sections[instance.actSection].playTime;
	}

	/// <summary>
	/// Builds an id from hex seconds since a fixed epoch, a hex random number, the screen width,
	/// the sleep timeout and the preferred locale, joined with dashes.
	/// </summary>
	private static string	CreateUniqueID() {
		System.Random	r = new System.Random();
		DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
		
		string s = string.Format("{0:X}", Convert.ToInt32(timestamp)) + 
						"-" + 
						string.Format("{0:X}", r.Next(1000000000)) + 
						"-" + 
						UnityEngine.Screen.width.ToString() + 
						"-" + 
						UnityEngine.Screen.sleepTimeout.ToString() +
						"-" + SystemLocaleWrapper.GetPreferredLocale(); 

		return s;
	}
	
	public static string	GetLastUsedName() {
		return instance.savegame.lastPlayerName;
	}
	
	public static int		GetSteering() {
		return instance.savegame.steering;
	}

	public static int		GetSteeringLeft() {
		return instance.savegame.steeringLeft;
	}

	/// <summary>
	/// The HUD is re-initialised right away so the new steering mode takes effect without a reload.
	/// </summary>
	public static void		SetSteering(int _steering) {
		instance.savegame.steering = _steering;

		// init hud with steering type
		hud.Init(instance.savegame.steering, instance.savegame.steeringLeft);
		
		FlurryHandler.LogEvent("SetSteering", "type", _steering == 0 ? "gyro" : "joystick");
	}

	public static void		SetSteeringLeft(int _steering) {
		instance.savegame.steeringLeft = _steering;
		
		// init hud with steering type
		hud.Init(instance.savegame.steering, instance.savegame.steeringLeft);
	}

	public static void		SetLastUsedName(string _name) {
		instance.savegame.lastPlayerName = _name;
	}
	
	public static string	GetGUID() {
		return instance.savegame.guid;
	}
	
	public static string	GetCryptKey() {
		return instance.savegameKey;
	}
	
	public static void	SetActLevel(LevelData _level) {
	}

	/// <summary>
	/// Called with the menu background level. It points the camera at that level's MenuCamPosition
	/// child, moves to the menu state that was waiting, and unpauses.
	/// </summary>
	public static void	SetMenuLevel(LevelData _level) {
		instance.actLevel = _level;
		Cam.SetFixedPosition(_level.transform.FindChild("MenuCamPosition"));
		instance.nextState = instance.nextMenuState;
		Game.paused = false;
	}

	public static void		AddBrightness(float _value) {
		// Example: 2.9 plus 0.2 is clamped to brightnessMax, 3.0; going below 0.5 stops at
		// brightnessMin.
		Game.brightness = Mathf.Clamp(Game.brightness + _value, brightnessMin, brightnessMax);
	}

	/// <summary>
	/// Counts every powerup of a type, and separately those already collected; the counts are reset
	/// when the next level starts loading.
	/// </summary>
	public static void AddPowerupType(Powerup.Type _type, bool _collected = false) {
		instance.numPowerupTypes[(int)_type]++;
		if (_collected)
			instance.numPowerupTypesCollected[(int)_type]++;
	}

	public static int GetNumPowerups(Powerup.Type _type) {
		return instance.numPowerupTypes[(int)_type];
	}

	public static int GetNumPowerupsCollected(Powerup.Type _type) {
		return instance.numPowerupTypesCollected[(int)_type];
	}

	public static string	GetGoogleUrl() {
		return instance.urlGoogle;
	}

	/// <summary>
	/// Looks up the Menu object on every call; returns null outside the menu scene or when the
	/// component is missing.
	/// </summary>
	public static SectionStatistics	GetSectionStatistics() {
		GameObject oMenu = GameObject.Find("Menu");
		if(oMenu != null) {
			return (SectionStatistics)oMenu.GetComponent(typeof(SectionStatistics));
		}
		return null;
	}
}
