/*
 * The network settings of a game, chosen in MainMenu and kept in Globals.NetworkData: whether this
 * peer hosts, which world, how the game is found (master server or LAN), the server's address and
 * port, how many players the server waits for, and the game type name on the master server.
 */
using System;

[System.Serializable]
public class NetworkDataClass
{
	public bool isServer;
	public string worldName;
	public bool useMasterServer;
	public string serverIP = "127.0.0.1";
	public int serverPort = 25000;
	public int numPlayers = 2;
	public string gameName = "ProgrammingGame";
}
