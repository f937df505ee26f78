/*
 * Exercises the world editor through scripted pointer and key commands, then checks the resulting
 * scene objects, saved XML files and drawn controls. The Harness base constructor runs first and
 * leaves the MainMenu loaded, so this constructor's click is made from the menu. Place picks a
 * preview and then a room tile, and Tile turns tile coordinates into screen points. Save and
 * WorldFile let the save, load and play tests share a round trip through the Resources/Worlds
 * folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EditorTests : Harness
	{
		public EditorTests() { Run("click 510 185", "frames 1"); }

		// Room tile C,R under the pointer's fixed top-down view.
		static string Tile(int c, int r) { return (512 + 32 * c) + " " + (384 - 32 * r); }
		void Place(string preview, int c, int r) { Run("click " + preview, "click " + Tile(c, r)); }
		/// <summary>
		/// Re-queried on every read, so the count reflects objects added or removed since the last
		/// frame.
		/// </summary>
		static GameObject[] Dynamic { get { return GameObject.FindGameObjectsWithTag("Dynamic"); } }
		static TileActions Actions(string name) { return (TileActions)Find(name).GetComponent(typeof(TileActions)); }

		[Fact]
		public void ClicksPlaceOneObjectEachFromThePreviews()
		{
			Place("175 40", 2, 2);
			Place("255 40", 3, 3);
			Place("335 40", 4, 4);
			Run("frames 2");
			// The three placed objects plus Player and Target, the two that
			// NewKeepsOnlyTargetAndPlayer expects to remain tagged Dynamic.
			Assert.Equal(5, Dynamic.Length);
			// Tile (2, 2) lands at world x 2, z 2, and each kind keeps its own height (1 here, 0.5
			// for the next one).
			Assert.Equal(new Vector3(2, 1, 2), Find("2,Row2Tile2").transform.position);
			Assert.Equal(new Vector3(3, 0.5f, 3), Find("8,Row3Tile3").transform.position);
			Assert.NotNull(Find("19,Row4Tile4"));
		}

		[Fact]
		public void CategoriesBrowseBothWaysRoundTheEnds()
		{
			// Three clicks on the row at y 90 step through categories; the assertions then expect
			// the Obstacles category with rock, tree11 and bush9 thumbs.
			Run("click 155 90", "click 235 90", "click 315 90", "frames 1");
			Assert.True(Shows("[rock_thumb] {Obstacles}") && Shows("[tree11_thumb]") && Shows("[bush9_thumb]"));
			// Further clicks must bring back crate1, tree1 and bush1, the set the assertions tie
			// to the other end of the list.
			Run("click 195 90", "click 195 90", "click 275 90", "click 355 90", "frames 1");
			Assert.True(Shows("[crate1_thumb] {Obstacles}") && Shows("[tree1_thumb]") && Shows("[bush1_thumb]"));
		}

		[Fact]
		public void TargetPlayerAndObjectsMoveByDragging()
		{
			// Target and Player both start on tile (0, 0); the assertions show this first drag
			// moves Target, and the second drag from the same tile then moves Player.
			Run("mouse " + Tile(0, 0), "press", "mouse " + Tile(5, 5), "release");
			Run("mouse " + Tile(0, 0), "press", "mouse " + Tile(1, 2), "release", "frames 1");
			Assert.Equal(new Vector3(5, 1, 5), Find("Target").transform.position);
			Assert.Equal(new Vector3(1, 0.5f, 2), Find("Player").transform.position);
			// An obstacle keeps its own height while a tree is chosen in the panel.
			Place("175 40", 2, 2);
			Run("click 255 40", "mouse " + Tile(2, 2), "press", "mouse " + Tile(6, 6), "release", "frames 1");
			Assert.Equal(new Vector3(6, 1, 6), Find("2,Row2Tile2").transform.position);
		}

		[Fact]
		public void RightClickDeletesButNotTargetOrPlayer()
		{
			Place("175 40", 2, 2);
			// The trailing " 1" selects the second mouse button. Target stays on tile (0, 0), so
			// the second right-click tests that it is spared.
			Run("click " + Tile(2, 2) + " 1", "click " + Tile(0, 0) + " 1", "frames 1");
			Assert.Null(Find("2,Row2Tile2"));
			Assert.NotNull(Find("Target"));
		}

		[Fact]
		public void AltDragConnectsAndSaveHoldsIt()
		{
			Place("175 40", 2, 2);
			Place("175 40", 4, 4);
			// Moving the pointer from tile (2, 2) to (4, 4) while LeftAlt is held makes the
			// connection.
			Run("mouse " + Tile(2, 2), "keydown LeftAlt", "mouse " + Tile(4, 4), "keyup LeftAlt", "frames 1");
			Assert.Equal("2,Row4Tile4", Actions("2,Row2Tile2").connectedWith);
			// The connection is drawn as a line with four points.
			Assert.Equal(4, ((LineRenderer)Find("2,Row2Tile2").GetComponent(typeof(LineRenderer))).positions.Length);
			Save("Connected");
			Assert.Contains("ConnectedWith=\"2,Row4Tile4\"", File.ReadAllText(WorldFile("Connected")));
		}

		[Fact]
		public void GroundAndBackgroundPreviewsApply()
		{
			Run("click 435 90", "click 415 40", "click 515 90", "click 495 40", "frames 1");
			Assert.Equal("sand", Find("Tile3").renderer.material.mainTexture.name);
			Assert.Equal("sea", ((GUITexture)Find("BackgroundImage").GetComponent(typeof(GUITexture))).texture.name);
		}

		[Fact]
		public void NewKeepsOnlyTargetAndPlayer()
		{
			Place("175 40", 2, 2);
			Run("click 850 25", "frames 1");
			Assert.Equal(new[] { "Player", "Target" }, Dynamic.Select(g => g.name).OrderBy(n => n));
		}

		[Fact]
		public void SaveRefusesEmptyFieldsAndSays()
		{
			// "type " with nothing after it leaves the name field empty.
			Run("click 950 25", "click 350 165", "type ", "click 600 405", "frames 1");
			Assert.True(Shows("Παρακαλώ δώστε όνομα αρχείου"));
			// The OK control only appears after a successful save, so it must be absent here.
			Assert.False(Shows("OK"));
		}

		[Fact]
		public void LoadBringsBackASavedWorld()
		{
			Place("255 40", 3, 3);
			Run("click 435 90", "click 415 40");
			Save("Reload");
			// New clears the world, and a different ground is picked so that the reload has to
			// restore both the object and the texture.
			Run("click 850 25", "click 395 90", "click 415 40", "frames 1");
			Assert.Null(Find("8,Row3Tile3"));
			Run("click 900 25", "frames 1");
			// Picks the list entry for Reload.xml, whether it is drawn as a plain cell or as the
			// selected one.
			string row = Show().First(c => c.StartsWith("Cell") || c.StartsWith("Selected") ? c.EndsWith(" Reload.xml") : false);
			// Entries look like "Cell (x,y,w,h) name", so splitting on '(' ',' ')' leaves x in
			// r[1] and y in r[2]; for (300,200,...) the click lands at 305 205, just inside the
			// cell.
			string[] r = row.Split('(', ',', ')');
			Run("click " + (float.Parse(r[1]) + 5) + " " + (float.Parse(r[2]) + 5), "click 600 365", "frames 2");
			Assert.Equal(new Vector3(3, 0.5f, 3), Find("8,Row3Tile3").transform.position);
			Assert.Equal("sand", Find("Tile3").renderer.material.mainTexture.name);
		}

		[Fact]
		public void LoadWithNoSavedWorldClosesTheWindow()
		{
			// The real Worlds folder is moved aside and replaced by an empty one, so the load
			// window finds no saved worlds.
			string folder = Path.Combine(Application.dataPath, "Resources", "Worlds"), aside = folder + "Aside";
			Directory.Move(folder, aside);
			Directory.CreateDirectory(folder);
			try
			{
				Run("click 900 25", "frames 1", "click 600 365", "frames 1");
				Assert.False(Logged("error:"));
				Assert.False(Shows("Choose a world"));
			}
			finally
			{
				Directory.Delete(folder, true);
				Directory.Move(aside, folder);
			}
		}

		[Fact]
		public void SavedWorldPlaysInTheGame()
		{
			Place("255 40", 3, 3);
			Save("Played");
			Run("click 1000 25", "frames 1");
			Assert.Equal("MainMenu", EngineHost.SceneName);
			// Enters the file name in the menu and starts the game, then waits two frames for the
			// MainGame scene to load.
			Run("click 590 235", "type Played.xml", "click 510 275", "frames 2");
			Assert.Equal("MainGame", EngineHost.SceneName);
			// In the game, loaded objects carry the player's name as a suffix.
			Assert.NotNull(Find("8,Row3Tile3,Player 1"));
			Assert.NotNull(Find("Target,Player 1"));
		}

		/// <summary>
		/// Fills in the name, confirms, checks that the file and the confirmation text exist, then
		/// dismisses the message so later clicks reach the editor.
		/// </summary>
		void Save(string name)
		{
			Run("click 950 25", "click 350 165", "type " + name, "click 600 405", "frames 1");
			Assert.True(File.Exists(WorldFile(name)));
			Assert.True(Shows("The world was saved"));
			Run("click 450 185", "frames 1");
		}
		static string WorldFile(string name) { return Path.Combine(Application.dataPath, "Resources", "Worlds", name + ".xml"); }
	}
}
