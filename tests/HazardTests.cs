/*
 * Runs section 1 of the game, whose level data has id 2, frame by frame and checks each hazard and
 * enemy in it: cycles, animations, collision flags, sounds, damage and deaths. Each test boots
 * anew through Enter, moves the pumpkin onto a hazard with Put, then steps frames with Until until
 * a condition holds or a frame limit runs out. The x values given to Put follow where each object
 * sits in the level, from 8 for the flame to 136 for the goal. Tests share static Game, Host and
 * Driver state, so they run one after another.
 */
using System;
using UnityEngine;
using Xunit;

public class HazardTests
{
	/// <summary>
	/// Boots to the main menu, starts section 1 directly and runs 150 frames, then requires the
	/// play state and level data id 2.
	/// </summary>
	static Pumpkin Enter()
	{
		Driver.ToMenu();
		Game.StartSection(1, true);
		Driver.Run("frames 150");
		Assert.Equal(Game.State.play, Game.GetState());
		Assert.Equal(2, Game.GetLevelData().id);
		return Game.GetPumpkin();
	}

	/// <summary>
	/// Moves the pumpkin by handing SetStartPosition a new object at (_x, _y); each call leaves
	/// another object named spot in the scene, and the pumpkin is looked up again for the caller.
	/// </summary>
	static Pumpkin Put(float _x, float _y)
	{
		GameObject spot = new GameObject("spot");
		spot.transform.position = new Vector3(_x, _y, 0.0f);
		Game.GetPumpkin().SetStartPosition(spot.transform);
		return Game.GetPumpkin();
	}

	/// <summary>
	/// Looks the object up by name through Host.Find and gives null when that object has no T.
	/// </summary>
	static T Of<T>(string _name) where T : Component
	{
		return (T)Host.Find(_name).GetComponent(typeof(T));
	}

	static Animation Anim(Component _owner, string _child)
	{
		return _owner.transform.FindChild(_child).animation;
	}

	/// <summary>
	/// Instantiate wakes the copy's behaviours at the original's position, so Awake runs there and
	/// the move comes afterwards; the copy's name gets the (Clone) suffix.
	/// </summary>
	static GameObject Copy(string _name, Vector3 _position)
	{
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(Host.Find(_name));
		copy.transform.position = _position;
		return copy;
	}

	/// <summary>
	/// Runs one frame at a time while the condition is false, up to _frames frames, then checks
	/// once more and returns that result; a condition already true runs no frames, and with a limit
	/// of 30 a false result means it never held in 30 frames.
	/// </summary>
	static bool Until(Func<bool> _condition, int _frames = 600)
	{
		for(int i = 0; i < _frames && !_condition(); i++) {
			Driver.Run("frames 1");
		}
		return _condition();
	}

	/// <summary>
	/// Name of the last clip played as a one-shot on the component's AudioSource, or null when
	/// there is none.
	/// </summary>
	static string Shot(Component _component)
	{
		AudioClip clip = _component.audio.lastOneShot;
		return clip == null ? null : clip.name;
	}

	/// <summary>
	/// Waits up to 600 frames for the death, checks the sound unless _sound is null, and checks
	/// whether the body is still drawn, which differs by cause: spikes leave it, flames, blades and
	/// the iron maiden hide it.
	/// </summary>
	static void AssertDeath(Pumpkin _pumpkin, string _sound, bool _modelShown)
	{
		Assert.True(Until(() => _pumpkin.dead));
		if(_sound != null) {
			Assert.Equal(_sound, Shot(_pumpkin));
		}
		Assert.Equal(_modelShown, _pumpkin.transform.FindChild("body").renderer.enabled);
	}

	/// <summary>
	/// The flame goes out with its model hidden, the projector glow follows it off, and when the
	/// flame returns its model, first emitter, a collision height of 1.5 and a red glow come back.
	/// At x 8 the pumpkin is hurt within 20 frames and then burns to death.
	/// </summary>
	[Fact]
	public void FlameCyclesWithGlowAndBurns()
	{
		Pumpkin pumpkin = Enter();
		Flame flame = Of<Flame>("Flame");
		CollisionObject collision = flame.GetComponent<CollisionObject>();
		Projector projector = Of<Projector>("projector");
		Assert.True(Until(() => collision.ignoreCollision));
		Assert.False(flame.transform.FindChild("modell").renderer.enabled);
		Assert.True(Until(() => !projector.enabled));
		Assert.True(Until(() => !collision.ignoreCollision));
		Assert.True(flame.transform.FindChild("modell").renderer.enabled);
		Assert.True(flame.flames[0].emit);
		Assert.True(Until(() => collision.size.y == 1.5f));
		Assert.True(projector.enabled);
		Assert.True(projector.material.color.r > 0.0f);
		pumpkin = Put(8.0f, 1.0f);
		Driver.Run("frames 20");
		Assert.True(pumpkin.health < 100.0f);
		AssertDeath(pumpkin, "sndDeathFlame", false);
	}

