/*
 * Draws the in-play heads-up display and the on-screen touch controls, and turns touches into
 * jump, dribble, shoot and steering input for the object returned by Game.GetPumpkin(). Start lays
 * out the fixed HUD rectangles, and Init must be called with the steering mode and side before the
 * touch controls have usable rectangles. The finger callbacks registered in OnEnable track which
 * finger owns each control by its index, with -1 meaning free, and they write actJumpMode and
 * acceleration. OnGUI reads the same fields to choose highlighted or idle textures. Update and
 * OnShowMenu toggle a pause menu whose overlay OnGUI fades in and out through counterBgIngameMenu.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
	public GUIStyle styleLevelName;
	public GUIStyle styleLevelTime;
	public GUIStyle styleCounter;
	public GUIStyle styleButtonMenu;
	public GUIStyle styleMenuButton;
	
	/// <summary>
	/// These rectangles are in scaled GUI units based on Game.scaledScreenWidth and
	/// scaledScreenHeight. Start or Init fills them, and finger positions are tested against them
	/// through Game.IsFingerPosInFontScaledRect.
	/// </summary>
	public Rect rectEnergyBarBG { get; private set; }
	public Rect rectHealthBarBG { get; private set; }
	public Rect rectLevelName { get; private set; }
	public Rect rectLevelTime { get; private set; }
	public Rect rectBtnMenu { get; private set; }
	public Rect rectBtnLeft { get; private set; }
	public Rect rectBtnRight { get; private set; }
	public Rect rectBtnJump { get; private set; }
	public Rect rectBtnDribble { get; private set; }
	public Rect rectBtnShoot { get; private set; }
	public Rect rectJoystick { get; private set; }
	public Rect rectJoystickBG { get; private set; }
	
	public Rect rectIconHealth { get; private set; }
	public Rect rectIconPower { get; private set; }
	public Rect rectIconDiamonds { get; private set; }
	public Rect rectIconKeys { get; private set; }
	public Rect rectCounterDiamonds { get; private set; }
	public Rect rectCounterKeys { get; private set; }

	public Vector2 screenBorder;
	public Vector2 offsetButtons;
	/// <summary>
	/// This value is also the horizontal gap between the left and right steering buttons.
	/// </summary>
	public float spaceBetweenJumpButtons = 30.0f;
	public Vector2 offsetJumpButtons;
	
	/// <summary>
	/// Trims the facing edges of the jump and dribble hit areas. This leaves a dead band between
	/// them where a held finger selects JumpMode.none.
	/// </summary>
	public float offsetJumpButtonsSteering = 15.0f;
	
	public Vector2 offsetSteeringButtons;
	/// <summary>
	/// minAcceleration and maxAcceleration are fractions of the joystick half-width. Below min the
	/// output is 0, and above max it is a full ±1. steeringToleranceY limits how far the knob may
	/// move vertically from the centre.
	/// </summary>
	public float minAcceleration = 0.2f;
	public float maxAcceleration = 0.8f;
	public float steeringToleranceY = 50.0f;
	
	public Texture2D texEnergyBar;
	public Texture2D texEnergyBg;
	public Texture2D texHealthBar;
	public Texture2D texHealthBg;
	public Texture2D texBtnShoot;
	public Texture2D texBtnShootH;
	public Texture2D texBtnShootSmall;
	public Texture2D texBtnShootSmallH;
	public Texture2D texBtnJump;
	public Texture2D texBtnJumpH;
	public Texture2D texBtnDribble;
	public Texture2D texBtnDribbleH;
	public Texture2D texJoystick;
	public Texture2D texJoystickBG;
	
	public Texture2D iconHealth;
	public Texture2D iconPower;
	public Texture2D iconDiamonds;
	public Texture2D iconKeys;
	
	public Texture2D texBtnLeft;
	public Texture2D texBtnLeftH;
	public Texture2D texBtnRight;
	public Texture2D texBtnRightH;
	
	public Vector2 sizeBars;
	public float offsetMenuButtons;
	public Vector2 offsetBars;
	public Vector2 offsetBarsBG;
	
	/// <summary>
	/// Alpha gained per second by the joystick background while a steering finger is held. With the
	/// default of 2 it reaches full opacity in half a second.
	/// </summary>
	public float fadeSpeedJoystickBG = 2.0f;
	public float alphaJoystickInactive = 0.6f;
	
	public Texture2D	texBgIngameMenu;
	public float		alphaBgIngameMenu;
	public float		timeBgIngameMenu;
	/// <summary>
	/// Runs from 0 to 1 and is multiplied by alphaBgIngameMenu to give the overlay alpha. It rises
	/// by Time.deltaTime on each OnGUI call while the menu is shown and falls while it is hidden.
	/// </summary>
	private float		counterBgIngameMenu;
	private bool		showMenu = false;
	
	public enum JumpMode {
		none,
		jump,
		dribble
	}
	
	/// <summary>
	/// Which half of the jump column the jump finger is over. It drives both the player's jump and
	/// dribble flags and the button highlights.
	/// </summary>
	JumpMode		actJumpMode;
	
	private Vector2	actSteeringPos;
	/// <summary>
	/// Each index is -1 while no finger owns that control. A second finger landing on a control
	/// that is already owned does not take it over.
	/// </summary>
	private int		shootFingerIndex = -1;
	private int		steeringFingerIndex = -1;
	private int		jumpFingerIndex = -1;
	
	private bool	showButtons = true;
	private bool	showHUD = true;
	
	/// <summary>
	/// rectSteeringRaw is half the screen in unscaled pixels and is picked by Init. The scaled copy
	/// divides it by fontScaleFactor so it can be hit-tested like the other rectangles.
	/// </summary>
	private Rect	rectSteeringRaw;
	private Rect	rectSteeringRawScaled;
	private Rect	rectJumping;
	private Rect	rectSteering;
	/// <summary>
	/// Joystick centre computed by Init. The knob returns here when the steering finger lifts.
	/// </summary>
	private Vector2	steeringStart;
	
	private Rect	rectJumpingJump;
	private Rect	rectJumpingDribble;

	private int		lastTime = -1;
	
	private Texture2D	usedTexBtnShoot;
	private Texture2D	usedTexBtnShootH;
	
	/// <summary>
	/// Steering output in the range -1 to 1. Button steering sets it straight to ±1, and
	/// SetSteeringPos grades it for the joystick. It goes back to 0 when the steering finger lifts
	/// or the menu toggles.
	/// </summary>
	public float		acceleration;
	
	private float		fadeCounterJoystickBG = 0.0f;
	
	private bool		jumpPressed = false;
	
	private string		sTime;
	
	private StereoView	stereoView = null;
	private DyeCamMarker	controlMarker = null;
	
	private bool		shootPrepare = false;
	
	
	/// <summary>
	/// Left-side items are offset from screenBorder, and right-side items are mirrored by
	/// subtracting their width and the border from scaledScreenWidth.
	/// </summary>
	void Start () {
		rectHealthBarBG		= new Rect(screenBorder.x + offsetBarsBG.x, screenBorder.y + offsetBarsBG.y, texHealthBg.width, texHealthBg.height);
		rectEnergyBarBG		= new Rect(Game.scaledScreenWidth - texEnergyBg.width - screenBorder.x - offsetBarsBG.x, screenBorder.y + offsetBarsBG.y, texEnergyBg.width, texEnergyBg.height);
		rectLevelName		= new Rect((Game.scaledScreenWidth - styleLevelName.fixedWidth) * 0.5f, screenBorder.y + offsetBarsBG.y, styleLevelName.fixedWidth, styleLevelName.fixedHeight);
		rectIconHealth		= new Rect(screenBorder.x, screenBorder.y, iconHealth.width, iconHealth.height);
		rectIconPower		= new Rect(Game.scaledScreenWidth - iconPower.width - screenBorder.x, screenBorder.y, iconPower.width, iconPower.height);
		// The diamonds icon sits 5 units below the health icon, and the keys icon sits directly
		// below the diamonds icon.
		rectIconDiamonds	= new Rect(screenBorder.x, rectIconHealth.y + iconHealth.height + 5, iconDiamonds.width, iconDiamonds.height);
		rectIconKeys		= new Rect(screenBorder.x, rectIconDiamonds.y + rectIconDiamonds.height, iconKeys.width, iconKeys.height);
		// Counters are centred vertically on their icons. For example, a 40-tall icon and a
		// counter fixedHeight of 20 put the label 10 units below the icon's top.
		rectCounterDiamonds = new Rect(rectIconDiamonds.x, rectIconDiamonds.y + (rectIconDiamonds.height - styleCounter.fixedHeight) * 0.5f, styleCounter.fixedWidth, styleCounter.fixedHeight);
		rectCounterKeys		= new Rect(rectIconKeys.x, rectIconKeys.y + (rectIconKeys.height - styleCounter.fixedHeight) * 0.5f, styleCounter.fixedWidth, styleCounter.fixedHeight);
		rectLevelTime		= new Rect(Game.scaledScreenWidth - styleLevelTime.fixedWidth - screenBorder.x, rectIconPower.y + iconPower.height + 5, styleLevelTime.fixedWidth, styleLevelTime.fixedHeight);
		// The menu button is stacked under the level time, which is stacked under the power icon.
		rectBtnMenu			= new Rect(Game.scaledScreenWidth - styleButtonMenu.fixedWidth - screenBorder.x, rectLevelTime.y + rectLevelTime.height, styleButtonMenu.fixedWidth, styleButtonMenu.fixedHeight);
	
		//Dye Cam Settings
		DyeCam dyeCam = (DyeCam)FindObjectOfType(typeof(DyeCam));
		
		// The Unity object check fails for a missing component. The port and a marker are set up
		// only when the component is also enabled.
		if(dyeCam && dyeCam.enabled) {
			dyeCam.SetComPort("COM7");
			
			controlMarker = new DyeCamMarker(3, 0.1f);
		}
		
		stereoView = (StereoView)FindObjectOfType(typeof(StereoView));
	}
	
	/// <summary>
	/// If _steering is 0, the full-size shoot button is used; any other value uses the small one.
	/// If _steeringLeft is 0, the steering controls and the joystick touch half go on the left and
	/// the jump column goes on the right; otherwise the layout is mirrored. Until this runs, the
	/// touch rectangles keep their zero-sized defaults.
	/// </summary>
	public void Init(int _steering, int _steeringLeft) {
		usedTexBtnShoot = (_steering == 0) ? texBtnShoot : texBtnShootSmall;
		usedTexBtnShootH = (_steering == 0) ? texBtnShootH : texBtnShootSmallH;
		
		float x;
		float xShoot;
		float xJoystick;
		// y starts as the top of the jump column. The next line centres the left and right buttons
		// on that column: with jump and dribble at 100, a gap of 30 and a left button 80 tall, the
		// offset is (230 - 80) * 0.5 = 75.
		float y	= Game.scaledScreenHeight - texBtnDribble.height - screenBorder.y - offsetJumpButtons.y - texBtnJump.height - spaceBetweenJumpButtons;
		y += (texBtnJump.height + texBtnDribble.height + spaceBetweenJumpButtons - texBtnLeft.height) * 0.5f;
		
		if (_steeringLeft == 0) {
			// This rectangle uses unscaled Game.screenWidth and screenHeight, unlike the other
			// layout rectangles. That is why it needs the scaled copy below.
			rectSteeringRaw = new Rect(0.0f, 0.0f, Game.screenWidth * 0.5f, Game.screenHeight);
			x = Game.scaledScreenWidth - texBtnDribble.width - screenBorder.x - offsetJumpButtons.x;
			xJoystick = screenBorder.x + offsetJumpButtons.x;
			
			// When _steering is 0, the shoot button goes on the steering side. Otherwise it goes
			// on the jump side, above the jump button.
			xShoot = (_steering == 0) ? screenBorder.x + offsetJumpButtons.x : Game.scaledScreenWidth - usedTexBtnShoot.width - screenBorder.x - offsetJumpButtons.x;
			
			rectBtnLeft = new Rect(screenBorder.x + offsetSteeringButtons.x, y, texBtnLeft.width, texBtnLeft.height);
			// The right button follows the left button after a spaceBetweenJumpButtons gap.
			rectBtnRight = new Rect(screenBorder.x + offsetSteeringButtons.x + spaceBetweenJumpButtons + texBtnLeft.width, y, texBtnRight.width, texBtnRight.height);
		} else {
			rectSteeringRaw = new Rect(Game.screenWidth * 0.5f, 0.0f, Game.screenWidth * 0.5f, Game.screenHeight);
			x = screenBorder.x + offsetJumpButtons.x;
			xJoystick = Game.scaledScreenWidth - texJoystickBG.width - screenBorder.x - offsetJumpButtons.x;

			xShoot = (_steering == 0) ? Game.scaledScreenWidth - usedTexBtnShoot.width - screenBorder.x - offsetJumpButtons.x : screenBorder.x + offsetJumpButtons.x;
			
			rectBtnRight = new Rect(Game.scaledScreenWidth - screenBorder.x - offsetSteeringButtons.x - texBtnRight.width, y, texBtnRight.width, texBtnRight.height);
			rectBtnLeft = new Rect(rectBtnRight.x - spaceBetweenJumpButtons - texBtnLeft.width, y, texBtnLeft.width, texBtnLeft.height);
		}
		
		rectSteeringRawScaled.x = rectSteeringRaw.x / Game.fontScaleFactor;
		rectSteeringRawScaled.y = rectSteeringRaw.y / Game.fontScaleFactor;
		rectSteeringRawScaled.width = rectSteeringRaw.width / Game.fontScaleFactor;
		rectSteeringRawScaled.height = rectSteeringRaw.height / Game.fontScaleFactor;
		
		// Dribble sits at the bottom of the column, and jump sits above it with the gap.
		// rectJumping spans both buttons and the gap, inset by one unit on every side.
		rectBtnDribble = new Rect(x, Game.scaledScreenHeight - texBtnDribble.height - screenBorder.y - offsetJumpButtons.y, texBtnDribble.width, texBtnDribble.height);
		rectBtnJump = new Rect(x, rectBtnDribble.y - texBtnJump.height - spaceBetweenJumpButtons, texBtnJump.width, texBtnJump.height);
		rectJumping = new Rect(rectBtnJump.x + 1.0f, rectBtnJump.y + 1.0f, rectBtnDribble.width - 2.0f, rectBtnDribble.height + rectBtnJump.height + spaceBetweenJumpButtons - 2.0f);
		
		// The joystick background is centred vertically on the jump column. The steering rectangle
		// starts as a copy of it.
		rectJoystickBG = new Rect(xJoystick, rectJumping.y + (rectJumping.height - texJoystickBG.height) * 0.5f, texJoystickBG.width, texJoystickBG.height);
		rectSteering = new Rect(rectJoystickBG.x, rectJoystickBG.y, rectJoystickBG.width, rectJoystickBG.height);
		
		actSteeringPos = new Vector2(rectSteering.x + 0.5f * rectSteering.width, rectSteering.y + 0.5f * rectSteering.height);
		steeringStart = actSteeringPos;
		
		acceleration = 0.0f;
		
		if (_steering == 0) {
			// A full-size shoot button is centred on the jump column's height. A small one sits
			// directly above the jump button.
			rectBtnShoot = new Rect(xShoot, rectJumping.y + (rectJumping.height - texBtnShoot.height) * 0.5f, usedTexBtnShoot.width, usedTexBtnShoot.height);
		} else {
			rectBtnShoot = new Rect(xShoot, rectBtnJump.y - usedTexBtnShoot.height, usedTexBtnShoot.width, usedTexBtnShoot.height);
		}
		
		// With offsetJumpButtonsSteering at 15 and the gap at 30, the band between the two hit
		// areas is 30 + 2 * 15 = 60 tall. A finger inside rectJumping but within that band gives
		// JumpMode.none.
		rectJumpingJump = new Rect(rectBtnJump.x, rectBtnJump.y, rectBtnJump.width, rectBtnJump.height - offsetJumpButtonsSteering);
		rectJumpingDribble = new Rect(rectBtnDribble.x, rectBtnDribble.y + offsetJumpButtonsSteering, rectBtnDribble.width, rectBtnDribble.height - offsetJumpButtonsSteering);
	}
	
	/// <summary>
	/// Fades the joystick background in only while a finger holds the joystick. Mathf.Clamp01 stops
	/// it at full opacity.
	/// </summary>
	void Update() {
		if(Game.GetSteering() == 1 && steeringFingerIndex >= 0) {
			fadeCounterJoystickBG = Mathf.Clamp01(fadeCounterJoystickBG + Time.deltaTime * fadeSpeedJoystickBG);	
		}
		
		if(Input.GetKeyDown(KeyCode.F8)) {
			Game.State	state = Game.GetState();
			
			// F8 toggles the menu only during play, death or showTrigger.
			if(state == Game.State.play || state == Game.State.death || state == Game.State.showTrigger) OnShowMenu();
		}
		
		// Escape closes an open menu and unpauses. Otherwise it acts according to the game state.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(showMenu) {
				showMenu = false;
				Game.paused = false;
			} else {
				Game.State	state = Game.GetState();
				
				if(state == Game.State.play || state == Game.State.death || state == Game.State.showTrigger) {
					// Escape during play leaves to the main menu. When the menu is open, Escape
					// only closes it and continues play.
					showMenu = false;
					
					Game.SetNextState(Game.State.mainMenu);
				} else if(state == Game.State.sectionStatistics) {
					// On the section statistics screen, Escape skips ahead by calling OnSkip with
					// false.
					Game.GetSectionStatistics().OnSkip(false);
				} else if(state == Game.State.mainMenu) {
					// On the main menu, Escape quits the application.
					Application.Quit();
				}
			}
		}
	}
	
	/// <summary>
	/// Subscriptions are paired with the removals in OnDisable. A disabled HUD therefore gets no
	/// touch events, and re-enabling it does not add the handlers twice.
	/// </summary>
	void OnEnable() {
		FingerGestures.OnFingerDown += OnFingerDown;
		FingerGestures.OnFingerUp += OnFingerUp;
		FingerGestures.OnFingerMove += OnFingerMove;
	}	
 
	void OnDisable() {
		FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerUp -= OnFingerUp;
		FingerGestures.OnFingerMove -= OnFingerMove;
	}
 
	/// <summary>
	/// Ignored outside play or while the menu is open. The checks run in order (jump column,
	/// joystick half, left, right, shoot), and the first one whose rectangle contains the finger
	/// and whose control is free claims the finger. If the jump column is already owned, the finger
	/// falls through to the later checks.
	/// </summary>
	public void OnFingerDown( int _fingerIndex, Vector2 _fingerPos ) {
		if(Game.GetState() != Game.State.play || showMenu) return;
		
		if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectJumping) && jumpFingerIndex < 0) {
			jumpFingerIndex = _fingerIndex;
			
			// A finger in the dead band between the two hit areas still owns the jump control, so
			// sliding it later can select jump or dribble.
			if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectJumpingJump)) {
				actJumpMode = JumpMode.jump;
			} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectJumpingDribble)) {
				actJumpMode = JumpMode.dribble;
			} else {
				actJumpMode = JumpMode.none;
			}
			
			if(Game.GetPumpkin() != null) {
				Game.GetPumpkin().SetJump(actJumpMode == JumpMode.jump);
				Game.GetPumpkin().SetDribble(actJumpMode == JumpMode.dribble);
			}
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectSteeringRawScaled) && steeringFingerIndex < 0 && Game.GetSteering() == 1) {
			steeringFingerIndex = _fingerIndex;
			SetJoystickPosition(_fingerPos);
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectBtnLeft) && steeringFingerIndex < 0 && Game.GetSteering() == 2) {
			steeringFingerIndex = _fingerIndex;
			acceleration = -1.0f;
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectBtnRight) && steeringFingerIndex < 0 && Game.GetSteering() == 2) {
			steeringFingerIndex = _fingerIndex;
			acceleration = 1.0f;
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectBtnShoot) && shootFingerIndex < 0) {
			shootFingerIndex = _fingerIndex;
			 
			// Shoot fires once per press. Holding does not repeat it, and lifting only frees the
			// index.
			if(Game.GetPumpkin() != null) Game.GetPumpkin().Shoot();
		}
	}
	
	/// <summary>
	/// Sliding the jump finger switches between jump, dribble and none as it moves. In button
	/// steering, sliding the steering finger onto the other button flips direction, and sliding off
	/// both buttons keeps the last value.
	/// </summary>
	public void OnFingerMove(int _fingerIndex, Vector2 _fingerPos) {
		if(Game.GetState() != Game.State.play) return;
		
		if(_fingerIndex == jumpFingerIndex) {
			if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectJumpingJump)) {
				actJumpMode = JumpMode.jump;
			} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectJumpingDribble)) {
				actJumpMode = JumpMode.dribble;
			} else {
				actJumpMode = JumpMode.none;
			}
			
			if(Game.GetPumpkin() != null) {
				Game.GetPumpkin().SetJump(actJumpMode == JumpMode.jump);
				Game.GetPumpkin().SetDribble(actJumpMode == JumpMode.dribble);
			}
		} else if(_fingerIndex == steeringFingerIndex && Game.GetSteering() != 2) {
			// Any steering mode other than 2 follows the finger with the joystick knob.
			SetSteeringPos(_fingerPos);
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectBtnLeft) && steeringFingerIndex == _fingerIndex && Game.GetSteering() == 2) {
			acceleration = -1.0f;
		} else if(Game.IsFingerPosInFontScaledRect(_fingerPos, rectBtnRight) && steeringFingerIndex == _fingerIndex && Game.GetSteering() == 2) {
			acceleration = 1.0f;
		}
	}
	
	/// <summary>
	/// There is no state check here, so lifting a finger always frees its control. Releasing the
	/// steering finger recentres the knob, zeroes acceleration and hides the joystick background.
	/// </summary>
	public void OnFingerUp( int _fingerIndex, Vector2 _fingerPos, float _timeHeldDown ) {
		if(_fingerIndex == jumpFingerIndex) {
			jumpFingerIndex = -1;
			
			actJumpMode = JumpMode.none;
			
			if(Game.GetPumpkin() != null) {
				Game.GetPumpkin().SetJump(false);
				Game.GetPumpkin().SetDribble(false);
			}
		} else if(_fingerIndex == steeringFingerIndex) {
			// steeringStart is the centre from Init, so the knob goes back there. rectJoystickBG
			// stays where the last touch put it, but it is drawn with alpha 0 until the next
			// steering touch.
			actSteeringPos = steeringStart;
			acceleration = 0.0f;
			
			steeringFingerIndex = -1;
			
			fadeCounterJoystickBG = 0.0f;
		} else if(_fingerIndex == shootFingerIndex) {
			shootFingerIndex = -1;
		}
	}
	
	/// <summary>
	/// Draws only in the play and showTrigger states, and the font scale is reset at the end.
	/// </summary>
	void OnGUI() {
		if(Game.GetState() == Game.State.play) {
			StereoView.DrawScene();
			
			if(showMenu) {
				if(counterBgIngameMenu < 1.0f) counterBgIngameMenu = Mathf.Clamp01(counterBgIngameMenu + Time.deltaTime);
				
				Color	origGuiColor = GUI.color;
				GUI.color = new Color(1.0f, 1.0f, 1.0f, counterBgIngameMenu * alphaBgIngameMenu);
				GUI.DrawTexture(Game.screenRect, texBgIngameMenu);
				GUI.color = origGuiColor;
				
				// The group is three buttons tall plus two gaps, and it is centred on the scaled
				// screen. SetFontScale runs first so these rectangles are in scaled units.
				float	groupHeight = 3.0f * styleMenuButton.fixedHeight + 2.0f * offsetButtons.y;
				
				Game.SetFontScale();
				
				GUI.BeginGroup(new Rect((Game.scaledScreenWidth - styleMenuButton.fixedWidth) * 0.5f, (Game.scaledScreenHeight - groupHeight) * 0.5f, styleMenuButton.fixedWidth, groupHeight));
					// Continue hides the menu and unpauses. Restart and Main Menu hide the menu
					// and hand off to Game.
					if(GUI.Button(new Rect(0.0f, 0.0f, styleMenuButton.fixedWidth, styleMenuButton.fixedHeight), LocaManager.GetString("BTN_CONTINUE"), styleMenuButton)) {
						showMenu = false;
						Game.PlayButtonSound();
						Game.paused = false;
					}
					if(GUI.Button(new Rect(0.0f, styleMenuButton.fixedHeight + offsetButtons.y, styleMenuButton.fixedWidth, styleMenuButton.fixedHeight), LocaManager.GetString("BTN_RESTART"), styleMenuButton)) {
						showMenu = false;
						Game.PlayButtonSound();
						Game.RestartSection();
					}
					if(GUI.Button(new Rect(0.0f, (styleMenuButton.fixedHeight + offsetButtons.y) * 2.0f, styleMenuButton.fixedWidth, styleMenuButton.fixedHeight), LocaManager.GetString("BTN_MAINMENU"), styleMenuButton)) {
						showMenu = false;
						Game.PlayButtonSound();
						Game.SetNextState(Game.State.mainMenu);
					}
				GUI.EndGroup();
			} else {
				// While the menu is closed, the overlay fades back out.
				if(counterBgIngameMenu > 0.0f) counterBgIngameMenu = Mathf.Clamp01(counterBgIngameMenu - Time.deltaTime);
				
				Game.SetFontScale();
				
				if(showHUD) {
					GUI.DrawTexture(rectHealthBarBG, texHealthBg);
					
					// The health background is drawn before this check, so it shows even without a
					// player object. Everything after it needs the player object.
					if(Game.instance == null || Game.GetPumpkin() == null) return;
					
					// Bar width is sizeBars.x scaled by health over healthMax. For example, 30 of
					// 60 with sizeBars.x of 200 gives 100.
					GUI.DrawTexture(new Rect(rectHealthBarBG.x + offsetBars.x, rectHealthBarBG.y + offsetBars.y, sizeBars.x * (Game.GetPumpkin().health / Game.GetPumpkin().healthMax), texHealthBar.height), texHealthBar, ScaleMode.StretchToFill, true);
					
					GUI.DrawTexture(rectEnergyBarBG, texEnergyBg);
					float	relWidth = sizeBars.x * (Game.GetPumpkin().energy / Game.GetPumpkin().energyMax);
					// The energy bar is right-aligned and shrinks toward the right. With a
					// background at x 600 and width 250, offset 20, size 200 and relWidth 50, x is
					// 600 + 250 - 20 - 200 + 150 = 780, so the bar ends at 830, which is 20 inside
					// the right edge.
					GUI.DrawTexture(new Rect(rectEnergyBarBG.x + rectEnergyBarBG.width - offsetBars.x - sizeBars.x + (sizeBars.x - relWidth), rectEnergyBarBG.y + offsetBars.y, relWidth, texEnergyBar.height), texEnergyBar, ScaleMode.StretchToFill, true);
					
					GUI.DrawTexture(rectIconHealth, iconHealth);
					GUI.DrawTexture(rectIconPower, iconPower);
					
					// Counters appear only when the section has that powerup type and the player
					// is not at a door. The diamond total adds held diamonds to those already
					// collected.
					if(Game.GetNumPowerups(Powerup.Type.DIAMOND) > 0 && !Game.GetPumpkin().IsAtDoor()) {
						DrawDiamonds(Game.GetPumpkin().diamonds + Game.GetNumPowerupsCollected(Powerup.Type.DIAMOND), Game.GetNumPowerups(Powerup.Type.DIAMOND));
					}

					if(Game.GetNumPowerups(Powerup.Type.KEY) > 0 && !Game.GetPumpkin().IsAtDoor()) {
						GUI.DrawTexture(rectIconKeys, iconKeys);
						GUI.Label(rectCounterKeys, Game.GetPumpkin().keys.ToString() + "/" + Game.GetNumPowerups(Powerup.Type.KEY).ToString(), styleCounter);
					}
					
					// Shows the time left as target time minus play time, floored to whole
					// seconds.
					DrawTime(Mathf.FloorToInt(Game.GetSectionData().targetTime - Game.GetActPlayTime()));
					
					GUI.Label(rectLevelName, Game.GetLevelData().levelName, styleLevelName);
					
					if(GUI.Button(rectBtnMenu, string.Empty, styleButtonMenu)) {
						OnShowMenu();
					}
				}
				
				// The overlay is still drawn while the menu is closed so its fade-out shows over
				// the HUD.
				Color	origGuiColor = GUI.color;
				GUI.color = new Color(1.0f, 1.0f, 1.0f, counterBgIngameMenu * alphaBgIngameMenu);
				GUI.DrawTexture(Game.screenRect, texBgIngameMenu);
				GUI.color = origGuiColor;
				
				if(showButtons) {
					GUI.DrawTexture(rectBtnJump, (actJumpMode == JumpMode.jump) ? texBtnJumpH : texBtnJump);
					GUI.DrawTexture(rectBtnDribble, (actJumpMode == JumpMode.dribble) ? texBtnDribbleH : texBtnDribble);
					// The shoot button lights up while a finger holds it.
					GUI.DrawTexture(rectBtnShoot, (shootFingerIndex >= 0 || jumpPressed) ? usedTexBtnShootH : usedTexBtnShoot);
					
					if(Game.GetSteering() == 1) {
						// The background alpha follows the fade counter. The knob is drawn fully
						// opaque while held and at alphaJoystickInactive otherwise.
						GUI.color = new Color(1.0f, 1.0f, 1.0f, fadeCounterJoystickBG);
						
						GUI.DrawTexture(rectJoystickBG, texJoystickBG);
						
						if(steeringFingerIndex >= 0) {
							GUI.color = origGuiColor;
							GUI.DrawTexture(new Rect(actSteeringPos.x - 0.5f * texJoystick.width, actSteeringPos.y - 0.5f * texJoystick.height, texJoystick.width, texJoystick.height), texJoystick);
						} else {
							GUI.color = new Color(1.0f, 1.0f, 1.0f, alphaJoystickInactive);
							GUI.DrawTexture(new Rect(actSteeringPos.x - 0.5f * texJoystick.width, actSteeringPos.y - 0.5f * texJoystick.height, texJoystick.width, texJoystick.height), texJoystick);
							GUI.color = origGuiColor;
						}
					} else if(Game.GetSteering() == 2) {
						// Only the ±1 that button steering sets passes the 0.5 threshold for a
						// highlight.
						GUI.DrawTexture(rectBtnLeft, (acceleration < -0.5f) ? texBtnLeftH : texBtnLeft);
						GUI.DrawTexture(rectBtnRight, (acceleration > 0.5f) ? texBtnRightH : texBtnRight);
					}
				}
			}
		} else if(Game.GetState() == Game.State.showTrigger) {
			StereoView.DrawScene();
			
			// During showTrigger, only the level name is drawn over the scene.
			Game.SetFontScale();
			
			GUI.Label(rectLevelName, Game.GetLevelData().levelName, styleLevelName);
		}
		
		Game.ResetFontScale();
	}
	
	/// <summary>
	/// Converts the finger position to scaled units, flipping y against Game.screenHeight. It
	/// clamps x inside rectSteering inset by tolDir and y within steeringToleranceY of the centre.
	/// With defaults and a width of 200 at x 100, tolDir is 20, so x stays between 120 and 280.
	/// </summary>
	private void SetSteeringPos(Vector2 _fingerPos) {
		float	tolDir = (1.0f - maxAcceleration) * 0.5f * rectSteering.width;
		actSteeringPos = new Vector2(Mathf.Clamp(_fingerPos.x / Game.fontScaleFactor, rectSteering.x + tolDir, rectSteering.x + rectSteering.width - tolDir),
									Mathf.Clamp((Game.screenHeight - _fingerPos.y) / Game.fontScaleFactor, rectSteering.y + rectSteering.height * 0.5f - steeringToleranceY, rectSteering.y + rectSteering.height * 0.5f + steeringToleranceY));

		float	relPos = (actSteeringPos.x - rectSteering.x) / rectSteering.width;
		
		if(relPos < 0.0f) {
			acceleration = -1.0f;
		} else if(relPos > 1.0f) {
			acceleration = 1.0f;
		} else {
			// aVal maps the knob to -1..1 across the rectangle. Continuing the example, a finger
			// at x 230 gives relPos 0.65 and aVal 0.3. That gives (0.3 - 0.2) / 0.6 ≈ 0.167 toward
			// the right, and the dead zone is |aVal| below 0.2, which is x 180 to 220.
			float	aVal = relPos * 2.0f - 1.0f;
			
			if(Mathf.Abs(aVal) < minAcceleration) {
				acceleration = 0.0f;
			} else {
				if(aVal < -maxAcceleration) {
					acceleration = -1.0f;
				} else if(aVal > maxAcceleration) {
					acceleration = 1.0f;
				} else {
					// The last factor only restores the sign. At the clamp limit x 280, aVal is
					// 0.8, which is not above max, so this gives exactly 1.
					acceleration = (Mathf.Abs(aVal) - minAcceleration) / (maxAcceleration - minAcceleration) * (aVal / Mathf.Abs(aVal));
				}
			}
		}
	}
	
	public void DrawDiamonds(int _num, int _numMax) {
		GUI.DrawTexture(rectIconDiamonds, iconDiamonds);
		// The label reads collected/total, for example "3/10".
		GUI.Label(rectCounterDiamonds, _num.ToString() + "/" + _numMax.ToString(), styleCounter);
	}
	
	/// <summary>
	/// Splits the seconds into hours, minutes and seconds, each padded to two digits. For example,
	/// 3725 gives 1 hour, a remainder of 125, 2 minutes and 5 seconds, which shows as "01:02:05".
	/// Zero or negative values show "00:00:00".
	/// </summary>
	public void DrawTime(int _time) {
		if(_time > 0) {
			int		hours = Mathf.FloorToInt(_time / 3600);
			_time -= hours * 3600;
			int		minutes = Mathf.FloorToInt(_time / 60);
			int		seconds = _time - minutes * 60;

			sTime = (hours > 9 ? string.Empty : "0") + hours.ToString();
			sTime += (minutes > 9 ? ":" : ":0") + minutes.ToString();
			sTime += (seconds > 9 ? ":" : ":0") + seconds.ToString();
			
			GUI.Label(rectLevelTime, sTime, styleLevelTime);
		} else {
			GUI.Label(rectLevelTime, "00:00:00", styleLevelTime);
		}
	}
	
	/// <summary>
	/// Toggles the menu and sets the game pause to match. It recentres the knob on the current
	/// rectSteering, zeroes acceleration, frees the steering and shoot fingers, and clears jump and
	/// dribble on the player.
	/// </summary>
	public void OnShowMenu() {
		showMenu = !showMenu;
		Game.paused = showMenu;
		
		actSteeringPos = new Vector2(rectSteering.x + 0.5f * rectSteering.width, rectSteering.y + 0.5f * rectSteering.height);
		acceleration = 0.0f;
		
		steeringFingerIndex = -1;
		actJumpMode = JumpMode.none;
		
		Game.GetPumpkin().SetJump(false);
		Game.GetPumpkin().SetDribble(false);
		
		shootFingerIndex = -1;
	}
	
	/// <summary>
	/// Places the joystick under the first steering touch. Clamping in unscaled pixels keeps the
	/// whole background inside the steering half, with y flipped, before dividing by
	/// fontScaleFactor. SetSteeringPos then reads the same finger at the new centre, where aVal is
	/// about 0, so acceleration starts at 0.
	/// </summary>
	public void SetJoystickPosition(Vector2 _pos) {
		actSteeringPos = new Vector2(Mathf.Clamp(_pos.x, rectSteeringRaw.x + texJoystickBG.width * 0.5f, rectSteeringRaw.xMax - texJoystickBG.width * 0.5f),
									Mathf.Clamp(Game.screenHeight - _pos.y, rectSteeringRaw.y + texJoystickBG.height * 0.5f, rectSteeringRaw.yMax - texJoystickBG.height * 0.5f));
		actSteeringPos /= Game.fontScaleFactor;
		
		rectSteering = new Rect(actSteeringPos.x - 0.5f * texJoystickBG.width, actSteeringPos.y - 0.5f * texJoystickBG.height, texJoystickBG.width, texJoystickBG.height);
		rectJoystickBG = new Rect(actSteeringPos.x - 0.5f * texJoystickBG.width, actSteeringPos.y - 0.5f * texJoystickBG.height, texJoystickBG.width, texJoystickBG.height);
		
		SetSteeringPos(_pos);
	}
}
