/*
 * Sets up a fresh, unpaced in-process game for each test by resetting the shared Globals and
 * EngineHost state and loading the MainMenu scene. Run feeds runner commands in order, and Shows,
 * Show and Logged read back drawn controls and captured log lines.
 */
using System.Collections.Generic;
using System.Linq;
using Runner;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Drives the game in this process through the runner's scenes and commands, frames unpaced.
	public abstract class Harness
	{
		/// <summary>
		/// Static, so scenes are registered only once per process even though xUnit builds a new
		/// instance for each test.
		/// </summary>
		static bool registered;
		protected readonly List<string> Log = new List<string>();

		protected Harness()
		{
			if (!registered)
			{
				Scenes.Register();
				registered = true;
			}
			RunnerMain.Paced = false;
			// Routes engine log output into this instance's Log, so Logged only sees lines from
			// the current test.
			EngineHost.Log = Log.Add;
			Globals.localPlayer = null;
			Globals.NetworkData = null;
			Globals.Language = 2;
			Globals.WorldName = "Level1.xml";
			Globals.sound = true;
			EngineHost.LoadScene("MainMenu");
			// Two frames let the menu finish loading before the test issues its first command.
			Run("frames 2");
		}

		protected void Run(params string[] commands)
		{
			foreach (string c in commands)
				RunnerMain.Execute(c);
		}

		protected List<string> Show()
		{
			return EngineHost.Controls.ToList();
		}

		protected bool Shows(string text) { return EngineHost.Controls.Any(c => c.Contains(text)); }
		protected bool Logged(string text) { return Log.Any(l => l.Contains(text)); }
		protected static GameObject Find(string name) { return GameObject.Find(name); }
	}
}