	/// <summary>
	/// At (14, 1.5) the first damage leaves 90 health to three decimals. After the death the
	/// pumpkin sits at (14, 0.85) and is still there 30 frames later with its eyes dimmed;
	/// Assert.Equal compares these vectors field by field and exactly, not with the stub's tolerant
	/// ==.
	/// </summary>
	[Fact]
	public void SpikesPinTheHead()
	{
		Pumpkin pumpkin = Enter();
		pumpkin = Put(14.0f, 1.5f);
		Assert.True(Until(() => pumpkin.health < 100.0f));
		Assert.Equal(90.0f, pumpkin.health, 3);
		AssertDeath(pumpkin, "sndDeathSpikes", true);
		Assert.Equal(new Vector3(14.0f, 0.85f, 0.0f), pumpkin.transform.position);
		Driver.Run("frames 30");
		Assert.True(pumpkin.transform.FindChild("eyes").renderer.material.color.r < 1.0f);
		Assert.Equal(new Vector3(14.0f, 0.85f, 0.0f), pumpkin.transform.position);
	}

	/// <summary>
	/// The trap turns on, off with the down animation and sound, then on again with the up ones;
	/// after it kills the pumpkin at x 20 its collision stays on for 90 more frames, so the cycle
	/// has stopped.
	/// </summary>
	[Fact]
	public void SpikeTrapCyclesAndStopsOnAKill()
	{
		Pumpkin pumpkin = Enter();
		SpikeTrap trap = Of<SpikeTrap>("SpikeTrap");
		CollisionObject collision = trap.GetComponent<CollisionObject>();
		Animation model = Anim(trap, "model");
		Assert.True(Until(() => !collision.ignoreCollision));
		Assert.True(Until(() => collision.ignoreCollision));
		Assert.Equal("down", model.playing);
		Assert.Equal("soundDown", Shot(trap));
		Assert.True(Until(() => !collision.ignoreCollision));
		Assert.Equal("up", model.playing);
		Assert.Equal("soundUp", Shot(trap));
		pumpkin = Put(20.0f, 1.0f);
		AssertDeath(pumpkin, "sndDeathSpikes", true);
		Driver.Run("frames 90");
		Assert.False(collision.ignoreCollision);
	}

	/// <summary>
	/// At x 26 the trigger becomes spikes within 40 frames with a (1.5, 1) collision. One hit takes
	/// 30 health, leaving 70, and collision is then ignored; the trap opens within 100 frames,
	/// returns to a (1.5, 0.5) trigger, and the pumpkin survives.
	/// </summary>
	[Fact]
	public void SpikeTriggerTrapArmsHitsAndCoolsDown()
	{
		Pumpkin pumpkin = Enter();
		TriggerTrap trap = Of<TriggerTrap>("TriggerTrapSpikes");
		CollisionObject collision = trap.GetComponent<CollisionObject>();
		Animation model = Anim(trap, "model");
		pumpkin = Put(26.0f, 1.0f);
		Assert.True(Until(() => collision.objectType == CollisionObject.ObjectType.SPIKES, 40));
		Assert.Equal(new Vector2(1.5f, 1.0f), collision.size);
		Assert.Equal("soundClose", Shot(trap));
		Assert.True(Until(() => pumpkin.health < 100.0f, 60));
		Assert.Equal(70.0f, pumpkin.health);
		Assert.Equal("idleup", model.playing);
		Assert.True(collision.ignoreCollision);
		Assert.True(Until(() => model.playing == "down", 100));
		Assert.Equal("soundOpen", Shot(trap));
		Assert.True(Until(() => collision.objectType == CollisionObject.ObjectType.TRIGGER, 40));
		Assert.Equal(new Vector2(1.5f, 0.5f), collision.size);
		Assert.False(pumpkin.dead);
	}

