// The runner's scenes and prefabs: placeholders for the few objects that the game's scripts look up
// or are given in the inspector. Missing art is blank.
using UnityEngine;

namespace Runner
{
	/// <summary>
	/// Builds the game's scenes in code instead of from scene files: Register first puts
	/// placeholder prefabs into EngineHost under their Resources paths, then gives EngineHost one
	/// builder per scene name, the same names that MainMenu passes to Application.LoadLevel. The
	/// prefabs have box colliders and empty renderers in place of art. Each builder makes the
	/// scene's objects and fills their inspector fields with blank textures, a named skin and
	/// sounds, and for the game and editor it lays out 8x8 tile rooms, with walls and a trigger
	/// death zone under the game's four rooms.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			RegisterPrefabs();
			EngineHost.RegisterScene("MainMenu", MainMenuScene);
			EngineHost.RegisterScene("PlayerSetup", PlayerSetupScene);
			EngineHost.RegisterScene("EditWorld", EditWorldScene);
			EngineHost.RegisterScene("MainGame", MainGameScene);
		}

		static T Add<T>(GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }
		static Texture Tex(string path) { return Resources.Load(path) as Texture; }
		static Texture2D Blank(string name, int size) { return new Texture2D(size, size) { name = name }; }

		static GameObject Make(string name, Vector3 position, string tag, int layer, Vector3 box)
		{
			var go = new GameObject(name) { tag = tag, layer = layer };
			go.transform.position = position;
			Add<Renderer>(go);
			Add<BoxCollider>(go).size = box;
			return go;
		}

		static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = localPosition;
			return go;
		}

		static void RegisterPrefabs()
		{
			var box = new Vector3(0.9f, 2, 0.9f);
			EngineHost.RegisterPrefab("Prefabs/Player", Make("Player", Vector3.zero, "Dynamic", 10, box));
			EngineHost.RegisterPrefab("Prefabs/Target", Make("Target", Vector3.zero, "Dynamic", 11, box));
			EngineHost.RegisterPrefab("Prefabs/BasicTile", Make("BasicTile", Vector3.zero, "Dynamic", 10, box));
			for (int i = 1; i < 5; i++) EngineHost.RegisterPrefab("Prefabs/crate" + i, Make("crate" + i, Vector3.zero, "Dynamic", 10, box));
			EngineHost.RegisterPrefab("Prefabs/rock", Make("rock", Vector3.zero, "Dynamic", 10, box));
			for (int i = 1; i < 12; i++) EngineHost.RegisterPrefab("Prefabs/tree" + i, Make("tree" + i, Vector3.zero, "Dynamic", 10, box));
			for (int i = 1; i < 10; i++) EngineHost.RegisterPrefab("Prefabs/bush" + i, Make("bush" + i, Vector3.zero, "Dynamic", 10, box));

			var action = new GameObject("ActionObject");
			Add<Actions>(action);
			EngineHost.RegisterPrefab("Prefabs/ActionObject", action);

			var controller = new GameObject("Controller");
			Add<ControllerObjectScript>(controller);
			Add<DynamicScript>(controller);
			Add<NetworkView>(controller).observed = controller.GetComponent(typeof(ControllerObjectScript));
			GameObject pawn = Child(controller, "Player", new Vector3(0, 0.5f, 0));
			Add<PlayerScript>(pawn);
			Add<NetworkView>(pawn).observed = pawn.transform;
			Add<Animation>(pawn);
			Add<BoxCollider>(pawn).size = new Vector3(0.9f, 1, 0.9f);
			Add<Renderer>(Child(pawn, "Lerpz", Vector3.zero));
			Add<GUIText>(Child(controller, "PlayerName", new Vector3(0, 2, 0)));
			EngineHost.RegisterPrefab("Prefabs/Controller", controller);

			// The program grid's slot, given to MainGameGUI in the inspector.
			var slot = new GameObject("GridElement");
			Add<GUITexture>(slot).pixelInset = new Rect(0, 0, 62, 62);
			Add<GUIActionCommand>(slot);
			EngineHost.RegisterPrefab("Prefabs/GridElement", slot);
		}

		// The LAN broadcast address is a setting; the runner keeps it on this machine.
		static void Lan(GameObject go) { Add<LANBroadcastService>(go).broadcastAddress = "127.255.255.255"; }

		static GUISkin Skin() { return new GUISkin { name = "uLogoSkin" }; }

		static void MainMenuScene()
		{
			var menu = new GameObject("MainMenu");
			Add<MainMenu>(menu).uLogoSkin = Skin();
			Add<SearchGameScript>(menu);
			Lan(menu);
		}

		static void PlayerSetupScene()
		{
			var setup = Add<PlayerSetup>(new GameObject("PlayerSetup"));
			setup.uLogoSkin = Skin();
			setup.colorPick = Blank("colorPick", 300);
			setup.arrowLeft = Tex("Textures/Commands/LeftArrow");
			setup.arrowRight = Tex("Textures/Commands/RightArrow");
			var player = new GameObject("Player");
			Add<Animation>(player);
			Add<Renderer>(Child(player, "Lerpz", Vector3.zero));
		}

		// An 8x8 room of tiles tagged Room on layer 9, each a child TileC of a row RowR at x = C, z = R.
		static void Room(Transform parent, Vector3 offset, Material tile)
		{
			for (int r = 0; r < 8; r++)
			{
				var row = new GameObject("Row" + r);
				row.transform.parent = parent;
				for (int c = 0; c < 8; c++)
				{
					GameObject t = Make("Tile" + c, offset + new Vector3(c, 0, r), "Room", 9, Vector3.one);
					t.renderer.sharedMaterial = tile;
					t.transform.parent = row.transform;
					Add<TileActions>(t);
				}
			}
		}

		static void Background()
		{
			// A zero inset: it holds no pointer, so the room below gets it.
			Add<GUITexture>(new GameObject("BackgroundImage"));
		}

		static void EditWorldScene()
		{
			var edit = Add<EditWorld>(new GameObject("EditWorld"));
			edit.saveIcon = Blank("saveIcon", 32);
			edit.openIcon = Blank("openIcon", 32);
			edit.newIcon = Blank("newIcon", 32);
			edit.homeIcon = Blank("homeIcon", 32);
			edit.runIcon = Blank("runIcon", 32);
			edit.roomTileMat = new Material { name = "RoomTile" };
			edit.uLogoSkin = Skin();
			Room(null, Vector3.zero, edit.roomTileMat);
			Make("Player", new Vector3(0, 0.5f, 0), "Untagged", 0, new Vector3(0.9f, 1, 0.9f));
			Background();
			new GameObject("Controller");
		}

		static void MainGameScene()
		{
			var game = new GameObject("MainGame");
			Add<MainGame>(game).playerPrefab = (GameObject)Resources.Load("Prefabs/Player");
			Add<NetworkGameManager>(game);
			Add<NetworkGame>(game).serverSkin = Skin();
			var gui = Add<MainGameGUI>(game);
			gui.commandGridElementPrefab = (GameObject)Resources.Load("Prefabs/GridElement");
			gui.clickSound = new AudioClip { name = "click" };
			gui.dropSound = new AudioClip { name = "drop" };
			gui.eraseSound = new AudioClip { name = "erase" };
			gui.uLogoSkin = Skin();
			gui.inGameHelp = Blank("inGameHelp", 64);
			Lan(game);
			Add<NetworkView>(game);
			Add<AudioSource>(game);

			Add<MouseOrbit>(new GameObject("Main Camera"));
			Background();
			new GameObject("CommandGUI");
			Add<Renderer>(new GameObject("ShadowPlayer"));
			Add<Renderer>(new GameObject("TargetBox"));
			var tile = new Material { name = "RoomTile" };
			for (int i = 0; i < 4; i++)
			{
				var offset = new Vector3(20 * i, 0, 0);
				Room(new GameObject("Room" + i).transform, offset, tile);
				// Walls ring the room, one box a side.
				Make("Wall", offset + new Vector3(-1, 1, 3.5f), "Wall", 10, new Vector3(1, 2, 10));
				Make("Wall", offset + new Vector3(8, 1, 3.5f), "Wall", 10, new Vector3(1, 2, 10));
				Make("Wall", offset + new Vector3(3.5f, 1, -1), "Wall", 10, new Vector3(10, 2, 1));
				Make("Wall", offset + new Vector3(3.5f, 1, 8), "Wall", 10, new Vector3(10, 2, 1));
			}
			GameObject death = Make("DeathZone", new Vector3(30, -10, 3.5f), "DeathZone", 0, new Vector3(200, 2, 200));
			((BoxCollider)death.GetComponent(typeof(BoxCollider))).isTrigger = true;
		}
	}
}
