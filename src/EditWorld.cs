/*
 * Runs a tile-based world editor scene. Each frame Update reads three shared static values (the
 * hovered tile, the tile an action started on, and an action code) and uses them to place, move,
 * delete or link objects on floor tiles tagged "Room". Every object tagged "Dynamic" carries a
 * TileActions component whose connectedWith string names the object it links to, with "Controller"
 * meaning no link, and DrawConnectedLines turns those names into LineRenderer paths. OnGUI draws a
 * toolbar for choosing prefabs, ground and background, plus save, load and confirmation windows
 * chosen by openWindow. Save writes the world to XML under Resources/Worlds, and Load rebuilds it
 * by prefab index.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

[System.Serializable]
public class EditWorld : MonoBehaviour {
	
	/// <summary>
	/// Static so that other components can set them. Update reads action as 1 = place, 2 = move, 3
	/// = connect and 0 = idle, but only ever sets 0 and 3 itself.
	/// </summary>
	[System.NonSerialized]
	public static GameObject currentTile;
	[System.NonSerialized]
	public static GameObject actionTile;
	[System.NonSerialized]
	public static int action;
	
	public Texture saveIcon;
	public Texture openIcon;
	public Texture newIcon;
	public Texture homeIcon;
	public Texture runIcon;
	
	public Material roomTileMat;
	public GUISkin uLogoSkin;
	
	GameObject 				targetTile;
	GameObject 				playerTile;
	/// <summary>
	/// Index into Globals.GameWorld._prefab and prefabThumbList. Placed objects take it as the
	/// prefix of their name, and indices from 7 up are set at height 0.5 instead of 1.
	/// </summary>
	private int				currentPrefab;
	private Rect 			mainPanelRect = new Rect(20, 0, 1004, 100);
	private Rect			saveRect = new Rect(312, 100, 400, 340);
	private Rect			loadRect = new Rect(312, 100, 400, 300);
	private Rect			okRect = new Rect(312, 100, 400, 120);
	private bool			mainPanelOpen;
	private List<Texture>			prefabThumbList = new List<Texture>();
	private object[] 		backgroundList;
	private object[] 		groundTileList;
	/// <summary>
	/// Slots 0, 1 and 2 hold the obstacle, tree and bush shown in the toolbar, within 2–7, 8–18 and
	/// 19–27. Slot 6 is the ground texture index and slot 7 the background index.
	/// </summary>
	private int[]			prefabCategory = new int[10];
	private int 			i;
	private Texture			rightArrow;
	private Texture			leftArrow;
	private string			filename;
	private string 			worldDesc;
	private string 			creatorName;
	private string			errorMessage;
	/// <summary>
	/// 0 shows no dialog, 1 the save window, 3 the load window and 4 the OK message.
	/// </summary>
	private int 			openWindow;
	private int				okWindowMessage;
	/// <summary>
	/// Filled by index and then converted to the string[] worldList that the load window lists.
	/// </summary>
	private UnityScript.Lang.Array fileList = new UnityScript.Lang.Array();
	private string[] 		worldList;
	private int 			worldSelection;
	private Vector2 		worldScrollPosition = Vector2.zero;
	
	//---------------------------------------------------------
	public virtual void CreateObject(Vector3 pos){
		GameObject	newObj = null;
		// Prefab 7 alone is shifted 0.15 along negative x.
		if(currentPrefab == 7) pos += new Vector3(-0.15f, 0, 0);
		newObj = Instantiate(Globals.GameWorld._prefab[currentPrefab], pos, Quaternion.identity) as GameObject;
		// The prefab index goes before the comma so that Update and Save can read it back with
		// Split(','). For example, prefab 9 on a tile named 5 whose parent is named 3 becomes
		// "9,35".
		newObj.transform.name = currentPrefab + "," + currentTile.transform.parent.name + currentTile.name;
		// A new object starts unlinked ("Controller"), and its LineRenderer is what
		// DrawConnectedLines later shapes.
		newObj.AddComponent(typeof(TileActions));
		((TileActions)newObj.GetComponent(typeof(TileActions))).connectedWith = "Controller";
		newObj.AddComponent(typeof(LineRenderer));
		((LineRenderer)newObj.GetComponent(typeof(LineRenderer))).SetWidth(0.2f,0.2f);
		((LineRenderer)newObj.GetComponent(typeof(LineRenderer))).material = Resources.Load("Materials/LineRendererMat") as Material;
		((LineRenderer)newObj.GetComponent(typeof(LineRenderer))).SetColors(Color.red, Color.green);
	}
	//=========================================================
	public virtual void DestroyObject(){
		GameObject[] tempTileList;
		
		tempTileList = GameObject.FindGameObjectsWithTag("Dynamic");
		foreach(GameObject tileObj in tempTileList){
			if(((TileActions)tileObj.GetComponent(typeof(TileActions))).connectedWith == currentTile.name) {
				((TileActions)tileObj.GetComponent(typeof(TileActions))).connectedWith = "Controller";
				((LineRenderer)tileObj.GetComponent(typeof(LineRenderer))).SetVertexCount(0);
			}
		}
		
		Destroy(currentTile);
	}
	//=========================================================
	public virtual void Start () {
		// Prefabs must be loaded before any index into _prefab is used below.
		Globals.GameWorld.LoadPrefabs();
		
		// Starts on prefab 2, the first entry of the obstacle range.
		currentPrefab = 2;
		action = 0;
		openWindow = 0;
		
		mainPanelOpen = true;
		filename = string.Empty;
		worldDesc = "Created by Example Studio";
		creatorName = "uLogo World";
		errorMessage = string.Empty;
		
		//Instantiate Starting Tiles
		targetTile = Instantiate(Globals.GameWorld._prefab[1], new Vector3(0, 1, 0), Quaternion.identity) as GameObject;
		// Target and Player are tagged Dynamic so that Save writes them and the move code accepts
		// them. Deletion and linking skip them by name.
		targetTile.tag = "Dynamic";
		targetTile.transform.name = "Target";
		targetTile.AddComponent(typeof(TileActions));
		((TileActions)targetTile.GetComponent(typeof(TileActions))).connectedWith = "Controller";
		playerTile = GameObject.Find("Player");
		playerTile.tag = "Dynamic";
		playerTile.AddComponent(typeof(TileActions));
		((TileActions)playerTile.GetComponent(typeof(TileActions))).connectedWith = "Controller";
		
		// These thumbnails must keep the same order as the prefab indices: 0–2 basic tile, 3–6
		// crates 1–4, 7 rock, 8–18 trees 1–11 and 19–27 bushes 1–9. That gives 28 entries,
		// matching the toolbar ranges.
		prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/basicTile_thumb") as Texture);
		prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/basicTile_thumb") as Texture);
		prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/basicTile_thumb") as Texture);
		for(i=1;i<5;i++) prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/crate" + i + "_thumb") as Texture);
		prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/rock_thumb") as Texture);
		for(i=1;i<12;i++) prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/tree" + i + "_thumb") as Texture);
		for(i=1;i<10;i++) prefabThumbList.Add(Resources.Load("Textures/ObjectThumbnails/bush" + i + "_thumb") as Texture);

		rightArrow = Resources.Load("Textures/Commands/RightArrow") as Texture;
		leftArrow = Resources.Load("Textures/Commands/LeftArrow") as Texture;
		
		// LoadAll returns the textures as object[], so each use casts back to Texture2D.
		backgroundList = Resources.LoadAll("Textures/Backgrounds", typeof(Texture2D));
		groundTileList = Resources.LoadAll("Textures/GroundTiles", typeof(Texture2D));
		// Each toolbar preview starts at the first index of its range; ground and background start
		// at entry 0.
		prefabCategory[0] = 2;
		prefabCategory[1] = 8;
		prefabCategory[2] = 19;
		prefabCategory[6] = 0;
		prefabCategory[7] = 0;
		// Needs at least one texture in Textures/GroundTiles, or index 0 is out of range.
		roomTileMat.mainTexture = groundTileList[prefabCategory[6]] as Texture2D;
		roomTileMat.color = Color.white;
		
		//Load Language
		int Language = Globals.Language;
		// A language value matching none of these four branches loads no file.
		if(Language == (int)Globals.SelectLanguage.Greek)
		{
			Utilities.LoadLanguage("Greek.xml");
		}
		else if(Language == (int)Globals.SelectLanguage.English)
		{
			Utilities.LoadLanguage("English.xml");
		}
		else if(Language == (int)Globals.SelectLanguage.France)
		{
			Utilities.LoadLanguage("France.xml");
		}
		else if(Language == (int)Globals.SelectLanguage.German)
		{
			Utilities.LoadLanguage("German.xml");
		}
	}
	//=========================================================
	public virtual void Update () {
		
		//Create new tile with left click
		if(currentTile && currentTile.tag == "Room" && action == 1){
			// CreateObject is called on every frame where these conditions hold, so one more
			// object is created each frame that action stays 1 over a Room tile.
			if(currentPrefab < 7) CreateObject(new Vector3(currentTile.transform.position.x, 1, currentTile.transform.position.z));
			else CreateObject(new Vector3(currentTile.transform.position.x, 0.5f, currentTile.transform.position.z));
		}
		
		//Move Map Tile
		if(currentTile && actionTile && actionTile.tag == "Dynamic" && currentTile.tag == "Room" && action == 2){
			// Target is set at height 1 and Player at 0.5. Any other object uses the prefab index
			// before the comma in its name, with the same below-7 rule as placement.
			switch (actionTile.transform.name){
			case "Target": 
				actionTile.transform.position = new Vector3(currentTile.transform.position.x, 1, currentTile.transform.position.z); 
				break;
			case "Player": 
				actionTile.transform.position = new Vector3(currentTile.transform.position.x, 0.5f, currentTile.transform.position.z); 
				break;
			default: 
				if(int.Parse(actionTile.transform.name.Split(',')[0]) < 7)
					actionTile.transform.position = new Vector3(currentTile.transform.position.x, 1, currentTile.transform.position.z);
				else
					actionTile.transform.position = new Vector3(currentTile.transform.position.x, 0.5f, currentTile.transform.position.z);
				break;
			}
		}
		
		//Delete current action
		if(Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.LeftAlt)){
			//If end connect
			if(actionTile && action == 3){
				LineRenderer linesTemp = (LineRenderer)actionTile.GetComponent(typeof(LineRenderer));
				if(linesTemp != null) linesTemp.SetVertexCount(0);
				((TileActions)actionTile.GetComponent(typeof(TileActions))).connectedWith = "Controller";
				
			}
			// actionTile is kept after a connect so that the Alt-release check a few lines below
			// can still link it in this same frame.
			if(action != 3) actionTile = null;
			action = 0;
		}
		
		//Right Click Object
		if(currentTile && Input.GetMouseButton(1) && currentTile.tag == "Dynamic" && currentTile.transform.name != "Target" && currentTile.transform.name != "Player"){
			DestroyObject();
		}
		
		//Start connect object
		if(currentTile && currentTile.tag == "Dynamic" && Input.GetKeyDown(KeyCode.LeftAlt) && action == 0 && currentTile.transform.name != "Target" && currentTile.transform.name != "Player") {
			action = 3;
			actionTile = currentTile;
		}
		// Releasing Alt over a different Dynamic object makes the link permanent. This runs after
		// the reset above, so it overrides it.
		if(currentTile && currentTile.tag == "Dynamic" && Input.GetKeyUp(KeyCode.LeftAlt) && actionTile && actionTile != currentTile && currentTile.transform.name != "Target" && currentTile.transform.name != "Player"){
			((TileActions)actionTile.GetComponent(typeof(TileActions))).connectedWith = currentTile.transform.name;
		}
		
		if(action == 3 && actionTile && currentTile && currentTile.tag == "Room" && Input.GetKeyUp(KeyCode.LeftAlt) && actionTile != currentTile){
			((LineRenderer)actionTile.GetComponent(typeof(LineRenderer))).SetVertexCount(0);
			((TileActions)actionTile.GetComponent(typeof(TileActions))).connectedWith = "Controller";
			action = 0;
		}
		
		// While connecting, connectedWith follows whatever is under the pointer, including Room
		// tiles, so DrawConnectedLines shows a preview line. It assumes currentTile is set while
		// action is 3.
		if(action == 3 && currentTile.transform.name != "Target" && currentTile.transform.name != "Player"){
			((TileActions)actionTile.GetComponent(typeof(TileActions))).connectedWith = currentTile.transform.name;
		}
		
		// Lines are rebuilt every frame, so moved objects drag their links along.
		DrawConnectedLines();
	}
	//=========================================================
	public virtual void DrawConnectedLines(){
		GameObject[] tempTileList;
		GameObject otherTileObj;
	
		tempTileList = GameObject.FindGameObjectsWithTag("Dynamic");
		foreach(GameObject tile in tempTileList){
			// Unlinked objects name "Controller", so a scene object with that name must exist for
			// this lookup to return something.
			otherTileObj = GameObject.Find(((TileActions)tile.GetComponent(typeof(TileActions))).connectedWith);
			// Draws up one unit, across at that height, then down. For example, a source at
			// (2,1,3) and a target at (5,1,0) give the points (2,1,3), (2,2,3), (5,2,0) and
			// (5,1,0).
			if(otherTileObj.transform.name != "Controller") {
				((LineRenderer)tile.GetComponent(typeof(LineRenderer))).SetVertexCount(4);
				((LineRenderer)tile.GetComponent(typeof(LineRenderer))).SetPosition(0, tile.transform.position);
				((LineRenderer)tile.GetComponent(typeof(LineRenderer))).SetPosition(1, tile.transform.position + new Vector3(0,1,0));
				((LineRenderer)tile.GetComponent(typeof(LineRenderer))).SetPosition(2, otherTileObj.transform.position + new Vector3(0,1,0));
				((LineRenderer)tile.GetComponent(typeof(LineRenderer))).SetPosition(3, otherTileObj.transform.position);
			}
		}
	}
	//=========================================================
	public virtual void ChangeRoomTileMaterial(){
		GameObject[] tempTileList;
		
		tempTileList = GameObject.FindGameObjectsWithTag("Room");
		foreach (GameObject tile in tempTileList) {
			// Applies the chosen ground texture to each Room tile's own material instance. The
			// shared roomTileMat is only set in Start.
			tile.renderer.material.mainTexture = groundTileList[prefabCategory[6]] as Texture2D;
			tile.renderer.material.color = Color.white;
		}
	}
	//=========================================================
	public virtual void MainPanelWindow (int windowID){
		//Selected Obstacle Prefab
		GUI.DrawTexture(new Rect(15, 0, 100, 100), prefabThumbList[currentPrefab], ScaleMode.ScaleToFit, true, 0);
		
		//Obstacle Previews
		if(GUI.Button(new Rect(115, 0, 80, 80), new GUIContent(prefabThumbList[prefabCategory[0]], Globals.Message["Obstacles"].ToString()))) currentPrefab = prefabCategory[0];
		//left arrow
		if(GUI.Button(new Rect(115, 80, 40, 20), leftArrow )) {
			prefabCategory[0]--;
			// The arrows wrap inside the obstacle range. For example, going left from 2 gives 1,
			// which is below 2, so the index becomes 7.
			if (prefabCategory[0] < 2) prefabCategory[0] = 7;
		}
		//right arrow
		if(GUI.Button(new Rect(155, 80, 40, 20), rightArrow )) {
			prefabCategory[0]++;
			if (prefabCategory[0] > 7) prefabCategory[0] = 2;
		}
		//Tree Previews
		if(GUI.Button(new Rect(195, 0, 80, 80), new GUIContent(prefabThumbList[prefabCategory[1]], Globals.Message["Trees"].ToString()))) currentPrefab = prefabCategory[1];
		//Tree left arrow
		if(GUI.Button(new Rect(195, 80, 40, 20), leftArrow)) {
			prefabCategory[1]--;
			if (prefabCategory[1] < 8) prefabCategory[1] = 18;
		}
		//Tree right arrow
		if(GUI.Button(new Rect(235, 80, 40, 20), rightArrow )) {
			prefabCategory[1]++;
			if(prefabCategory[1] > 18) prefabCategory[1] = 8;
		}
		//Bush Previews
		if(GUI.Button(new Rect(275, 0, 80, 80), new GUIContent(prefabThumbList[prefabCategory[2]], Globals.Message["Bush"].ToString()))) currentPrefab = prefabCategory[2];
		//Bush left arrow
		if(GUI.Button(new Rect(275, 80, 40, 20), leftArrow)) {
			prefabCategory[2]--;
			// Bushes wrap between 19 and 27, matching the nine bush thumbnails.
			if (prefabCategory[2] < 19) prefabCategory[2] = 27;
		}
		//Bush right arrow
		if(GUI.Button(new Rect(315, 80, 40, 20), rightArrow)) {
			prefabCategory[2]++;
			if (prefabCategory[2] > 27) prefabCategory[2] = 19;
		}
		//Ground Previews
		if(GUI.Button(new Rect(355, 0, 80, 80), new GUIContent(groundTileList[prefabCategory[6]] as Texture2D, Globals.Message["Ground"].ToString()))) ChangeRoomTileMaterial();
		//Ground left arrow
		if(GUI.Button(new Rect(355, 80, 40, 20), leftArrow)) {
			prefabCategory[6]--;
			// Ground and background wrap by list length, so any number of textures in those
			// folders works.
			if (prefabCategory[6] < 0) prefabCategory[6] = groundTileList.Length-1;
		}
		//Ground right arrow
		if(GUI.Button(new Rect(395, 80, 40, 20), rightArrow)) {
			prefabCategory[6]++;
			if (prefabCategory[6] > groundTileList.Length-1) prefabCategory[6] = 0;
		}
		//Background Previews
		if(GUI.Button(new Rect(435, 0, 80, 80), new GUIContent(backgroundList[prefabCategory[7]] as Texture2D, Globals.Message["Background"].ToString()))) ((GUITexture)(GameObject.Find("BackgroundImage").GetComponent(typeof(GUITexture)))).texture = backgroundList[prefabCategory[7]] as Texture2D;
		//Background left arrow
		if(GUI.Button(new Rect(435, 80, 40, 20), leftArrow)) {
			prefabCategory[7]--;
			if (prefabCategory[7] < 0) prefabCategory[7] = backgroundList.Length-1;
		}
		//Background right arrow
		if(GUI.Button(new Rect(475, 80, 40, 20), rightArrow)) {
			prefabCategory[7]++;
			if (prefabCategory[7] > backgroundList.Length-1) prefabCategory[7] = 0;
		}
		
		//File control options
		if(GUI.Button(new Rect(805, 0, 50, 50), new GUIContent(newIcon, Globals.Message["NewWorld"].ToString()))) Reset();
		// Lists every .xml file in Resources/Worlds by file name, with extension, which Load later
		// appends to the same folder path.
		if(GUI.Button(new Rect(855, 0, 50, 50), new GUIContent(openIcon, Globals.Message["LoadWorld"].ToString()))){
			DirectoryInfo fileInfo = new DirectoryInfo(Application.dataPath + "/Resources/Worlds/");
			FileInfo[] info = fileInfo.GetFiles("*.xml");
			int n = 0;
			fileList.Clear();
			foreach (FileInfo file in info){
				// Assigning past the end grows the UnityScript array, so indices 0..n-1 are filled
				// in order.
				fileList[n] = file.Name;
				n++;
			}
			// worldSelection is not reset, so it can point past a shorter new list; LoadWindow
			// checks for that.
			worldList = fileList.ToBuiltin(typeof(string)) as string[];
			openWindow = 3;
		}
		if(GUI.Button(new Rect(905, 0, 50, 50), new GUIContent(saveIcon, Globals.Message["SaveWorld"].ToString()))) openWindow = 1;
		if(GUI.Button(new Rect(955, 0, 50, 50), new GUIContent(homeIcon, Globals.Message["Back"].ToString()))) Application.LoadLevel("MainMenu");
		
		//Help Window
		if(GUI.tooltip == string.Empty) GUI.tooltip = "Αριστερό κλικ = Εισαγωγή αντικειμένου\nΔεξί κλικ = Διαγραφή αντικειμένου\nCTRL + ποντίκι = μετακίνηση κάμερας\nCTRL + ροδάκι = εστίαση κάμερας\nALT + αντικείμενο = ορισμός ενέργειας";
		// Shares its area with the tooltips that the buttons above declare through GUIContent.
		GUI.TextArea(new Rect(515, 0, 290, 120), GUI.tooltip);
	}
	//=========================================================
	public virtual void OkWindow(int windowID){
		
		// Only message 1, the save confirmation, has text. Any other value shows just the OK
		// button.
		switch(okWindowMessage){
		case 1: {
			GUI.Label(new Rect(20, 20, 360, 60), Globals.Message["SaveOK"].ToString());
			break;
		}
		}
		//Ok button
		if(GUI.Button(new Rect(120, 70, 160, 30), "OK")) openWindow = 0;
		
		GUI.DragWindow(new Rect (0,0,10000,10000));
	}
	//=========================================================
	public virtual void SaveWindow(int windowID){
		GUI.Label(new Rect(20, 20, 200, 30), Globals.Message["Filename"].ToString());
		filename = GUI.TextField (new Rect (20, 50, 360, 30), filename);
		GUI.Label(new Rect(20, 90, 200, 30), Globals.Message["CreatorName"].ToString());
		creatorName = GUI.TextField(new Rect (20, 120, 360, 30), creatorName);
		GUI.Label(new Rect(20, 150, 200, 30), Globals.Message["WorldDesc"].ToString());
		worldDesc = GUI.TextArea (new Rect (20, 180, 360, 60), worldDesc);
		GUI.Label(new Rect(20, 250, 200, 30), errorMessage);
		//Save button
		if(GUI.Button(new Rect(210, 280, 170, 30), Globals.Message["Save"].ToString())) {
			// Each empty field adds its own Greek message. Saving happens only when all three are
			// filled, and ".xml" is appended to the typed name.
			errorMessage = string.Empty;
			if(filename == string.Empty) errorMessage += " Παρακαλώ δώστε όνομα αρχείου";
			if(creatorName == string.Empty) errorMessage += " Παρακαλώ δώστε όνομα δημιουργού";
			if(worldDesc == string.Empty) errorMessage += " Παρακαλώ συμπληρώστε την περιγραφή του κόσμου";
			if(errorMessage == string.Empty) {
				Save(filename + ".xml");
				okWindowMessage = 1;
				// After saving, the OK window replaces the save window.
				openWindow = 4;
			}
		}
		//Cancel button
		if(GUI.Button(new Rect(20, 280, 170, 30), Globals.Message["Cancel"].ToString())) openWindow = 0;
		
		GUI.DragWindow(new Rect (0,0,10000,10000));
	}
	//=========================================================
	public virtual void LoadWindow(int windowID){
		GUI.Label(new Rect(20, 20, 300, 30), Globals.Message["LoadFile"].ToString());
		// The scroll area grows by 30 units per file, while the grid inside uses 35 per row.
		worldScrollPosition = GUI.BeginScrollView(new Rect(20, 60, 350, 160), worldScrollPosition, new Rect (0, 0, 200, 40 + worldList.Length * 30));
		worldSelection = 
        GUI.SelectionGrid(new Rect(10, 0, 200, worldList.Length * 35), worldSelection, worldList, 1, "toggle");
		GUI.EndScrollView();
		//Load button
		if(GUI.Button(new Rect(210, 250, 170, 30), Globals.Message["Load"].ToString())) {
			// Guards against a selection left over from a longer list. With no files, nothing is
			// loaded, and the window closes either way.
			if(worldSelection < worldList.Length) Load(worldList[worldSelection]);
			openWindow = 0;
		}
		//Cancel button
		if(GUI.Button(new Rect(20, 250, 170, 30), Globals.Message["Cancel"].ToString())) openWindow = 0;
	}
	//=========================================================
	public virtual void Reset(){
		// Clears the placed objects but keeps Target and Player. Links from them are not reset
		// here, and ground and background stay as they are.
		GameObject[] tempTileList;
		
		//Destroy all game objects
		tempTileList = GameObject.FindGameObjectsWithTag("Dynamic");
		foreach (GameObject tile in tempTileList)
			if(tile.transform.name != "Target" && tile.transform.name != "Player") Destroy (tile);
	}
	//=========================================================
	public virtual void OnGUI () {
		GUI.skin = uLogoSkin;
		
		//Main control panel
		if(mainPanelOpen){
			// Window 0 holds the toolbar, and the 35-wide arrow button beside it hides or shows
			// it.
			mainPanelRect = GUI.Window(0, mainPanelRect, MainPanelWindow, "", GUIStyle.none);
			if(GUI.Button(new Rect(0,0,35,100), leftArrow)) mainPanelOpen = false;
		}
		else{
			if(GUI.Button(new Rect(0,0,35,100), rightArrow)) mainPanelOpen = true;
		}
		
		//Show Save Panel
		switch(openWindow){
		case 1: {
			saveRect = GUI.Window(2, saveRect, SaveWindow, "");
			break;
		}
		case 3: {
			loadRect = GUI.Window(3, loadRect, LoadWindow, "");
			break;
		}
		case 4: {	
			okRect = GUI.Window(3, okRect, OkWindow, "");
			break;
		}
		}
	}
	//=========================================================
	public virtual void Save(object xmlFilename){
		//Set save path
		string filePath = Application.dataPath + "/Resources/Worlds/" + xmlFilename;
		
		XmlDocument saveXML = new XmlDocument();
		XmlNode saveNode;
		XmlNode firstNode = null;
		XmlAttribute xmlAttribute;
		Texture	tempTexture;
		string[] tempStr;
		
		//Create Xml File
		saveNode = saveXML.CreateXmlDeclaration("1.0", "UTF-8", null);
		saveXML.AppendChild(saveNode);
		// The root is filled first and appended to the document last, after the declaration.
		firstNode = saveXML.CreateElement("uLogo");
		
		//Save World Description
		saveNode = saveXML.CreateElement("World");
		xmlAttribute = saveXML.CreateAttribute("Creator");	
		xmlAttribute.Value = creatorName;
		saveNode.Attributes.Append(xmlAttribute);
		xmlAttribute = saveXML.CreateAttribute("Info");
		xmlAttribute.Value = worldDesc;
		saveNode.Attributes.Append(xmlAttribute);
		xmlAttribute = saveXML.CreateAttribute("BackgroundImage");
		// Textures are stored by name. Load matches them back against the loaded lists, so
		// renaming a texture breaks older files.
		tempTexture = backgroundList[prefabCategory[7]] as Texture2D;
		xmlAttribute.Value = tempTexture.name;
		saveNode.Attributes.Append(xmlAttribute);
		xmlAttribute = saveXML.CreateAttribute("Ground");
		tempTexture = groundTileList[prefabCategory[6]] as Texture2D;
		xmlAttribute.Value = tempTexture.name;
		saveNode.Attributes.Append(xmlAttribute);
		firstNode.AppendChild(saveNode);
		
		//Save Objects
		GameObject[] tempTileList;
		
		tempTileList = GameObject.FindGameObjectsWithTag("Dynamic");
		foreach (GameObject tile in tempTileList) {
			saveNode = saveXML.CreateElement("Object");
			xmlAttribute = saveXML.CreateAttribute("Name");
			xmlAttribute.Value = tile.transform.name;
			saveNode.Attributes.Append(xmlAttribute);
			xmlAttribute = saveXML.CreateAttribute("ConnectedWith");
			xmlAttribute.Value = ((TileActions)tile.GetComponent(typeof(TileActions))).connectedWith;
			saveNode.Attributes.Append(xmlAttribute);
			xmlAttribute = saveXML.CreateAttribute("Type");
			// Type is the prefab index that Load instantiates. Player is stored as 0, Target as 1,
			// and any other object by the number before the comma in its name.
			if(tile.transform.name == "Player") xmlAttribute.Value = "0";
			if(tile.transform.name == "Target") xmlAttribute.Value = "1";
			if(tile.transform.name != "Target" && tile.transform.name != "Player"){
				tempStr = tile.transform.name.Split(',');
				xmlAttribute.Value = tempStr[0];
			}
			saveNode.Attributes.Append(xmlAttribute);
			xmlAttribute = saveXML.CreateAttribute("Position");
			// Written with the invariant culture so the decimal point is always '.', which keeps
			// it apart from the ',' separators; for example "1.5,0.5,-2".
			xmlAttribute.Value = tile.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + tile.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + tile.transform.position.z.ToString(CultureInfo.InvariantCulture);
			saveNode.Attributes.Append(xmlAttribute);
			firstNode.AppendChild(saveNode);
			
		}
		
		saveXML.AppendChild(firstNode);
		
		//Save to file
		XmlTextWriter xmlWriter;
		// Creates or overwrites the file at filePath.
		xmlWriter = new XmlTextWriter(filePath, null);
		xmlWriter.Formatting = System.Xml.Formatting.Indented;
		saveXML.Save(xmlWriter);
		xmlWriter.Close();
	}
	//=========================================================
	public virtual void Load(object xmlFilename){
		//Set load path
		string filePath = Application.dataPath + "/Resources/Worlds/" + xmlFilename;
		
		string[] tempStr;
		Vector3 tempVec = new Vector3();
		string tempWord;
		string tempGround;
		int matNo;
		XmlTextReader xmlReader = null;
		Texture2D tempTexture;
		GameObject[] tempTileList;
		GameObject tempTile;
		
		// Destroy takes effect at the end of the frame, so the old objects still exist while the
		// new ones are created below.
		tempTileList = GameObject.FindGameObjectsWithTag("Dynamic");
		foreach (GameObject tile in tempTileList)
			if(tile.transform.name != "Player") Destroy (tile);
		
		try {
			xmlReader = new XmlTextReader (filePath);
			// External references in the file are not resolved.
			xmlReader.XmlResolver = null;
			while (xmlReader.Read()) {
				if(xmlReader.IsStartElement("World")) {
					creatorName = xmlReader.GetAttribute("Creator");
					worldDesc = xmlReader.GetAttribute("Info");
					tempWord = xmlReader.GetAttribute("BackgroundImage");
					for(matNo=0;matNo<backgroundList.Length;matNo++){
						tempTexture = backgroundList[matNo] as Texture2D ;
						// If no background matches the saved name, prefabCategory[7] keeps its old
						// value, although the texture is still loaded by name.
						if(tempWord.Equals(tempTexture.name)) {
							prefabCategory[7] = matNo;
							break;
						}
					}
					((GUITexture)(GameObject.Find("BackgroundImage").GetComponent(typeof(GUITexture)))).texture = Resources.Load("Textures/Backgrounds/" + tempWord) as Texture;
					
					tempGround = xmlReader.GetAttribute("Ground");
					for(matNo=0;matNo<groundTileList.Length;matNo++){
						tempTexture = groundTileList[matNo] as Texture2D ;
						if(tempGround.Equals(tempTexture.name)) {
							prefabCategory[6] = matNo;
							break;
						}
					}
					// Applies the matched ground index to all Room tiles straight away.
					ChangeRoomTileMaterial();
				}
				if(xmlReader.IsStartElement("Object")) {
					tempStr = xmlReader.GetAttribute("Position").Split(',');
					// Parsed with the invariant culture to match how Save wrote the values.
					tempVec = new Vector3(float.Parse(tempStr[0], CultureInfo.InvariantCulture),float.Parse(tempStr[1], CultureInfo.InvariantCulture),float.Parse(tempStr[2], CultureInfo.InvariantCulture));
					
					// Type 0 only moves the existing Player. Every other value instantiates the
					// prefab at that index under its saved name and link, so Target (type 1) is
					// rebuilt here too.
					switch (int.Parse(xmlReader.GetAttribute("Type"))){
					//Object
					default: 
						tempTile = Instantiate(Globals.GameWorld._prefab[int.Parse(xmlReader.GetAttribute("Type"))], tempVec, Quaternion.identity) as GameObject;
						tempTile.transform.name = xmlReader.GetAttribute("Name");
						// Set explicitly so that rebuilt objects are found by the next Save, Reset
						// and line drawing.
						tempTile.tag = "Dynamic";
						tempTile.AddComponent(typeof(TileActions));
						((TileActions)tempTile.GetComponent(typeof(TileActions))).connectedWith = xmlReader.GetAttribute("ConnectedWith");
						tempTile.AddComponent(typeof(LineRenderer));
						((LineRenderer)tempTile.GetComponent(typeof(LineRenderer))).SetWidth(0.2f,0.2f);
						((LineRenderer)tempTile.GetComponent(typeof(LineRenderer))).material = Resources.Load("Materials/LineRendererMat") as Material;
						((LineRenderer)tempTile.GetComponent(typeof(LineRenderer))).SetColors(Color.red, Color.green);
						break;
					//Player
					case 0:
						GameObject.Find("Player").transform.position = tempVec;
						break;
					}
				}
			}
			
		} catch (System.Exception e){
			// Any read or parse error is only logged, and objects created before the failure stay
			// in the scene.
			Debug.Log(e);
		} finally {
			// The reader is closed on both success and failure.
			if(xmlReader != null) xmlReader.Close();
		}
	}
}