	/// <summary>
	/// At x 32 the maiden starts closing within 20 frames while still a trigger, and is of type
	/// IRONMAIDEN once the pumpkin has died.
	/// </summary>
	[Fact]
	public void IronMaidenClosesAndKills()
	{
		Pumpkin pumpkin = Enter();
		TriggerTrap maiden = Of<TriggerTrap>("IronMaiden");
		Animation model = Anim(maiden, "model");
		pumpkin = Put(32.0f, 1.0f);
		Assert.True(Until(() => model.playing == "close", 20));
		Assert.Equal(CollisionObject.ObjectType.TRIGGER, maiden.GetComponent<CollisionObject>().objectType);
		AssertDeath(pumpkin, "sndDeathStd", false);
		Assert.Equal(CollisionObject.ObjectType.IRONMAIDEN, maiden.GetComponent<CollisionObject>().objectType);
	}

	/// <summary>
	/// The falling blade drops below local y -4.6, with the bottom sound as the source's clip and
	/// the rope scaled to 4.7, then rises back above -0.31. The pendulum blade swings past x 2 and
	/// x -2 and is 3.5 from its pivot; at x 38 the pumpkin dies with no sound checked.
	/// </summary>
	[Fact]
	public void GuillotinesFallAndSwing()
	{
		Pumpkin pumpkin = Enter();
		Guillotine fall = Of<Guillotine>("GuillotineFall");
		Assert.True(Until(() => fall.blade.localPosition.y < -4.6f));
		Assert.Equal("soundBottom", fall.audio.clip.name);
		Assert.Equal(4.7f, fall.rope.localScale.y, 3);
		Assert.True(Until(() => fall.blade.localPosition.y > -0.31f));
		Guillotine pendulum = Of<Guillotine>("GuillotinePendular");
		Assert.True(Until(() => pendulum.blade.localPosition.x > 2.0f));
		Assert.True(Until(() => pendulum.blade.localPosition.x < -2.0f));
		Assert.Equal(3.5f, pendulum.blade.localPosition.magnitude, 3);
		pumpkin = Put(38.0f, 1.0f);
		AssertDeath(pumpkin, null, false);
	}

	/// <summary>
	/// The knight runs, turns at x 54 and runs back facing 180 degrees. A pumpkin put at its x is
	/// hurt and stuns it within 60 frames with collision off; the knight keeps its x until it gets
	/// up, then runs again.
	/// </summary>
	[Fact]
	public void KnightPatrolsSwordsHurtAndAHitStuns()
	{
		Pumpkin pumpkin = Enter();
		Knight knight = Of<Knight>("Knight");
		Animation model = Anim(knight, "model");
		Assert.Equal("run", model.playing);
		Assert.True(Until(() => model.playing == "turn"));
		Assert.Equal(54.0f, knight.transform.position.x, 3);
		Assert.True(Until(() => model.playing == "run"));
		Assert.Equal(180.0f, knight.transform.eulerAngles.y, 1);
		Assert.True(Until(() => knight.transform.position.x < 53.0f));
		pumpkin = Put(knight.transform.position.x, 1.0f);
		Assert.True(Until(() => model.playing == "stunned", 60));
		Assert.True(pumpkin.health < 100.0f);
		Assert.True(knight.GetComponent<CollisionObject>().ignoreCollision);
		float x = knight.transform.position.x;
		Assert.True(Until(() => model.playing == "getup", 200));
		Assert.Equal(x, knight.transform.position.x);
		Assert.True(Until(() => knight.transform.position.x != x, 100));
		Assert.Equal("run", model.playing);
	}

	/// <summary>
	/// The sword child belongs to the knight, and its hit on the pumpkin reports true without
	/// stunning the knight. With 95 health taken, leaving 5, the pumpkin's own collision with the
	/// sword kills it with the hit sound.
	/// </summary>
	[Fact]
	public void KnightSwordHurtsAsAWeaponWithoutStunning()
	{
		Pumpkin pumpkin = Enter();
		Knight knight = Of<Knight>("Knight");
		Weapon sword = knight.transform.FindChild("collision_sword_down").GetComponent<Weapon>();
		Assert.Same(knight, sword.weaponOwner);
		Assert.True(sword.OnCollision(pumpkin.GetComponent<CollisionObject>()));
		Assert.Equal("run", Anim(knight, "model").playing);
		pumpkin.AddHealth(-95.0f, DeathType.undef);
		Assert.True(pumpkin.OnCollision(sword.GetComponent<CollisionObject>()));
		AssertDeath(pumpkin, "sndHit", false);
	}

