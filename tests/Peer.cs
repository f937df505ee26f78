using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
	// A runner process on this machine, fed commands on its standard input.
	public sealed class Peer : IDisposable
	{
		readonly Process process;
		readonly List<string> lines = new List<string>();
		int mark;

		public Peer()
		{
			var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Runner"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			process = Process.Start(start);
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			process.BeginOutputReadLine();
			Send("click 460 95");
		}

		public void Send(params string[] commands)
		{
			foreach (string c in commands)
				process.StandardInput.WriteLine(c);
		}

		// Waits for a line with TEXT printed since the last wait, and moves past it.
		public void Expect(string text, int seconds = 20)
		{
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				lock (lines)
					for (int i = mark; i < lines.Count; i++)
						if (lines[i].Contains(text)) { mark = i + 1; return; }
				Thread.Sleep(50);
			}
			lock (lines)
				Assert.Fail("no \"" + text + "\" in:\n" + string.Join("\n", lines.Skip(Math.Max(0, lines.Count - 40))));
		}

		// Whether any line so far holds TEXT.
		public bool Saw(string text) { lock (lines) return lines.Any(l => l.Contains(text)); }

		// Whether the controls drawn now show TEXT.
		public bool Shows(string text)
		{
			int from = mark;
			Send("show", "shown");
			Expect("unknown command: shown");
			lock (lines)
				return lines.Skip(from).Take(mark - from).Any(l => l.Contains(text));
		}

		public void Name(string name) { Send("click 510 145", "click 700 85", "type " + name, "click 750 695"); }
		public void Host(int players = 2, bool master = false)
		{
			Send("click 520 325", "type " + players);
			if (master) Send("click 510 365");
			Send("click 510 405");
			Expect("Server created");
		}
		public void Join(bool master = false)
		{
			if (master) Send("click 510 365");
			Send("click 510 455");
			Expect("127.0.0.1");
			Send("click 510 495");
		}

		// Drags each command into the next slot of the first line, then Play.
		public void Program(params string[] commands)
		{
			for (int i = 0; i < commands.Length; i++)
				Send("mouse " + commands[i], "press", "mouse " + (463 + 70 * i) + " 40", "release");
			Send("click 252 40");
		}

		public void Dispose()
		{
			try { Send("quit"); if (!process.WaitForExit(5000)) process.Kill(); }
			catch (Exception) { process.Kill(); }
			process.Dispose();
		}
	}
}
