/*
 * Boots the game through the Driver and checks the path from the intro to the main menu. It also
 * covers the menu screens and options, the offline score list, the pause menu and the walking menu
 * figure. State comes from the status command, controls from the drawn GUI records, and settings
 * from Game. A data path returned by ToMenu lets a test quit and boot again on the same save.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootFadesThroughIntroToMenuOnOptions()
	{
		// The black fade is fully opaque on the first frame. The intro pages advance by a click on
		// the button, then a right-to-left swipe, then a vertical drag, after which the main menu
		// opens on the Options label.
		Driver.Boot();
		Driver.Run("frames 1");
		Assert.Equal(1.0f, Driver.Control("black").alpha);
		Assert.Contains("state intro", Driver.Run("status"));
		Driver.Run("frames 30");
		Assert.NotNull(Driver.Control("intro1"));
		Driver.Click("styleButton");
		Driver.Run("frames 30");
		Assert.NotNull(Driver.Control("intro2"));
		Assert.Null(Driver.Control("intro1"));
		Driver.Run("touch 0 down 800 400", "frames 1", "touch 0 up 300 400", "frames 30");
		Assert.NotNull(Driver.Control("intro3"));
		Driver.Run("touch 0 down 500 200", "frames 1", "touch 0 up 500 600", "frames 60");
		Assert.Contains("state mainMenu", Driver.Run("status"));
		Assert.Equal("label", Driver.Control("Options").kind);
	}

	[Fact]
	public void EscapeAndMenuKeySkipTheIntro()
	{
		Driver.ToMenu();
		Assert.Contains("state mainMenu", Driver.Run("status"));
		// Booting again and pressing the Menu key during the intro reaches the main menu within 60
		// frames.
		Driver.Boot();
		Driver.Run("frames 5", "key Menu down", "frames 1", "key Menu up", "frames 60");
		Assert.Contains("state mainMenu", Driver.Run("status"));
	}

	[Fact]
	public void MainMenuSectionsLinksAndPlay()
	{
		Driver.ToMenu();
		// The first play click shows the section selection, with one level button and a
		// closed-level image over the second section's icon. Selecting the level shows a marker,
		// the link buttons log OpenURL calls, Options shows the options again, and two play clicks
		// start level 0.
		Driver.Click("styleButtonPlay");
		Assert.Equal("label", Driver.Control("Section 1").kind);
		Assert.Single(Host.gui, _r => _r.text == "styleLevelButton");
		GUIRecord closed = Driver.Control("texLevelClosed");
		Assert.Equal(Driver.Control("iconSECTION_2").rect, closed.rect);
		Driver.Run("click 120 265", "frames 1");
		Assert.NotNull(Driver.Control("Section 1"));
		Driver.Click("styleLevelButton");
		Assert.NotNull(Driver.Control("texSelectionMarker"));
		Driver.Click("btnLink");
		Assert.Contains("OpenURL: http://www.example.com/castle", Driver.log.ToString());
		Driver.Click("btnRateMyApp");
		Assert.Contains("OpenURL: market://details?id=com.example.castle", Driver.log.ToString());
		Driver.Click("btnOptions");
		Assert.NotNull(Driver.Control("Options"));
		Driver.Click("styleButtonPlay");
		Driver.Click("styleButtonPlay");
		Driver.Run("frames 100");
		Assert.Contains("state play paused False section 0 level 0", Driver.Run("status"));
		Assert.NotNull(Driver.Control("Castle Gate"));
	}

	[Fact]
	public void OptionsSetSteeringSideAndBrightness()
	{
		string dataPath = Driver.ToMenu();
		// Steering codes are 0 for the default, 1 for Touch and 2 for Buttons, and the chosen
		// option is drawn as a label. Left-handed moves the left button into the right half, x
		// over 512.
		Driver.Click("Touch");
		Assert.Equal(1, Game.GetSteering());
		Assert.Equal("label", Driver.Control("Touch").kind);
		Driver.Click("Buttons");
		Assert.Equal(2, Game.GetSteering());
		Driver.Click("Left-handed");
		Assert.Equal(1, Game.GetSteeringLeft());
		Assert.True(Game.hud.rectBtnLeft.x > 512.0f);
		// Brightness steps by 0.1 and is clamped: eight minus steps from 1.0 stop at 0.5, and
		// thirty plus steps stop at 3.0. Steering and side survive quit and Boot.
		for(int i = 0; i < 8; i++) {
			Driver.Click("styleOptionsButtonBrightnessMinus");
		}
		Assert.Equal(0.5f, Game.brightness, 3);
		for(int i = 0; i < 30; i++) {
			Driver.Click("styleOptionsButtonBrightnessPlus");
		}
		Assert.Equal(3.0f, Game.brightness, 3);
		Driver.Run("quit");
		Driver.Boot(dataPath);
		Driver.Run("frames 1");
		Assert.Equal(2, Game.GetSteering());
		Assert.Equal(1, Game.GetSteeringLeft());
	}

	[Fact]
	public void OfflineSwitchShowsSavegameScores()
	{
		string dataPath = Driver.ToMenu();
		// While the menu shows it is connecting to the server, the saved score isn't listed. After
		// switching offline it appears as rank 1 with its name and points.
		Game.AddSectionScore(0, "Alice", 4321);
		Driver.Run("quit");
		Driver.ToMenu(dataPath);
		Assert.Contains(Host.gui, _r => _r.text.StartsWith("Connecting to server"));
		Assert.Null(Driver.Control("Alice"));
		Driver.Click("styleBtnGoOffline");
		Assert.NotNull(Driver.Control("styleBtnGoOnline"));
		Assert.NotNull(Driver.Control("1."));
		Assert.NotNull(Driver.Control("Alice"));
		Assert.NotNull(Driver.Control("4321"));
	}

	[Fact]
	public void PauseMenuContinueRestartAndLeave()
	{
		Driver.ToMenu();
		Driver.Click("styleButtonPlay");
		Driver.Click("styleButtonPlay");
		Driver.Run("frames 100");
		// The menu button and F8 both pause. Escape closes the pause menu without reopening
		// Continue, and Restart logs a restart event and resumes unpaused.
		Driver.Click("styleButtonMenu");
		Driver.Run("frames 1");
		Assert.True(Game.paused);
		Driver.Click("Continue");
		Assert.False(Game.paused);
		Driver.Run("key F8 down", "frames 1", "key F8 up", "frames 1", "key Escape down", "frames 1", "key Escape up", "frames 1");
		Assert.Null(Driver.Control("Continue"));
		Assert.False(Game.paused);
		Driver.Run("key F8 down", "frames 1", "key F8 up", "frames 1");
		Assert.True(Game.paused);
		Driver.Click("Restart");
		Assert.Contains("Flurry event RestartSection", Driver.log.ToString());
		Driver.Run("frames 100");
		Assert.Contains("state play paused False", Driver.Run("status"));
		// Escape during unpaused play leaves for the main menu. From there one play click starts
		// the game again, and Main menu in the pause menu returns there unpaused.
		Driver.Run("key Escape down", "frames 1", "key Escape up", "frames 100");
		Assert.Contains("state mainMenu", Driver.Run("status"));
		Driver.Click("styleButtonPlay");
		Driver.Run("frames 100", "key F8 down", "frames 1", "key F8 up", "frames 1");
		Driver.Click("Main menu");
		Driver.Run("frames 100");
		Assert.Contains("state mainMenu paused False", Driver.Run("status"));
	}

	[Fact]
	public void MenuFigureWalksItsPath()
	{
		Driver.ToMenu();
		// During the walk animation, the first line of the figure's find output changes within 20
		// frames, and that output holds a numeric position.
		string before = Driver.Run("find Figure(Clone)");
		Assert.Contains("animation playing walk", before);
		Driver.Run("frames 20");
		string after = Driver.Run("find Figure(Clone)");
		Assert.NotEqual(before.Split('\n')[0], after.Split('\n')[0]);
		Assert.Matches(@"position \(-?\d", after);
	}
}