	/// <summary>
	/// From 3 to the right of the knight, once the pumpkin has dropped below y 1, one shot stuns
	/// the knight within 60 frames and the pumpkin's energy then reads 40.
	/// </summary>
	[Fact]
	public void ShotStunsTheKnight()
	{
		Pumpkin pumpkin = Enter();
		Knight knight = Of<Knight>("Knight");
		pumpkin = Put(knight.transform.position.x + 3.0f, 1.0f);
		Assert.True(Until(() => pumpkin.transform.position.y < 1.0f, 60));
		pumpkin.Shoot();
		Assert.True(Until(() => Anim(knight, "model").playing == "stunned", 60));
		Assert.Equal(40.0f, pumpkin.energy);
	}

	/// <summary>
	/// With the pumpkin 1.5 ahead at y 2 the hangman attacks, its hand empties, the axe is
	/// reparented to the level data with the fire sound and is gone within 60 frames, leaving the
	/// pumpkin 80 health; a new axe is in the hand within 100 frames. Landing on the hangman stuns
	/// it, and after getting up it walks or idles with collision back on.
	/// </summary>
	[Fact]
	public void HangmanThrowsItsAxeAndIsStunned()
	{
		Pumpkin pumpkin = Enter();
		Hangman hangman = Of<Hangman>("Hangman");
		Animation model = Anim(hangman, "model");
		Transform hand = model.transform.FindChild("hand");
		Assert.Equal(1, hand.childCount);
		Assert.True(Until(() => hangman.transform.position.x > 61.0f, 100));
		pumpkin = Put(hangman.transform.position.x + 1.5f, 2.0f);
		Assert.True(Until(() => model.playing == "attack", 60));
		Assert.True(Until(() => hand.childCount == 0, 30));
		HangmanAxe axe = (HangmanAxe)UnityEngine.Object.FindObjectOfType(typeof(HangmanAxe));
		Assert.Same(Game.GetLevelData().transform, axe.transform.parent);
		Assert.Equal("sndFire", Shot(hangman));
		Assert.True(Until(() => axe == null, 60));
		Assert.Equal(80.0f, pumpkin.health);
		Assert.True(Until(() => hand.childCount == 1, 100));
		pumpkin = Put(hangman.transform.position.x, 1.0f);
		Assert.True(Until(() => model.playing == "stunned", 60));
		Assert.Equal("sndStun", Shot(hangman));
		Assert.True(Until(() => model.playing == "getup", 200));
		Assert.True(Until(() => model.playing == "walk" || model.playing == "idle", 60));
		Assert.False(hangman.GetComponent<CollisionObject>().ignoreCollision);
	}

	/// <summary>
	/// At x 72.5 the idle skeleton runs within 60 frames and is stunned within 100, having left its
	/// post at x 70, with a Puff copy spawned and its death sound played. With the pumpkin moved to
	/// x 60 it gets up, returns to exactly x 70 and idles.
	/// </summary>
	[Fact]
	public void SkeletonChasesIsStunnedAndReturns()
	{
		Pumpkin pumpkin = Enter();
		Skeleton skeleton = Of<Skeleton>("Skeleton");
		Animation model = Anim(skeleton, "model");
		Assert.Equal("idle", model.playing);
		pumpkin = Put(72.5f, 1.0f);
		Assert.True(Until(() => model.playing == "run", 60));
		Assert.True(Until(() => model.playing == "stunned", 100));
		Assert.True(skeleton.transform.position.x > 70.0f);
		Assert.NotNull(Host.Find("Puff(Clone)"));
		Assert.Equal("soundOnDeath", Shot(skeleton));
		pumpkin = Put(60.0f, 1.0f);
		Assert.True(Until(() => model.playing == "getup", 200));
		Assert.True(Until(() => skeleton.transform.position.x == 70.0f, 300));
		Assert.True(Until(() => model.playing == "idle", 60));
	}

