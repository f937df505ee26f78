// Stand-in for the LANBroadcastService script (an outside script, not part of the engine): a server
// announces its world name by UDP broadcast once a second; a searcher listens on the same port and
// takes the first announcement, or gives up after searchTime. Polled in Update, no threads.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine
{
	public class LANBroadcastService : MonoBehaviour
	{
		public delegate void delJoinServer(string strIP, string strWorldName);
		public delegate void delStartServer();

		// The runner keeps this machine's loopback broadcast address.
		public string broadcastAddress = "127.255.255.255";
		public int port = 35001;
		public float searchTime = 5.0f;

		Socket announcer, listener;
		byte[] announcement;
		float nextAnnounce, searchEnd;
		delJoinServer found;
		delStartServer notFound;
		readonly byte[] buffer = new byte[2048];

		public void StartAnnounceBroadCasting(string worldName)
		{
			StopAnnouncing();
			announcement = Encoding.UTF8.GetBytes(worldName ?? "");
			try { announcer = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { EnableBroadcast = true, Blocking = false }; }
			catch (SocketException e) { Debug.LogError("LANBroadcastService: " + e.Message); return; }
			Announce();
		}

		// Listening sockets share the port (SO_REUSEADDR), so every searcher on a machine hears a
		// broadcast. A socket that can't listen still ends the search with noServerFound.
		public void StartSearchBroadCasting(delJoinServer connectToServer, delStartServer noServerFound)
		{
			StopSearching();
			found = connectToServer;
			notFound = noServerFound;
			searchEnd = Time.time + searchTime;
			try
			{
				listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { Blocking = false };
				listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException e) { Debug.LogError("LANBroadcastService: " + e.Message); CloseListener(); }
		}

		public void StopBroadCasting()
		{
			StopAnnouncing();
			StopSearching();
		}

		void Update()
		{
			if (announcer != null && Time.time >= nextAnnounce)
				Announce();
			if (found == null && notFound == null)
				return;
			string from, world;
			if (Receive(out from, out world))
			{
				delJoinServer call = found;
				StopSearching();
				if (call != null) call(from, world);
			}
			else if (Time.time >= searchEnd)
			{
				delStartServer call = notFound;
				StopSearching();
				if (call != null) call();
			}
		}

		void OnDestroy() { StopBroadCasting(); }

		void Announce()
		{
			nextAnnounce = Time.time + 1.0f;
			try { announcer.SendTo(announcement, new IPEndPoint(IPAddress.Parse(broadcastAddress), port)); }
			catch (SocketException e) { if (e.SocketErrorCode != SocketError.WouldBlock) Debug.LogError("LANBroadcastService: " + e.Message); }
		}

		bool Receive(out string from, out string world)
		{
			from = world = null;
			if (listener == null)
				return false;
			try
			{
				if (listener.Available == 0)
					return false;
				EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				int n = listener.ReceiveFrom(buffer, ref sender);
				from = ((IPEndPoint)sender).Address.ToString();
				world = Encoding.UTF8.GetString(buffer, 0, n);
				return true;
			}
			catch (SocketException e)
			{
				if (e.SocketErrorCode != SocketError.WouldBlock) Debug.LogError("LANBroadcastService: " + e.Message);
				return false;
			}
		}

		void StopAnnouncing()
		{
			if (announcer != null) announcer.Close();
			announcer = null;
		}

		void StopSearching()
		{
			found = null;
			notFound = null;
			CloseListener();
		}

		void CloseListener()
		{
			if (listener != null) listener.Close();
			listener = null;
		}
	}
}
