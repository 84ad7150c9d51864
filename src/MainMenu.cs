/*
 * Runs the main menu: it lays out the level, link, highscore and options screens once in Start and
 * then draws and handles them each frame in OnGUI while the game state is the main menu. Each
 * LevelButton holds per-section highscore state. GetHighscore fills that state from a web request,
 * Update restarts the request while the selected section has no loaded list, and OnGUI reads the
 * state to draw rows. Drag events from FingerGestures set a scroll impulse, and FixedUpdate eases
 * the selected section's scroll offset with it. Update also spawns one decorative entity at a time
 * that moves between two child transforms of the level data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {

	/// <summary>
	/// standard shows the level title, play button and highscores; options swaps the highscore area
	/// for steering and brightness controls.
	/// </summary>
	enum Mode { standard, options }
	public GUIStyle styleLevelButton;
	public Texture2D texLevelClosed;
	/// <summary>
	/// Each entry is also written to by this class: Start sets its rect, and GetHighscore,
	/// SelectSection and FixedUpdate keep that section's highscore list, player row and scroll
	/// offsets in it.
	/// </summary>
	public List<LevelButton> levelButtons;
	/// <summary>
	/// Start reads linkButtons[0] to size the link column, so this list must hold at least one
	/// entry.
	/// </summary>
	public List<LinkButton> linkButtons;
	public Vector2 offsetLevelButtons;
	public Vector2 offsetLinkButtons;
	public Texture2D texLogo;
	public Vector2 offsetLogo;
	public Texture2D texCommingSoon;
	public GUIStyle styleFrameHighscore;
	public Vector2 offsetFrameHighscore;
	public GUIStyle styleButtonPlay;
	public Vector2 offsetButtonPlay;
	public Texture2D texSelectionMarker;
	public Vector2 offsetSelectionMarker;
	public GUIStyle styleOptionsButton;
	public GUIStyle styleOptionsButtonSelected;
	public GUIStyle styleOptionsButtonSmall;
	public GUIStyle styleOptionsButtonSmallSelected;
	public Vector2 offsetOptionsButtonSteering;
	public float offsetOptionsButtonSteeringLeft = 20.0f;
	public GUIStyle styleOptionsButtonBrightnessMinus;
	public GUIStyle styleOptionsBackgroundBrightness;
	public GUIStyle styleOptionsButtonBrightnessPlus;
	public float offsetOptionsBrightness = 20.0f;
	public GUIStyle styleBtnGoOnline;
	public GUIStyle styleBtnGoOffline;
	public Vector2 offsetBtnSwitchOnline;
	public float brightnessStep = 0.1f;
	public GUIStyle styleHighscoreLoading;
	public GUIStyle styleHighscorePosition;
	public GUIStyle styleHighscoreName;
	public GUIStyle styleHighscorePoints;
	public GUIStyle styleHighscoreHighlight;
	public Vector2 offsetHighscoreHighlight;
	/// <summary>
	/// Number of rows at the bottom of the list that must stay visible; the maximum scroll offsets
	/// are derived from it.
	/// </summary>
	public int highscoreEntries = 1000;
	public Vector2 offsetHighscores;
	public List<MenuEntitys> entitys = new List<MenuEntitys>();
	public Vector3 posCam;
	public float entityWaitTimeMin;
	public float entityWaitTimeMax;
	/// <summary>
	/// Set relative to the highscore frame in the inspector and shifted once in Start into scaled
	/// screen coordinates, so drag starts can be hit-tested against it directly.
	/// </summary>
	public Rect rectGroupHighscore = new Rect(41f,81f,432f,366f);
	/// <summary>
	/// Multiplies the vertical drag delta into the scroll impulse; the sign is flipped in
	/// OnDragMove.
	/// </summary>
	public float sensitivity = 1.8f;
	/// <summary>
	/// Blend weight of the old scroll offset in FixedUpdate; with 0.8 each step moves the offset by
	/// only 20% of the impulse.
	/// </summary>
	public float smooth = 0.8f;
	public float numVisibleHighscores;
	
	private float mainMenuButtonOffsetY;
	private Rect rectBtnMainMenuContinue;
	private Rect rectBtnMainMenuNewGame;
	private Rect rectGroupLevels;
	private Rect rectCommingSoon;
	private Rect rectGroupLinks;
	private Rect rectLogo;
	private Rect rectFrameHighscore;
	private Rect rectPlayButton;
	/// <summary>
	/// Index into levelButtons; SelectSection resets it to 0 when the chosen section is still
	/// locked.
	/// </summary>
	private int sectionSelected = 0;
	private Rect rectHighscoreLoading;
	private Rect rectOptionsBtnSteering0;
	private Rect rectOptionsBtnSteering1;
	private Rect rectOptionsBtnSteering2;
	private Rect rectOptionsBtnSteeringRight;
	private Rect rectOptionsBtnSteeringLeft;
	private Rect rectOptionsButtonBrightnessMinus;
	private Rect rectOptionsBackgroundBrightness;
	private Rect rectOptionsButtonBrightnessPlus;
	private Rect rectBtnSwitchOnline;
	/// <summary>
	/// Time in seconds that cycles through 0..4 and picks the trailing dots of the loading text.
	/// </summary>
	private float loadingCounter = 0.0f;
	private Mode mode = Mode.standard;
	/// <summary>
	/// Chooses between the server list and the local list from Game.GetSectionHighscore; each has
	/// its own scroll offset.
	/// </summary>
	private bool onlineHighscore = true;
	/// <summary>
	/// Finger whose drag began inside the highscore area; -1 means no drag is steering the list.
	/// </summary>
	private int fingerIndex = -1;
	private GameObject entity = null;
	/// <summary>
	/// Holds two meanings: while an entity exists it is the 0..1 progress along its path, otherwise
	/// it is the remaining wait time before the next spawn.
	/// </summary>
	private float entityCounter = 0.0f;
	/// <summary>
	/// Progress per second, computed so the entity covers its path at the prefab's speed in world
	/// units.
	/// </summary>
	private float entitySpeed;
	private int entityWay;
	private Vector3 entityOffset;
	private Transform entityStart;
	private Transform entityTarget;
	/// <summary>
	/// Scroll impulse in scaled pixels; it is set by drags and decays in FixedUpdate.
	/// </summary>
	private float delta;
	private string loadingSuffix  = string.Empty;

	
	// Use this for initialization
	void Start () {
		// calculate main menu frame rects
		rectGroupLevels = new Rect(0, 0, styleLevelButton.fixedWidth+offsetLevelButtons.x, Game.scaledScreenHeight);
		// Buttons are stacked vertically with the offset as both top margin and gap; with offset.y
		// 10 and height 80 the tops land at 10, 100, 190.
		for (int i=0; i<levelButtons.Count; ++i) {
			levelButtons[i].rect = new Rect(offsetLevelButtons.x, offsetLevelButtons.y+(offsetLevelButtons.y+styleLevelButton.fixedHeight)*i, styleLevelButton.fixedWidth, styleLevelButton.fixedHeight);
		}
		// The "coming soon" image takes the next slot below the last level button, at index
		// levelButtons.Count.
		rectCommingSoon = new Rect(offsetLevelButtons.x, offsetLevelButtons.y+(offsetLevelButtons.y+styleLevelButton.fixedHeight)*levelButtons.Count, texCommingSoon.width, texCommingSoon.height);
		// The link column hugs the right screen edge, and its width comes from the first link's
		// style.
		rectGroupLinks = new Rect(Game.scaledScreenWidth-(linkButtons[0].style.fixedWidth+offsetLinkButtons.x), 0, linkButtons[0].style.fixedWidth+offsetLinkButtons.x, Game.scaledScreenHeight);
		for (int i=0; i<linkButtons.Count; ++i) {
			// Link rects are relative to rectGroupLinks, so x is 0 inside that group.
			linkButtons[i].rect = new Rect(0, offsetLinkButtons.y+(offsetLinkButtons.y+linkButtons[i].style.fixedHeight)*i, 
		                               linkButtons[i].style.fixedWidth, linkButtons[i].style.fixedHeight);
		}
		rectLogo = new Rect((Game.scaledScreenWidth-texLogo.width)*0.5f, offsetLogo.y, texLogo.width, texLogo.height);
		// The highscore frame is centered horizontally and sits below the logo, separated by
		// offsetFrameHighscore.y.
		rectFrameHighscore = new Rect((Game.scaledScreenWidth-styleFrameHighscore.fixedWidth)*0.5f, rectLogo.y+rectLogo.height+offsetFrameHighscore.y, styleFrameHighscore.fixedWidth, styleFrameHighscore.fixedHeight);
		rectBtnSwitchOnline = new Rect(rectFrameHighscore.x+offsetBtnSwitchOnline.x, rectFrameHighscore.y+offsetBtnSwitchOnline.y, styleBtnGoOnline.fixedWidth, styleBtnGoOnline.fixedHeight);
		rectPlayButton = new Rect((Game.scaledScreenWidth-styleButtonPlay.fixedWidth)*0.5f, rectFrameHighscore.y+offsetButtonPlay.y, styleButtonPlay.fixedWidth, styleButtonPlay.fixedHeight);
		
		// highscore frame
		rectGroupHighscore.x += rectFrameHighscore.x;
		// Shifting the group by the frame position makes it absolute; Start must run only once, or
		// the offset would be added again.
		rectGroupHighscore.y += rectFrameHighscore.y;
		// The loading label is centered inside the highscore group, so its rect is relative to
		// that group.
		rectHighscoreLoading = new Rect((rectGroupHighscore.width-styleHighscoreLoading.fixedWidth)*0.5f,(rectGroupHighscore.height-styleHighscoreLoading.fixedHeight)*0.5f, styleHighscoreLoading.fixedWidth, styleHighscoreLoading.fixedHeight);
		
		// options
		rectOptionsBtnSteering0 = new Rect((rectFrameHighscore.width-styleOptionsButton.fixedWidth)*0.5f, offsetOptionsButtonSteering.y, styleOptionsButton.fixedWidth, styleOptionsButton.fixedHeight);
		// The three steering buttons are stacked with no gap between them.
		rectOptionsBtnSteering1 = new Rect(rectOptionsBtnSteering0.x, 
		                                   rectOptionsBtnSteering0.y+styleOptionsButton.fixedHeight, 
		                                   styleOptionsButton.fixedWidth, styleOptionsButton.fixedHeight);
		rectOptionsBtnSteering2 = new Rect(rectOptionsBtnSteering0.x,
		                                   rectOptionsBtnSteering1.y+styleOptionsButton.fixedHeight, 
		                                   styleOptionsButton.fixedWidth, styleOptionsButton.fixedHeight);
		
		// The right-hand button ends at the frame's center line, and the left-hand button begins
		// there.
		rectOptionsBtnSteeringRight = new Rect(rectFrameHighscore.width*0.5f-styleOptionsButtonSmall.fixedWidth, 
		                                       rectOptionsBtnSteering2.y+offsetOptionsButtonSteeringLeft+styleOptionsButtonSmall.fixedHeight, 
		                                       styleOptionsButtonSmall.fixedWidth, styleOptionsButtonSmall.fixedHeight);
		
		rectOptionsBtnSteeringLeft = new Rect(rectFrameHighscore.width*0.5f, rectOptionsBtnSteeringRight.y, 
		                                      styleOptionsButtonSmall.fixedWidth, styleOptionsButtonSmall.fixedHeight);
		// The brightness row sits below the left/right row; the minus button aligns with the left
		// edge of the steering buttons and the plus button with their right edge.
		rectOptionsButtonBrightnessMinus = new Rect(rectOptionsBtnSteering0.x, rectOptionsBtnSteeringLeft.y+styleOptionsButton.fixedHeight+offsetOptionsBrightness, 
		                                            styleOptionsButtonBrightnessMinus.fixedWidth, styleOptionsButtonBrightnessMinus.fixedHeight);
		rectOptionsBackgroundBrightness = new Rect((rectFrameHighscore.width-styleOptionsBackgroundBrightness.fixedWidth)*0.5f, rectOptionsButtonBrightnessMinus.y,
		                                           styleOptionsBackgroundBrightness.fixedWidth, styleOptionsBackgroundBrightness.fixedHeight);
		rectOptionsButtonBrightnessPlus = new Rect(rectOptionsBtnSteering0.x+rectOptionsBtnSteering0.width-styleOptionsButtonBrightnessPlus.fixedWidth, rectOptionsButtonBrightnessMinus.y,
		                                           styleOptionsButtonBrightnessPlus.fixedWidth, styleOptionsButtonBrightnessPlus.fixedHeight);
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static FingerGestures events from
	/// calling a disabled menu.
	/// </summary>
	void OnEnable() {
		FingerGestures.OnFingerDragBegin += OnDragBegin;
		FingerGestures.OnFingerDragMove += OnDragMove;
		FingerGestures.OnFingerDragEnd += OnDragEnd;
	}
	
	void OnDisable() {
		FingerGestures.OnFingerDragBegin -= OnDragBegin;
		FingerGestures.OnFingerDragMove -= OnDragMove;
		FingerGestures.OnFingerDragEnd -= OnDragEnd;
	}
	
	public void OnDragBegin( int _fingerIndex, Vector2 _fingerPos, Vector2 _startPos ) {
		// Screen positions count y from the bottom, while GUI rects count from the top; flipping
		// with Game.screenHeight and dividing by fontScaleFactor maps the touch into the scaled
		// space that rectGroupHighscore uses.
		Vector2 _globalStart = new Vector2(_startPos.x/Game.fontScaleFactor, (Game.screenHeight -_startPos.y)/Game.fontScaleFactor);
		if (rectGroupHighscore.Contains(_globalStart)) {
			fingerIndex = _fingerIndex;
		}
	}
	
	public void OnDragMove( int _fingerIndex, Vector2 _fingerPos, Vector2 _delta) {
		if (_fingerIndex == fingerIndex) {
			// Only the last move's delta is kept, and it replaces rather than adds to the impulse;
			// FixedUpdate then lets it fade.
			delta = -_delta.y*sensitivity;
		}
	}
	
	public void OnDragEnd( int _fingerIndex, Vector2 _fingerPos) {
		if (_fingerIndex == fingerIndex) {
			// The impulse in delta is not cleared, so the list keeps gliding after release until
			// the decay stops it.
			fingerIndex = -1;
		}
	}
	
	void FixedUpdate() {
		
		// The impulse fades by 2% per fixed step and snaps to zero once it is under half a scaled
		// pixel, which ends the glide.
		delta *= 0.98f;
		if (Mathf.Abs(delta/Game.fontScaleFactor) < 0.5f) delta = 0.0f;
		
		if (onlineHighscore) {	
			// The target is the current offset plus the impulse, and the blend moves the offset by
			// delta*(1-smooth); with delta 10 and smooth 0.8 that is 2 per step. The clamp range
			// runs from the negative maximum up to 0, so the first row never drops below the top.
			float _highscoreScolling = levelButtons[sectionSelected].highscoreScolling+delta/Game.fontScaleFactor;
			levelButtons[sectionSelected].highscoreScolling = Mathf.Clamp(levelButtons[sectionSelected].highscoreScolling*smooth + _highscoreScolling*(1.0f-smooth), 
			                                                          levelButtons[sectionSelected].maxHighscoreScolling, 0.0f);			
		} else {
			// The same easing is applied to the offline offset, with the limit that SelectSection
			// computed from the local list.
			float _highscoreScollingOffline = levelButtons[sectionSelected].highscoreScollingOffline+delta/Game.fontScaleFactor;
			levelButtons[sectionSelected].highscoreScollingOffline = Mathf.Clamp(levelButtons[sectionSelected].highscoreScollingOffline*smooth + _highscoreScollingOffline*(1.0f-smooth), 
			                                                             levelButtons[sectionSelected].maxHighscoreScollingOffline, 0.0f);
		}
	}
	
	// Update is called once per frame
	public void Update () 
	{
		// Only the selected section is polled. After a failed request GetHighscore leaves
		// highscoreLoaded false and highscoreLoading false, so the next frame here starts a new
		// request.
		if(!levelButtons[sectionSelected].highscoreLoaded && Game.GetState() == Game.State.mainMenu) {
			loadingCounter += Time.deltaTime;
			// Each second adds one dot: 0-1 s shows none and 3-4 s shows three, then the cycle
			// repeats.
			if(loadingCounter >= 4)
				loadingCounter -= 4;
			if(loadingCounter < 1)
				loadingSuffix = string.Empty;
			else if(loadingCounter < 2)
				loadingSuffix = ".";
			else if(loadingCounter < 3)
				loadingSuffix = "..";
			else
				loadingSuffix = "...";
			if (!levelButtons[sectionSelected].highscoreLoading)
				StartCoroutine(GetHighscore(sectionSelected));
		}
		if (Game.GetState() == Game.State.mainMenu) {
			if (entity != null) {
				entityCounter += entitySpeed*Time.deltaTime;
				// Progress past 1 means the path is done; the counter is reused as the random wait
				// before the next spawn.
				if (entityCounter > 1.0f) {
					Destroy(entity);
					entity = null;
					entityCounter = Random.Range(entityWaitTimeMin, entityWaitTimeMax);
				} else {
					// Linear interpolation between the two transforms, which are read each frame,
					// plus the prefab's fixed offset.
					entity.transform.position = entityStart.position*(1-entityCounter) + entityTarget.position*entityCounter + entityOffset;
				}
			} else {
				entityCounter -= Time.deltaTime;
				if (entityCounter < 0.0f) {
					// A random prefab is picked along with one of five route values; values 2 and
					// 4 both reach the default case, so the reverse route on the second path comes
					// up for either.
					int _type = Random.Range(0, entitys.Count);
					entityWay = Random.Range(0, 5);
					entity = (GameObject)Instantiate(entitys[_type].prefab);
					entity.transform.parent = gameObject.transform;
					entity.animation.Play(entitys[_type].animation);
					entityOffset = entitys[_type].offset;
					switch (entityWay) {
					case 0:
						entityStart = Game.GetLevelData().transform.FindChild("start1");
						entityTarget = Game.GetLevelData().transform.FindChild("target1");
						break;
					case 1:
						entityStart = Game.GetLevelData().transform.FindChild("target1");
						entityTarget = Game.GetLevelData().transform.FindChild("start1");
						break;
					case 3:
						entityStart = Game.GetLevelData().transform.FindChild("start2");
						entityTarget = Game.GetLevelData().transform.FindChild("target2");
						break;
					default:
						entityStart = Game.GetLevelData().transform.FindChild("target2");
						entityTarget = Game.GetLevelData().transform.FindChild("start2");
						break;
					}
					// Dividing the speed by the path length turns it into progress per second;
					// speed 5 over 50 units gives 0.1, so the trip lasts 10 seconds.
					entitySpeed = entitys[_type].speed/Vector3.Distance(entityStart.position, entityTarget.position);
					entity.transform.position = entityStart.position + entityOffset;
					entity.transform.rotation = entityStart.rotation;
					// Progress restarts at 0 so the first Update after a spawn interpolates from
					// the start point.
					entityCounter = 0.0f;
				}
			}
		} else { // despawn menu entity
			// Leaving the main menu removes any entity and starts a fresh random wait, so none is
			// visible when the menu returns.
			if (entity != null) {
				entityCounter = Random.Range(entityWaitTimeMin, entityWaitTimeMax);
				Destroy(entity);
				entity = null;
			}
		}
	}
	
	void OnGUI () {
		if (Game.GetState() == Game.State.mainMenu) {
			
			StereoView.DrawScene();
			
			Game.SetFontScale();
			
			// draw & process level buttons
			GUI.BeginGroup(rectGroupLevels);
			for (int i=0; i<levelButtons.Count; ++i) {
				GUI.DrawTexture(levelButtons[i].rect, levelButtons[i].icon);
				// A negative sectionToUnlock means the level is always open; otherwise the named
				// section must be finished before the button works.
				if (levelButtons[i].sectionToUnlock<0 || Game.IsSectionFinished(levelButtons[i].sectionToUnlock)) {
					if (GUI.Button(levelButtons[i].rect, string.Empty, styleLevelButton)) {
						// Passing false keeps an already loaded list; the section's request starts
						// only if nothing is loaded yet.
						SelectSection(i, false);
						mode = Mode.standard;
					}
					if (sectionSelected == i) {
						GUI.DrawTexture(new Rect(levelButtons[i].rect.x+offsetSelectionMarker.x, levelButtons[i].rect.y+offsetSelectionMarker.y, texSelectionMarker.width, texSelectionMarker.height), 
						                                           texSelectionMarker);
					}
				} else {
					GUI.DrawTexture(levelButtons[i].rect, texLevelClosed);	
				}
			}
			GUI.DrawTexture(rectCommingSoon, texCommingSoon);
			GUI.EndGroup();
			
			// draw & process link buttons
			GUI.BeginGroup(rectGroupLinks);
			foreach (LinkButton _b in linkButtons) {
				if (GUI.Button(_b.rect, string.Empty, _b.style)) {
					switch (_b.target) {
					case LinkButtonTarget.link:
						Application.OpenURL(_b.link);
						break;
					case LinkButtonTarget.archiv:
						// The archive target does nothing when pressed.
						break;
					case LinkButtonTarget.options:
						mode = Mode.options;
						break;
					case LinkButtonTarget.rateMyApp:
						OnRateApp();
						break;
					}
				}
			}
			GUI.EndGroup();
			
			if (mode == Mode.standard) {
			
				// draw & process play button
				GUI.Label(rectFrameHighscore, LocaManager.GetString(levelButtons[sectionSelected].langID), styleFrameHighscore);
				GUI.DrawTexture(rectLogo, texLogo);
				if (GUI.Button(rectPlayButton, string.Empty, styleButtonPlay)) {
					Game.PlayButtonSound();
					Game.StartSection(sectionSelected, false); // start current level
				}
				
				// draw & process highscore
				if (GUI.Button(rectBtnSwitchOnline, string.Empty, onlineHighscore ? styleBtnGoOffline: styleBtnGoOnline)) {
					Game.PlayButtonSound();
					onlineHighscore = !onlineHighscore;
				}
				GUI.BeginGroup(rectGroupHighscore);
				if (onlineHighscore) {
					if (levelButtons[sectionSelected].highscoreLoaded) {
						// If the player is inside the list, the highlight bar goes behind row
						// playerIndex. If the player is ranked below the list, it goes one row
						// past the last entry, where the extra "-----" row is drawn.
						if (levelButtons[sectionSelected].playerIndex >=0 && levelButtons[sectionSelected].playerIndex < levelButtons[sectionSelected].highscore.Count) {
							GUI.Label(new Rect(offsetHighscores.x+offsetHighscoreHighlight.x, 
							                   levelButtons[sectionSelected].highscoreScolling+offsetHighscoreHighlight.y+levelButtons[sectionSelected].playerIndex*(styleHighscorePosition.fixedHeight+offsetHighscores.y), 
							                   styleHighscoreHighlight.fixedWidth, styleHighscoreHighlight.fixedHeight),
							          string.Empty, styleHighscoreHighlight);
						}
						else if (levelButtons[sectionSelected].playerIndex >=0) {
							GUI.Label(new Rect(offsetHighscores.x+offsetHighscoreHighlight.x, 
							                   levelButtons[sectionSelected].highscoreScolling+offsetHighscoreHighlight.y+levelButtons[sectionSelected].highscore.Count*(styleHighscorePosition.fixedHeight+offsetHighscores.y), 
							                   styleHighscoreHighlight.fixedWidth, styleHighscoreHighlight.fixedHeight),
							          string.Empty, styleHighscoreHighlight);
						}
						int i=0;
						foreach (HighscoreEntry _h in levelButtons[sectionSelected].highscore) {
							float _y = levelButtons[sectionSelected].highscoreScolling+i*(styleHighscorePosition.fixedHeight+offsetHighscores.y);
							// Rows below the group's bottom end the loop, and rows wholly above
							// the top are skipped, so only visible rows are drawn; an offset of
							// -35 with 35-pixel rows skips row 0 and starts at row 1.
							if (_y > rectGroupHighscore.height) break;
							if (_y > -styleHighscorePosition.fixedHeight) {
								DrawHighscoreEntry(i+1, _h.name, _h.sPoints, _y);
							}
							++i;
						}

						// i is the row where the loop stopped. If the loop broke early, that row
						// is already below the bottom and is clipped, so the player row only shows
						// once the list is scrolled to its end.
						if (levelButtons[sectionSelected].playerIndex >= levelButtons[sectionSelected].highscore.Count) 
							DrawHighscoreEntry(-1, levelButtons[sectionSelected].playerName, 
							                   levelButtons[sectionSelected].playerPoints, 
							                   levelButtons[sectionSelected].highscoreScolling+i*(styleHighscorePosition.fixedHeight+offsetHighscores.y));
					} else {
						GUI.Label(rectHighscoreLoading, LocaManager.GetString("CONNECT_TO_SERVER") + loadingSuffix, styleHighscoreLoading);
					}
				} else {
					int i=0;
					foreach (HighscoreEntry _h in Game.GetSectionHighscore(sectionSelected)) {
						float _y = levelButtons[sectionSelected].highscoreScollingOffline+i*(styleHighscorePosition.fixedHeight+offsetHighscores.y);
						if (_y > rectGroupHighscore.height) break;
						if (_y > -styleHighscorePosition.fixedHeight) {
							DrawHighscoreEntry(i+1, _h.name, _h.sPoints, _y);
						}
						++i;
					}
				}
				GUI.EndGroup();
			} else if (mode == Mode.options) {
				// The options screen reuses the highscore frame and the play button; the button
				// here only returns to the standard mode.
				GUI.Label(rectFrameHighscore, LocaManager.GetString("OPTIONS"), styleFrameHighscore);
				GUI.DrawTexture(rectLogo, texLogo);
				GUI.BeginGroup(rectFrameHighscore);
				// draw option buttons for steering
				if (Game.GetSteering() == 0) {
					GUI.Label(rectOptionsBtnSteering0, LocaManager.GetString("STEERING_ACCELERATION"), styleOptionsButtonSelected);
				} else if (GUI.Button(rectOptionsBtnSteering0, LocaManager.GetString("STEERING_ACCELERATION"), styleOptionsButton)) {
					Game.SetSteering(0);
				}
				if (Game.GetSteering() == 1) {
					GUI.Label(rectOptionsBtnSteering1, LocaManager.GetString("STEERING_TOUCH"), styleOptionsButtonSelected);
				} else if (GUI.Button(rectOptionsBtnSteering1, LocaManager.GetString("STEERING_TOUCH"), styleOptionsButton)) {
					Game.SetSteering(1);
				}
				if (Game.GetSteering() == 2) {
					GUI.Label(rectOptionsBtnSteering2, LocaManager.GetString("STEERING_BUTTON"), styleOptionsButtonSelected);
				} else if (GUI.Button(rectOptionsBtnSteering2, LocaManager.GetString("STEERING_BUTTON"), styleOptionsButton)) {
					Game.SetSteering(2);
				}
				// draw option buttons for steering left / right
				if (Game.GetSteeringLeft() == 0) {
					GUI.Label(rectOptionsBtnSteeringRight, LocaManager.GetString("STEERING_RIGHT"), styleOptionsButtonSmallSelected);
				} else if (GUI.Button(rectOptionsBtnSteeringRight, LocaManager.GetString("STEERING_RIGHT"), styleOptionsButtonSmall)) {
					Game.SetSteeringLeft(0);
				}
				if (Game.GetSteeringLeft() == 1) {
					GUI.Label(rectOptionsBtnSteeringLeft, LocaManager.GetString("STEERING_LEFT"), styleOptionsButtonSmallSelected);
				} else if (GUI.Button(rectOptionsBtnSteeringLeft, LocaManager.GetString("STEERING_LEFT"), styleOptionsButtonSmall)) {
					Game.SetSteeringLeft(1);
				}
				// brightness
				if (GUI.Button(rectOptionsButtonBrightnessMinus, string.Empty, styleOptionsButtonBrightnessMinus)) {
					// Each press changes brightness by one step; any range limit is left to
					// Game.AddBrightness.
					Game.AddBrightness(-brightnessStep);
				}
				GUI.Label(rectOptionsBackgroundBrightness, LocaManager.GetString("BRIGHTNESS"), styleOptionsBackgroundBrightness);
				if (GUI.Button(rectOptionsButtonBrightnessPlus, string.Empty, styleOptionsButtonBrightnessPlus)) {
					Game.AddBrightness(brightnessStep);
				}
				GUI.EndGroup();
				// draw & process play button
				if (GUI.Button(rectPlayButton, string.Empty, styleButtonPlay)) {
					Game.PlayButtonSound();
					mode = Mode.standard;
				}				
			}
			
			Game.ResetFontScale();
		}
	}
	
	/// <summary>
	/// A position below 1 marks the player's own row outside the list and shows dashes instead of a
	/// rank.
	/// </summary>
	void DrawHighscoreEntry(int _position, string _name, string _points, float _y) {
		// The columns are laid side by side from the style widths: rank, then name, then points.
		float _offsetX1 = offsetHighscores.x+styleHighscorePosition.fixedWidth;
		float _offsetX2 = _offsetX1+styleHighscoreName.fixedWidth;
		GUI.Label(new Rect(offsetHighscores.x, _y, styleHighscorePosition.fixedWidth, styleHighscorePosition.fixedHeight), 
		          _position >= 1 ? _position.ToString()+"." : "-----", 
		          styleHighscorePosition);
		GUI.Label(new Rect(_offsetX1, _y, styleHighscoreName.fixedWidth, styleHighscoreName.fixedHeight), _name, styleHighscoreName);
		GUI.Label(new Rect(_offsetX2, _y, styleHighscorePoints.fixedWidth, styleHighscorePoints.fixedHeight), _points, styleHighscorePoints);
	}
	
	IEnumerator GetHighscore(int _section) {
		// A request already running for this section is not duplicated.
		if (levelButtons[_section].highscoreLoading)
			yield break;
		levelButtons[_section].highscoreLoading = true;
		levelButtons[_section].highscoreLoaded = false;
		// The section and the Game.GetGUID value are sent as query parameters, and a random number
		// is added so each request URL differs.
		WWW _www = new WWW(Game.urlGetHighscore+"?section="+_section.ToString()+"&id="+Game.GetGUID()+
		                   "&rand="+Random.Range(0,1000000).ToString());
		yield return _www;
		Debug.Log("Highscore url: "+_www.url);
		Debug.Log("Highscore: "+_www.text);
		// An empty body or any error clears the list and leaves highscoreLoaded false, which lets
		// Update retry.
		if (_www.text.Length > 0 && _www.error == null) {
			// The reply is split into lines; every line must be a name and points separated by
			// '\r', and the last line is the player's own entry.
			string[] _entries = _www.text.Split('\n');
			if (_entries.Length > 0) {
				// A malformed player line discards the list without setting highscoreLoaded, so a
				// retry follows.
				string[] _split = _entries[_entries.Length-1].Split('\r');
				if (_split.Length != 2) {
					levelButtons[_section].highscore.Clear();
					levelButtons[_section].highscoreLoading = false;
					yield break;
				}
				levelButtons[_section].playerName = _split[0];
				levelButtons[_section].playerPoints = _split[1];
				int _playerPoints;
				// Positive points place the player below the list (index = number of list rows);
				// non-numeric or zero points mean no player row at all.
				if (int.TryParse(levelButtons[_section].playerPoints, out _playerPoints) && _playerPoints>0) {
					levelButtons[_section].playerIndex = _entries.Length-1;
				} else {
					levelButtons[_section].playerIndex = -1;
				}
				// Rows are appended to the existing list, so SelectSection with _reload is what
				// empties it beforehand.
				for (int i=0; i<_entries.Length-1; ++i) {
					_split = _entries[i].Split('\r');
					if (_split.Length != 2) {
						levelButtons[_section].highscore.Clear();
						levelButtons[_section].highscoreLoading = false;
						yield break;
					}
					// A row that matches both the name and the points moves the player index onto
					// that row; with several matches the last one wins.
					if (levelButtons[_section].playerPoints.CompareTo(_split[1])==0 &&
					    levelButtons[_section].playerName.CompareTo(_split[0])==0) {
						levelButtons[_section].playerIndex = i;
					}
					levelButtons[_section].highscore.Add(new HighscoreEntry(_split[0], _split[1]));
				}
			} else {
				levelButtons[_section].highscore.Clear();
				levelButtons[_section].highscoreLoading = false;
				yield break;
			}
			// The scroll limit leaves numVisibleHighscores rows on screen at the end; 20 rows, 8
			// visible and a 35-pixel row pitch give -(20-8+1)*35 = -455.
			if (levelButtons[_section].highscore.Count < numVisibleHighscores) {
				levelButtons[_section].maxHighscoreScolling = 0.0f;
			} else {
				levelButtons[_section].maxHighscoreScolling = -(levelButtons[_section].highscore.Count-numVisibleHighscores+1.0f)*(styleHighscorePosition.fixedHeight+offsetHighscores.y);	
			}
			// The player's row is centered vertically, and the clamp then keeps the offset between
			// the limit and 0. With height 366, pitch 35 and index 20: 183-700 = -517, which
			// clamps to -455. Without a listed player row the view starts at the bottom.
			if (levelButtons[_section].playerIndex >=0 && levelButtons[_section].playerIndex < levelButtons[_section].highscore.Count) {
				levelButtons[_section].highscoreScolling = rectGroupHighscore.height*0.5f - 
					levelButtons[_section].playerIndex*(styleHighscorePosition.fixedHeight+offsetHighscores.y);
			} else {
				levelButtons[_section].highscoreScolling = levelButtons[_section].maxHighscoreScolling;
			}
			levelButtons[_section].highscoreScolling = Mathf.Clamp(levelButtons[_section].highscoreScolling, 
			                                                       levelButtons[_section].maxHighscoreScolling, 0.0f);
		} else {
			levelButtons[_section].highscore.Clear();
			levelButtons[_section].highscoreLoading = false;
			yield break;
		}
		// These flags are set only on full success, which stops Update from polling and makes
		// OnGUI draw the rows.
		levelButtons[_section].highscoreLoaded = true;
		levelButtons[_section].highscoreLoading = false;
	}
	
	public void SelectSection(int _section, bool _reload) {
		// A locked section falls back to section 0, and the rest of the method works on the
		// section actually chosen.
		if (levelButtons[_section].sectionToUnlock<0 || Game.IsSectionFinished(levelButtons[_section].sectionToUnlock)) {
			sectionSelected = _section;	
		} else {
			sectionSelected = 0;
		}
		_section = sectionSelected;
		// The offline scroll limit is recomputed on each selection, because the local list can
		// grow between visits.
		if (Game.GetSectionHighscore(_section).Count < numVisibleHighscores) {
			levelButtons[_section].maxHighscoreScollingOffline = 0.0f;
		} else {
			levelButtons[_section].maxHighscoreScollingOffline = -(Game.GetSectionHighscore(_section).Count-numVisibleHighscores+1.0f)*(styleHighscorePosition.fixedHeight+offsetHighscores.y);	
		}
		// While a request is running, the reload and the delta reset are skipped so the running
		// request is not disturbed.
		if (levelButtons[_section].highscoreLoading) return;
		// A reload wipes the cached list and player data so the request below rebuilds them from
		// scratch.
		if (_reload) {
			levelButtons[_section].highscoreLoaded = false;
			levelButtons[_section].highscore.Clear();
			levelButtons[_section].playerIndex = -1;
			levelButtons[_section].playerName = string.Empty;
			levelButtons[_section].playerPoints = string.Empty;
		}
		if (!levelButtons[_section].highscoreLoaded)
			StartCoroutine(GetHighscore(_section));
		// Clearing the impulse stops a glide from the previous list carrying over to the new one.
		delta = 0.0f;
	}
	
	public void ShowOptions() {
		mode = Mode.options;
	}
	
	void OnRateApp() {
		// The URL to open is taken from Game.GetGoogleUrl.
		Application.OpenURL(Game.GetGoogleUrl());
	}
	
	/// <summary>
	/// Only logs the result string it receives.
	/// </summary>
	void OnRateMyAppButtonResult(string result) {
		Debug.Log("OnRateMyAppButtonResult: "+result);
	}
}
