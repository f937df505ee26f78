/*
 * Runs Unity's legacy networking callbacks for both the hosting teacher and joining learners. It
 * turns each event into status text and game-state changes, sent with SendMessage to other
 * components on the same GameObject. CreateServer starts hosting, and when Unity then calls
 * OnServerInitialized the game is advertised either through the master server or by LAN broadcast.
 * Clients call ConnectToServer, and on success OnConnectedToServer forwards the local player to
 * SendPlayerToServer. Shutdown closes connections, clears RPCs, stops advertising and loads
 * MainMenu. Globals.NetworkData supplies the shared address, port, names and advertising mode.
 */
using System;
using UnityEngine;

[Serializable]
public class NetworkGameManager : MonoBehaviour
{
	public string message = "";
	private LANBroadcastService lanManager;
	private MainGame mainGame;
	
	// Use this for initialization
	public virtual void Awake()
	{
		// Both components must sit on this GameObject, or the as-casts leave these fields null.
		lanManager = GetComponent("LANBroadcastService") as LANBroadcastService;
		mainGame = GetComponent("MainGame") as MainGame;
	}
	
	public virtual void OnServerInitialized()
	{

		// On the server Network.player is the host itself, so this records the host's own address
		// for display.
		Globals.NetworkData.serverIP = Network.player.ipAddress;
		SendMessage("AppendMessage", Globals.Message["CreatedServer"].ToString() + " : " + Globals.NetworkData.serverIP);

		// useMasterServer picks how the game is advertised: register gameName/worldName with the
		// master server, or broadcast worldName on the LAN. Shutdown reads the same flag to undo
		// the matching one.
		if(Globals.NetworkData.useMasterServer)
    		MasterServer.RegisterHost(Globals.NetworkData.gameName, Globals.NetworkData.worldName, "Dipole");
		else
		{
			SendMessage("AppendMessage", "Εκκίνηση αυτόματης ανακοίνωσης του παιχνιδιού '" + Globals.NetworkData.worldName + "'...");
			lanManager.StartAnnounceBroadCasting(Globals.NetworkData.worldName);
		}
    	// Only this state lets new players stay connected; see OnPlayerConnected.
    	SendMessage("SetGameState", GameState.WaitingOtherPlayers);
	}
	
	public virtual void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if (msEvent == MasterServerEvent.RegistrationSucceeded)
			SendMessage("AppendMessage", "Επιτυχές master server event");
	}
	
	public virtual void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		SendMessage("AppendMessage", Globals.Message["MasterServerFailed"].ToString() + ".... " + info);
	}
	
	public virtual void OnPlayerConnected(NetworkPlayer player)
	{
		SendMessage("AppendMessage", Globals.Message["OnPlayerConnected"].ToString() + " " + player.ipAddress);
		// Once the game has left WaitingOtherPlayers, a late joiner is dropped at once, and true
		// sends it a disconnect notification.
		if(MainGame.gameState != GameState.WaitingOtherPlayers)
			Network.CloseConnection(player, true);
	}
	
	public virtual void OnPlayerDisconnected(NetworkPlayer player)
	{
		SendMessage("AppendMessage", Globals.Message["OnPlayerDisconnected"].ToString() + " " + player.ipAddress);
		// The NetworkPlayer is handed to whichever component implements RemovePlayer.
		SendMessage("RemovePlayer", player);
	}
	
	
	///////////////////// Server Functions //////////////////////
	
	public virtual void CreateServer(string strWorld, bool useMaster)
	{
		NetworkConnectionError err;
		SendMessage("SetMessage", Globals.Message["CreateServer"].ToString() + ".... " + strWorld);

        // The host's local player is always named "teacher".
        Globals.localPlayer._name = "teacher";
    	// false turns off NAT punchthrough, and numPlayers caps the connections; success is not
    	// reported here but through OnServerInitialized.
    	err = Network.InitializeServer(Globals.NetworkData.numPlayers, Globals.NetworkData.serverPort, false);
    	if(err != NetworkConnectionError.NoError)
			SendMessage("AppendMessage", Globals.Message["CreateServerFail"].ToString() + "....");
	}
	
	private void StopBroadcasting()
	{
		// Only LAN broadcasting has something to stop here.
		if(Globals.NetworkData != null && !Globals.NetworkData.useMasterServer)
		{
			lanManager.StopBroadCasting();
			SendMessage("AppendMessage", "Τέλος αυτόματης ανίχνευσης...");
		}
	}
	
	
	////////////////////////  Client Functions //////////////////////
	
	public virtual void OnConnectedToServer()
	{
		SendMessage("AppendMessage", Globals.Message["OnConnectedToServer"].ToString());
		// Set before sending, so the player record carries this client's NetworkPlayer.
		Globals.localPlayer._netPlayer = Network.player;
		SendMessage("SendPlayerToServer", Globals.localPlayer);
	}
	
	public virtual void OnFailedToConnect(NetworkConnectionError error)
	{
		SendMessage("AppendMessage", Globals.Message["OnFailedToConnect"].ToString() + " : " + error);
		SendMessage("SetGameState", GameState.ConnectionRefused);
	}
	
	private void Shutdown()
	{
    	// Destroy network items for servers and clients.
	    if (Network.isServer)
	    {
	        // Each client is closed with notification first, then the host's buffered RPCs and
	        // network objects are removed before it disconnects.
	        foreach (NetworkPlayer player in Network.connections)
	            Network.CloseConnection(player, true);
	
	        Network.RemoveRPCs(Network.player);
	        Network.DestroyPlayerObjects(Network.player);
	        Network.Disconnect();
	
			if(Globals.NetworkData.useMasterServer)
		        MasterServer.UnregisterHost();
			else
				StopBroadcasting();
		}
	
	    if (Network.isClient)
	    {
			SendMessage("AppendMessage", Globals.Message["ShutdownClient"].ToString() + "....");
	        Network.RemoveRPCs(Network.player);
	        Network.DestroyPlayerObjects(Network.player);
			// The argument is a timeout in milliseconds for sending the disconnect.
			Network.Disconnect(100);
	    }
		// Reached whether this side was a server, a client or neither.
		SendMessage("SetGameState", GameState.GameStopped);
		Application.LoadLevel("MainMenu");
	}
	
	public virtual NetworkConnectionError ConnectToServer()
	{
		SendMessage("SetMessage", Globals.Message["ConnectToServer"].ToString() + " " + Globals.NetworkData.serverIP);
		SendMessage("SetGameState", GameState.ConnectingToServer);
		// Only the immediate error is returned; the real outcome arrives later in
		// OnConnectedToServer or OnFailedToConnect.
		return Network.Connect(Globals.NetworkData.serverIP, Globals.NetworkData.serverPort);
	}
	
	public virtual void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if(Network.isServer)
		{
			SendMessage("AppendMessage", Globals.Message["ServerTerminated"].ToString());
		}
		else
		{
			// An unexpected drop shows ConnectionLost; an orderly disconnect, such as a late
			// joiner closed by the server, shows ConnectionRefused.
			if(info == NetworkDisconnection.LostConnection)
			{
				SendMessage("AppendMessage", Globals.Message["ServerLost"].ToString());
				SendMessage("SetGameState", GameState.ConnectionLost);
			}
			else
			{
				SendMessage("AppendMessage", Globals.Message["OnDisconnectedFromServer"].ToString());
				SendMessage("SetGameState", GameState.ConnectionRefused);
			}
		}
	}
	
	public virtual void OnDestroy()
	{
	}
}
