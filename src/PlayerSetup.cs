/*
 * Shows the player setup screen in an IMGUI window. tempPlayer is the same object as
 * Globals.localPlayer, so name edits apply immediately; colour, avatar and team are written on
 * Exit, which then loads MainMenu. Start loads the chosen language file, finds the preview pawn
 * and its renderer, and reads every avatar texture.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSetup : MonoBehaviour
{
	public GUISkin uLogoSkin;
	public Texture2D colorPick;
	public Texture arrowLeft;
	public Texture arrowRight;
	private Vector2 pickPos;
	private int pickX;
	private int pickY;
	private Color col;
	private int avatar = 0;
	private GameObject player;
	private GameObject lerpz;
	private Rect menuRect = new Rect(550, 50, 390, 680);
	private Player tempPlayer;
	private object[] avatarList;
	private string team;
	private int teamValue;
	
	// Use this for initialization
	public virtual void Start ()
	{
		// Each SelectLanguage value picks its XML file; any other value loads none.
		switch(Globals.Language)
		{
			case (int)Globals.SelectLanguage.Greek:Utilities.LoadLanguage("Greek.xml");break;
			case (int)Globals.SelectLanguage.English:Utilities.LoadLanguage("English.xml");break;
			case (int)Globals.SelectLanguage.France:Utilities.LoadLanguage("France.xml");break;
			case (int)Globals.SelectLanguage.German:Utilities.LoadLanguage("German.xml");break;
		}
		
		// Load the avatar
		player = GameObject.Find("Player");
		lerpz = GameObject.Find("Lerpz");
		player.animation.Play("idle");
		player.animation.wrapMode = WrapMode.Loop;
		// Read all the avatar images
		avatarList = Resources.LoadAll("Textures/Avatars", typeof(Texture));
		// This copies the reference, not the Player itself.
		tempPlayer = Globals.localPlayer;
		team = Globals.localPlayer._team.ToString();
		teamValue = Globals.localPlayer._team;
		
	    col = new Color(tempPlayer._tint.x, tempPlayer._tint.y, tempPlayer._tint.z);
	    
	    lerpz.renderer.material.color = col;
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
	}
	
	public virtual void PlayerSetupWindow(int windowID)
	{
		// Ρύθμιση ονόματος
		GUI.Label(new Rect(30, 20, 100, 40), Globals.Message["Name"].ToString());
		tempPlayer._name = GUI.TextField(new Rect(100, 20, 260, 30), tempPlayer._name, 25);
		
		// Ρύθμιση χρώματος
		GUI.Label(new Rect(25, 80, 100, 40), Globals.Message["Color"].ToString());
		if(GUI.RepeatButton(new Rect(100, 80, 300, 300), colorPick, GUIStyle.none))
		{
		    pickPos = Event.current.mousePosition;
		    // Window-relative mouse position minus the button origin (100,80) gives picker
		    // coordinates. GetPixel counts y from the bottom, so y is flipped: a click at
		    // (150,130) reads pixel (50, height−50).
		    pickX = (int)(pickPos.x - 100);
		    pickY = (int)(pickPos.y - 80);
		    col = colorPick.GetPixel(pickX, colorPick.height - pickY);
	    	lerpz.renderer.material.color = col;
		}
		
		// Ρύθμιση Avatar
		GUI.Label(new Rect(25, 370, 100, 40), Globals.Message["Avatar"].ToString());
		if(GUI.Button(new Rect(135, 400, 40, 100), arrowLeft))
		{
			// The index is clamped to 0..Length−1 and does not wrap.
			avatar--;
			if(avatar < 0)
				avatar = 0;
		}
		
		GUI.Button(new Rect(170, 400, 100, 100), avatarList[avatar] as Texture2D, GUIStyle.none);
		
		if(GUI.Button(new Rect(275, 400, 40, 100), arrowRight))
		{
			avatar++;
			if(avatar > avatarList.Length - 1)
				avatar = avatarList.Length - 1;
		}
		
		// Ρύθμιση ομάδας
		GUI.Label(new Rect(30, 535, 100, 40), Globals.Message["Team"].ToString());
		team = GUI.TextField(new Rect(100, 530, 30, 40), team);

		// The slider runs 1–12, and the cast truncates. The team text is rewritten from the slider
		// every frame, so int.Parse on Exit receives digits.
		teamValue = (int)GUI.HorizontalSlider(new Rect(30, 590, 330, 30), teamValue, 1, 12);
		team = teamValue.ToString();
		
		// Exit
		if(GUI.Button(new Rect(100, 630, 200, 30), Globals.Message["Exit"].ToString()))
		{
			tempPlayer._name = tempPlayer._name.Trim();
			// An empty or all-space name becomes "Player 1".
			if(tempPlayer._name == "")
				tempPlayer._name = "Player 1";
			
			Texture tempTexture = avatarList[avatar] as Texture;
			// The avatar is stored by texture name, which the avatar setter reloads from
			// Textures/Avatars.
			tempPlayer.avatar = tempTexture.name;
			tempPlayer._tint  = new Vector3(col.r, col.g, col.b);
			tempPlayer._team = int.Parse(team);
			Globals.localPlayer = tempPlayer;
			Application.LoadLevel("MainMenu");
		}
	}
	
    public virtual void OnGUI()
    {
      	GUI.skin = uLogoSkin;
		// Window id 0 is used, and the returned rect is stored back in menuRect.
		menuRect = GUI.Window(0, menuRect, PlayerSetupWindow, "");	
    }
}
