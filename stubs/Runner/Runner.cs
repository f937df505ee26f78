// The runner: does the Unity player's part. Loads a scene, runs frames at 50 a second, prints every
// log line and reads commands from standard input, one a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Runner
{
	public static class RunnerMain
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double next;
		// Frames at 50 a second; the tests run them as fast as they go.
		public static bool Paced = true;

		public static void Main(string[] args)
		{
			Scenes.Register();
			EngineHost.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (!lines.IsCompleted)
			{
				string line;
				if (lines.TryTake(out line))
				{
					if (!Execute(line.Trim()))
						break;
				}
				else
					Frame();
			}
		}

		// One frame, no sooner than 20 ms after the last.
		static void Frame()
		{
			double now = clock.Elapsed.TotalMilliseconds;
			if (Paced && next > now)
				Thread.Sleep((int)Math.Ceiling(next - now));
			// Frames here wait for a fixed 20 ms slot, unlike Unity's player, which paces frames
			// by its frame-rate setting. A late frame moves the next slot to now plus 20 ms, so
			// lost time is never made up: with next at 100 and now at 130, the next frame is due
			// at 150.
			next = Math.Max(next, now) + 20;
			EngineHost.Frame();
		}

		static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static bool Execute(string line)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return true;
			try
			{
				switch (w[0])
				{
					case "mouse": EngineHost.MoveMouse(Num(w[1]), Num(w[2])); break;
					case "press": EngineHost.Press(w.Length > 1 ? int.Parse(w[1]) : 0); Frame(); break;
					case "release": EngineHost.Release(w.Length > 1 ? int.Parse(w[1]) : 0); Frame(); break;
					case "click":
						int b = w.Length > 3 ? int.Parse(w[3]) : 0;
						EngineHost.MoveMouse(Num(w[1]), Num(w[2]));
						EngineHost.Press(b); Frame();
						EngineHost.Release(b); Frame();
						break;
					case "keydown": Key(w[1], true, false); break;
					case "keyup": Key(w[1], false, true); break;
					case "key": Key(w[1], true, true); break;
					case "type": EngineHost.Type(line.Length > 5 ? line.Substring(5) : ""); Frame(); break;
					case "frames": for (int n = int.Parse(w[1]); n > 0; n--) Frame(); break;
					case "show": foreach (string c in EngineHost.Controls) Console.WriteLine(c); break;
					case "dump": Dump(w.Length > 1 ? line.Substring(5) : null); break;
					case "quit": return false;
					default: Console.WriteLine("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
			{
				Console.WriteLine("bad command: " + line);
			}
			return true;
		}

		// K is a KeyCode name, with ctrl+, alt+ or shift+ before it for a modifier.
		static void Key(string spec, bool down, bool up)
		{
			var mods = EventModifiers.None;
			string[] parts = spec.Split('+');
			foreach (string m in parts.Take(parts.Length - 1))
				mods |= m.ToLowerInvariant() == "ctrl" ? EventModifiers.Control : m.ToLowerInvariant() == "alt" ? EventModifiers.Alt : EventModifiers.Shift;
			var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[parts.Length - 1], true);
			if (down) { EngineHost.KeyDown(key, mods); Frame(); }
			if (up) { EngineHost.KeyUp(key, mods); Frame(); }
		}

		static void Dump(string name)
		{
			foreach (GameObject go in EngineHost.Objects.Where(g => name == null || g.name == name))
				Console.WriteLine(go.name + " tag=" + go.tag + " layer=" + go.layer + (go.active ? "" : " inactive") + " pos=" + go.transform.position
					+ " [" + string.Join(", ", go.components.Select(Describe)) + "]");
		}

		static string Describe(Component c)
		{
			var r = c as Renderer;
			var lr = c as LineRenderer;
			var gt = c as GUITexture;
			string s = c.GetType().Name;
			if (lr != null) return s + " points=" + lr.positions.Length;
			if (r != null) return s + " color=" + r.sharedMaterial.color + (r.sharedMaterial.mainTexture != null ? " texture=" + r.sharedMaterial.mainTexture.name : "");
			if (gt != null) return s + (gt.shown != null ? " texture=" + gt.shown.name : "");
			if (c is GUIText) return s + " text=" + ((GUIText)c).text;
			if (c is Animation) return s + " playing=" + ((Animation)c).playing;
			if (c is TileActions) return s + " connectedWith=" + ((TileActions)c).connectedWith;
			if (c is Actions) return s + " connectedWith=" + ((Actions)c).connectedWith;
			return s;
		}
	}
}
