/*
 * Registers the scene builders by index, 0 for the menu and 1 to 3 for the levels, and builds
 * those scenes from code. The menu creates the persistent global object, with game, HUD, intro,
 * menu, camera and pumpkin prefab, only when none exists yet. Levels start from NewLevel and add
 * walls, pickups and triggers through Platform, Pickup and NewTrigger, each of which gives its
 * object a rectangular collision box and a Renderer. FillAll runs Art.Fill on every MonoBehaviour
 * under a root so that empty texture, sound and style fields get values.
 */
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		// Each scene index is one higher than the id its level passes to NewLevel; index 3 is
		// built by Level2.Build.
		Host.RegisterScene(0, Menu);
		Host.RegisterScene(1, Level0);
		Host.RegisterScene(2, Level1);
		Host.RegisterScene(3, Level2.Build);
	}

	static void Menu()
	{
		// global is built only once; a later menu load finds it by name and reuses it.
		if(GameObject.Find("global") == null) {
			Persistent();
		}
		GameObject bg = new GameObject("MenuBackground");
		LevelData data = bg.AddComponent<LevelData>();
		// menuBG marks this LevelData as the menu, which Start.Status prints as level menu.
		data.menuBG = true;
		data.bgSound = Art.Sound("bgMenu");
		Art.Make("MenuCamPosition", bg.transform, new Vector3(0.0f, 2.0f, -10.0f));
		Art.Make("start1", bg.transform, new Vector3(-8.0f, 0.0f, 0.0f));
		Art.Make("target1", bg.transform, new Vector3(8.0f, 0.0f, 0.0f));
		Art.Make("start2", bg.transform, new Vector3(-8.0f, 1.0f, 2.0f));
		Art.Make("target2", bg.transform, new Vector3(8.0f, 1.0f, 2.0f));
	}

	static void Persistent()
	{
		GameObject global = new GameObject("global");
		Game game = global.AddComponent<Game>();
		global.AddComponent<CollisionResolver>();
		HUD hud = global.AddComponent<HUD>();
		Intro intro = global.AddComponent<Intro>();
		global.AddComponent<AudioSource>();
		global.AddComponent<FingerGestures>();
		Art.Make("AtmoPlayer", global.transform, Vector3.zero).AddComponent<AtmoPlayer>();
		GameObject menu = Art.Make("Menu", global.transform, Vector3.zero);
		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		menu.AddComponent<SectionStatistics>();
		global.AddComponent<ScreenOverlay>().texture = Art.Tex("black");

		// The camera is a separate root object, so FillAll(global) at the end does not reach Cam
		// or HUDFPS.
		GameObject camera = new GameObject("MainCamera");
		camera.AddComponent<Camera>().fieldOfView = 60.0f;
		Cam cam = camera.AddComponent<Cam>();
		camera.AddComponent<HUDFPS>();
		cam.zoomSpeed = 5.0f;
		cam.moveSpeedMin = 2.0f;
		cam.moveSpeedMax = 10.0f;
		cam.distances = new float[] { -12.0f, -14.0f, -10.0f };
		cam.distanceLevelExit = -6.0f;
		cam.rectMinSpeed = new Vector2(0.1f, 0.1f);
		cam.rectMaxSpeed = new Vector2(0.5f, 0.5f);
		cam.pumpkinOffset = new Vector3(0.0f, 1.0f, 0.0f);

		// PumpkinPrefab fills its own prefab before returning it.
		game.prefabPumpkin = PumpkinPrefab();
		game.prefabsParticleEffect = new GameObject[0];
		game.savegameName = "savegame";
		game.savegameKey = "castle-savegame-key";
		game.fontScale = new float[] { 1.0f, 1.0f, 1.0f };
		game.gravity = -20.0f;
		game.urlGoogle = "market://details?id=com.example.castle";

		hud.screenBorder = new Vector2(10.0f, 10.0f);
		hud.offsetButtons = new Vector2(0.0f, 20.0f);
		hud.offsetJumpButtons = new Vector2(10.0f, 10.0f);
		hud.offsetSteeringButtons = new Vector2(10.0f, 0.0f);
		hud.sizeBars = new Vector2(56.0f, 8.0f);
		hud.offsetBars = new Vector2(4.0f, 28.0f);
		hud.offsetBarsBG = new Vector2(70.0f, 0.0f);
		hud.alphaBgIngameMenu = 0.7f;

		intro.pic = new Texture2D[] { Art.Tex("intro1"), Art.Tex("intro2"), Art.Tex("intro3") };
		intro.offsetButton = new Vector2(20.0f, 20.0f);
		intro.switchTime = 0.5f;

		mainMenu.levelButtons.Add(Section(0, "SECTION_1", -1));
		mainMenu.levelButtons.Add(Section(2, "SECTION_2", 0));
		BonusItem candle = new BonusItem();
		candle.id = "item_candle";
		candle.points = 2000;
		// The candle's id equals the id of Level0's Item pickup.
		mainMenu.levelButtons[0].bonusItems = new BonusItem[] { candle };
		// Link buttons get 100×80 styles straight from Art.Style, not from StyleSize.
		mainMenu.linkButtons.Add(Link("btnLink", LinkButtonTarget.link, "http://www.example.com/castle"));
		mainMenu.linkButtons.Add(Link("btnOptions", LinkButtonTarget.options, ""));
		mainMenu.linkButtons.Add(Link("btnRateMyApp", LinkButtonTarget.rateMyApp, ""));
		mainMenu.offsetLevelButtons = new Vector2(20.0f, 20.0f);
		mainMenu.offsetLinkButtons = new Vector2(20.0f, 20.0f);
		mainMenu.offsetLogo = new Vector2(0.0f, 10.0f);
		mainMenu.offsetFrameHighscore = new Vector2(0.0f, 10.0f);
		mainMenu.offsetButtonPlay = new Vector2(0.0f, 510.0f);
		mainMenu.offsetSelectionMarker = new Vector2(-10.0f, -10.0f);
		mainMenu.offsetOptionsButtonSteering = new Vector2(0.0f, 60.0f);
		mainMenu.offsetBtnSwitchOnline = new Vector2(420.0f, 10.0f);
		mainMenu.offsetHighscoreHighlight = new Vector2(-5.0f, 0.0f);
		mainMenu.offsetHighscores = new Vector2(10.0f, 5.0f);
		mainMenu.numVisibleHighscores = 10.0f;
		mainMenu.entityWaitTimeMin = 1.0f;
		mainMenu.entityWaitTimeMax = 3.0f;
		MenuEntitys figure = new MenuEntitys();
		// The figure prefab carries one walk clip of length 8, named like its animation field.
		figure.prefab = Host.CreatePrefab("Figure");
		figure.prefab.AddComponent<Renderer>();
		figure.prefab.AddComponent<Animation>().AddClip(Art.Clip("walk", 8.0f), "walk");
		figure.speed = 2.0f;
		figure.animation = "walk";
		mainMenu.entitys.Add(figure);

		// Runs last, so every MonoBehaviour under global, including inactive ones and those on the
		// Menu child, is filled after all have been added. Values set above are kept because Fill
		// only fills empty fields.
		FillAll(global);
	}

	/// <summary>
	/// The textures take _langID as a suffix, e.g. iconSECTION_1 and completedSECTION_1; bonus
	/// items start empty, and the caller may replace them.
	/// </summary>
	static LevelButton Section(int _levelToStart, string _langID, int _sectionToUnlock)
	{
		LevelButton button = new LevelButton();
		button.levelToStart = _levelToStart;
		button.langID = _langID;
		button.sectionToUnlock = _sectionToUnlock;
		button.icon = Art.Tex("icon" + _langID);
		button.picCompleted = Art.Tex("completed" + _langID);
		button.bonusItems = new BonusItem[0];
		button.targetTime = 600.0f;
		return button;
	}

	static LinkButton Link(string _style, LinkButtonTarget _target, string _link)
	{
		LinkButton button = new LinkButton();
		button.style = Art.Style(_style, 100.0f, 80.0f);
		button.target = _target;
		button.link = _link;
		return button;
	}

	/// <summary>
	/// Builds the player prefab: a dynamic circle collider, audio, animations, a Pumpkin component
	/// with renderer parts and particle players, one standard shot, and its movement tuning.
	/// </summary>
	static GameObject PumpkinPrefab()
	{
		GameObject prefab = Host.CreatePrefab("Pumpkin");
		CollisionObject collision = prefab.AddComponent<CollisionObject>();
		collision.objectType = CollisionObject.ObjectType.PLAYER;
		collision.collisionType = CollisionShape.CollisionType.DYNAMIC;
		collision.shapeType = CollisionShape.ShapeType.CIRCLE;
		collision.size = new Vector2(0.5f, 0.5f);
		prefab.AddComponent<AudioSource>();
		Animation animation = prefab.AddComponent<Animation>();
		AnimationQueue queue = prefab.AddComponent<AnimationQueue>();
		string[] clips = { "idle", "fall", "jump", "fly", "attack" };
		float[] lengths = { 1.0f, 1.0f, 0.2f, 1.0f, 0.3f };
		// clips and lengths are paired by index, so jump lasts 0.2, and both arrays must keep the
		// same length. Each clip goes to the Animation and, as a one-instance set, to the
		// AnimationQueue, with skipable left as constructed.
		for(int i = 0; i < clips.Length; i++) {
			animation.AddClip(Art.Clip(clips[i], lengths[i]), clips[i]);
			AnimationInstance instance = new AnimationInstance();
			instance.animName = clips[i];
			instance.weight = 1;
			queue.anims.Add(new AnimationSet(clips[i], new AnimationInstance[] { instance }));
		}
		Pumpkin pumpkin = prefab.AddComponent<Pumpkin>();
		Art.Make("speedline", prefab.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		pumpkin.modelParts = new GameObject[] { Part(prefab, "body"), Part(prefab, "stem"), Part(prefab, "eyes"), Part(prefab, "mouth") };
		// Each particle slot is a child holding a ParticleEmitter and a CombinedParticlePlayer,
		// both made by Particles.
		pumpkin.particlesFlameDeath = Particles(prefab, "particlesFlameDeath");
		pumpkin.particlesExplodeDeath = Particles(prefab, "particlesExplodeDeath");
		pumpkin.particlesBleedingDeath = Particles(prefab, "particlesBleedingDeath");
		pumpkin.particlesHit = Particles(prefab, "particlesHit");

		ShotData shot = new ShotData();
		shot.type = Shot.Type.standard;
		// The shot prefab gets its own dynamic circle collider, smaller than the pumpkin's.
		shot.prefab = Host.CreatePrefab("Shot");
		CollisionObject shotCollision = shot.prefab.AddComponent<CollisionObject>();
		shotCollision.objectType = CollisionObject.ObjectType.SHOT_PLAYER;
		shotCollision.collisionType = CollisionShape.CollisionType.DYNAMIC;
		shotCollision.shapeType = CollisionShape.ShapeType.CIRCLE;
		shotCollision.size = new Vector2(0.25f, 0.25f);
		shot.prefab.AddComponent<Renderer>();
		Shot shotScript = shot.prefab.AddComponent<Shot>();
		shotScript.speed = 10.0f;
		shotScript.lifeTime = 2.0f;
		shot.sound = Art.Sound("sndShot");
		shot.costs = 10.0f;
		shot.delay = 0.2f;
		pumpkin.shots = new ShotData[] { shot };

		pumpkin.gravity = -20.0f;
		pumpkin.speedMax = 10.0f;
		// jumpSpeed, jumpSpeedHmin, jumpSpeedH and groundTime have three entries each;
		// powerBounceGravityFactor has two.
		pumpkin.jumpSpeed = new float[] { 8.0f, 12.0f, 5.0f };
		pumpkin.jumpSpeedHmin = new float[] { 2.0f, 2.0f, 2.0f };
		pumpkin.jumpSpeedH = new float[] { 4.0f, 5.0f, 3.0f };
		pumpkin.saltoSpeed = 1.5f;
		pumpkin.rotationSpeed = 4.0f;
		pumpkin.maxRotation = 60.0f;
		pumpkin.groundTime = new float[] { 0.05f, 0.05f, 0.05f };
		pumpkin.powerBounceGravityFactor = new float[] { 0.7f, 1.5f };
		pumpkin.minAccelerationForJump = 0.1f;
		pumpkin.maxAccelerationForJump = 0.5f;
		pumpkin.healthStart = 100;
		pumpkin.healthMax = 100;
		pumpkin.energyStart = 50.0f;
		pumpkin.energyMax = 100.0f;
		pumpkin.deathRestartTime = 2.0f;
		pumpkin.sndJump = new AudioClip[] { Art.Sound("sndJump0"), Art.Sound("sndJump1"), Art.Sound("sndJump2") };
		// Filled after all components exist, so the remaining empty asset fields of the Pumpkin
		// and of its children get values.
		FillAll(prefab);
		return prefab;
	}

	/// <summary>
	/// Public because Level2 also builds its model pieces with it; the part sits at the parent's
	/// origin.
	/// </summary>
	public static GameObject Part(GameObject _parent, string _name)
	{
		GameObject part = Art.Make(_name, _parent.transform, Vector3.zero);
		part.AddComponent<Renderer>();
		return part;
	}

	static CombinedParticlePlayer Particles(GameObject _parent, string _name)
	{
		GameObject go = Art.Make(_name, _parent.transform, Vector3.zero);
		go.AddComponent<ParticleEmitter>();
		return go.AddComponent<CombinedParticlePlayer>();
	}

	/// <summary>
	/// Ids up to 9 are padded with one zero: 2 gives Level_02, 12 gives Level_12, and a negative id
	/// such as -1 gives Level_0-1.
	/// </summary>
	public static GameObject NewLevel(int _id, string _bgSound)
	{
		GameObject level = new GameObject("Level_" + (_id <= 9 ? "0" : string.Empty) + _id.ToString());
		LevelData data = level.AddComponent<LevelData>();
		data.id = _id;
		data.death = -10.0f;
		data.bgSound = Art.Sound(_bgSound);
		Art.Make("StartPosition", level.transform, new Vector3(0.0f, 2.0f, 0.0f));
		return level;
	}

	public static GameObject Platform(GameObject _level, string _name, Vector3 _position, float _width, float _height)
	{
		GameObject go = Art.Make(_name, _level.transform, _position);
		Shape(go, CollisionObject.ObjectType.WALL, CollisionShape.CollisionType.STATIC, new Vector2(_width, _height));
		return go;
	}

	/// <summary>
	/// Unlike Level2.Shape, this takes the collision type as a parameter and also adds a Renderer
	/// to the object.
	/// </summary>
	static CollisionObject Shape(GameObject _go, CollisionObject.ObjectType _type, CollisionShape.CollisionType _collision, Vector2 _size)
	{
		CollisionObject shape = _go.AddComponent<CollisionObject>();
		shape.objectType = _type;
		shape.collisionType = _collision;
		shape.shapeType = CollisionShape.ShapeType.RECT;
		shape.size = _size;
		_go.AddComponent<Renderer>();
		return shape;
	}

	static void Level0()
	{
		GameObject level = NewLevel(0, "bgLevel0");
		Platform(level, "Floor", new Vector3(11.5f, 0.0f, 0.0f), 37.0f, 1.0f);
		Platform(level, "WallLeft", new Vector3(-10.0f, 3.0f, 0.0f), 1.0f, 6.0f);
		Platform(level, "WallRight", new Vector3(30.0f, 3.0f, 0.0f), 1.0f, 6.0f);
		Platform(level, "Ledge", new Vector3(16.0f, 4.0f, 0.0f), 4.0f, 0.5f);
		// Pickups sit at y 1.5, two units apart from x 3 to x 11; the Mirror sits at x -3 with
		// amount 3.
		Pickup(level, "Diamond", Powerup.Type.DIAMOND, 0.0f, new Vector3(3.0f, 1.5f, 0.0f));
		Pickup(level, "Key", Powerup.Type.KEY, 0.0f, new Vector3(5.0f, 1.5f, 0.0f));
		Pickup(level, "Energy", Powerup.Type.ENERGY, 25.0f, new Vector3(7.0f, 1.5f, 0.0f));
		Pickup(level, "Health", Powerup.Type.HEALTH, 25.0f, new Vector3(9.0f, 1.5f, 0.0f));
		Pickup(level, "Item", Powerup.Type.ITEM, 0.0f, new Vector3(11.0f, 1.5f, 0.0f)).id = "item_candle";
		Pickup(level, "Mirror", Powerup.Type.MIRROR, 3.0f, new Vector3(-3.0f, 1.5f, 0.0f));
		// These spikes use Art.Make and Shape directly, so they are a static 1×1 box with no
		// AudioSource.
		GameObject spikes = Art.Make("Spikes", level.transform, new Vector3(-6.0f, 1.0f, 0.0f));
		Shape(spikes, CollisionObject.ObjectType.SPIKES, CollisionShape.CollisionType.STATIC, new Vector2(1.0f, 1.0f));
		spikes.AddComponent<ISpikes>().deathPosition = new Vector3(0.0f, 0.6f, 0.0f);
		// triggerTarget FromLevel0 is the name of the marker that Level1 places at (2, 2, 0).
		Trigger exit = NewTrigger(level, "Exit", Trigger.Type.exit, new Vector3(20.0f, 1.5f, 0.0f));
		exit.triggerTargetLevel = 1;
		exit.triggerTarget = "FromLevel0";
		// Level0 and Level1 fill once at the end; Level2 instead fills each component as Add
		// attaches it.
		FillAll(level);
	}

	static void Level1()
	{
		GameObject level = NewLevel(1, "bgLevel1");
		Art.Make("FromLevel0", level.transform, new Vector3(2.0f, 2.0f, 0.0f));
		Platform(level, "Floor", new Vector3(10.0f, 0.0f, 0.0f), 40.0f, 1.0f);
		Platform(level, "WallLeft", new Vector3(-10.0f, 3.0f, 0.0f), 1.0f, 6.0f);
		Platform(level, "WallRight", new Vector3(30.0f, 3.0f, 0.0f), 1.0f, 6.0f);
		Trigger lever = NewTrigger(level, "Lever", Trigger.Type.trigger, new Vector3(6.0f, 1.5f, 0.0f));
		// The lever's target is the name of the gate object built just below.
		lever.triggerTarget = "Gate";
		lever.moveCamToTarget = true;
		lever.targetCamDistance = -8.0f;
		GameObject gate = Art.Make("Gate", level.transform, new Vector3(10.0f, 3.0f, 0.0f));
		Shape(gate, CollisionObject.ObjectType.WALL, CollisionShape.CollisionType.FIXED, new Vector2(1.0f, 5.0f));
		TriggerTarget target = gate.AddComponent<TriggerTarget>();
		target.type = TriggerTarget.Type.hide;
		target.triggerID = "gate_open";
		// The goal is at x 16, past the gate at x 10.
		NewTrigger(level, "Goal", Trigger.Type.goal, new Vector3(16.0f, 1.5f, 0.0f));
		FillAll(level);
	}

	static Powerup Pickup(GameObject _level, string _name, Powerup.Type _type, float _amount, Vector3 _position)
	{
		GameObject go = Art.Make(_name, _level.transform, _position);
		Shape(go, CollisionObject.ObjectType.POWERUP, CollisionShape.CollisionType.FIXED, new Vector2(0.6f, 0.6f));
		Powerup powerup = go.AddComponent<Powerup>();
		powerup.type = _type;
		powerup.amount = _amount;
		return powerup;
	}

	static Trigger NewTrigger(GameObject _level, string _name, Trigger.Type _type, Vector3 _position)
	{
		GameObject go = Art.Make(_name, _level.transform, _position);
		Shape(go, CollisionObject.ObjectType.TRIGGER, CollisionShape.CollisionType.FIXED, new Vector2(1.0f, 2.0f));
		Trigger trigger = go.AddComponent<Trigger>();
		trigger.type = _type;
		return trigger;
	}

	static void FillAll(GameObject _root)
	{
		// The true argument includes inactive children, and the root's own components are part of
		// the result.
		foreach(Component component in _root.GetComponentsInChildren(typeof(MonoBehaviour), true)) {
			Art.Fill(component);
		}
	}
}
