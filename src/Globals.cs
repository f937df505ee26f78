/*
 * Static game state shared by every script: network settings, the loaded world, message strings,
 * the player list, run flags and the selected player index. SetSelectedPlayer also points the main
 * camera's MouseOrbit at that player's controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Globals : MonoBehaviour
{
    
    static public NetworkDataClass NetworkData;
    static public World GameWorld = new World();
    static public Hashtable Message = new Hashtable();
    static public String Version = "1.0.0";

    static public List<Player> Players = new List<Player>();
    static public Player localPlayer;
    static public String WorldName = "Level1.xml";
    /// <summary>
    /// Stored as an int; the enum starts at 1, so Greek is 1, English 2, France 3, German 4.
    /// </summary>
    static public int Language = (int)SelectLanguage.Greek;

    static public bool RunState = false;
    static public bool ShowMessages = false;
    
    static private int _selectedPlayer = 0; 

    static public bool sound = true;

    public enum SelectLanguage { Greek = 1, English, France, German }

    /// <summary>
    /// Only an empty list returns early, so callers must pass an index below Players.Count. The
    /// camera is retargeted only when that player has a controller.
    /// </summary>
    static public void SetSelectedPlayer(int numP) {
        if (Players.Count == 0)
            return;

        Debug.Log("Setting selected player to " + numP + " of " + Players.Count);
        _selectedPlayer = numP;
        if (Players[_selectedPlayer].GetController() != null) {
            MouseOrbit mo = GameObject.Find("Main Camera").GetComponent("MouseOrbit") as MouseOrbit;
            mo.target = Players[_selectedPlayer].GetController().transform;
        }
    }
    static public int GetSelectedPlayer() {
        return _selectedPlayer;
    }
}
