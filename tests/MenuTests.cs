/*
 * Checks the main menu's language buttons and the player setup screen, including how the chosen
 * name, avatar, team and colour reach the game and how a blank name falls back to a default.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests : Harness
	{
		[Fact]
		public void MainMenuSwitchesLanguage()
		{
			Run("frames 1");
			Assert.True(Shows("Single player"));
			// The Harness constructor sets Language to 2 before each test, and this click must
			// change it to 1.
			Run("click 370 95", "frames 1");
			Assert.True(Shows("Ένας παίκτης"));
			Assert.Equal(1, Globals.Language);
			Run("click 640 95", "frames 1");
			Assert.True(Shows("Einzelspieler"));
		}

		[Fact]
		public void PlayerSetupCarriesIntoTheGame()
		{
			Run("click 510 145", "frames 1");
			Assert.Equal("PlayerSetup", EngineHost.SceneName);
			var setup = (PlayerSetup)Find("PlayerSetup").GetComponent(typeof(PlayerSetup));
			// Painting red straight into the colour picker texture means the later click on the
			// picker reads Color.red.
			setup.colorPick.SetPixel(50, 250, Color.red);
			Run("click 700 85", "type Ada", "click 700 180", "click 845 500", "click 845 500", "click 705 500",
				"click 800 655", "click 750 695", "frames 1");
			Assert.Equal("MainMenu", EngineHost.SceneName);

			Run("click 510 275", "frames 2");
			Player p = Globals.Players[0];
			Assert.Equal("Ada", p._name);
			Assert.Equal("matrix", p.avatar);
			Assert.Equal(8, p._team);
			Assert.Equal(Color.red, Find("Lerpz").renderer.material.color);
			Assert.Equal("Ada", Find("PlayerName").guiText.text);
		}

		[Fact]
		public void EmptyNameBecomesPlayerOne()
		{
			// The typed name is only spaces; it must end up as "Player 1".
			Run("click 510 145", "click 700 85", "type    ", "click 750 695", "frames 1");
			Assert.Equal("Player 1", Globals.localPlayer._name);
			Assert.Equal("MainMenu", EngineHost.SceneName);
		}
	}
}
