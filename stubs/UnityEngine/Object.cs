// Engine stand-in: Unity's objects, game objects, components, scripts and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Models engine objects that keep only in-memory state: Object counts as null once destroyed,
	/// GameObject holds its components with a Transform added first, and Component forwards to its
	/// game object. Instantiate copies a game object tree through CopyTree, repoints object-typed
	/// fields that refer inside the copy, then calls OnCopied and EngineHost.Awaken. Destroy only
	/// queues the object for EngineHost.
	/// </summary>
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		// A destroyed object counts as null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		// Deep-copies a game object with its children and components; references among the
		// copy's own parts point at their copies.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Unlike Unity, which also copies a component passed here and returns the copy's
			// matching component, this stub accepts only a GameObject and throws
			// InvalidCastException otherwise.
			GameObject src = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			copy.transform.parentT = null;
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			foreach (Object o in map.Values.ToList())
				foreach (FieldInfo f in Fields(o.GetType()))
				{
					Object v = f.GetValue(o) as Object;
					Object c;
					if (!ReferenceEquals(v, null) && map.TryGetValue(v, out c))
						f.SetValue(o, c);
				}
			foreach (Object o in map.Values)
			{
				var comp = o as Component;
				if (comp != null)
					comp.OnCopied();
			}
			EngineHost.Awaken(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = (GameObject)src.ShallowCopy();
			go.components = new List<Component>();
			map[src] = go;
			foreach (Component c in src.components)
			{
				var cc = (Component)c.ShallowCopy();
				cc.gameObject = go;
				go.components.Add(cc);
				map[c] = cc;
			}
			go.transform.children = new List<Transform>();
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.parentT = go.transform;
				go.transform.children.Add(cg.transform);
			}
			EngineHost.scene.Add(go);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] r;
			if (!fieldCache.TryGetValue(t, out r))
			{
				var list = new List<FieldInfo>();
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => typeof(Object).IsAssignableFrom(f.FieldType) && f.Name != "parentT"));
				fieldCache[t] = r = list.ToArray();
			}
			return r;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (Alive(obj))
				EngineHost.pendingDestroy.Add(obj);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddComponent(typeof(Transform));
			EngineHost.scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool active { get { return activeSelf; } set { SetActive(value); } }
		public void SetActive(bool value) { activeSelf = value; }
		internal bool activeInHierarchy { get { return activeSelf && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			components.Add(c);
			EngineHost.Awake(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(EngineHost.FindType(className)); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }
		public GUIText guiText { get { return GetComponent(typeof(GUIText)) as GUIText; } }
		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
		public NetworkView networkView { get { return GetComponent(typeof(NetworkView)) as NetworkView; } }

		public static GameObject Find(string name)
		{
			// Unity also accepts a slash-separated path here; this stub matches only an exact
			// name.
			return EngineHost.scene.FirstOrDefault(g => g.name == name && !g.destroyed && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.scene.Where(g => g.tag == tag && !g.destroyed && g.activeInHierarchy).ToArray();
		}

		// Calls every method of that name, public or not, on every script of the object.
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			if (!EngineHost.Send(this, methodName, value, true))
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Animation animation { get { return gameObject.animation; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public NetworkView networkView { get { return gameObject.networkView; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		internal virtual void OnCopied() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<IEnumerator> coroutines = new List<IEnumerator>();

		// Runs to the first yield now; each `yield return null` resumes the next frame.
		public void StartCoroutine(IEnumerator routine)
		{
			if (EngineHost.Step(this, routine))
				coroutines.Add(routine);
		}
		internal override void OnCopied() { started = false; coroutines = new List<IEnumerator>(); }
	}

	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public Vector3 position
		{
			// Parent scale is not applied here, unlike Unity's world position.
			get { return parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition; }
			set { localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		/// <summary>
		/// Unity also accepts a slash-separated path here; this stub searches only direct children
		/// by exact name.
		/// </summary>
		public Transform Find(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName && !c.destroyed); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
	}
}
