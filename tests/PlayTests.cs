/*
 * Drives the game through the Driver console and checks play frame by frame: bouncing, the input
 * schemes, pickups, shots, deaths, triggers and sound. Each test begins with Play, either directly
 * or through Lever. Play returns to the menu, picks a steering scheme and waits for the play
 * state. Helpers then teleport the pumpkin with Put and step frames with Until, Moved or Peak.
 * Results are read from the pumpkin, from the HUD records in Host.gui and from the Driver log. The
 * x values passed to Put mark places in levels 0 and 1 where a pickup, hazard, trigger or exit
 * sits, as the assertions show.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// Two clicks on the play button are needed: the first opens the section selection and the
	/// second starts the level, as the main menu test shows. The optional steering name is an
	/// options button label such as Touch or Buttons, and null keeps the default. The test fails if
	/// the play state isn't reached within Until's default 600 frames.
	/// </summary>
	static Pumpkin Play(string _steering = null)
	{
		Driver.ToMenu();
		if(_steering != null) {
			Driver.Click(_steering);
		}
		Driver.Click("styleButtonPlay");
		Driver.Click("styleButtonPlay");
		Assert.True(Until(() => Game.GetState() == Game.State.play));
		return Game.GetPumpkin();
	}

	/// <summary>
	/// Steps one frame at a time until the condition holds or _frames frames have run, then
	/// evaluates it once more. A condition that turns true on the last frame still passes, and one
	/// that is already true runs no frame at all.
	/// </summary>
	static bool Until(Func<bool> _condition, int _frames = 600)
	{
		for(int i = 0; i < _frames && !_condition(); i++) {
			Driver.Run("frames 1");
		}
		return _condition();
	}

	/// <summary>
	/// Moves the pumpkin by handing SetStartPosition a new transform at (_x, _y, 0), so tests can
	/// drop it straight onto a pickup, hazard or trigger.
	/// </summary>
	static void Put(float _x, float _y)
	{
		GameObject spot = new GameObject("spot");
		spot.transform.position = new Vector3(_x, _y, 0.0f);
		Game.GetPumpkin().SetStartPosition(spot.transform);
	}

	/// <summary>
	/// Sends a touch at the centre of the named HUD control. GUI rects count y the other way from
	/// touch input, so y is flipped about 768.
	/// </summary>
	static void Touch(int _finger, string _phase, string _control)
	{
		Rect rect = Driver.Control(_control).rect;
		Driver.Run(FormattableString.Invariant($"touch {_finger} {_phase} {rect.center.x} {768.0f - rect.center.y}"));
	}

	/// <summary>
	/// Returns the pumpkin's change in x across the given Driver commands; a positive value means
	/// it moved right.
	/// </summary>
	static float Moved(params string[] _lines)
	{
		float x = Game.GetPumpkin().transform.position.x;
		Driver.Run(_lines);
		return Game.GetPumpkin().transform.position.x - x;
	}

	/// <summary>
	/// Returns the highest y sampled after each of _frames frames; with zero frames it returns
	/// float.MinValue.
	/// </summary>
	static float Peak(int _frames)
	{
		float peak = float.MinValue;
		for(int i = 0; i < _frames; i++) {
			Driver.Run("frames 1");
			peak = Mathf.Max(peak, Game.GetPumpkin().transform.position.y);
		}
		return peak;
	}

	/// <summary>
	/// Counts literal occurrences in the whole Driver log; Regex.Escape keeps characters such as
	/// dots from acting as patterns. The log covers the whole run, so tests compare exact totals.
	/// </summary>
	static int Count(string _text)
	{
		return Regex.Matches(Driver.log.ToString(), Regex.Escape(_text)).Count;
	}

	static Vector3 Camera()
	{
		return Host.Find("MainCamera").transform.position;
	}

	/// <summary>
	/// Fails if the word Exception appears anywhere in the Driver log so far.
	/// </summary>
	static void NoExceptions()
	{
		Assert.DoesNotContain("Exception", Driver.log.ToString());
	}

	[Fact]
	public void LevelLoadsBehindTheFadeAndThePumpkinBouncesSteersAndIsFollowed()
	{
		Pumpkin pumpkin = Play();
		// Right after play starts, the black fade is still almost opaque, so the level loaded
		// behind it; the fade control is gone within 60 frames.
		Assert.True(Driver.Control("black").alpha > 0.9f);
		Assert.Contains("state play paused False section 0 level 0 pumpkin (0,", Driver.Run("status"));
		Assert.True(Until(() => Driver.Control("black") == null, 60));
		// With no input the pumpkin keeps bouncing: its peak over 60 frames lies between 2 and 3,
		// and it is still at least 0.9 high.
		float peak = Peak(60);
		Assert.InRange(peak, 2.0f, 3.0f);
		Assert.InRange(pumpkin.transform.position.y, 0.9f, peak);
		// Steering right for 60 frames moves it more than 4 units, which carries it over the
		// diamond at x 3 and the key at x 5. That is why both HUD counters read 1/1 below. The
		// camera follows in x and keeps z at -12.
		Assert.True(Moved("key RightArrow down", "frames 60", "key RightArrow up") > 4.0f);
		Assert.True(Camera().x > 2.0f);
		Assert.Equal(-12.0f, Camera().z, 3);
		Assert.NotNull(Driver.Control("texHealthBar"));
		Assert.NotNull(Driver.Control("texEnergyBar"));
		Assert.Equal(28.0f, Driver.Control("texEnergyBar").rect.width, 3);
		Assert.Equal(2, Host.gui.FindAll(_r => _r.text == "1/1").Count);
		Assert.Matches(@"^00:09:5\d$", Host.gui.Find(_r => _r.rect.Equals(Game.hud.rectLevelTime)).text);
		Assert.NotNull(Driver.Control("Castle Gate"));
		NoExceptions();
	}

	[Fact]
	public void ArrowKeysAndTiltSteerWithADeadZone()
	{
		Play();
		// Placed at x 14, past the pickups at x 3 to 11 that the pickup test uses.
		Put(14.0f, 2.0f);
		Assert.True(Moved("key LeftArrow down", "frames 30", "key LeftArrow up") < -2.0f);
		// Tilt steers by its second value: -1 steers right and 0.3 steers left. A tilt of 0.05
		// lies inside the dead zone, so once the earlier motion has settled for 30 frames, the
		// next 30 frames move nothing.
		Assert.True(Moved("tilt 0 -1 0", "frames 30") > 2.0f);
		Assert.True(Moved("tilt 0 0.3 0", "frames 30") < -1.0f);
		Driver.Run("tilt 0 0.05 0", "frames 30");
		Assert.Equal(0.0f, Moved("frames 30"), 3);
		Assert.True(Moved("key RightArrow down", "frames 30", "key RightArrow up") > 2.0f);
	}

	[Fact]
	public void TouchJoystickSteersAndIsDrawnWhereTheFingerIs()
	{
		Play("Touch");
		// The joystick is drawn at alpha 0.6 while idle and at 1.0 while a finger drags it.
		Assert.Equal(0.6f, Driver.Control("texJoystick").alpha, 3);
		// A touch at (200, 300) centres the 64 by 64 background on the finger: x is 200 - 32 =
		// 168, and y is 768 - 300 - 32 = 436.
		Driver.Run("touch 1 down 200 300", "frames 1");
		Assert.Equal(new Rect(168.0f, 436.0f, 64.0f, 64.0f), Driver.Control("texJoystickBG").rect);
		// Dragging 100 right of the touch-down point gives full acceleration 1 and moves right.
		// Dragging 100 left moves left, and lifting the finger sets acceleration back to 0.
		Assert.True(Moved("touch 1 move 300 300", "frames 40") > 2.0f);
		Assert.Equal(1.0f, Game.hud.acceleration, 3);
		Assert.Equal(1.0f, Driver.Control("texJoystick").alpha, 3);
		Assert.True(Moved("touch 1 move 100 300", "frames 40") < -2.0f);
		Driver.Run("touch 1 up 100 300", "frames 1");
		Assert.Equal(0.0f, Game.hud.acceleration);
	}

	[Fact]
	public void LeftAndRightButtonsSteer()
	{
		Play("Buttons");
		// A held button is drawn as its H variant, so the release goes to texBtnRightH; one frame
		// after release the plain control is back. Fingers 1 and 2 are separate touches.
		Touch(1, "down", "texBtnRight");
		Assert.True(Moved("frames 40") > 2.0f);
		Assert.NotNull(Driver.Control("texBtnRightH"));
		Touch(1, "up", "texBtnRightH");
		Touch(2, "down", "texBtnLeft");
		Assert.True(Moved("frames 40") < -2.0f);
		Touch(2, "up", "texBtnLeftH");
		Driver.Run("frames 1");
		Assert.NotNull(Driver.Control("texBtnLeft"));
		Assert.Equal(0.0f, Game.hud.acceleration);
	}

	[Fact]
	public void JumpButtonBouncesHigherAndZoomsOutDribbleLowerAndZoomsIn()
	{
		Pumpkin pumpkin = Play();
		// plain is the normal bounce peak. Holding jump gives stage 1, a peak 1 to 3 above plain,
		// and zooms the camera out to z -14. Holding dribble gives stage 2, a peak more than 0.5
		// below plain, and zooms in to -10. Sliding the dribble finger onto the jump button must
		// not throw, and after release the stage is 0 again within 80 frames.
		float plain = Peak(60);
		Touch(1, "down", "texBtnJump");
		Assert.InRange(Peak(80), plain + 1.0f, plain + 3.0f);
		Assert.Equal(1, pumpkin.GetJumpStage());
		Assert.NotNull(Driver.Control("texBtnJumpH"));
		Assert.Equal(-14.0f, Camera().z, 3);
		Touch(1, "up", "texBtnJumpH");
		Touch(2, "down", "texBtnDribble");
		Driver.Run("frames 80");
		Assert.Equal(2, pumpkin.GetJumpStage());
		Assert.True(Peak(60) < plain - 0.5f);
		Assert.Equal(-10.0f, Camera().z, 3);
		Touch(2, "move", "texBtnJump");
		Driver.Run("frames 40");
		NoExceptions();
		Touch(2, "up", "texBtnJumpH");
		Driver.Run("frames 80");
		Assert.Equal(0, pumpkin.GetJumpStage());
	}

	[Fact]
	public void ShootButtonFiresAShotThatCostsEnergyAndFliesTheWayLastMoved()
	{
		Pumpkin pumpkin = Play();
		// Steering left for 10 frames sets the shot's direction. One shot from the starting energy
		// leaves 40; the shot moves 2 units left in 10 frames, which is 0.2 per frame, and is gone
		// within 120 frames.
		Driver.Run("key LeftArrow down", "frames 10", "key LeftArrow up", "frames 1");
		Touch(1, "down", "texBtnShoot");
		Driver.Run("frames 1");
		Assert.Equal(40.0f, pumpkin.energy);
		Assert.Contains("oneshot sndShot", Driver.Run("find Pumpkin"));
		Assert.Contains("animation playing attack", Driver.Run("find Pumpkin"));
		float x = Host.Find("Shot(Clone)").transform.position.x;
		Driver.Run("frames 10");
		Assert.Equal(x - 2.0f, Host.Find("Shot(Clone)").transform.position.x, 2);
		Touch(1, "up", "texBtnShootH");
		Driver.Run("frames 120");
		Assert.Null(Host.Find("Shot(Clone)"));
		NoExceptions();
	}

	[Fact]
	public void ShotFliesRightAfterRightSteeringAndNeedsEnoughEnergy()
	{
		Pumpkin pumpkin = Play();
		// After steering right the shot moves +1 in 5 frames, the same 0.2 per frame in the other
		// direction.
		Driver.Run("key RightArrow down", "frames 5", "key RightArrow up");
		pumpkin.Shoot();
		Shot shot = (Shot)Host.Find("Shot(Clone)").GetComponent(typeof(Shot));
		float x = shot.transform.position.x;
		Driver.Run("frames 5");
		Assert.Equal(x + 1.0f, shot.transform.position.x, 2);
		// Energy drops from 40 to 5. The 200 frames let the first shot disappear, so a null Find
		// means no new shot was made. At 5 energy Shoot does nothing and costs nothing; at 10 it
		// fires and leaves 0.
		pumpkin.AddEnergy(-35.0f);
		Assert.Equal(5.0f, pumpkin.energy);
		Driver.Run("frames 200");
		pumpkin.Shoot();
		Assert.Null(Host.Find("Shot(Clone)"));
		Assert.Equal(5.0f, pumpkin.energy);
		pumpkin.AddEnergy(5.0f);
		pumpkin.Shoot();
		Assert.NotNull(Host.Find("Shot(Clone)"));
		Assert.Equal(0.0f, pumpkin.energy);
	}

	[Fact]
	public void EachPickupDoesItsWorkAndTheHudCountsThem()
	{
		Pumpkin pumpkin = Play();
		// Two HUD texts read 0/1 before any pickup and 1/1 once the diamond and the key are taken.
		Assert.Equal(2, Host.gui.FindAll(_r => _r.text == "0/1").Count);
		// Each Put lands on one pickup in level 0: the diamond at x 3, the key at 5, energy at 7,
		// health at 9 and the candle item at 11. Each pickup plays its own one-shot sound.
		Put(3.0f, 2.0f);
		Assert.True(Until(() => pumpkin.diamonds == 1, 60));
		Assert.Contains("oneshot sndPowerupDiamond", Driver.Run("find Pumpkin"));
		Put(5.0f, 2.0f);
		Assert.True(Until(() => pumpkin.keys == 1, 60));
		Assert.Contains("oneshot sndPowerupKey", Driver.Run("find Pumpkin"));
		Driver.Run("frames 1");
		Assert.Equal(2, Host.gui.FindAll(_r => _r.text == "1/1").Count);
		Put(7.0f, 2.0f);
		Assert.True(Until(() => pumpkin.energy == 75.0f, 60));
		Assert.Contains("oneshot sndPowerupEnergy", Driver.Run("find Pumpkin"));
		// Health is lowered by 50 both before and after moving onto the health pickup, which must
		// then bring it to 75.
		pumpkin.AddHealth(-50.0f, DeathType.undef);
		Put(9.0f, 2.0f);
		pumpkin.AddHealth(-50.0f, DeathType.undef);
		Assert.True(Until(() => pumpkin.health == 75.0f, 60));
		Assert.Contains("oneshot sndPowerupHealth", Driver.Run("find Pumpkin"));
		Put(11.0f, 2.0f);
		Assert.True(Until(() => pumpkin.HasItem("item_candle"), 60));
		// Two frames after the last pickup, no object remains under any pickup's name.
		Driver.Run("frames 2");
		foreach(string name in new string[] { "Diamond", "Key", "Energy", "Health", "Item" }) {
			Assert.Null(Host.Find(name));
		}
		// The Mirror at x -3 disappears on contact. Afterwards, from x 14, holding right moves
		// left; about 160 frames later holding right moves right again.
		Put(-3.0f, 2.0f);
		Assert.True(Until(() => Host.Find("Mirror") == null, 60));
		Put(14.0f, 2.0f);
		Assert.True(Moved("key RightArrow down", "frames 30") < -1.0f);
		Driver.Run("frames 130");
		Assert.True(Moved("frames 30") > 1.5f);
		Driver.Run("key RightArrow up");
		NoExceptions();
	}

	[Fact]
	public void PickupsAreKeptAtTheExitAndLostOnDeath()
	{
		Pumpkin pumpkin = Play();
		Put(3.0f, 2.0f);
		Assert.True(Until(() => pumpkin.diamonds == 1, 60));
		// At x 40 the pumpkin dies within 100 frames. Death clears the diamond it carried, nothing
		// reaches Game's saved totals, and the diamond is back in the level after the restart.
		Put(40.0f, 2.0f);
		Assert.True(Until(() => pumpkin.dead, 100));
		Assert.Equal(0, pumpkin.diamonds);
		// The restart creates a new Pumpkin, so the wait needs a different instance in the play
		// state; pumpkin is then rebound to that instance.
		Assert.True(Until(() => Game.GetPumpkin() != pumpkin && Game.GetState() == Game.State.play));
		Assert.Equal(0, Game.GetDiamonds());
		Assert.NotNull(Host.Find("Diamond"));
		pumpkin = Game.GetPumpkin();
		Put(3.0f, 2.0f);
		Assert.True(Until(() => pumpkin.diamonds == 1, 60));
		Put(5.0f, 2.0f);
		Assert.True(Until(() => pumpkin.keys == 1, 60));
		Put(11.0f, 2.0f);
		Assert.True(Until(() => pumpkin.HasItem("item_candle"), 60));
		// The exit at x 19.5 moves the carried diamonds, keys and items into the saved totals and
		// resets the pumpkin's own count to 0.
		Put(19.5f, 2.0f);
		Assert.True(Until(() => Game.GetDiamonds() == 1, 60));
		Assert.Contains("saved diamonds 1 keys 1", Driver.Run("status"));
		Assert.True(Game.WasItemCollected("item_candle"));
		Assert.Equal(0, pumpkin.diamonds);
	}

	[Fact]
	public void FallingBelowTheDeathLineKillsAndTheLevelRestartsOnceAtTheStartPoint()
	{
		Pumpkin pumpkin = Play();
		// From x -8.5 the pumpkin falls below y -10 and dies; its body renderer is hidden and the
		// death laugh plays on the atmosphere player.
		Put(-8.5f, 2.0f);
		Assert.True(Until(() => pumpkin.dead, 100));
		Assert.True(pumpkin.transform.position.y < -10.0f);
		Assert.Contains("renderer body enabled False", Driver.Run("find Pumpkin"));
		Assert.Contains("oneshot sndDeathLaugh", Driver.Run("find AtmoPlayer"));
		// 95 frames after the death the old pumpkin is still current. The restart comes later,
		// places the new pumpkin at x 0 and logs exactly one death event; OnSectionComplete then
		// reports deaths=1.
		Driver.Run("frames 95");
		Assert.Equal(pumpkin, Game.GetPumpkin());
		Assert.True(Until(() => Game.GetPumpkin() != pumpkin && Game.GetState() == Game.State.play, 200));
		Assert.Equal(1, Count("Flurry event Death"));
		Assert.Equal(0.0f, Game.GetPumpkin().transform.position.x);
		Assert.False(Game.GetPumpkin().dead);
		Game.OnSectionComplete();
		Assert.Contains("deaths=1", Driver.log.ToString());
		NoExceptions();
	}

	[Fact]
	public void SpikesTakeAllHealthAndPinTheHead()
	{
		Pumpkin pumpkin = Play();
		// Spikes at x -6 set health to 0 and hold the pumpkin at exactly (-6, 1.6, 0) with its
		// body still drawn. The restart brings back health 100.
		Put(-6.0f, 2.5f);
		Assert.True(Until(() => pumpkin.dead, 60));
		Assert.Equal(0.0f, pumpkin.health);
		Assert.Equal(new Vector3(-6.0f, 1.6f, 0.0f), pumpkin.transform.position);
		Assert.Contains("renderer body enabled True", Driver.Run("find Pumpkin"));
		Assert.True(Until(() => Game.GetPumpkin() != pumpkin && Game.GetState() == Game.State.play, 300));
		Assert.Equal(1, Count("Flurry event Death"));
		Assert.Equal(100.0f, Game.GetPumpkin().health);
	}

	[Fact]
	public void ExitTriggerWithCameraMoveAndGoal()
	{
		Play();
		// Reaching x 19.5 in level 0 loads level 1, whose start point is x 2.
		Put(19.5f, 2.0f);
		Assert.True(Until(() => Game.GetLevelData().id == 1 && Game.GetState() == Game.State.play, 200));
		Assert.Equal(2.0f, Game.GetPumpkin().transform.position.x);
		Assert.Contains("level 1", Driver.Run("status"));
		// In level 1 the trigger at x 6 switches to showTrigger and moves the camera to (10, 3,
		// -8), where the gate is still drawn. It then returns to play with the gate hidden and the
		// camera back near x 6. The goal at x 16 ends the section in the statistics state.
		Put(6.0f, 2.0f);
		Assert.True(Until(() => Game.GetState() == Game.State.showTrigger, 100));
		Assert.True(Until(() => Camera().x == 10.0f, 60));
		Assert.Equal(new Vector3(10.0f, 3.0f, -8.0f), Camera());
		Assert.Contains("renderer Gate enabled True", Driver.Run("find Gate"));
		Assert.True(Until(() => Game.GetState() == Game.State.play, 200));
		Assert.Contains("renderer Gate enabled False", Driver.Run("find Gate"));
		Assert.Equal(6.0f, Camera().x, 1);
		Put(16.0f, 2.0f);
		Assert.True(Until(() => Game.GetState() == Game.State.sectionStatistics, 200));
		Assert.True(Game.IsSectionFinished(0));
		NoExceptions();
	}

	/// <summary>
	/// Starts play, loads level 1 through the FromLevel0 entry, and returns the Trigger on the
	/// object named Lever, read one frame after play begins.
	/// </summary>
	static Trigger Lever()
	{
		Play();
		Game.LoadLevel(1, "FromLevel0");
		Assert.True(Until(() => Game.GetLevelData().id == 1 && Game.GetState() == Game.State.play, 200));
		Driver.Run("frames 1");
		return (Trigger)Host.Find("Lever").GetComponent(typeof(Trigger));
	}

	[Fact]
	public void DeathRestartsAtTheLastStartPoint()
	{
		// A death in level 1 restarts in level 1 at x 2, not at level 0's start. Forcing the death
		// state takes the same restart path and logs a second death event.
		Lever();
		Pumpkin pumpkin = Game.GetPumpkin();
		Put(40.0f, 2.0f);
		Assert.True(Until(() => Game.GetPumpkin() != pumpkin && Game.GetState() == Game.State.play, 300));
		Assert.Equal(1, Game.GetLevelData().id);
		Assert.Equal(2.0f, Game.GetPumpkin().transform.position.x);
		Assert.Equal(1, Count("Flurry event Death"));
		pumpkin = Game.GetPumpkin();
		Game.SetNextState(Game.State.death);
		Assert.True(Until(() => Game.GetPumpkin() != pumpkin && Game.GetState() == Game.State.play, 300));
		Assert.Equal(2, Count("Flurry event Death"));
	}

	[Fact]
	public void TriggerNeedsItsItemsAndStaysSpentOnceRecorded()
	{
		Trigger lever = Lever();
		// With neededItems set, touching the lever for 40 frames does nothing. Once Game.AddItem
		// adds the candle, it fires within 60 frames.
		lever.neededItems = new string[] { "item_candle" };
		Put(6.0f, 2.0f);
		Driver.Run("frames 40");
		Assert.False(lever.triggered);
		Assert.Equal(Game.State.play, Game.GetState());
		Game.AddItem("item_candle");
		Assert.True(Until(() => Game.GetState() == Game.State.showTrigger, 60));
		Assert.True(lever.triggered);
		Assert.True(Until(() => Game.GetState() == Game.State.play, 200));
		Put(16.0f, 2.0f);
		Assert.True(Until(() => Game.GetState() == Game.State.sectionStatistics, 200));
		// Reloading level 1 creates new objects, so the wait also requires a Lever different from
		// the old one. The recorded trigger is applied on load: the new lever starts triggered
		// with collision ignored, the gate is hidden and inactive, and touching the lever again
		// stays in play.
		Game.LoadLevel(1, "FromLevel0");
		Assert.True(Until(() => Game.GetState() == Game.State.play && Host.Find("Lever") != lever.gameObject, 200));
		Driver.Run("frames 1");
		lever = (Trigger)Host.Find("Lever").GetComponent(typeof(Trigger));
		Assert.True(lever.triggered);
		Assert.True(((CollisionObject)lever.GetComponent(typeof(CollisionObject))).ignoreCollision);
		Assert.Contains("renderer Gate enabled False", Driver.Run("find Gate"));
		Assert.False(((TriggerTarget)Host.Find("Gate").GetComponent(typeof(TriggerTarget))).IsActive());
		Put(6.0f, 2.0f);
		Driver.Run("frames 60");
		Assert.Equal(Game.State.play, Game.GetState());
	}

	[Fact]
	public void TriggerWithoutCameraMoveActivatesAtOnce()
	{
		Trigger lever = Lever();
		// With moveCamToTarget false, OnTrigger skips showTrigger and opens the gate at once,
		// hiding it and making it ignore collision.
		lever.moveCamToTarget = false;
		lever.OnTrigger();
		Assert.Equal(Game.State.play, Game.GetState());
		Assert.Contains("renderer Gate enabled False", Driver.Run("find Gate"));
		Assert.True(((CollisionObject)Host.Find("Gate").GetComponent(typeof(CollisionObject))).ignoreCollision);
	}

	[Fact]
	public void EachLevelsBackgroundSoundFadesInAndOneShotsPlay()
	{
		Pumpkin pumpkin = Play();
		// When play starts, the menu music is still playing and fading out. Within 60 frames the
		// clip becomes a looping bgLevel0 below 0.1 volume, which reaches exactly 1 about 55
		// frames later.
		AudioSource atmo = Game.atmoPlayer.audio;
		Assert.Contains("audio clip bgMenu playing True", Driver.Run("find AtmoPlayer"));
		Assert.True(atmo.volume < 1.0f);
		Assert.True(Until(() => atmo.clip.name == "bgLevel0", 60));
		Assert.True(atmo.volume < 0.1f);
		Assert.True(atmo.loop);
		Driver.Run("frames 25");
		Assert.InRange(atmo.volume, 0.3f, 0.7f);
		Driver.Run("frames 30");
		Assert.Equal(1.0f, atmo.volume);
		Assert.Contains("audio clip bgLevel0 playing True", Driver.Run("find AtmoPlayer"));
		// A plain bounce plays sndJump0 and jump stage 1 plays sndJump1.
		Assert.Contains("oneshot sndJump0", Driver.Run("find Pumpkin"));
		Touch(1, "down", "texBtnJump");
		Assert.True(Until(() => pumpkin.GetJumpStage() == 1, 100));
		Assert.Contains("oneshot sndJump1", Driver.Run("find Pumpkin"));
		Touch(1, "up", "texBtnJumpH");
		// On the change to level 1 the old clip is still set when play starts and is switched to
		// bgLevel1 within 60 frames.
		Put(19.5f, 2.0f);
		Assert.True(Until(() => Game.GetLevelData().id == 1 && Game.GetState() == Game.State.play, 200));
		Assert.Equal("bgLevel0", atmo.clip.name);
		Assert.True(Until(() => atmo.clip.name == "bgLevel1", 60));
		Assert.True(atmo.isPlaying);
		Assert.True(Until(() => atmo.volume == 1.0f, 60));
		NoExceptions();
	}
}
