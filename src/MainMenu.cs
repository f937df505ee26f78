/*
 * Shows the start screen in an IMGUI window: language choice, player setup, world editor, the
 * world file, a single-player game, and hosting or finding a network game. Start loads the chosen
 * language file, makes the local player if there is none yet, and finds the SearchGameScript on
 * the same object, which does the searching.
 */
using System;
using UnityEngine;

[Serializable]
public class MainMenu : MonoBehaviour
{
	public GUISkin uLogoSkin;
	private Rect menuRect = new Rect(312, 60, 400, 600);
	private SearchGameScript searchGame;
	private string numPlayers = "2";
	private bool useMasterServer = false;
	
	// Use this for initialization
	public virtual void Start ()
	{
		LoadLanguage();
		
		if(Globals.localPlayer == null)
			Globals.localPlayer = new Player("Player 1", "alien", Vector3.one, 1);
		
		searchGame = (SearchGameScript)GetComponent(typeof(SearchGameScript));
	}
	
	// Each SelectLanguage value picks its XML file; any other value loads none.
	private void LoadLanguage()
	{
		switch(Globals.Language)
		{
			case (int)Globals.SelectLanguage.Greek:Utilities.LoadLanguage("Greek.xml");break;
			case (int)Globals.SelectLanguage.English:Utilities.LoadLanguage("English.xml");break;
			case (int)Globals.SelectLanguage.France:Utilities.LoadLanguage("France.xml");break;
			case (int)Globals.SelectLanguage.German:Utilities.LoadLanguage("German.xml");break;
		}
	}
	
	private void SetLanguage(int language)
	{
		Globals.Language = language;
		LoadLanguage();
	}
	
	public virtual void MainMenuWindow(int windowID)
	{
		// Language
		if(GUI.Button(new Rect(20, 20, 85, 30), "Ελληνικά")) SetLanguage((int)Globals.SelectLanguage.Greek);
		if(GUI.Button(new Rect(110, 20, 85, 30), "English")) SetLanguage((int)Globals.SelectLanguage.English);
		if(GUI.Button(new Rect(200, 20, 85, 30), "Français")) SetLanguage((int)Globals.SelectLanguage.France);
		if(GUI.Button(new Rect(290, 20, 85, 30), "Deutsch")) SetLanguage((int)Globals.SelectLanguage.German);
		
		// Player setup and world editor
		if(GUI.Button(new Rect(20, 70, 360, 30), Globals.Message["PlayerSetup"].ToString()))
			Application.LoadLevel("PlayerSetup");
		if(GUI.Button(new Rect(20, 110, 360, 30), Globals.Message["WorldEditor"].ToString()))
			Application.LoadLevel("EditWorld");
		
		// World file
		GUI.Label(new Rect(20, 160, 150, 30), Globals.Message["Filename"].ToString());
		Globals.WorldName = GUI.TextField(new Rect(180, 160, 200, 30), Globals.WorldName);
		
		// Single player
		if(GUI.Button(new Rect(20, 200, 360, 30), Globals.Message["SinglePlayer"].ToString()))
		{
			Globals.NetworkData = null;
			Application.LoadLevel("MainGame");
		}
		
		// Network game
		GUI.Label(new Rect(20, 250, 150, 30), Globals.Message["NumPlayers"].ToString());
		numPlayers = GUI.TextField(new Rect(180, 250, 60, 30), numPlayers, 2);
		useMasterServer = GUI.Toggle(new Rect(20, 290, 360, 30), useMasterServer, Globals.Message["MasterServer"].ToString());
		
		if(GUI.Button(new Rect(20, 330, 360, 30), Globals.Message["CreateGame"].ToString()))
		{
			int players;
			// Text that is not a number keeps the default of two players.
			if(!int.TryParse(numPlayers, out players))
				players = 2;
			
			Globals.NetworkData = new NetworkDataClass();
			Globals.NetworkData.isServer = true;
			Globals.NetworkData.worldName = Globals.WorldName;
			Globals.NetworkData.numPlayers = players;
			Globals.NetworkData.useMasterServer = useMasterServer;
			Application.LoadLevel("MainGame");
		}
		
		if(searchGame.searchStatus == SearchStatus.SEARCHING)
		{
			if(GUI.Button(new Rect(20, 380, 360, 30), Globals.Message["Cancel"].ToString()))
				searchGame.CancelSearch();
		}
		else if(GUI.Button(new Rect(20, 380, 360, 30), Globals.Message["SearchGame"].ToString()))
		{
			Globals.NetworkData = new NetworkDataClass();
			Globals.NetworkData.isServer = false;
			searchGame.SearchGame(useMasterServer);
		}
		
		if(searchGame.searchStatus == SearchStatus.GAME_FOUND)
		{
			if(GUI.Button(new Rect(20, 420, 360, 30), Globals.Message["Join"].ToString()))
				Application.LoadLevel("MainGame");
		}
		
		// Search status
		switch(searchGame.searchStatus)
		{
			case SearchStatus.SEARCHING:GUI.Label(new Rect(20, 470, 360, 60), Globals.Message["Searching"].ToString());break;
			case SearchStatus.GAME_FOUND:GUI.Label(new Rect(20, 470, 360, 60), Globals.Message["GameFound"].ToString());break;
			case SearchStatus.GAME_NOT_FOUND:GUI.Label(new Rect(20, 470, 360, 60), Globals.Message["GameNotFound"].ToString());break;
		}
	}
	
	public virtual void OnGUI()
	{
		GUI.skin = uLogoSkin;
		menuRect = GUI.Window(0, menuRect, MainMenuWindow, "");
	}
}
