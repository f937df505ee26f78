// Engine stand-in: renderers, materials, GUI textures and texts, animation, audio and textures.
// Nothing is drawn; each keeps the values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial = new Material();
		bool own;
		// The renderer's own copy, made on first use, as in Unity.
		public Material material
		{
			get
			{
				if (!own)
				{
					sharedMaterial = (Material)sharedMaterial.ShallowCopy();
					own = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = false; }
		}
		internal override void OnCopied() { if (own) sharedMaterial = (Material)sharedMaterial.ShallowCopy(); }
	}

	public class LineRenderer : Renderer
	{
		public float startWidth, endWidth;
		public Color startColor, endColor;
		public Vector3[] positions = new Vector3[0];
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		// The texture as last drawn.
		internal Texture shown;
	}

	public class GUIText : Behaviour
	{
		public string text;
		public Color color = Color.white;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationState
	{
		public string name;
		public int layer;
	}

	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		public string playing;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		// A state is made on first use.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
					states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play(string animation) { playing = this[animation].name; return true; }
		public void CrossFade(string animation) { Play(animation); }
		internal override void OnCopied() { states = new Dictionary<string, AnimationState>(); }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		// The one sign of sound.
		public void PlayOneShot(AudioClip clip) { EngineHost.Log("audio: " + clip.name); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		// Coordinates wrap round, as with Unity's default repeat mode.
		int Index(int x, int y) { return ((y % height + height) % height) * width + (x % width + width) % width; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
	}
}