	/// <summary>
	/// The spider's body hangs at y 4.7. With the pumpkin at x 78 it hurts it within 200 frames,
	/// then plays die with collision off and its silk scaled to the distance from y 5 down to the
	/// body. After the pumpkin leaves, the body climbs back to 4.7 still ignoring collision, and
	/// only later turns it back on and idles.
	/// </summary>
	[Fact]
	public void SpiderDropsRetreatsHidesAndReturns()
	{
		Pumpkin pumpkin = Enter();
		Spider spider = Of<Spider>("Spider");
		Transform animal = spider.transform.FindChild("animal");
		CollisionObject collision = spider.GetComponent<CollisionObject>();
		Assert.Equal(4.7f, animal.position.y, 3);
		pumpkin = Put(78.0f, 1.0f);
		Assert.True(Until(() => pumpkin.health < 100.0f, 200));
		Assert.Equal("die", animal.animation.playing);
		Assert.True(collision.ignoreCollision);
		Assert.Equal(-(animal.position.y - 5.0f), spider.transform.FindChild("silk").localScale.y, 3);
		pumpkin = Put(60.0f, 1.0f);
		Assert.True(Until(() => animal.position.y >= 4.7f, 100));
		Assert.True(collision.ignoreCollision);
		Assert.True(Until(() => !collision.ignoreCollision, 150));
		Assert.Equal("idle", animal.animation.playing);
	}

	/// <summary>
	/// At x 89 the ghost runs within 10 frames with the hunt sound as its clip and is past x 86
	/// five frames later; it is destroyed within 200 frames, the pumpkin is left with 85 health and
	/// a Puff copy appears.
	/// </summary>
	[Fact]
	public void GhostChasesAndVanishesOnContact()
	{
		Pumpkin pumpkin = Enter();
		Ghost ghost = Of<Ghost>("Ghost");
		pumpkin = Put(89.0f, 1.0f);
		Assert.True(Until(() => ghost.transModel.animation.playing == "run", 10));
		Assert.Equal("sndHunt", ghost.audio.clip.name);
		Driver.Run("frames 5");
		Assert.True(ghost.transform.position.x > 86.0f);
		Assert.True(Until(() => ghost == null, 200));
		Assert.Equal(85.0f, pumpkin.health);
		Assert.NotNull(Host.Find("Puff(Clone)"));
	}

	/// <summary>
	/// The flyer turns at x 98 and flies back facing 180 degrees. A Bat copy appears between x 96
	/// and 104 under the level data and is destroyed within 300 frames; a pumpkin put at the
	/// flyer's x is hurt within 200.
	/// </summary>
	[Fact]
	public void FlyingEnemyPatrolsAndSpawnerSendsBatsThatDisappear()
	{
		Pumpkin pumpkin = Enter();
		FlyingEnemy flyer = Of<FlyingEnemy>("FlyingEnemy");
		Animation model = Anim(flyer, "model");
		Assert.True(Until(() => model.playing == "turn"));
		Assert.Equal(98.0f, flyer.transform.position.x, 3);
		Assert.True(Until(() => flyer.transform.position.x < 97.0f));
		Assert.Equal(180.0f, flyer.transform.eulerAngles.y, 1);
		Assert.True(Until(() => Host.Find("Bat(Clone)") != null));
		GameObject bat = Host.Find("Bat(Clone)");
		Assert.InRange(bat.transform.position.x, 96.0f, 104.0f);
		Assert.Same(Game.GetLevelData().transform, bat.transform.parent);
		Assert.True(Until(() => bat == null, 300));
		pumpkin = Put(flyer.transform.position.x, 1.0f);
		Assert.True(Until(() => pumpkin.health < 100.0f, 200));
	}

	[Fact]
	public void BouncerPushesThePumpkinHigher()
	{
		Pumpkin pumpkin = Enter();
		pumpkin = Put(110.0f, 2.0f);
		float top = 0.0f;
		// The condition records the highest y in top as a side effect; Until's result is unused
		// because top itself is asserted, which must pass 5 within 100 frames of starting at (110,
		// 2).
		Until(() => (top = Mathf.Max(top, pumpkin.transform.position.y)) > 5.0f, 100);
		Assert.True(top > 5.0f);
		Assert.Equal("sound", Shot(Of<Bouncer>("Bouncer")));
	}

