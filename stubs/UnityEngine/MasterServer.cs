// Engine stand-in: the master server, kept in a folder that the processes of this machine share: a
// registered host is a file <folder>/<game type>/<process id>.host holding its address, port, game
// name and comment, one a line. Replies go to every script of the scene at once (Unity's come a
// frame later); a folder that can't be used gives OnFailedToConnectToMasterServer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

	public class HostData
	{
		public string[] ip;
		public int port;
		public string gameType;
		public string gameName;
		public string comment;
	}

	public static class MasterServer
	{
		public static string folder = Path.Combine(Path.GetTempPath(), "unity-master-server");

		static string registered;
		static HostData[] hosts = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			NetworkPlayer me = Network.player;
			string path = Path.Combine(TypeFolder(gameTypeName), Environment.ProcessId + ".host");
			if (!Use(() =>
			{
				if (registered != null && registered != path) Delete(registered);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// Written aside and moved in, so a reader never sees half a file.
				File.WriteAllLines(path + ".new", new[] { me.ipAddress, me.port.ToString(), gameName, comment });
				File.Move(path + ".new", path, true);
				registered = path;
			}))
				return;
			EngineHost.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void UnregisterHost()
		{
			if (registered != null && Use(() => Delete(registered)))
				registered = null;
		}

		// Hosts of processes that no longer run are left out.
		public static void RequestHostList(string gameTypeName)
		{
			var list = new List<HostData>();
			if (!Use(() =>
			{
				Directory.CreateDirectory(folder);
				string dir = TypeFolder(gameTypeName);
				if (!Directory.Exists(dir))
					return;
				string[] files = Directory.GetFiles(dir, "*.host");
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					int pid, port;
					string[] lines;
					try { lines = File.ReadAllLines(file); }
					catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { continue; }	// gone meanwhile, or not ours to read
					if (lines.Length < 4 || !int.TryParse(lines[1], out port) || !int.TryParse(Path.GetFileNameWithoutExtension(file), out pid) || !Running(pid))
						continue;
					list.Add(new HostData { ip = new[] { lines[0] }, port = port, gameType = gameTypeName, gameName = lines[2], comment = lines[3] });
				}
			}))
				return;
			hosts = list.ToArray();
		}

		public static HostData[] PollHostList() { return (HostData[])hosts.Clone(); }

		public static void ClearHostList() { hosts = new HostData[0]; }

		// Escaped so that any game type is one folder name inside the master server's folder.
		static string TypeFolder(string gameTypeName) { return Path.Combine(folder, Uri.EscapeDataString(gameTypeName).Replace(".", "%2E")); }

		static void Delete(string path) { if (File.Exists(path)) File.Delete(path); }

		static bool Running(int pid)
		{
			try { using (Process.GetProcessById(pid)) return true; }
			catch (ArgumentException) { return false; }
		}

		static bool Use(Action work)
		{
			try { work(); return true; }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				EngineHost.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed);
				return false;
			}
		}
	}
}
