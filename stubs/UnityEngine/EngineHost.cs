// Engine stand-in: the player loop that Unity runs (scenes, frames, messages, pointer, input events,
// end-of-frame destroys and level loads), driven by a host such as stubs/Runner or the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Runner")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static string pendingLevel;
		static bool building;
		static GameObject hovered, pressed;

		internal static Vector2 mouse;
		internal static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static readonly List<Event> events = new List<Event>();
		internal static string typed;

		public static string SceneName { get; private set; }
		public static Action<string> Log = Console.WriteLine;
		// Called once a frame after LateUpdate, for the network's socket work.
		internal static Action NetworkPoll;
		// The controls drawn in the last frame's repaint: kind, screen rect, text.
		public static readonly List<string> Controls = new List<string>();
		public static IEnumerable<GameObject> Objects { get { return scene.Where(g => !g.destroyed); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// A prefab lives outside the scene: Resources.Load hands it out, Instantiate copies it.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
			RemoveTree(prefab);
		}
		static void RemoveTree(GameObject go)
		{
			scene.Remove(go);
			foreach (Transform c in go.transform.children)
				RemoveTree(c.gameObject);
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in scene.ToList())
				DestroyNow(go);
			scene.Clear();
			pendingDestroy.Clear();
			hovered = pressed = null;
			GUI.focused = null;
			SceneName = name;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			Network.SceneLoaded();
			foreach (GameObject go in scene.ToList())
				foreach (Component c in go.components.ToList())
					Awake(c);
		}

		public static void MoveMouse(float x, float y) { mouse = new Vector2(x, y); }
		public static void Press(int button) { buttons.Add(button); buttonsDown.Add(button); events.Add(new Event(EventType.MouseDown, button)); }
		public static void Release(int button) { buttons.Remove(button); buttonsUp.Add(button); events.Add(new Event(EventType.MouseUp, button)); }
		public static void KeyDown(KeyCode key, EventModifiers modifiers) { keys.Add(key); keysDown.Add(key); events.Add(new Event(EventType.KeyDown, key, modifiers)); }
		public static void KeyUp(KeyCode key, EventModifiers modifiers) { keys.Remove(key); keysUp.Add(key); events.Add(new Event(EventType.KeyUp, key, modifiers)); }
		public static void Type(string text) { typed = text; }

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			StartPending();
			Pointer();
			// FixedUpdate and the physics step run exactly once a frame, unlike Unity, which runs
			// them zero or more times a frame to keep a fixed timestep.
			Call("FixedUpdate");
			Physics.Step();
			StartPending();
			Call("Update");
			// Every coroutine advances one step each frame whatever it yields, so a yielded wait
			// of any length lasts one frame, unlike Unity, where WaitForSeconds and similar
			// instructions delay it.
			foreach (MonoBehaviour mb in Scripts())
				foreach (IEnumerator co in mb.coroutines.ToList())
					if (!Step(mb, co))
						mb.coroutines.Remove(co);
			Call("LateUpdate");
			// The scene is drawn here, before OnGUI, as in Unity.
			foreach (GUITexture gt in Objects.SelectMany(g => g.components.OfType<GUITexture>()))
				gt.shown = gt.texture;
			if (NetworkPoll != null)
				NetworkPoll();
			// Only the queued input events and one Repaint reach OnGUI, with no Layout pass,
			// unlike Unity, which sends Layout before each event.
			events.Add(new Event(EventType.Repaint, 0));
			foreach (Event e in events)
			{
				Event.current = e;
				if (e.type == EventType.Repaint)
					Controls.Clear();
				foreach (MonoBehaviour mb in Scripts())
					if (mb.enabled && Method(mb.GetType(), "OnGUI", 0) != null)
					{
						GUI.BeginScript();
						Invoke(mb, "OnGUI");
					}
			}
			events.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
			keysDown.Clear();
			keysUp.Clear();
			typed = null;
			foreach (Object o in pendingDestroy.ToList())
				DestroyNow(o);
			pendingDestroy.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void LoadLevel(string name) { pendingLevel = name; }

		static void Pointer()
		{
			GameObject over = UnderMouse();
			if (over != hovered)
			{
				if (hovered) Send(hovered, "OnMouseExit", null, false);
				if (over) Send(over, "OnMouseEnter", null, false);
				hovered = over;
			}
			if (over) Send(over, "OnMouseOver", null, false);
			if (buttonsDown.Contains(0) && over)
			{
				Send(over, "OnMouseDown", null, false);
				pressed = over;
			}
			if (buttonsUp.Contains(0) && pressed)
			{
				Send(pressed, "OnMouseUp", null, false);
				pressed = null;
			}
		}

		// A GUITexture whose screen rect holds the pointer, else the topmost collider straight below
		// the world point of a fixed top-down view.
		static GameObject UnderMouse()
		{
			var m = new Vector2(mouse.x, Screen.height - mouse.y);
			GameObject best = null;
			float bestZ = float.MinValue, bestTop = float.MinValue;
			foreach (GameObject go in Objects.Where(g => g.activeInHierarchy).ToList())
				foreach (GUITexture gt in go.components.OfType<GUITexture>().Where(t => t.enabled))
				{
					Vector3 p = go.transform.position;
					var r = new Rect(p.x * Screen.width + gt.pixelInset.x, p.y * Screen.height + gt.pixelInset.y, gt.pixelInset.width, gt.pixelInset.height);
					if (r.Contains(m) && p.z > bestZ) { best = go; bestZ = p.z; }
				}
			if (best != null)
				return best;
			// Pointer hits ignore the camera, unlike Unity, which casts a ray from it. The world
			// point uses a fixed 32 pixels a unit around screen point (512, 384), so mouse (544,
			// 352) gives x = 1, z = 1.
			float wx = (mouse.x - 512) / 32, wz = (384 - mouse.y) / 32;
			foreach (BoxCollider bc in Physics.Boxes(false))
			{
				Vector3 min = bc.Min, max = bc.Max;
				if (wx >= min.x && wx <= max.x && wz >= min.z && wz <= max.z && max.y > bestTop) { best = bc.gameObject; bestTop = max.y; }
			}
			return best;
		}

		internal static IEnumerable<MonoBehaviour> Scripts()
		{
			return scene.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(mb => !mb.destroyed);
		}

		static void StartPending()
		{
			foreach (MonoBehaviour mb in Scripts())
				if (!mb.started && mb.enabled)
				{
					mb.started = true;
					Invoke(mb, "Start");
				}
		}

		static void Call(string method)
		{
			foreach (MonoBehaviour mb in Scripts())
				if (mb.enabled && !mb.destroyed && mb.started)
					Invoke(mb, method);
		}

		internal static void Awake(Component c)
		{
			if (!building && c is MonoBehaviour && c.gameObject.activeInHierarchy)
				Invoke(c, "Awake");
		}
		internal static void Awaken(GameObject go)
		{
			foreach (Component c in go.components.ToList())
				Awake(c);
			foreach (Transform t in go.transform.children.ToList())
				Awaken(t.gameObject);
		}

		internal static bool Step(MonoBehaviour owner, IEnumerator routine)
		{
			try { return owner && routine.MoveNext(); }
			catch (Exception e) { LogException(e); return false; }
		}

		// Sends a message to every network-aware script of the scene.
		internal static void Broadcast(string method, object value)
		{
			foreach (GameObject go in scene.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					Send(go, method, value, false);
		}

		internal static bool Send(GameObject go, string method, object value, bool withValue)
		{
			bool found = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == method && Accepts(x.GetParameters(), value));
				if (m == null)
					continue;
				found = true;
				Run(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			return found;
		}
		static bool Accepts(ParameterInfo[] ps, object value)
		{
			if (ps.Length == 0) return true;
			if (ps.Length != 1) return false;
			return value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value);
		}

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static MethodInfo Method(Type t, string name, int args)
		{
			string key = t.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return m;
		}
		static void Invoke(Component target, string name)
		{
			MethodInfo m = Method(target.GetType(), name, 0);
			if (m != null)
				Run(target, m, null);
		}
		static void Run(Component target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(target, args);
				var co = r as IEnumerator;
				if (co != null && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine(co);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}
		internal static void LogException(Exception e) { Log("error: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				go.destroyed = true;
				foreach (Component c in go.components.ToList())
					DestroyNow(c);
				scene.Remove(go);
				if (go.transform.parentT != null)
					go.transform.parentT.children.Remove(go.transform);
				return;
			}
			var comp = (Component)o;
			if (comp is MonoBehaviour)
				Invoke(comp, "OnDestroy");
			comp.destroyed = true;
			if (!comp.gameObject.destroyed)
				comp.gameObject.components.Remove(comp);
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		// A type named by string is looked up in every loaded assembly.
		internal static Type FindType(string name)
		{
			Type t;
			if (!types.TryGetValue(name, out t))
				types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
					.First(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			return t;
		}
	}
}
