// Engine stand-in: Unity's legacy networking (Network, NetworkView with [RPC], NetworkPlayer,
// BitStream) over TCP on this machine, 127.0.0.1 only. No threads: non-blocking sockets polled once a
// frame (EngineHost.NetworkPoll), so every callback runs on the game's thread and a peer's messages
// arrive in the order sent. A client talks only to the server, which relays to the other clients.
// Each message is a frame: an int32 length, then a kind byte and its fields (see Kind).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public enum RPCMode { Server = 0, Others = 1, All = 2 }

	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, AlreadyConnectedToAnotherServer = -1, ConnectionFailed = 15, TooManyConnectedPlayers = 18 }

	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

	// The server is id 0, clients get 1, 2, ... from the server; not connected is -1.
	public struct NetworkPlayer
	{
		internal int id;
		public string ipAddress;
		public int port;
		internal NetworkPlayer(int id, int port) { this.id = id; this.port = port; ipAddress = "127.0.0.1"; }
		public int externalPort { get { return port; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
		public override int GetHashCode() { return id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
	}

	public class BitStream
	{
		public bool isWriting;
		internal MemoryStream data = new MemoryStream();
		public bool isReading { get { return !isWriting; } }
		public void Serialize(ref int value)
		{
			var b = new byte[4];
			if (isWriting) data.Write(BitConverter.GetBytes(value), 0, 4);
			else if (data.Read(b, 0, 4) == 4) value = BitConverter.ToInt32(b, 0);
		}
	}

	// Scene views are numbered 1, 2, ... in the order the scene made them, the same on every peer;
	// network-instantiated ones (owner + 1) * 1000 + n, n counted by their owner.
	public class NetworkView : Behaviour
	{
		public Component observed;
		internal int id;
		internal NetworkPlayer owner;
		internal byte[] state; // the observed component's state last sent (owner) or received
		internal override void OnCopied() { id = 0; state = null; }
		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, (byte)mode, -1, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { Network.SendRPC(this, name, ToPlayer, target.id, args); }
		internal const byte ToPlayer = 3;
	}

	public static class Network
	{
		// Welcome: int id (server to a new client). Refuse: int error, then the server closes. Bye: a
		// clean close. Rpc: int view, byte mode (RPCMode or 3 for one player), int target, sender (int
		// id, int port), string name, byte count, then each argument as a type byte and its value.
		// Inst: int first view, owner (id, port), string prefab path, position, rotation, int group,
		// state (int length, bytes). Destroy: int view. State: int view, owner (id, port), state.
		enum Kind : byte { Welcome, Refuse, Bye, Rpc, Inst, Destroy, State }

		class Peer
		{
			public Socket socket;
			public NetworkPlayer player;
			public bool connected, welcomed, closed;
			public readonly List<byte> input = new List<byte>(), output = new List<byte>();
		}

		static Socket listener;                 // the server's
		static Peer server;                     // a client's connection to its server
		static readonly List<Peer> clients = new List<Peer>();
		static NetworkPlayer me = new NetworkPlayer(-1, 0);
		static int nextClient, nextView;
		static readonly List<Action> queued = new List<Action>();
		// The server's buffered instantiations, replayed to each new client: (owner, view, message).
		static readonly List<Tuple<int, int, byte[]>> buffered = new List<Tuple<int, int, byte[]>>();

		static Network() { EngineHost.NetworkPoll = Poll; }

		public static bool isServer { get { return listener != null; } }
		public static bool isClient { get { return server != null && server.welcomed; } }
		public static NetworkPlayer player { get { return me; } }
		public static NetworkPlayer[] connections
		{
			get { return isServer ? clients.Select(c => c.player).ToArray() : isClient ? new[] { server.player } : new NetworkPlayer[0]; }
		}
		public static int maxConnections;

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (isServer || server != null)
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				// SO_REUSEADDR, so that closed connections in TIME_WAIT do not hold the port.
				if (OperatingSystem.IsLinux()) s.SetRawSocketOption(1, 2, BitConverter.GetBytes(1));
				s.Bind(new IPEndPoint(IPAddress.Loopback, listenPort));
				s.Listen(16);
				s.Blocking = false;
			}
			catch (SocketException)
			{
				s.Close();
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			listener = s;
			maxConnections = connections;
			me = new NetworkPlayer(0, listenPort);
			nextClient = 1;
			nextView = 0;
			queued.Add(() => EngineHost.Broadcast("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		// The outcome comes later: OnConnectedToServer, or OnFailedToConnect.
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (isServer || server != null)
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false, NoDelay = true };
			server = new Peer { socket = s, player = new NetworkPlayer(0, remotePort) };
			IPAddress a;
			if (IP != "localhost" && !(IPAddress.TryParse(IP, out a) && IPAddress.IsLoopback(a)))
				queued.Add(() => Failed(NetworkConnectionError.ConnectionFailed)); // this machine only
			else
				try { s.Connect(IPAddress.Loopback, remotePort); }
				catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress) { }
				catch (SocketException) { queued.Add(() => Failed(NetworkConnectionError.ConnectionFailed)); }
			return NetworkConnectionError.NoError;
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			Peer p = clients.FirstOrDefault(c => c.player == target);
			if (!isServer || p == null)
				return;
			Close(p, sendDisconnectionNotification, 200);
			clients.Remove(p);
			EngineHost.Broadcast("OnPlayerDisconnected", target);
		}

		public static void Disconnect() { Disconnect(200); }
		// A clean close; this side also gets OnDisconnectedFromServer, while still server or client.
		public static void Disconnect(int timeout)
		{
			bool was = isServer || isClient;
			foreach (Peer p in clients)
				Close(p, true, timeout);
			if (server != null)
				Close(server, server.welcomed, timeout);
			if (listener != null)
				listener.Close();
			queued.Clear();
			if (was)
				EngineHost.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			Reset();
		}

		static void Reset()
		{
			clients.Clear();
			buffered.Clear();
			listener = null;
			server = null;
			me = new NetworkPlayer(-1, 0);
		}

		// Drops the buffered instantiations of that player, so new clients no longer get them.
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { buffered.RemoveAll(b => b.Item1 == playerToRemove.id); }

		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy)
		{
			foreach (NetworkView v in AllViews().Where(v => v.owner == playerToDestroy && v.id >= 1000).ToList())
				Kill(v.id, null);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			GameObject src = (GameObject)prefab;
			string path = EngineHost.prefabs.Where(kv => ReferenceEquals(kv.Value, src)).Select(kv => kv.Key).FirstOrDefault();
			if (path == null)
			{
				Debug.LogError("Network.Instantiate: " + src.name + " is not a prefab under Resources");
				return null;
			}
			int view = (Math.Max(me.id, 0) + 1) * 1000 + nextView + 1;
			nextView += Math.Max(1, Views(src).Count());
			GameObject go = Spawn(src, position, rotation, view, me, null);
			NetworkView first = Views(go).FirstOrDefault(v => v.observed);
			byte[] state = first != null ? first.state = Write(first) : new byte[0];
			byte[] msg = Msg(Kind.Inst, w =>
			{
				w.Write(view); Write(w, me); w.Write(path);
				Write(w, position); Write(w, rotation); w.Write(group);
				w.Write(state.Length); w.Write(state);
			});
			if (isServer)
				buffered.Add(Tuple.Create(me.id, view, msg));
			SendAll(msg, null);
			return go;
		}

		public static void Destroy(GameObject gameObject)
		{
			NetworkView v = gameObject ? gameObject.networkView : null;
			if (v == null)
				Debug.LogError("Couldn't destroy game object because no network view is attached to it.");
			else
				Kill(v.id, null);
		}

		// Destroys the view's object here and tells the others (the server relays).
		static void Kill(int view, Peer from)
		{
			NetworkView v = Find(view);
			if (v != null)
				Object.Destroy(v.gameObject);
			buffered.RemoveAll(b => b.Item2 == view);
			SendAll(Msg(Kind.Destroy, w => w.Write(view)), from);
		}

		static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int view, NetworkPlayer owner, byte[] state)
		{
			var go = (GameObject)Object.Instantiate(prefab, position, rotation);
			foreach (NetworkView v in Views(go))
			{
				v.id = view++;
				v.owner = owner;
			}
			EngineHost.Send(go, "OnNetworkInstantiate", new NetworkMessageInfo { sender = owner }, false);
			NetworkView first = Views(go).FirstOrDefault(v => v.observed);
			if (first != null && state != null && state.Length > 0)
				Read(first, state, owner);
			return go;
		}

		static IEnumerable<NetworkView> Views(GameObject go)
		{
			return go.components.OfType<NetworkView>().Concat(go.transform.children.SelectMany(c => Views(c.gameObject)));
		}
		static IEnumerable<NetworkView> AllViews()
		{
			return EngineHost.scene.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.OfType<NetworkView>()).Where(v => !v.destroyed);
		}
		static NetworkView Find(int view) { return view == 0 ? null : AllViews().FirstOrDefault(v => v.id == view); }

		// Called by EngineHost.LoadScene once the scene is built: its views get 1, 2, ..., owned by the server.
		internal static void SceneLoaded()
		{
			int n = 0;
			foreach (NetworkView v in AllViews())
			{
				v.id = ++n;
				v.owner = new NetworkPlayer(0, 0);
			}
		}

		internal static void SendRPC(NetworkView view, string name, byte mode, int target, object[] args)
		{
			if (!isServer && !isClient)
			{
				Debug.LogError("Can't send RPC function since no connection was started");
				return;
			}
			args = args ?? new object[0];
			SyncStates();
			byte[] msg = Msg(Kind.Rpc, w =>
			{
				w.Write(view.id); w.Write(mode); w.Write(target); Write(w, me); w.Write(name);
				w.Write((byte)args.Length);
				foreach (object a in args)
					Write(w, a);
			});
			bool local = mode == (byte)RPCMode.All || (mode == (byte)RPCMode.Server && isServer) || (mode == NetworkView.ToPlayer && target == me.id);
			if (!local || mode == (byte)RPCMode.All)
				Route(msg, mode, target, null);
			if (local)
				Call(view, name, args, me);
		}

		// Where an RPC goes from here: a client sends everything to the server; the server sends
		// Others and All to every client but the one it came from, a player's to that client.
		static void Route(byte[] msg, byte mode, int target, Peer from)
		{
			if (!isServer)
				SendAll(msg, from);
			else if (mode == NetworkView.ToPlayer)
				clients.Where(c => c.player.id == target).ToList().ForEach(c => Send(c, msg));
			else if (mode != (byte)RPCMode.Server)
				SendAll(msg, from);
		}

		static void Call(NetworkView view, string name, object[] args, NetworkPlayer sender)
		{
			bool found = false;
			foreach (MonoBehaviour mb in view.gameObject.components.OfType<MonoBehaviour>().ToList())
				foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true))
						continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] a = args;
					if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
						a = args.Concat(new object[] { new NetworkMessageInfo { sender = sender } }).ToArray();
					found = true;
					try
					{
						if (ps.Length != a.Length)
							throw new ArgumentException("takes " + ps.Length + " arguments, got " + args.Length);
						m.Invoke(mb, a);
					}
					catch (TargetInvocationException e) { EngineHost.LogException(e.InnerException); }
					catch (ArgumentException e) { Debug.LogError("RPC " + name + " on '" + view.gameObject.name + "': " + e.Message); }
				}
			if (!found)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.gameObject.name + "'");
		}

		// The owner's observed script or transform writes its state; the others' read it.
		static byte[] Write(NetworkView v) { return Serialize(v, new BitStream { isWriting = true }, me); }
		static void Read(NetworkView v, byte[] state, NetworkPlayer sender) { v.state = state; Serialize(v, new BitStream { data = new MemoryStream(state) }, sender); }
		static byte[] Serialize(NetworkView v, BitStream s, NetworkPlayer sender)
		{
			var t = v.observed as Transform;
			if (t != null)
				return Serialize(t, s);
			MethodInfo m = EngineHost.Method(v.observed.GetType(), "OnSerializeNetworkView", 2);
			try { if (m != null) m.Invoke(v.observed, new object[] { s, new NetworkMessageInfo { sender = sender } }); }
			catch (TargetInvocationException e) { EngineHost.LogException(e.InnerException); }
			return s.data.ToArray();
		}

		// An observed Transform sends its position and rotation, as Unity's NetworkView does.
		static byte[] Serialize(Transform t, BitStream s)
		{
			if (s.isWriting)
			{
				var w = new BinaryWriter(s.data);
				Write(w, t.position);
				Write(w, t.rotation);
				w.Flush();
			}
			else
			{
				var r = new BinaryReader(s.data);
				t.position = (Vector3)ReadValue(r);
				t.rotation = (Quaternion)ReadValue(r);
			}
			return s.data.ToArray();
		}

		// Once a frame: queued events, new clients, connect outcome, messages, changed states, sends.
		static void Poll()
		{
			List<Action> now = queued.ToList();
			queued.Clear();
			foreach (Action a in now)
				a();
			if (listener != null)
				Accept();
			if (server != null && !server.connected && !server.closed)
				CheckConnect();
			foreach (Peer p in Peers())
				Receive(p);
			SyncStates();
			foreach (Peer p in Peers())
				Flush(p);
		}

		// The owner sends each observed state that changed: once a frame, and before each RPC, so
		// that an RPC never overtakes the state that was set before it.
		static void SyncStates()
		{
			if (isClient || (isServer && clients.Count > 0))
				foreach (NetworkView v in AllViews().Where(v => v.owner == me && v.id != 0 && v.observed && v.enabled).ToList())
				{
					byte[] s = Write(v);
					if (s.Length == 0 || (v.state != null && s.SequenceEqual(v.state)))
						continue;
					v.state = s;
					SendAll(StateMsg(v), null);
				}
		}

		static byte[] StateMsg(NetworkView v) { return Msg(Kind.State, w => { w.Write(v.id); Write(w, v.owner); w.Write(v.state.Length); w.Write(v.state); }); }
		static List<Peer> Peers() { return server != null ? new List<Peer> { server } : clients.ToList(); }

		static void Accept()
		{
			while (listener != null && listener.Poll(0, SelectMode.SelectRead))
			{
				Socket s;
				try { s = listener.Accept(); }
				catch (SocketException) { return; }
				s.Blocking = false;
				s.NoDelay = true;
				var p = new Peer { socket = s, connected = true, welcomed = true };
				if (clients.Count >= maxConnections)
				{
					Send(p, Msg(Kind.Refuse, w => w.Write((int)NetworkConnectionError.TooManyConnectedPlayers)));
					Close(p, false, 200);
					continue;
				}
				p.player = new NetworkPlayer(nextClient++, ((IPEndPoint)s.RemoteEndPoint).Port);
				clients.Add(p);
				Send(p, Msg(Kind.Welcome, w => w.Write(p.player.id)));
				foreach (Tuple<int, int, byte[]> b in buffered)
					Send(p, b.Item3);
				foreach (NetworkView v in AllViews().Where(v => v.id != 0 && v.state != null))
					Send(p, StateMsg(v)); // the latest state of every view
				EngineHost.Broadcast("OnPlayerConnected", p.player);
			}
		}

		static void CheckConnect()
		{
			Socket s = server.socket;
			if (!s.Poll(0, SelectMode.SelectWrite) && !s.Poll(0, SelectMode.SelectError))
				return;
			// Reading SO_ERROR clears it: read it once.
			if ((int)s.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) != 0)
				Failed(NetworkConnectionError.ConnectionFailed);
			else
				server.connected = true;
		}

		static void Failed(NetworkConnectionError error)
		{
			if (server != null)
				Close(server, false, 0);
			Reset();
			EngineHost.Broadcast("OnFailedToConnect", error);
		}

		// Reads what has come, handles each whole message in order; a close without Bye is a loss.
		static void Receive(Peer p)
		{
			if (p.closed || !p.connected)
				return;
			var buf = new byte[65536];
			bool open = true;
			while (true)
			{
				SocketError err;
				int n = p.socket.Receive(buf, 0, buf.Length, SocketFlags.None, out err);
				if (err == SocketError.WouldBlock)
					break;
				if (err != SocketError.Success || n == 0)
				{
					open = false;
					break;
				}
				p.input.AddRange(buf.Take(n));
			}
			while (!p.closed && p.input.Count >= 4)
			{
				int len = BitConverter.ToInt32(p.input.GetRange(0, 4).ToArray(), 0);
				if (p.input.Count < 4 + len)
					break;
				byte[] body = p.input.GetRange(4, len).ToArray();
				p.input.RemoveRange(0, 4 + len);
				try { Handle(p, body); }
				catch (Exception e) { EngineHost.LogException(e); }
			}
			if (!open && !p.closed)
				Dropped(p, NetworkDisconnection.LostConnection);
		}

		static void Handle(Peer from, byte[] body)
		{
			var r = new BinaryReader(new MemoryStream(body));
			switch ((Kind)r.ReadByte())
			{
				case Kind.Welcome:
					me = new NetworkPlayer(r.ReadInt32(), ((IPEndPoint)from.socket.LocalEndPoint).Port);
					nextView = 0;
					from.welcomed = true;
					EngineHost.Broadcast("OnConnectedToServer", null);
					break;
				case Kind.Refuse:
					Failed((NetworkConnectionError)r.ReadInt32());
					break;
				case Kind.Bye:
					Dropped(from, NetworkDisconnection.Disconnected);
					break;
				case Kind.Rpc:
				{
					int view = r.ReadInt32();
					byte mode = r.ReadByte();
					int target = r.ReadInt32();
					NetworkPlayer sender = ReadPlayer(r);
					string name = r.ReadString();
					var args = new object[r.ReadByte()];
					for (int i = 0; i < args.Length; i++)
						args[i] = ReadValue(r);
					Route(body, mode, target, from);
					if (mode != NetworkView.ToPlayer || target == me.id)
					{
						NetworkView v = Find(view);
						if (v != null)
							Call(v, name, args, sender);
						else
							Debug.LogError("RPC " + name + ": no network view with id " + view);
					}
					break;
				}
				case Kind.Inst:
				{
					int view = r.ReadInt32();
					NetworkPlayer owner = ReadPlayer(r);
					string path = r.ReadString();
					Vector3 pos = (Vector3)ReadValue(r);
					Quaternion rot = (Quaternion)ReadValue(r);
					r.ReadInt32();
					byte[] state = r.ReadBytes(r.ReadInt32());
					Object prefab;
					if (!EngineHost.prefabs.TryGetValue(path, out prefab))
						Debug.LogError("Network.Instantiate: no prefab " + path);
					else
						Spawn((GameObject)prefab, pos, rot, view, owner, state);
					if (isServer)
						buffered.Add(Tuple.Create(owner.id, view, body));
					SendAll(body, from);
					break;
				}
				case Kind.Destroy:
					Kill(r.ReadInt32(), from);
					break;
				case Kind.State:
				{
					NetworkView v = Find(r.ReadInt32());
					NetworkPlayer owner = ReadPlayer(r);
					if (v != null && v.observed)
						Read(v, r.ReadBytes(r.ReadInt32()), owner);
					SendAll(body, from);
					break;
				}
			}
		}

		// The other side closed: cleanly (Bye) or not.
		static void Dropped(Peer p, NetworkDisconnection how)
		{
			if (p != server)
			{
				Close(p, false, 0);
				clients.Remove(p);
				EngineHost.Broadcast("OnPlayerDisconnected", p.player);
			}
			else if (!p.welcomed)
				Failed(NetworkConnectionError.ConnectionFailed);
			else
			{
				// As in Unity, the client is no longer connected when it hears of it.
				Close(p, false, 0);
				Reset();
				EngineHost.Broadcast("OnDisconnectedFromServer", how);
			}
		}

		// To the server, or from the server to every client but one.
		static void SendAll(byte[] msg, Peer except)
		{
			if (isServer)
				foreach (Peer c in clients.ToList())
					if (c != except)
						Send(c, msg);
			if (isClient && except == null)
				Send(server, msg);
		}

		static void Send(Peer p, byte[] msg)
		{
			if (p.closed)
				return;
			p.output.AddRange(BitConverter.GetBytes(msg.Length));
			p.output.AddRange(msg);
			Flush(p);
		}

		static void Flush(Peer p)
		{
			while (!p.closed && p.connected && p.output.Count > 0)
			{
				SocketError err;
				int n = p.socket.Send(p.output.ToArray(), 0, p.output.Count, SocketFlags.None, out err);
				if (n > 0)
					p.output.RemoveRange(0, n);
				if (err != SocketError.Success || n == 0)
					break; // full: the next poll goes on; broken: Receive finds out
			}
		}

		// Sends what is left (with Bye if asked), within the timeout in milliseconds, then closes.
		static void Close(Peer p, bool bye, int timeout)
		{
			if (p.closed)
				return;
			if (bye)
				Send(p, Msg(Kind.Bye, null));
			try
			{
				if (p.connected && p.output.Count > 0)
				{
					p.socket.Blocking = true;
					p.socket.SendTimeout = Math.Max(timeout, 1);
					p.socket.Send(p.output.ToArray());
				}
				p.socket.Shutdown(SocketShutdown.Send);
				// Unread input would make the close a reset, which can lose what was just sent.
				var buf = new byte[65536];
				while (p.connected && p.socket.Available > 0 && p.socket.Receive(buf) > 0) { }
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			p.socket.Close();
			p.closed = true;
		}

		static byte[] Msg(Kind kind, Action<BinaryWriter> fill)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write((byte)kind);
			if (fill != null)
				fill(w);
			w.Flush();
			return ms.ToArray();
		}

		// An RPC argument: a type byte, then the value.
		static void Write(BinaryWriter w, object o)
		{
			if (o is int) { w.Write((byte)1); w.Write((int)o); }
			else if (o is float) { w.Write((byte)2); w.Write((float)o); }
			else if (o is bool) { w.Write((byte)3); w.Write((bool)o); }
			else if (o is string) { w.Write((byte)4); w.Write((string)o); }
			else if (o is byte[]) { w.Write((byte)5); w.Write(((byte[])o).Length); w.Write((byte[])o); }
			else if (o is NetworkPlayer) { w.Write((byte)6); w.Write(((NetworkPlayer)o).id); w.Write(((NetworkPlayer)o).port); }
			else if (o is Vector3) { var v = (Vector3)o; w.Write((byte)7); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
			else if (o is Quaternion) { var q = (Quaternion)o; w.Write((byte)8); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
			else throw new ArgumentException("an RPC cannot send " + (o == null ? "null" : o.GetType().Name));
		}
		static object ReadValue(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadBoolean();
				case 4: return r.ReadString();
				case 5: return r.ReadBytes(r.ReadInt32());
				case 6: return new NetworkPlayer(r.ReadInt32(), r.ReadInt32());
				case 7: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 8: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				default: throw new InvalidDataException("bad RPC argument");
			}
		}
		static NetworkPlayer ReadPlayer(BinaryReader r) { return (NetworkPlayer)ReadValue(r); }
	}
}
