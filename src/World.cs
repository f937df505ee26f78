/*
 * Builds a playable world from an XML file under Resources/Worlds. Each player gets a controller
 * placed 20 units further along x than the previous one. Every Object element is replayed once per
 * player into that player's room, with names suffixed by the player's name. Objects are made
 * locally with CreateObject or handed to the MainGame object's CreateNetworkObject message,
 * depending on whether the load is networked.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;

[System.Serializable]
public class World : System.Object
{
	/// <summary>
	/// The index matches the XML Type attribute: 0 Player, 1 Target, 2 BasicTile, 3–6 crates, 7
	/// rock, 8–18 trees, 19–27 bushes.
	/// </summary>
	public List<GameObject> _prefab = new List<GameObject>();
	public string _groundTexture = string.Empty;
	public string _backgroundImage = string.Empty;
	
	private GameObject controller = null;
	private GameObject actionObject = null;
	
	private Vector3 roomOffset = new Vector3(20,0,0);
	
	public virtual void LoadPrefabs()
	{
		int i = 0;

		_prefab.Clear();
		_prefab.Add(Resources.Load("Prefabs/Player") as GameObject);
		_prefab.Add(Resources.Load("Prefabs/Target") as GameObject);
		_prefab.Add(Resources.Load("Prefabs/BasicTile") as GameObject);
		
		for(i=1;i<5;i++)
			_prefab.Add(Resources.Load("Prefabs/crate"+i) as GameObject);
			
		_prefab.Add(Resources.Load("Prefabs/rock") as GameObject);
		
		for(i=1;i<12;i++)
			_prefab.Add(Resources.Load("Prefabs/tree"+i) as GameObject);
			
		for(i=1;i<10;i++)
			_prefab.Add(Resources.Load("Prefabs/bush"+i) as GameObject);
			
		controller = Resources.Load("Prefabs/Controller") as GameObject;
		actionObject = Resources.Load("Prefabs/ActionObject") as GameObject;
	}
		
	
	// The single-player form of LoadToNetwork: Globals.localPlayer alone, made here at once.
	public virtual void Load(object xmlFilename)
	{
		Globals.Players.Clear();
		Globals.Players.Add(Globals.localPlayer);
		LoadWorld(xmlFilename, false);
	}
	
	public virtual void LoadToNetwork(object xmlFilename)
	{
		// Unlike Load, this keeps the current Globals.Players list, so every listed player gets a
		// networked controller.
		LoadWorld(xmlFilename, true);
	}
	
	// Makes the object that an ObjectData describes.
	public virtual GameObject CreateObject(ObjectData obj)
	{
		// The parent named in strParent must already exist; otherwise the Find result is null and
		// accessing its transform throws.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + obj.strPrefab), obj.pos.GetVector3(), obj.rot.GetQuaternion());
		go.transform.name = obj.strName;
		go.transform.parent = GameObject.Find(obj.strParent).transform;
		((Actions)go.AddComponent(typeof(Actions))).connectedWith = obj.strConnectedWith;
		return go;
	}
	
	private void LoadWorld(object xmlFilename, bool network)
	{
		int i;
		
		string fileName = Application.dataPath + "/Resources/Worlds/" + xmlFilename;

		string[] values = null;
			
		Vector3 position = new Vector3();
		GameObject[] gos = null;
		GameObject go = null;
			
		// Destroy all dynamic objects, script wont work with additional objects
		gos = GameObject.FindGameObjectsWithTag("Dynamic");
			
		// Destroy it for everyone
		foreach(GameObject dynamicGO in gos)
			Network.Destroy(dynamicGO);
			
		LoadPrefabs();
			
		XmlTextReader xml = null;
	
		// Create the players (controlers)
		try
		{
			Vector3 offSet = new Vector3();
	
			for(i=0;i < Globals.Players.Count;i++)
			{
				// Fileds
				offSet = roomOffset * i;
				
				// Controller
				if(network)
					go = (GameObject)Network.Instantiate(controller, offSet, Quaternion.identity ,0);
				else
					go = (GameObject)UnityEngine.Object.Instantiate(controller, offSet, Quaternion.identity);
				// The name "Controller,<player>" is how objects find their parent and how Program
				// tells an already used action source apart.
				go.transform.tag = "Dynamic";
				go.transform.name = "Controller,"+Globals.Players[i]._name;
				
				Globals.Players[i].SetController(go);	// Connect player to controller...
				Globals.Players[i].SetIndex(i);
			}
			
			Globals.SetSelectedPlayer(0);
			
			xml = new XmlTextReader(fileName);
			// With a null XmlResolver, external DTDs and entities are not fetched.
			xml.XmlResolver = null;
			
			GameObject gameGO = GameObject.Find("MainGame");
			ObjectData dObj = null;
			
			while (xml.Read())
			{
				if (xml.IsStartElement("World"))
				{
					_backgroundImage = "Textures/Backgrounds/"+xml.GetAttribute("BackgroundImage");
					((GUITexture)GameObject.Find("BackgroundImage").GetComponent(typeof(GUITexture))).texture = Resources.Load(_backgroundImage) as Texture;
					
					_groundTexture = xml.GetAttribute("Ground");

					// Every Room-tagged object gets the ground texture and is reset to white.
					gos = GameObject.FindGameObjectsWithTag("Room");
					
					foreach(GameObject roomGO in gos)
					{
						roomGO.renderer.material.mainTexture = Resources.Load("Textures/GroundTiles/"+xml.GetAttribute("Ground")) as Texture;
						roomGO.renderer.material.color = Color.white;
					}
				}
				
				if (xml.IsStartElement("Object"))
				{
					for(i=0;i < Globals.Players.Count;i++)
					{
						// Done for every player...
						GameObject curPlayerObject = GameObject.Find("Controller,"+Globals.Players[i]._name);
						
						// Type and Position are parsed inside the per-player loop, so the same
						// values are read once per player; a bad number throws and aborts the rest
						// of the load.
						int _type = int.Parse(xml.GetAttribute("Type"));
						
						// Fileds
						offSet = roomOffset * i;
	
						values = xml.GetAttribute("Position").Split(',');
						
						// Invariant culture makes "1.5,0,2" parse with a dot decimal regardless of
						// system locale.
						position = new Vector3(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
						
						if(_type ==0)
						{
							// Type 0 marks the player start, and unlike objects this position gets
							// no room offset.
							Globals.Players[i].SetPosition(position);
							Globals.Players[i]._startPosition = position;
						}
						else
						{
							// Create object to send it
							dObj = new ObjectData();
							
							// Parent
							dObj.strParent = curPlayerObject.transform.name;
							// For player "Ann" at index 1, Name="Box" and ConnectedWith="Box2"
							// become "Box,Ann" and "Box2,Ann" at (20,0,0) plus the position; a
							// missing ConnectedWith gives ",Ann".
							dObj.strName = xml.GetAttribute("Name")+","+Globals.Players[i]._name;
							dObj.strPrefab = _prefab[_type].transform.name;
							dObj.strConnectedWith = xml.GetAttribute("ConnectedWith")+","+Globals.Players[i]._name;
	
							dObj.pos = new SVector3(offSet + position);
							dObj.rot = new SQuaternion(Quaternion.identity);
							
							// Ok, we sent the message...
							if(network)
								gameGO.SendMessage("CreateNetworkObject", dObj);
							else
								CreateObject(dObj);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Errors are only logged, so controllers and objects created before the failure stay
			// in the scene.
			Debug.Log(ex);
		}
		finally
		{
			if(xml != null) xml.Close();
		}
	}
}