	/// <summary>
	/// The ferry first sinks below y 0.55; with the pumpkin at x 118 it rises above 3.9 within 300
	/// frames carrying the pumpkin above y 4. The rotating ferry stays 1.5 from (126, 2.5) while
	/// its exact position changes over 20 frames.
	/// </summary>
	[Fact]
	public void FerriesCarryThePumpkin()
	{
		Pumpkin pumpkin = Enter();
		Ferry ferry = Of<Ferry>("Ferry");
		Assert.True(Until(() => ferry.transform.position.y < 0.55f));
		pumpkin = Put(118.0f, 1.5f);
		Assert.True(Until(() => ferry.transform.position.y > 3.9f, 300));
		Assert.True(pumpkin.transform.position.y > 4.0f);
		RotatingFerry rotating = Of<RotatingFerry>("RotatingFerry");
		Vector3 center = new Vector3(126.0f, 2.5f, 0.0f);
		Assert.Equal(1.5f, (rotating.transform.position - center).magnitude, 3);
		Vector3 last = rotating.transform.position;
		Driver.Run("frames 20");
		Assert.NotEqual(last, rotating.transform.position);
		Assert.Equal(1.5f, (rotating.transform.position - center).magnitude, 3);
	}

	/// <summary>
	/// Reaching x 136 ends the section within 200 frames and marks section 1 finished.
	/// </summary>
	[Fact]
	public void GoalCompletesTheSection()
	{
		Pumpkin pumpkin = Enter();
		pumpkin = Put(136.0f, 1.0f);
		Assert.True(Until(() => Game.GetState() == Game.State.sectionStatistics, 200));
		Assert.True(Game.IsSectionFinished(1));
	}

	/// <summary>
	/// The closed-level picture shows on the menu until section 0 is finished; after leaving the
	/// statistics with Escape it is gone, and picking the second section icon and play loads level
	/// id 2 with the pumpkin at x 0.
	/// </summary>
	[Fact]
	public void Section1OpensOnceSection0IsFinished()
	{
		Driver.ToMenu();
		Assert.NotNull(Driver.Control("texLevelClosed"));
		Game.StartSection(0, true);
		Driver.Run("frames 150");
		Game.OnSectionComplete();
		Assert.True(Until(() => Game.GetState() == Game.State.sectionStatistics));
		Driver.Run("key Escape down", "frames 1", "key Escape up", "frames 150");
		Assert.Null(Driver.Control("texLevelClosed"));
		Driver.Click("iconSECTION_2");
		Driver.Click("styleButtonPlay");
		Assert.True(Until(() => Game.GetState() == Game.State.play && Game.GetLevelData().id == 2));
		Assert.Equal(0.0f, Game.GetPumpkin().transform.position.x);
	}

	/// <summary>
	/// With the pumpkin at x 30 the flame cycles with its model hidden and silent, yet its damage
	/// is above 0; at x 8 the next lit phase shows the model, loops the loop clip and plays the in
	/// sound as a one-shot.
	/// </summary>
	[Fact]
	public void FarFlameStaysDarkAndQuietButStillBurns()
	{
		Pumpkin pumpkin = Enter();
		pumpkin = Put(30.0f, 1.0f);
		Flame flame = Of<Flame>("Flame");
		CollisionObject collision = flame.GetComponent<CollisionObject>();
		Assert.True(Until(() => collision.ignoreCollision));
		Assert.True(Until(() => !collision.ignoreCollision));
		Driver.Run("frames 10");
		Assert.False(flame.transform.FindChild("modell").renderer.enabled);
		Assert.False(flame.audio.isPlaying);
		Assert.True(flame.GetDamage() > 0.0f);
		pumpkin = Put(8.0f, 1.0f);
		Assert.True(Until(() => collision.ignoreCollision));
		Assert.True(Until(() => !collision.ignoreCollision));
		Assert.True(flame.transform.FindChild("modell").renderer.enabled);
		Assert.True(flame.audio.isPlaying);
		Assert.Equal("sndLoop", flame.audio.clip.name);
		Assert.Equal("sndIn", Shot(flame));
	}

	/// <summary>
	/// Once the hangman passes x 61, two behind or three ahead at y 1 gives no attack in 30 frames
	/// each, while 1.5 ahead at the same height does.
	/// </summary>
	[Fact]
	public void HangmanThrowsOnlyAtAPumpkinAboveAndAhead()
	{
		Pumpkin pumpkin = Enter();
		Hangman hangman = Of<Hangman>("Hangman");
		Animation model = Anim(hangman, "model");
		Assert.True(Until(() => hangman.transform.position.x > 61.0f, 100));
		pumpkin = Put(hangman.transform.position.x - 2.0f, 1.0f);
		Assert.False(Until(() => model.playing == "attack", 30));
		pumpkin = Put(hangman.transform.position.x + 3.0f, 1.0f);
		Assert.False(Until(() => model.playing == "attack", 30));
		pumpkin = Put(hangman.transform.position.x + 1.5f, 1.0f);
		Assert.True(Until(() => model.playing == "attack", 30));
	}

