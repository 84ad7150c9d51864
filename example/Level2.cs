/*
 * Builds the level with id 2 entirely in code: a walled floor plus one of each trap, enemy,
 * bouncer, moving platform and the goal, set left to right from x 8 to x 136 under the level
 * object. The axe, puff and bat prefabs live in static fields; they are made on the first Build
 * and reused by later ones. Element and Shape add a fixed rectangular collision box. Add attaches
 * a component together with an AudioSource and runs Art.Fill on it. Clips and Queue turn strings
 * of name–length pairs into animation clips and queue entries.
 */
using System.Globalization;
using UnityEngine;

public static class Level2
{
	public static void Build()
	{
		// NewLevel names this object Level_02 and adds a StartPosition marker at (0, 2, 0).
		GameObject level = Scenes.NewLevel(2, "bgLevel2");
		// If size is the full extent, the floor centred at x 70 with width 150 covers x -5 to 145,
		// and the walls centred at -4.5 and 144.5 with width 1 fill its two outermost units.
		Scenes.Platform(level, "floor", new Vector3(70.0f, -0.5f, 0.0f), 150.0f, 1.0f);
		Scenes.Platform(level, "wallLeft", new Vector3(-4.5f, 5.0f, 0.0f), 1.0f, 12.0f);
		Scenes.Platform(level, "wallRight", new Vector3(144.5f, 5.0f, 0.0f), 1.0f, 12.0f);
		Scenes.Platform(level, "ledgeFerry", new Vector3(122.0f, 4.0f, 0.0f), 3.0f, 0.5f);
		Transform root = level.transform;
		// Prefabs must exist before the Hangman, Skeleton, Ghost, flyers and spawner below read
		// axe, puff and bat.
		if(puff == null) {
			Prefabs();
		}

		GameObject flame = Element(root, "Flame", new Vector3(8.0f, 0.75f, 0.0f), CollisionObject.ObjectType.FLAME, new Vector2(0.8f, 1.5f));
		Flame cFlame = Add<Flame>(flame);
		cFlame.timeHide = 1.5f; cFlame.timeGrow = 0.5f; cFlame.timeStay = 1.5f; cFlame.timeShrink = 0.5f; cFlame.dps = 60.0f;
		Scenes.Part(flame, "modell");
		cFlame.flames = new ParticleEmitter[] { Art.Make("fire", flame.transform, Vector3.zero).AddComponent<ParticleEmitter>() };
		GameObject glow = Art.Make("projector", flame.transform, new Vector3(0.0f, 0.0f, -1.0f));
		glow.AddComponent<Projector>().material = new Material("flameGlow");
		cFlame.projector = glow.AddComponent<FlameProjector>();
		cFlame.projector.color = new Color(1.0f, 0.5f, 0.1f, 1.0f);

		GameObject spikes = Element(root, "Spikes", new Vector3(14.0f, 0.25f, 0.0f), CollisionObject.ObjectType.SPIKES, new Vector2(1.5f, 0.5f));
		// Element always sets FIXED; these spikes are switched to STATIC afterwards.
		spikes.GetComponent<CollisionObject>().collisionType = CollisionShape.CollisionType.STATIC;
		Add<ISpikes>(spikes).deathPosition = new Vector3(0.0f, 0.6f, 0.0f);
		Scenes.Part(spikes, "model");

		GameObject spikeTrap = Element(root, "SpikeTrap", new Vector3(20.0f, 0.25f, 0.0f), CollisionObject.ObjectType.SPIKES, new Vector2(1.5f, 0.5f));
		// Clips makes idleup the default clip because it comes first in the string.
		Clips(Scenes.Part(spikeTrap, "model"), "idleup 1 idledown 1 up 0.3 down 0.3");
		SpikeTrap cSpikeTrap = Add<SpikeTrap>(spikeTrap);
		// The SpikeTrap component is also the collision callback of its own CollisionObject.
		spikeTrap.GetComponent<CollisionObject>().callback = cSpikeTrap;
		cSpikeTrap.timeStay = 1.5f; cSpikeTrap.timeHide = 1.5f; cSpikeTrap.deathPosition = new Vector3(0.0f, 0.6f, 0.0f);

		// Trap raises the centre by half the height, here 0.25, which matches the hand-placed
		// spikes at y 0.25.
		TriggerTrap trapSpikes = Trap(root, "TriggerTrapSpikes", 26.0f, TriggerTrap.TrapType.spikes, new Vector2(1.5f, 0.5f), "idledown 1 up 0.3 idleup 1 down 0.3");
		// The trap area is taller than the 1.5×0.5 collision box passed above, and its centre sits
		// 0.35 higher.
		trapSpikes.sizeTrap = new Vector2(1.5f, 1.0f); trapSpikes.centerTrap = new Vector2(0.0f, 0.35f);
		trapSpikes.dps = 30.0f; trapSpikes.OneHitDamage = true; trapSpikes.damageTime = 0.5f; trapSpikes.cooldown = 1.0f; trapSpikes.delay = 0.3f;
		TriggerTrap maiden = Trap(root, "IronMaiden", 32.0f, TriggerTrap.TrapType.ironMaiden, new Vector2(1.2f, 2.0f), "idle_opened 1 close 0.4 open 0.6");
		maiden.sizeTrap = new Vector2(1.2f, 2.0f); maiden.damageTime = 0.5f; maiden.cooldown = 2.0f; maiden.delay = 0.5f;

		GameObject fall = Element(root, "GuillotineFall", new Vector3(38.0f, 5.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(1.0f, 0.5f));
		Guillotine cFall = Blade(fall, new Vector3(0.0f, -0.3f, 0.0f));
		// The ground child sits 5 below the pivot at y 5, so it lies at world y 0.
		cFall.ground = Art.Make("ground", fall.transform, new Vector3(0.0f, -5.0f, 0.0f)).transform;
		cFall.speed = 2.0f; cFall.gravitation = 30.0f; cFall.timeWaitTop = 2.0f; cFall.timeWaitBottom = 1.0f;
		GameObject pendulum = Element(root, "GuillotinePendular", new Vector3(44.0f, 5.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(1.0f, 0.5f));
		// The collision centre is moved down 3.5, the same offset given to the blade on the next
		// line.
		pendulum.GetComponent<CollisionObject>().center = new Vector2(0.0f, -3.5f);
		Guillotine cPendulum = Blade(pendulum, new Vector3(0.0f, -3.5f, 0.0f));
		cPendulum.type = Guillotine.GuillotineType.pendular; cPendulum.speed = 0.5f; cPendulum.maxPendularAngle = 45.0f;

		GameObject knight = Element(root, "Knight", new Vector3(50.0f, 1.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(1.0f, 2.0f));
		// A child named target at local x 4, which is world x 54.
		Art.Make("target", knight.transform, new Vector3(4.0f, 0.0f, 0.0f));
		Knight cKnight = Add<Knight>(knight);
		cKnight.speed = 1.5f; cKnight.rotationTime = 0.5f; cKnight.damageOneTime = 5.0f;
		// In this queue hit and getup are not skipable; run, turn and stunned are.
		cKnight.knight = Queue(Scenes.Part(knight, "model"), "run 0.8 turn 0.5 hit 0.5 stunned 1 getup 1").transform;
		// Two ENEMY_WEAPON boxes become children of the knight, each credited to cKnight with 10
		// damage; Sword does not use Add, so they get no AudioSource and no Fill.
		Sword(knight, "collision_sword_up", new Vector3(0.5f, 1.2f, 0.0f), new Vector2(0.3f, 1.0f), cKnight);
		Sword(knight, "collision_sword_down", new Vector3(0.8f, -0.5f, 0.0f), new Vector2(0.8f, 0.3f), cKnight);

		GameObject hangman = Element(root, "Hangman", new Vector3(60.0f, 1.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(1.0f, 2.0f));
		Art.Make("target", hangman.transform, new Vector3(4.0f, 0.0f, 0.0f));
		Hangman cHangman = Add<Hangman>(hangman);
		cHangman.speed = 1.0f; cHangman.rotationTime = 0.5f; cHangman.damageOneTime = 10.0f; cHangman.prefabAxe = axe;
		AnimationQueue hangmanModel = Queue(Scenes.Part(hangman, "model"), "walk 1 idle 1 hit 0.5 stunned 1 getup 1 attack 0.8");
		// The event fires at the component's throwTime, read after Add and Fill, and calls
		// OnEvent; it must come after Queue so that GetClip finds the attack clip.
		AnimationEvent throwEvent = new AnimationEvent();
		throwEvent.time = cHangman.throwTime;
		throwEvent.functionName = "OnEvent";
		hangmanModel.animation.GetClip("attack").AddEvent(throwEvent);
		cHangman.model = hangmanModel.transform;
		// The hand is a child of the model, so it moves with the model transform.
		cHangman.boneHand = Art.Make("hand", cHangman.model, new Vector3(0.5f, 1.0f, 0.0f)).transform;

		GameObject skeleton = Element(root, "Skeleton", new Vector3(70.0f, 1.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(1.0f, 2.0f));
		// The borders sit at local ±3, which is world x 67 and 73.
		Art.Make("border_left", skeleton.transform, new Vector3(-3.0f, 0.0f, 0.0f));
		Art.Make("border_right", skeleton.transform, new Vector3(3.0f, 0.0f, 0.0f));
		Skeleton cSkeleton = Add<Skeleton>(skeleton);
		cSkeleton.speed = 2.0f; cSkeleton.speedIdle = 0.5f; cSkeleton.turnSpeed = 360.0f; cSkeleton.acceleration = 4.0f;
		cSkeleton.detectionRange = new Vector2(3.0f, 2.0f); cSkeleton.damageOneTime = 10.0f; cSkeleton.explosion = puff;
		cSkeleton.model = Queue(Scenes.Part(skeleton, "model"), "idle 1 walk 1 run 0.6 hit 0.5 stunned 1 getup 1").transform;

		GameObject spider = Element(root, "Spider", new Vector3(78.0f, 5.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(0.8f, 0.8f));
		Scenes.Part(spider, "silk");
		// The animal child 0.3 below the pivot gets idle as its default clip; the ground child at
		// local y -5 lies at world y 0.
		Clips(Art.Make("animal", spider.transform, new Vector3(0.0f, -0.3f, 0.0f)), "idle 1 die 0.5");
		Art.Make("ground", spider.transform, new Vector3(0.0f, -5.0f, 0.0f));
		Spider cSpider = Add<Spider>(spider);
		cSpider.detectionRange = 5.0f; cSpider.speed = 2.0f; cSpider.speedRetreat = 4.0f; cSpider.durationHide = 2.0f; cSpider.damageOneTime = 10.0f;

		GameObject ghost = Element(root, "Ghost", new Vector3(86.0f, 2.0f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(0.5f, 0.5f));
		ghost.GetComponent<CollisionObject>().shapeType = CollisionShape.ShapeType.CIRCLE;
		Ghost cGhost = Add<Ghost>(ghost);
		cGhost.detectionRange = 4.0f; cGhost.speed = 1.5f; cGhost.turnSpeed = 360.0f; cGhost.damageOneTime = 15.0f;
		cGhost.dieOnPumpkinContact = true; cGhost.hittable = true; cGhost.particlePrefabObDeath = puff;
		cGhost.transModel = Clips(Scenes.Part(ghost, "model"), "idle 1 run 0.6").transform;

		GameObject flyer = Element(root, "FlyingEnemy", new Vector3(94.0f, 2.5f, 0.0f), CollisionObject.ObjectType.ENEMY, new Vector2(0.4f, 0.4f));
		Art.Make("target", flyer.transform, new Vector3(4.0f, 0.0f, 0.0f));
		// Flyer turns the box from Element into a circle and returns the FlyingEnemy.
		Flyer(flyer).speed = 1.5f;
		// The spawner is made with Art.Make, so it has no CollisionObject. Its target child lies
		// at world x 96, and it is given the shared bat prefab.
		GameObject spawner = Art.Make("EnemySpawner", root, new Vector3(104.0f, 2.5f, 0.0f));
		Art.Make("target", spawner.transform, new Vector3(-8.0f, 0.0f, 0.0f));
		EnemySpawner cSpawner = spawner.AddComponent<EnemySpawner>();
		cSpawner.spawnTime = 3.0f; cSpawner.spawnedEnemy = bat;

		GameObject bouncer = Element(root, "Bouncer", new Vector3(110.0f, 0.5f, 0.0f), CollisionObject.ObjectType.BOUNCER, new Vector2(1.5f, 1.0f));
		bouncer.GetComponent<CollisionObject>().bounceFactor = new Vector2(3.0f, 6.0f);
		Add<Bouncer>(bouncer);
		Scenes.Part(bouncer, "model");

		GameObject ferry = Element(root, "Ferry", new Vector3(118.0f, 0.5f, 0.0f), CollisionObject.ObjectType.WALL, new Vector2(2.0f, 0.4f));
		// The target sits 3.5 above the ferry's y 0.5, at world y 4, the same height as
		// ledgeFerry.
		Art.Make("target", ferry.transform, new Vector3(0.0f, 3.5f, 0.0f));
		ferry.AddComponent<Ferry>().speed = 0.25f;
		Scenes.Part(ferry, "model");
		GameObject rotating = Element(root, "RotatingFerry", new Vector3(126.0f, 4.0f, 0.0f), CollisionObject.ObjectType.WALL, new Vector2(2.0f, 0.4f));
		Art.Make("center", rotating.transform, new Vector3(0.0f, -1.5f, 0.0f));
		RotatingFerry cRotating = rotating.AddComponent<RotatingFerry>();
		cRotating.rps = 0.1f; cRotating.clockwise = true;
		Scenes.Part(rotating, "model");

		GameObject goal = Element(root, "Goal", new Vector3(136.0f, 1.0f, 0.0f), CollisionObject.ObjectType.TRIGGER, new Vector2(1.0f, 2.0f));
		Add<Trigger>(goal).type = Trigger.Type.goal;
		Scenes.Part(goal, "model");
	}

	/// <summary>
	/// Shared across every Build call; null until Prefabs first runs.
	/// </summary>
	static GameObject axe, puff, bat;

	static void Prefabs()
	{
		// puff is made first because Flyer(bat) below copies it into spawnParticles and
		// disappearParticles.
		puff = Host.CreatePrefab("Puff");
		puff.AddComponent<ParticleSystem>().duration = 0.5f;
		puff.AddComponent<ParticleInstanceAutoDestroy>();
		axe = Host.CreatePrefab("HangmanAxe");
		// Shape sets FIXED; the thrown axe overrides that with DYNAMIC and then with a circle
		// shape.
		Shape(axe, CollisionObject.ObjectType.SHOT_ENEMY, new Vector2(0.3f, 0.3f)).collisionType = CollisionShape.CollisionType.DYNAMIC;
		axe.GetComponent<CollisionObject>().shapeType = CollisionShape.ShapeType.CIRCLE;
		HangmanAxe cAxe = Add<HangmanAxe>(axe);
		cAxe.speed = 4.0f; cAxe.gravitation = 2.0f; cAxe.rotSpeedX = 720.0f; cAxe.damageOneTime = 20.0f;
		Scenes.Part(axe, "model");
		bat = Host.CreatePrefab("Bat");
		Shape(bat, CollisionObject.ObjectType.ENEMY, new Vector2(0.4f, 0.4f));
		FlyingEnemy cBat = Flyer(bat);
		cBat.speed = 2.0f; cBat.dieOnPumpkinContact = true;
	}

	static GameObject Element(Transform _root, string _name, Vector3 _position, CollisionObject.ObjectType _type, Vector2 _size)
	{
		GameObject go = Art.Make(_name, _root, _position);
		Shape(go, _type, _size);
		return go;
	}

	/// <summary>
	/// Unlike Scenes.Shape, this version always uses FIXED and RECT and adds no Renderer.
	/// </summary>
	static CollisionObject Shape(GameObject _go, CollisionObject.ObjectType _type, Vector2 _size)
	{
		CollisionObject shape = _go.AddComponent<CollisionObject>();
		shape.objectType = _type;
		shape.collisionType = CollisionShape.CollisionType.FIXED;
		shape.shapeType = CollisionShape.ShapeType.RECT;
		shape.size = _size;
		return shape;
	}

	/// <summary>
	/// At most one AudioSource is added per object, however many components go on it. Fill runs
	/// before the caller sets fields, so values the caller assigns afterwards win over the filled
	/// ones.
	/// </summary>
	static T Add<T>(GameObject _go) where T : Component
	{
		if(_go.GetComponent<AudioSource>() == null) {
			_go.AddComponent<AudioSource>();
		}
		T component = _go.AddComponent<T>();
		Art.Fill(component);
		return component;
	}

	/// <summary>
	/// Parses a string of name–length pairs; e.g. "idle 1 run 0.6" gives idle (1) and run (0.6),
	/// with idle as the default clip. Lengths are parsed with the invariant culture, so 0.6 reads
	/// the same under any locale. An odd token count throws IndexOutOfRangeException, and a doubled
	/// space yields an empty token that float.Parse rejects with FormatException. An existing
	/// Animation is reused, so clips from several calls collect on one component.
	/// </summary>
	static GameObject Clips(GameObject _go, string _clips)
	{
		Animation animation = _go.GetComponent<Animation>();
		if(animation == null) {
			animation = _go.AddComponent<Animation>();
		}
		string[] parts = _clips.Split(' ');
		for(int i = 0; i < parts.Length; i += 2) {
			animation.AddClip(Art.Clip(parts[i], float.Parse(parts[i + 1], CultureInfo.InvariantCulture)), parts[i]);
		}
		animation.clip = animation.GetClip(parts[0]);
		return _go;
	}

	/// <summary>
	/// In string order, each name becomes one AnimationSet holding a single instance of weight 1;
	/// hit, getup and attack are marked not skipable and every other name skipable.
	/// </summary>
	static AnimationQueue Queue(GameObject _go, string _clips)
	{
		AnimationQueue queue = _go.AddComponent<AnimationQueue>();
		Clips(_go, _clips);
		string[] parts = _clips.Split(' ');
		for(int i = 0; i < parts.Length; i += 2) {
			AnimationInstance instance = new AnimationInstance();
			instance.animName = parts[i];
			instance.weight = 1;
			AnimationSet set = new AnimationSet(parts[i], new AnimationInstance[] { instance });
			set.skipable = parts[i] != "hit" && parts[i] != "getup" && parts[i] != "attack";
			queue.anims.Add(set);
		}
		return queue;
	}

	/// <summary>
	/// Puts a Trigger and a TriggerTrap on one object, and Add fills both.
	/// </summary>
	static TriggerTrap Trap(Transform _root, string _name, float _x, TriggerTrap.TrapType _type, Vector2 _size, string _clips)
	{
		GameObject go = Element(_root, _name, new Vector3(_x, _size.y*0.5f, 0.0f), CollisionObject.ObjectType.TRIGGER, _size);
		Clips(Scenes.Part(go, "model"), _clips);
		Trigger trigger = Add<Trigger>(go);
		trigger.type = Trigger.Type.trap;
		trigger.triggerOnce = false;
		// This runs after Add, so the null replaces whatever Fill put in sound.
		trigger.sound = null;
		TriggerTrap trap = Add<TriggerTrap>(go);
		trap.trapType = _type;
		trap.deathPosition = new Vector3(0.0f, 0.6f, 0.0f);
		return trap;
	}

	/// <summary>
	/// The blade offset is local to _go, e.g. -3.5 for the pendulum, which matches its collision
	/// centre.
	/// </summary>
	static Guillotine Blade(GameObject _go, Vector3 _blade)
	{
		Guillotine guillotine = Add<Guillotine>(_go);
		guillotine.rope = Scenes.Part(_go, "rope").transform;
		guillotine.blade = Scenes.Part(_go, "blade").transform;
		guillotine.blade.localPosition = _blade;
		guillotine.damageOneTime = 100.0f;
		return guillotine;
	}

	static void Sword(GameObject _knight, string _name, Vector3 _position, Vector2 _size, Knight _owner)
	{
		GameObject go = Element(_knight.transform, _name, _position, CollisionObject.ObjectType.ENEMY_WEAPON, _size);
		Weapon weapon = go.AddComponent<Weapon>();
		weapon.weaponOwner = _owner;
		weapon.damage = 10.0f;
	}

	/// <summary>
	/// Needs a CollisionObject already on _go, as Element or Shape leaves one. The model child gets
	/// fly as its default clip, and both particle fields point at the shared puff, so Prefabs must
	/// have run first.
	/// </summary>
	static FlyingEnemy Flyer(GameObject _go)
	{
		_go.GetComponent<CollisionObject>().shapeType = CollisionShape.ShapeType.CIRCLE;
		FlyingEnemy flyer = Add<FlyingEnemy>(_go);
		flyer.visibleObject = Clips(Scenes.Part(_go, "model"), "fly 0.6 turn 0.5").transform;
		flyer.animationMove = "fly";
		flyer.animationTurn = "turn";
		flyer.damageOneTime = 10.0f;
		flyer.hittable = true;
		flyer.spawnParticles = puff;
		flyer.disappearParticles = puff;
		return flyer;
	}
}
