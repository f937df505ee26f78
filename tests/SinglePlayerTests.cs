/*
 * Plays Level1 in single player, building programs by dragging commands into the grid and stepping
 * frames until a run ends. The constructor enters the game from the menu, Drop and Program fill
 * slots, and the tests then check the pawn, logs, textures and game state. Expected positions
 * follow the layout described below, one tile per move.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Level1: the pawn at (3, 1) facing +z, the target three tiles ahead, a crate to its right, and a
	// crate to its left connected to a tree.
	public class SinglePlayerTests : Harness
	{
		/// <summary>
		/// Screen points of the command buttons, used as the start points of drags.
		/// </summary>
		const string Forward = "40 40", Back = "110 40", Left = "40 112", Right = "110 112", Action = "180 40";

		/// <summary>
		/// Runs after the Harness constructor, so each test starts in MainGame with an empty
		/// program.
		/// </summary>
		public SinglePlayerTests() { Run("click 510 275", "frames 2"); }

		void Drop(string command, int slot, int line = 0)
		{
			Run("mouse " + command, "press", "mouse " + (463 + 70 * slot) + " " + (40 + 72 * line), "release");
		}
		/// <summary>
		/// Fills slots 0 to n-1 of the first line and then presses Play.
		/// </summary>
		void Program(params string[] commands)
		{
			for (int i = 0; i < commands.Length; i++)
				Drop(commands[i], i);
			Run("click 252 40");
		}
		static Vector3 Pawn { get { return Globals.localPlayer.GetPosition(); } }

		[Fact]
		public void ThreeForwardsReachTheTargetAndWin()
		{
			Program(Forward, Forward, Forward);
			Run("frames 200");
			Assert.True(Logged("Reached target!!! -> Target,Player 1"));
			Assert.Equal(GameState.GameWinned, MainGame.gameState);
			Assert.True(Shows("You won"));
			Run("click 520 290", "frames 1");
			Assert.Equal("MainMenu", EngineHost.SceneName);
		}

		[Fact]
		public void TurnThenWalkTheNewWay()
		{
			Program(Forward, Right, Forward);
			Run("frames 200");
			// From (3, 1) facing +z: Forward reaches (3, 2), Right turns to face +x, and Forward
			// reaches (4, 2).
			Assert.Equal(new Vector3(4, 0.5f, 2), Pawn);
			Assert.Equal(Quaternion.Euler(0, 90, 0), Globals.localPlayer.GetRotation());
		}

		[Fact]
		public void SecondLineRunsAfterTheFirstAndScrolls()
		{
			Drop(Right, 0, 1);
			Drop(Forward, 0);
			// The click at 1009 115 shows the second line, so GridElement0 shows its Right; the
			// click at 1009 38 shows the first line again.
			Run("click 1009 115", "frames 1");
			Assert.Equal("programRotateRight", ((GUITexture)Find("GridElement0").GetComponent(typeof(GUITexture))).texture.name);
			Run("click 1009 38", "frames 1");
			Assert.Equal("programMoveFront", ((GUITexture)Find("GridElement0").GetComponent(typeof(GUITexture))).texture.name);
			Run("click 252 40", "frames 150");
			// The first line's Forward must run before the second line's Right, leaving the pawn
			// at (3, 2).
			Assert.True(Log.IndexOf("log: Player 1 -> Moving Forward") < Log.IndexOf("log: Player 1 -> Rotating right"));
			Assert.Equal(new Vector3(3, 0.5f, 2), Pawn);
		}

		[Fact]
		public void ResetEmptiesTheProgramAndStopHaltsARun()
		{
			Drop(Right, 0);
			// Play after the reset must not run the Right that was dropped before it.
			Run("click 388 40", "click 252 40", "frames 60");
			Assert.False(Logged("Rotating right"));
			Program(Forward, Forward, Forward);
			// Stop after 60 frames leaves the pawn at (3, 3), short of the target at (3, 4).
			Run("frames 60", "click 320 40", "frames 200");
			Assert.Equal(new Vector3(3, 0.5f, 3), Pawn);
			Assert.False(Logged("Reached target"));
		}

		[Fact]
		public void ObstacleStopsTheRun()
		{
			// Turning right faces the crate next to the start tile, so the first Forward collides
			// and the pawn stays at (3, 1).
			Program(Right, Forward, Forward);
			Run("frames 200");
			Assert.True(Logged("Collision with -> 3,Row1Tile4,Player 1"));
			Assert.Equal(new Vector3(3, 0.5f, 1), Pawn);
			Assert.False(Globals.RunState);
		}

		[Fact]
		public void WallFallEndsInTheDeathZoneAndResets()
		{
			// Two Rights face -z, and the Forwards walk off the edge; the death zone puts the pawn
			// back at (3, 1) without a rigidbody.
			Program(Right, Right, Forward, Forward);
			Run("frames 400");
			Assert.True(Logged("Collision with -> Wall"));
			Assert.True(Logged("Entered death zone!"));
			Assert.Equal(new Vector3(3, 0.5f, 1), Pawn);
			Assert.Null(Find("Player").rigidbody);
		}

		[Fact]
		public void ActionRemovesTheConnectedObject()
		{
			// Left faces the crate that is connected to the tree; the action removes the tree and
			// turns the crate green.
			Program(Left, Action);
			Run("frames 100");
			Assert.Null(Find("8,Row6Tile6,Player 1"));
			Assert.Equal(Color.green, Find("4,Row1Tile2,Player 1").renderer.material.color);
		}

		[Fact]
		public void ActionOnAnUnconnectedObjectDoesNothing()
		{
			Program(Right, Action);
			Run("frames 100");
			Assert.True(Logged("Not connected to anything."));
			Assert.NotNull(Find("8,Row6Tile6,Player 1"));
		}

		[Fact]
		public void ActionFacingAWallDoesNothingAndTheRunGoesOn()
		{
			// One Forward facing -z and then Back cancel each other out, so the pawn must end at
			// (3, 1) after an action at the wall.
			Program(Right, Right, Forward, Action, Back);
			Run("frames 400");
			Assert.False(Logged("error:"));
			Assert.Equal(new Vector3(3, 0.5f, 1), Pawn);
		}

		[Fact]
		public void WorldLoadsTheSameUnderACommaDecimalCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma; the culture is restored in finally so that later
			// tests on this thread are not affected.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// Leaves for the menu and enters the game again, so the world is loaded under the
				// comma culture.
				Run("click 388 112", "click 510 275", "frames 2");
				Assert.Equal(new Vector3(3, 0.5f, 1), Pawn);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ShadowShowsWhereTheProgramWouldEnd()
		{
			Drop(Forward, 0);
			// After these clicks, resting the pointer on Forward must show the shadow at (3, 3),
			// two tiles ahead of the start.
			Run("click 320 112", "click 440 250", "click 510 330", "mouse 40 40", "frames 1");
			Assert.True(Find("ShadowPlayer").active);
			Assert.Equal(new Vector3(3, 0.5f, 3), Find("ShadowPlayer").transform.position);
			// Moving the pointer away must remove the shadow.
			Run("mouse 600 600", "frames 1");
			Assert.Null(Find("ShadowPlayer"));
		}

		[Fact]
		public void SoundOffSilencesDropsAndClicks()
		{
			Drop(Forward, 0);
			Assert.True(Logged("audio: drop"));
			Run("click 320 112", "click 440 290", "click 510 330");
			// Clears the log so that only sounds from the next program are counted.
			Log.Clear();
			Program(Forward);
			Assert.False(Logged("audio:"));
		}

		[Fact]
		public void HelpShowsAndHides()
		{
			Run("click 180 112", "frames 1");
			Assert.True(Shows("Texture (0,0,1024,768) [inGameHelp]"));
			Run("click 960 730", "frames 1");
			Assert.False(Shows("[inGameHelp]"));
		}

		[Fact]
		public void HoveringASlotSwapsItsTexture()
		{
			Run("mouse 463 40", "frames 1");
			// Checks the texture shown, not the texture assigned, when the pointer hovers over
			// slot 0.
			Assert.Equal("selectedCommand", ((GUITexture)Find("GridElement0").GetComponent(typeof(GUITexture))).shown.name);
			Run("mouse 600 600", "frames 1");
			Assert.Equal("emptyCommand", ((GUITexture)Find("GridElement0").GetComponent(typeof(GUITexture))).shown.name);
		}

		[Fact]
		public void BackReturnsToTheMenu()
		{
			Run("click 388 112", "frames 1");
			Assert.Equal("MainMenu", EngineHost.SceneName);
		}
	}
}