	/// <summary>
	/// A copied Knight or Hangman at (30, 1) whose target child is destroyed is stunned by a direct
	/// collision with the pumpkin; once it gets up and 100 more frames pass, it must be exactly
	/// where it was placed.
	/// </summary>
	[Theory]
	[InlineData("Knight")]
	[InlineData("Hangman")]
	public void EnemyWithoutATargetStaysPutAfterAStun(string _name)
	{
		Pumpkin pumpkin = Enter();
		GameObject enemy = Copy(_name, new Vector3(30.0f, 1.0f, 0.0f));
		// DestroyImmediate removes the target at once, unlike Destroy, which only queues it.
		UnityEngine.Object.DestroyImmediate(enemy.transform.FindChild("target").gameObject);
		Driver.Run("frames 1");
		((IEnemy)enemy.GetComponent(typeof(IEnemy))).OnCollision(pumpkin.GetComponent<CollisionObject>());
		Assert.True(Until(() => Anim(enemy.transform, "model").playing == "getup", 200));
		Driver.Run("frames 100");
		Assert.Equal(new Vector3(30.0f, 1.0f, 0.0f), enemy.transform.position);
	}

	/// <summary>
	/// The ferry's center sits at local (1.5, 1) and the new flyer center at world (29, 3), an
	/// offset of (-1, 1), so neither offset is 1.5 long; with zero speed both objects must stay
	/// within three decimals of where they were placed after 5 frames.
	/// </summary>
	[Fact]
	public void CirclingFerryAndFlyerStartWhereTheyArePlaced()
	{
		Enter();
		GameObject ferry = Copy("RotatingFerry", new Vector3(30.0f, 4.0f, 0.0f));
		ferry.GetComponent<RotatingFerry>().rps = 0.0f;
		ferry.transform.FindChild("center").localPosition = new Vector3(1.5f, 1.0f, 0.0f);
		GameObject flyer = Copy("FlyingEnemy", new Vector3(30.0f, 2.0f, 0.0f));
		flyer.GetComponent<FlyingEnemy>().mode = FlyingEnemy.FlyMode.clockwise;
		flyer.GetComponent<FlyingEnemy>().speed = 0.0f;
		new GameObject("center").transform.parent = flyer.transform;
		flyer.transform.FindChild("center").position = new Vector3(29.0f, 3.0f, 0.0f);
		Driver.Run("frames 5");
		Assert.Equal(0.0f, (ferry.transform.position - new Vector3(30.0f, 4.0f, 0.0f)).magnitude, 3);
		Assert.Equal(0.0f, (flyer.transform.position - new Vector3(30.0f, 2.0f, 0.0f)).magnitude, 3);
	}

	/// <summary>
	/// At x 73.5 the skeleton stays idle at exactly x 70 for 60 frames, while at x 72 it leaves 70
	/// within 60 frames.
	/// </summary>
	[Fact]
	public void SkeletonChasesOnlyAPumpkinNearAndAbove()
	{
		Pumpkin pumpkin = Enter();
		Skeleton skeleton = Of<Skeleton>("Skeleton");
		pumpkin = Put(73.5f, 1.0f);
		Driver.Run("frames 60");
		Assert.Equal(70.0f, skeleton.transform.position.x);
		Assert.Equal("idle", Anim(skeleton, "model").playing);
		pumpkin = Put(72.0f, 1.0f);
		Assert.True(Until(() => skeleton.transform.position.x > 70.0f, 60));
	}

	/// <summary>
	/// At x 90.5 the pumpkin must first be above y 1.6 with the ghost not running; one shot then
	/// destroys the ghost within 60 frames and the pumpkin keeps all 100 health.
	/// </summary>
	[Fact]
	public void ShotKillsTheGhost()
	{
		Pumpkin pumpkin = Enter();
		Ghost ghost = Of<Ghost>("Ghost");
		pumpkin = Put(90.5f, 1.0f);
		Assert.True(Until(() => pumpkin.transform.position.y > 1.6f && ghost.transModel.animation.playing != "run", 60));
		pumpkin.Shoot();
		Assert.True(Until(() => ghost == null, 60));
		Assert.Equal(100.0f, pumpkin.health);
	}
}
