// Engine stand-in: time, screen, application, log, resources, input and physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Supplies engine statics backed by EngineHost state: a fixed time step and screen size,
	/// logging through EngineHost.Log, asset lookup under the build folder, input sets, and
	/// box-only physics whose Step applies gravity and sends OnTriggerEnter once per entry.
	/// </summary>
	public static class Time
	{
		public static float time;
		/// <summary>
		/// Fixed at 0.02 seconds, where Unity's value changes each frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768, unlike Unity's real screen size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Application
	{
		// The build output folder, where Resources/ is copied.
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log("log: " + message); }
		public static void LogError(object message) { EngineHost.Log("error: " + message); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// A prefab the host registered under that path; else a blank placeholder for a file
		// Resources/<path>.* under dataPath; else null.
		public static Object Load(string path)
		{
			Object o;
			if (EngineHost.prefabs.TryGetValue(path, out o) || loaded.TryGetValue(path, out o))
				return o;
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null)
				return null;
			string name = Path.GetFileNameWithoutExtension(file);
			// Any .png becomes a blank 64 by 64 texture whatever the file holds, and other file
			// kinds give null, where Unity loads the real asset.
			if (file.EndsWith(".png"))
				o = new Texture2D(64, 64) { name = name };
			else if (file.EndsWith(".mat"))
				o = new Material { name = name };
			else
				return null;
			return loaded[path] = o;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(dir))
				return new Object[0];
			return Directory.GetFiles(dir).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct().OrderBy(n => n, StringComparer.Ordinal)
				.Select(n => Load(path + "/" + n)).Where(o => systemTypeInstance.IsInstanceOfType(o)).ToArray();
		}
	}

	public static class Input
	{
		// Counted from the bottom left, as in Unity.
		public static Vector3 mousePosition { get { return new Vector3(EngineHost.mouse.x, Screen.height - EngineHost.mouse.y, 0); } }
		public static bool GetMouseButton(int button) { return EngineHost.buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return EngineHost.buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return EngineHost.buttonsUp.Contains(button); }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.keysUp.Contains(key); }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	// An axis-aligned box at the object's position; scale and rotation are not modelled.
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return transform.position + center - size * 0.5f; } }
		internal Vector3 Max { get { return transform.position + center + size * 0.5f; } }
		internal bool Holds(Vector3 p)
		{
			Vector3 a = Min, b = Max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		internal readonly HashSet<Collider> inside = new HashSet<Collider>();
		/// <summary>
		/// Mass is taken as one, where Unity's default force mode divides by the body's mass.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force * Time.deltaTime; }
		internal override void OnCopied() { }
	}

	public static class Physics
	{
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static IEnumerable<BoxCollider> Boxes(bool triggers)
		{
			return EngineHost.Objects.Where(g => g.activeInHierarchy).ToList()
				.SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => !b.destroyed && b.isTrigger == triggers);
		}

		// The nearest non-trigger box on a layer in the mask, boundaries included.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Vector3 d = direction.normalized;
			float best = float.MaxValue;
			foreach (BoxCollider b in Boxes(false))
			{
				if ((layerMask & (1 << b.gameObject.layer)) == 0)
					continue;
				float t;
				if (Enter(origin, d, b.Min, b.Max, out t) && t <= distance && t < best)
				{
					best = t;
					hitInfo.collider = b;
					hitInfo.distance = t;
					hitInfo.point = origin + d * t;
				}
			}
			return hitInfo.collider != null;
		}

		static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
		{
			float tmin = float.MinValue, tmax = float.MaxValue;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-7f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			t = tmin;
			// A ray that starts inside a box does not hit it, as in Unity.
			return tmin <= tmax && tmin >= 0;
		}

		// Gravity and velocity for each rigidbody; a rigidbody whose position enters a trigger box
		// gets OnTriggerEnter on its scripts.
		internal static void Step()
		{
			List<BoxCollider> triggers = Boxes(true).ToList();
			foreach (Rigidbody rb in EngineHost.Objects.Where(g => g.activeInHierarchy).ToList().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
			{
				rb.velocity += gravity * Time.deltaTime;
				rb.transform.position += rb.velocity * Time.deltaTime;
				foreach (BoxCollider t in triggers)
				{
					if (!t.Holds(rb.transform.position))
						rb.inside.Remove(t);
					else if (rb.inside.Add(t))
						EngineHost.Send(rb.gameObject, "OnTriggerEnter", t, false);
				}
			}
		}
	}
}
