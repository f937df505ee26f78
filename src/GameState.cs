/*
 * Names the connection, waiting, error and server-reported outcome states of a game session.
 */
using UnityEngine;

[System.Serializable]
public enum GameState
{
	ConnectingToServer,

	WaitingAcceptPlayer,
	WaitingOtherPlayers,
	
	// Connection Errors
	InvalidPlayerName,
	ConnectionRefused,
	ConnectionLost,
	
	// Messages from server...
	GameStarted,
	GameWinned,
	GameLost,
	GameStopped
}
