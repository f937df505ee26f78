/*
 * Runs the game loop for single-player, server and client modes. Start resets the local player,
 * then either loads the world and marks the game started (single-player), creates a server, or
 * connects as a client. While gameState is GameStarted, FixedUpdate advances player programs one
 * command at a time. The server requests commands about once a second and steps each idle player.
 * Single-player steps only the local player while Globals.RunState is set, which Play and Stop
 * toggle.
 */
using System;
using UnityEngine;


[Serializable]
public class MainGame : MonoBehaviour 
{
    public GameObject playerPrefab;
    static public GameState gameState;

    //Private
    NetworkGameManager netManager;
    /// <summary>
    /// Seconds accumulated on the server since the last RequestCommands broadcast.
    /// </summary>
    float tick;

    //UI Functions
    void SetGameState(GameState state) {
        gameState = state;
        // Calls AppendMessage on the components of this GameObject, which logs the state name.
        SendMessage("AppendMessage", gameState.ToString());
    }
    
    static public void Play(){
        Globals.RunState = true;
    }
    static public void Stop() {
        Globals.RunState = false;
        Globals.localPlayer.Reset();
    }

    //Init calls
    void Start () {
        netManager = GetComponent(typeof(NetworkGameManager)) as NetworkGameManager;
        gameState = GameState.GameStopped;

        Globals.RunState = false;
        // Globals.localPlayer must already be assigned when Start runs.
        Globals.localPlayer.Reset();

        if (Globals.NetworkData == null) {
            Globals.GameWorld.Load(Globals.WorldName);
            SetGameState(GameState.GameStarted);
        }
        else {
            SendMessage("SetMessage", "Starting Multi Player game...");
            if (Globals.NetworkData.isServer)
                netManager.CreateServer(Globals.NetworkData.worldName, Globals.NetworkData.useMasterServer);
            else {
                if (netManager.ConnectToServer() == NetworkConnectionError.NoError) {
                    // After a successful connect, gameState stays GameStopped; this file does not
                    // start it for clients.
                    return;
                }
                else {
                    gameState = GameState.GameStopped;
                    SendMessage("AppendMessage", (String)Globals.Message["OnFailedToConnect"] + "....");
                }
            }
        }    
    }

    //Game life cycles
    void FixedUpdate () {
        if (gameState == GameState.GameStarted) {
            // Clients step nothing in this loop.
            if (Network.isClient) {
            }
            else if (Network.isServer) {
                tick += Time.deltaTime;
                // With 0.02 s fixed steps, about fifty steps pass before tick exceeds 1 and
                // resets.
                if (tick > 1) {
                    tick = 0;
                    SendMessage("RequestCommands");
                }

                //Process everything that needs to be processed
                for (int i=0; i<Globals.Players.Count; i++) {
                    // Busy players are skipped. Tick returning true starts the movement coroutine,
                    // and false resets the player.
                    if (!Globals.Players[i]._isBusy){
                        if (Globals.Players[i].GetProgram().Tick())
                            StartCoroutine(Globals.Players[i].UpdateMovement());
                        else
                            Globals.Players[i].Reset();
                    }
                }
            }
            else {
                if (Globals.RunState) {
                    if (!Globals.localPlayer._isBusy) {
                        if (Globals.localPlayer.GetProgram().Tick())
                            StartCoroutine(Globals.localPlayer.UpdateMovement());
                        else {
                            // When the local program ends, running stops and the player is reset,
                            // the same as Stop.
                            Globals.RunState = false;
                            Globals.localPlayer.Reset();
                        }
                    }
                } 
            }
        }
        else if (gameState == GameState.GameWinned) {
            //Game End
        }
        else if (gameState == GameState.GameLost) {
            //Game End
        }
        else if (gameState == GameState.GameStopped) {
        }
    }
}
