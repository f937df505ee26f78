/*
 * Runs the network screen and the RPC traffic between one server and its clients in a multiplayer
 * session. OnGUI hands each frame to ServerGUI or ClientGUI by role; both draw the shared chat
 * window and player list, and the server also gets a kick confirmation. Joining is a handshake:
 * the client calls SendPlayerToServer, the server's GetPlayerData checks the name, replies with
 * AcceptName or RejectName and broadcasts the list, and SendWorldToPlayers starts the game once
 * enough clients are connected. During play the server polls clients for commands, collects them
 * in GetPlayerCommands and later reports collisions and the result. Shared state lives in Globals,
 * and failures go to the message log through SendMessage("AppendMessage") instead of propagating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NetworkGame : MonoBehaviour
{
    public GUISkin serverSkin;
    
    /// <summary>
    /// Player list scroll offset, kept across frames because GUI.BeginScrollView returns the
    /// updated offset.
    /// </summary>
    Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// Local copy of Globals' selected player index; prevSelection holds the value before the
    /// selection grid runs, so a change can be written back.
    /// </summary>
    int playerSelection;
    int prevSelection;
    MainGame mainGame;
    /// <summary>
    /// Log text shown in a text area while Globals.ShowMessages is on.
    /// </summary>
    string message=string.Empty;
    Vector2 scrollChatPosition = Vector2.zero;
    Rect chatRect;
    int chatWindowHeight = 200;
    /// <summary>
    /// Row height for chat lines, used both for the scroll content height and for jumping to the
    /// newest message.
    /// </summary>
    int chatItemHeight = 25;
    string chatMessage = string.Empty;
    /// <summary>
    /// Chat history, capped at chatHistoryCount entries by dropping the oldest.
    /// </summary>
    List<GUIContent> chatMessages = new List<GUIContent>();
    /// <summary>
    /// Message count seen on the previous ChatWindow call; a difference means new messages arrived
    /// and the view scrolls to the bottom.
    /// </summary>
    int chatMessagesCount;
    int chatHistoryCount = 1000;
    /// <summary>
    /// Minimum seconds between sends; chatNextMessage is the Time.time after which the next send is
    /// accepted.
    /// </summary>
    float chatRate = 1.0f;
    float chatNextMessage;
    Texture texKickUser;
    GUIStyle buttonStyle;
    Rect confirmRect;
    /// <summary>
    /// When true, ServerGUI shows the modal kick window; the kick button sets it and either Yes or
    /// No clears it.
    /// </summary>
    bool boolConfirm;
    
    public void SetMessage(string msg)
    {
        message = msg;
        Debug.Log(msg);
    }
    
    /// <summary>
    /// Adds the line after a newline, so when the log starts empty the first line is preceded by a
    /// blank line. The other methods reach this through SendMessage.
    /// </summary>
    public void AppendMessage(string msg)
    {
        message = message + "\n" + msg;
        Debug.Log(msg);
    }

    /// <summary>
    /// serverSkin must be assigned before Start, because buttonStyle copies its button style.
    /// </summary>
    public void Start()
    {
        mainGame = (MainGame)GetComponent(typeof(MainGame));
        playerSelection = Globals.GetSelectedPlayer();
        prevSelection = playerSelection;
        // Chat window starts bottom aligned, 120 px from the left, leaving 310 px on the right; on
        // 1280x720 this gives Rect(120, 520, 970, 200).
        chatRect = new Rect(120, Screen.height - chatWindowHeight, Screen.width - 310, chatWindowHeight);
        texKickUser = Resources.Load("Textures/Commands/kick_user") as Texture;
        buttonStyle = new GUIStyle(serverSkin.button);
        buttonStyle.padding = new RectOffset(2,2,3,3);
        confirmRect = new Rect(100, 100, 300, 150);
    }

    /// <summary>
    /// Callback for the kick window. playerSelection indexes Globals.Players, so it must still be
    /// valid while the window is open. Yes closes that player's connection with a disconnection
    /// notice. DragWindow comes last so the buttons get the clicks first.
    /// </summary>
    public void ConfirmWindow(int windowID)
    {
        GUIStyle s = new GUIStyle(serverSkin.label);
        s.alignment = TextAnchor.MiddleCenter;
		string label = Globals.Message["KickPlayer"].ToString() +" <b>"+Globals.Players[playerSelection]._name +"</b>";
		GUI.Label(new Rect(10, 30, confirmRect.width - 20, confirmRect.height - 80), label, s);
		if(GUI.Button(new Rect(10, confirmRect.height - 40, 100, 30), Globals.Message["Yes"].ToString()))
        {
            Network.CloseConnection(Globals.Players[playerSelection]._netPlayer, true);
            boolConfirm = false;
        }
		if(GUI.Button(new Rect(confirmRect.width - 110, confirmRect.height - 40, 100, 30), Globals.Message["No"].ToString())){
			boolConfirm = false;
		}		
        GUI.DragWindow();
    }

    public void ServerGUI()
    {

        Rect pos = new Rect();
        // Size of the kick window, centred on screen: on 1280x720 it becomes Rect(490, 285, 300,
        // 150).
        int w = 300;
        int h = 150;
		if (Globals.ShowMessages)
			GUI.TextArea (new Rect (10, 10, Screen.width-200, Screen.height-80), message);

		// Server draws the player list on the right edge; ClientGUI draws it on the left.
		if(MainGameGUI.showPlayers > 0)
		{
			pos = new Rect (Screen.width - 185, 160, 180, Screen.height - 80);
			DrawPlayerList (pos);
		}
		
		// Back sends Shutdown to every component on this GameObject.
		if(GUI.Button(new Rect(10, Screen.height - 50, 100, 40), Globals.Message["Back"].ToString()))
			SendMessage("Shutdown");

        ShowChat();
        if (boolConfirm)
        {
            confirmRect = new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);
            // Window id 4 keeps the kick window apart from the chat window, which uses id 3.
            confirmRect = GUI.ModalWindow(4, confirmRect, ConfirmWindow, Globals.Message["ChatTitle"].ToString());
        }        
    }

    public void ClientGUI()
    {
		if (MainGameGUI.showPlayers > 0) {
			Rect pos = new Rect (10, 160, 180, Screen.height - 120);
			DrawPlayerList (pos);
		}
		
		if (Globals.ShowMessages)
			GUI.TextArea (new Rect (200, 10, 400, 300), message);

        ShowChat();
    }

	public void OnGUI()
	{
		GUI.skin = serverSkin;
        
        // The shortcuts need the modifiers to equal exactly Control, so Ctrl+Shift+M does not
        // toggle the log. Ctrl+BackQuote toggles the chat the same way.
        if(Event.current.isKey && (Event.current.type == EventType.KeyDown) && (Event.current.keyCode == KeyCode.M) && (Event.current.modifiers == EventModifiers.Control))
            Globals.ShowMessages = !Globals.ShowMessages;

        if (Event.current.isKey && (Event.current.type == EventType.KeyDown) && (Event.current.keyCode == KeyCode.BackQuote) && (Event.current.modifiers == EventModifiers.Control))
            MainGameGUI.showChat = !MainGameGUI.showChat;

        // A peer that is neither server nor client sets the skin and draws nothing else.
        if (Network.isServer)
            ServerGUI();
        else if(Network.isClient)
            ClientGUI();

	}

    /// <summary>
    /// The leading space separates the avatar icon from the name. After the add the count can be at
    /// most chatHistoryCount + 1, so removing one entry keeps the history at 1000 or fewer.
    /// </summary>
    public void AddChatMessage(string strMessage, Player curP)
    {
        chatMessages.Add(new GUIContent(" " + curP._name + " : " + strMessage, curP.avatarTexture, string.Empty));
        if (chatMessages.Count > chatHistoryCount)
            chatMessages.RemoveAt(0);
    }

    public void AddServerChatMessage(string strMessage)
    {
        // Server chat lines use the fixed label "teacher" and a fixed avatar, loaded again on
        // every call.
        chatMessages.Add(new GUIContent(" teacher : " + strMessage, Resources.Load("Textures/Avatars/matrix") as Texture, string.Empty));
        if (chatMessages.Count > chatHistoryCount)
            chatMessages.RemoveAt(0);
    }

    /// <summary>
    /// RPCMode.All makes the sender run GetChatMessage as well, so its own line appears through the
    /// same path. Only the name travels; each receiver looks up the avatar by name.
    /// </summary>
    public void SendChatMessage(Player sender, string msg)
    {
        try
        {
            networkView.RPC("GetChatMessage", RPCMode.All, sender._name, msg);
        }
        catch(Exception e)
        {
            SendMessage("AppendMessage", "SendChatMessage() -> " + e.Message);
        }
    }

    [RPC]
    public void GetChatMessage(string playerName, string msg)
    {
        try
        {
            // Any incoming message forces the chat window open.
            MainGameGUI.showChat = true;
            // The name "teacher" selects the server format. GetPlayerData rejects that name for
            // players, so the two cannot be confused.
            if (playerName == "teacher")
                AddServerChatMessage(msg);
            else
            {
                // The name match here is case-sensitive. A message from a name not in
                // Globals.Players is dropped silently.
                foreach (Player p in Globals.Players)
                {
                    if (p._name == playerName)
                    {
                        AddChatMessage(msg, p);
                        break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "GetChatMessage() -> " + e.Message);
        }
    }

    /// <summary>
    /// Draws the chat history and the input line, and sends when allowed. The height is reduced by
    /// 30 to leave room for the input row at the bottom.
    /// </summary>
    public void ChatWindow(int windowID)
    {
        float w = chatRect.width;
        float h = chatRect.height - 30;

        Rect chatPanel = new Rect(5, 20, w - 10, h - 25);
        GUIContent[] chatContents = chatMessages.ToArray();
        // Setting y to count × item height (10 messages gives 250) goes past the maximum offset,
        // and the scroll view clamps it, which shows the newest line.
        if(chatMessagesCount != chatContents.Length)
            scrollChatPosition.y = (chatContents.Length) * chatItemHeight;
        
        chatMessagesCount = chatContents.Length;

        scrollChatPosition = GUI.BeginScrollView (chatPanel, scrollChatPosition, new Rect (0,0,w - 30, chatContents.Length*chatItemHeight));
        // Selected index -1 and an ignored return value make the grid display only; the
        // "ChatMessage" style comes from the skin.
        GUI.SelectionGrid(new Rect (0,0,w - 30, chatContents.Length*chatItemHeight), -1, chatContents, 1, "ChatMessage");
        GUI.EndScrollView();

        GUI.SetNextControlName("chatMessage");
        // Input is limited to 80 characters. The control name lets the Return check and the
        // refocus below find the field.
        chatMessage = GUI.TextField(new Rect(5, chatRect.height - 30, w - 100, 25), chatMessage, 80);

        // Sending is triggered by Return released while the input field has focus, or by the Send
        // button.
        if (((Event.current.isKey && (Event.current.type == EventType.KeyUp) && (Event.current.keyCode == KeyCode.Return)) && 
            (GUI.GetNameOfFocusedControl() == "chatMessage")) || GUI.Button(new Rect(w - 90, chatRect.height - 30, 80, 25), Globals.Message["ChatSend"].ToString()))
            {
                // chatNextMessage advances even when the trimmed text is empty, so an empty send
                // also starts the one-second wait. A send at 5.0 s blocks further sends until
                // after 6.0 s.
                if(Time.time > chatNextMessage)
                {
                    chatMessage = chatMessage.Trim();
                    if (chatMessage != string.Empty)
                    {
                        SendChatMessage(Globals.localPlayer, chatMessage);
                        chatMessage = string.Empty;

                        // Focus goes back to the field so the user can type the next message
                        // without clicking.
                        GUI.FocusControl("chatMessage");
                    }
                    chatNextMessage = Time.time + chatRate;
                }
            }
        GUI.DragWindow();
    }

    public void ShowChat()
    {
        if (MainGameGUI.showChat)
            chatRect = GUI.Window(3, chatRect, ChatWindow, Globals.Message["ChatTitle"].ToString());
    }

	/// <summary>
	/// Draws a titled box with a scrollable list of player names and avatars. The selection is
	/// reloaded from Globals on every call, and a change in the grid is written back. On the server
	/// a kick button sits at the top of the box, and the list moves down 30 px to make room for it.
	/// </summary>
	public void DrawPlayerList (Rect pos)
	{
        int itemsHeight = 25;
		float x = pos.x;
		float y = pos.y;
		float w = pos.width;
		float h = pos.height;
		Rect rectLabel = new Rect (x, y, w, h);
		Rect rectList = new Rect (x , y + 20 , w , h-20);

        if (Network.isServer)
			rectList.y += 30;
		
        GUI.Box (rectLabel, Globals.Message["Players"].ToString());


		int numPlayers = Globals.Players.Count;
		
		playerSelection = Globals.GetSelectedPlayer();
		prevSelection = playerSelection;
		
        if (numPlayers > 0)
        {

            // The first entry is filled before the loop to seed maxLength; numPlayers > 0
            // guarantees it exists.
            GUIContent[] content = new GUIContent[numPlayers];
            content[0] = new GUIContent(Globals.Players[0]._name, Globals.Players[0].avatarTexture, string.Empty);
            int maxLength = content[0].text.Length;

            for (int i = 1; i < numPlayers; i++)
            {

                content[i] = new GUIContent(Globals.Players[i]._name, Globals.Players[i].avatarTexture, string.Empty);
                if (content[i].text.Length > maxLength)
                    maxLength = content[i].text.Length;
            }
            
            // The width is based on the longest name but at least 20 characters, at 7 px per
            // character. A list whose longest name is 12 characters gets content width 150; a
            // 30-character name gives 220.
            maxLength = maxLength <= 20 ? 20 : maxLength;

            scrollPosition = GUI.BeginScrollView(rectList, scrollPosition, new Rect(0, 0, (maxLength * 7) + 10, itemsHeight * numPlayers));
            playerSelection = GUI.SelectionGrid(new Rect(5, 0, (maxLength * 7) + 5, itemsHeight * numPlayers), playerSelection, content, 1, "PlayerList");
            GUI.EndScrollView();

            if(playerSelection != prevSelection)
                Globals.SetSelectedPlayer(playerSelection);

            // The kick button opens the confirmation only when a row is selected (not -1).
            if (Network.isServer && (GUI.Button(new Rect(x + 5, y + 25, 24, 24), texKickUser, buttonStyle) && playerSelection != -1))
                boolConfirm = true;
        }

	}

    /// <summary>
    /// Sets each Player's stored index to its current position in Globals.Players.
    /// </summary>
    public void UpdatePlayersData()
	{
		for(int i=0; i< Globals.Players.Count; i++)
			Globals.Players[i].SetIndex(i);
	}

	/// <summary>
	/// Server side: loads the named world first so its background and ground fields are filled,
	/// then sends them to every client. Setting maxConnections to 0 admits no new connections once
	/// the game has started.
	/// </summary>
	public void SendWorldToPlayers()
	{
        try
        {
            Globals.GameWorld.LoadToNetwork(Globals.NetworkData.worldName);
            
			networkView.RPC("GetWorldData", RPCMode.Others, 
			                                Globals.GameWorld._backgroundImage, Globals.GameWorld._groundTexture);

			Network.maxConnections = 0;
            SendMessage("SetGameState", GameState.GameStarted);
        }
        catch(Exception e)
        {
            SendMessage("AppendMessage", "SendWorldToPlayers() -> " + e.Message);
        }

    }

	/// <summary>
	/// Client side: applies the server's background image and ground texture, then starts the game.
	/// If "BackgroundImage" or a loaded resource is missing, the exception is logged and the state
	/// stays unchanged.
	/// </summary>
	[RPC]
	public void GetWorldData(string bgImage, string ground, NetworkMessageInfo info)
	{
        try
        {
            Globals.GameWorld._backgroundImage = bgImage;
            ((GUITexture)GameObject.Find("BackgroundImage").GetComponent(typeof(GUITexture))).texture = Resources.Load(Globals.GameWorld._backgroundImage) as Texture;
            
            GameObject[] array;
            
            Globals.GameWorld._groundTexture = ground;

            // Every object tagged "Room" gets the ground tile from Textures/GroundTiles/ and a
            // white tint, so the texture shows without a colour cast.
            array = GameObject.FindGameObjectsWithTag("Room");
            foreach (GameObject obj in array)
            {
				obj.renderer.material.mainTexture = Resources.Load("Textures/GroundTiles/" + Globals.GameWorld._groundTexture) as Texture;
				obj.renderer.material.color = Color.white;            
            }

            SendMessage("SetGameState", GameState.GameStarted);
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "GetWorldData() -> " + e.Message);
        }

    }

    public void SendPlayerToServer(Player player)
    {
		try
		{

            // Logs the player's connection address and ports before sending.
            SendMessage("AppendMessage", "Αποστολή δεδομένων του παίκτη..." + player._netPlayer.ipAddress);
            SendMessage("AppendMessage", "port..."+player._netPlayer.port);
            SendMessage("AppendMessage", "externalPort..."+player._netPlayer.externalPort);

            // State moves to WaitingAcceptPlayer before the send, so the server's AcceptName or
            // RejectName reply advances it from there.
            SendMessage("SetGameState", GameState.WaitingAcceptPlayer);

			byte[] playerBytes = Serializer.SerializePlayer(player);

			// The byte count travels with the data so the receiver can compare it with the array
			// it receives.
			networkView.RPC("GetPlayerData", RPCMode.Server, 
									playerBytes, playerBytes.Length);
		} 
		catch(Exception e)
		{
            SendMessage("AppendMessage", "SendPlayerToServer() -> " + e.Message);
		} 
    }

	/// <summary>
	/// Server side: checks and registers a joining player. A length mismatch or a deserialisation
	/// failure stops the game on the server.
	/// </summary>
	[RPC]
	public void GetPlayerData(byte[] playerBytes, int bytesSent, NetworkMessageInfo info)
	{
		Player player = null;
		
		if( playerBytes.Length == bytesSent )
		{
			try
			{
				player = Serializer.DeserializePlayer(playerBytes);
				// The sender's identity comes from the message info, not from the payload, and
				// _netID is its "ip:port".
				player._netPlayer = info.sender;
                player._netID = info.sender.ipAddress + ":" + info.sender.port;

				SendMessage("AppendMessage", "Λήφθηκαν δεδομένα του παίκτη..."+bytesSent + " bytes");
                SendMessage("AppendMessage", "Λήφθηκαν δεδομένα του παίκτη..." + player._name);
                SendMessage("AppendMessage", "Λήφθηκαν δεδομένα του παίκτη..." + player.avatar);
                SendMessage("AppendMessage", "Λήφθηκαν δεδομένα του παίκτη..." + player._tint);
                SendMessage("AppendMessage", "Λήφθηκαν δεδομένα του παίκτη..." + player._netID);

                bool playerExists = false;
                foreach (Player p in Globals.Players)
                {
                    // Names are compared without regard to case, so "Anna" and "anna" count as
                    // duplicates.
                    if (player._name.ToLower() == p._name.ToLower())
                    {
						SendMessage("AppendMessage", Globals.Message["PlayerNameExists"].ToString()+"...");
                        playerExists = true;
                        break;
                    }
                }
				
				// "teacher" in any casing is reserved because GetChatMessage routes that name to
				// the server format.
				if(player._name.ToLower().Equals("teacher"))
					playerExists = true;

                if (playerExists)
					networkView.RPC("RejectName", player._netPlayer, player._name);
				else
				{
					Globals.Players.Add(player);
					// The list is kept sorted by name, so indices can change after each join.
					Globals.Players.Sort( Player.CompareByName );
					
					networkView.RPC("AcceptName", player._netPlayer);

                    SendChatMessage(Globals.localPlayer, Globals.Message["PlayerEnter"].ToString() + " : <b>" + player._name + "</b>");

                    SendListToPlayers();
					
					// Counts open connections, not accepted players. With numPlayers 3, the world
					// goes out when a player is accepted while three connections are open.
					if(Network.connections.Length == Globals.NetworkData.numPlayers)
						SendWorldToPlayers();
				}
			} 
			catch(Exception e)
			{
                SendMessage("AppendMessage", "Σφάλμα στα δεδομένα παίκτη...");
				SendMessage("AppendMessage", "GetPlayerData() -> " + e.Message);
                SendMessage("SetGameState", GameState.GameStopped);
			}
		}
		else
		{
            SendMessage("AppendMessage", "Σφάλμα στα δεδομένα παίκτη...");
            SendMessage("SetGameState", GameState.GameStopped);
		}
	}

	/// <summary>
	/// Serialises the whole list and sends it to every other peer; the server keeps its own copy.
	/// </summary>
	public void SendListToPlayers()
    {
		try
		{			
			byte[] playerListBytes = Serializer.SerializePlayerList(Globals.Players);
			
			SendMessage("AppendMessage", "Αποστολή δεδομένων παίκτων..."+playerListBytes.Length + " bytes");

			networkView.RPC("GetPlayerList", RPCMode.Others,
										playerListBytes, playerListBytes.Length);
		} 
		catch(Exception e)
		{
			SendMessage("AppendMessage", "SendListToPlayers() -> " + e.Message);
		}
	}
	
	[RPC]
	public void GetPlayerList(byte[] playerListBytes, int bytesSent)
	{				
		if( playerListBytes.Length == bytesSent )
		{
			try
			{
				SendMessage("AppendMessage", "Λήφθηκαν δεδομένα των παίκτων..." + bytesSent + " bytes");
				
				// Replaces the list object entirely instead of merging, so the client's list
				// always matches the server's latest broadcast.
				Globals.Players = Serializer.DeserializePlayerList(playerListBytes);
			} 
			catch(Exception e)
			{
                SendMessage("AppendMessage", "Σφάλμα στα δεδομένα των παικτών...");
				SendMessage("AppendMessage", "GetPlayerList() -> " + e.Message);
                SendMessage("SetGameState", GameState.GameStopped);
			}
		}
		else
		{
            SendMessage("AppendMessage", "Σφάλμα στα δεδομένα των παίκτών...");
            SendMessage("SetGameState", GameState.GameStopped);
		}
	}
	
	/// <summary>
	/// Removes the first player whose connection matches. The leave notice is sent before removal
	/// while the name is still available.
	/// </summary>
	public void RemovePlayer(NetworkPlayer player)
	{
        for (int i = 0; i < Globals.Players.Count; i++)
            if (Globals.Players[i]._netPlayer == player)
            {
                SendChatMessage(Globals.localPlayer, Globals.Message["PlayerLeave"].ToString() + " : <b>" + Globals.Players[i]._name + "</b>.");
                Globals.Players.RemoveAt(i);
                // An empty list shuts down. If the selected player was removed, the selection
                // resets to 0. If the selection came after the removed row, it moves down by one
                // to stay on the same player: selected 3 with row 1 removed gives 2.
                if (Globals.Players.Count == 0)
                    SendMessage("Shutdown");
                else if (Globals.GetSelectedPlayer() == i)
                    Globals.SetSelectedPlayer(0);
                else if (Globals.GetSelectedPlayer() > i)
                    Globals.SetSelectedPlayer(Globals.GetSelectedPlayer() - 1);
                break;
            }
    }

    [RPC]
    public void RejectName(string strName)
    {
        SendMessage("AppendMessage", Globals.Message["PlayerNameExists"].ToString() + " : " + strName);
        SendMessage("SetGameState", GameState.InvalidPlayerName);

    }

	[RPC]
	public void AcceptName()
	{
        SendMessage("SetGameState", GameState.WaitingOtherPlayers);

    }

    /// <summary>
    /// Asks every other peer to run SendCommandsToServer, one poll per call.
    /// </summary>
    public void RequestCommands()
    {
        try
        {
            networkView.RPC("SendCommandsToServer", RPCMode.Others);
        }
        catch(Exception e)
        {
            SendMessage("AppendMessage", "RequestCommands() -> " + e.Message);
        }
    }

    [RPC]
    public void SendCommandsToServer()
    {
        try
        {
            // Tick is only evaluated while RunState is on. If either fails, the local program
            // stops and resets instead of sending.
            if(Globals.RunState && Globals.localPlayer.GetProgram().Tick())
            {
                int iSendCommand = Globals.localPlayer.GetProgram().GetCurrentCommand();
                SendMessage("AppendMessage", "Αποστολή εντολής..." + iSendCommand);
                networkView.RPC("GetPlayerCommands", RPCMode.Server, iSendCommand);
            }
            else
            {
                Globals.RunState = false;
                Globals.localPlayer.Reset();            
            }
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "SendCommandsToServer() -> " + e.Message);
        }
    }

    [RPC]
    public void GetPlayerCommands(int iCommand, NetworkMessageInfo info)
    {
        try
        {
            // Finds the sending player by connection and adds the command to that player's program
            // queue. Commands from an unknown sender are ignored.
            for (int i = 0; i < Globals.Players.Count; i++)
                if (Globals.Players[i]._netPlayer == info.sender)
                {
                    SendMessage("AppendMessage", "Λήψη εντολής του παίκτη " + Globals.Players[i]._name + " -> " + iCommand);
                    Globals.Players[i].GetProgram().Command.Add(iCommand);
                    break;
                }
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "GetPlayerCommands() -> " + e.Message);
        }                
    }

    public void SendCollisionToPlayer(NetworkPlayer netP)
    {
        try
        {
            // Sent only to the player who collided.
            networkView.RPC("GetCollision", netP);
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "SendCollisionToPlayer() -> " + e.Message);
        }
    }

    [RPC]
    public void GetCollision()
    {
        SendMessage("AppendMessage", "Σύγκρουση!!!");
        // A collision resets the local player and stops its program.
        Globals.localPlayer.Reset();
        Globals.RunState = false;
    }

    public void NotifyForWinner(NetworkPlayer winP)
    {
        try
        {
            // Each player in the list gets exactly one result RPC: WinnedGame if its connection
            // equals winP, LostGame otherwise. Only the winner gets a chat announcement.
            for (int i = 0; i < Globals.Players.Count; i++)
            if (Globals.Players[i]._netPlayer == winP )
            {
                SendChatMessage(Globals.localPlayer, "<b>"+ Globals.Players[i]._name + "</b> "+ Globals.Message["PlayerWin"].ToString());
                networkView.RPC("WinnedGame", Globals.Players[i]._netPlayer);
            }
            else
                networkView.RPC("LostGame", Globals.Players[i]._netPlayer);

        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "NotifyForWinner() -> " + e.Message);
        }             
    }

    [RPC]
    public void WinnedGame()
    {
        SendMessage("AppendMessage", "Server says -> Νίκησες!!!");
        Globals.localPlayer.Reset();
        Globals.RunState = false;
        // The state goes through the cached MainGame component rather than this component's
        // SendMessage.
        mainGame.SendMessage("SetGameState", GameState.GameWinned);
    }

    [RPC]
    public void LostGame()
    {
        SendMessage("AppendMessage", "Server says -> Έχασες!!!");
        Globals.localPlayer.Reset();
        Globals.RunState = false;
        mainGame.SendMessage("SetGameState", GameState.GameLost);
    }

    /// <summary>
    /// strObjects must have at least two entries, the source object name and the name of the object
    /// it connects with. Fewer entries raise an exception that is logged.
    /// </summary>
    public void SendAction(string[] strObjects)
    {
        try
        {
            string strSource = strObjects[0];
            string strConnectedWith = strObjects[1];

            // RPCMode.All applies the action on the sender too, so every peer changes the same
            // scene objects.
            networkView.RPC("PerformAction", RPCMode.All, strSource, strConnectedWith);
        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "SendAction() -> " + e.Message);
        }             
    }

    /// <summary>
    /// Looks up both objects by name, so the names must match on every peer. The source turns green
    /// and the connected object is destroyed.
    /// </summary>
    [RPC]
    public void PerformAction(string strSource, string strConnectedWith)
    {
        Debug.Log("Action Source -> " + strSource);
        GameObject.Find(strSource).transform.renderer.material.color = Color.green;
        Debug.Log("Action connected to -> " + strConnectedWith);
        Destroy(GameObject.Find(strConnectedWith));
    }

    /// <summary>
    /// Serialises the object description and broadcasts it with its length to all peers, including
    /// this one; each builds it through GameWorld.
    /// </summary>
    public void CreateNetworkObject(ObjectData obj)
    {
        try
        {
            byte[] objData = Serializer.SerializeObject(obj);
            networkView.RPC("CreateObject", RPCMode.All, objData, objData.Length);

        }
        catch (Exception e)
        {
            SendMessage("AppendMessage", "CreateNetworkObject() -> " + e.Message);
        }             
    }

    [RPC]
    public void CreateObject(byte[] objData, int bytesSent)
    {
        // If the length does not match, only the reported byte count is logged and nothing is
        // created.
        if (objData.Length == bytesSent)
        {
            try
            {
                Globals.GameWorld.CreateObject(Serializer.DeserializeObject(objData));
            }
            catch (Exception e)
            {
                SendMessage("AppendMessage", "CreateObject() -> " + e.Message);
            }
        }
        else
            SendMessage("AppendMessage", "CreateObject() -> " + bytesSent + " bytes");
    }

}
