/*
 * Player holds one participant's name, colour tint, team, avatar and network ids, along with a
 * Program of queued moves. SetController binds it to a scene controller whose "Player" child is
 * the visible pawn, so it must run before any position, rotation, index or movement call.
 * UpdateMovement is a coroutine that takes the next target object from Program.Execute. Depending
 * on that object's tag, it walks the pawn there, applies an action, or ends the run as a failure.
 * _isBusy is true while a step runs and stays true after a win or a fall. ResetPosition brings a
 * fallen pawn back to _startPosition.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Player
{
	public string _name;
	public Vector3 _tint;
	public int _team;
	public NetworkPlayer _netPlayer; // NetworkPlayer object for networking
	public string _netID; // numeric string for networking
	private string _avatar;
	private Texture _avatarTexture;
	private GameObject _objPlayer; // The gameobject 'player' that moves on the screen
	private GameObject _controller; // The gameobject that controls/clones the player
	private ControllerObjectScript _controllerData;
	/// <summary>
	/// Both constructors call Init(this) on this Program.
	/// </summary>
	private Program _program = new Program();
	public bool _isBusy;
	public Vector3 _startPosition = Vector3.zero;
	
	public Player()
	{
		_netID = "";
		_program.Init(this);
		_isBusy = false;
		// Assigning through the property also loads the texture.
		avatar = "alien";
	}
	
	public Player(string n, string a, Vector3 t, int tm)
	{
		_name = n;
		avatar = a;
		_tint = t;
		_team = tm;
		_netID = "";
		_program.Init(this);
		_isBusy = false;
	}
	
	// Make a new property
	public virtual string avatar
	{
		get
		{
			return _avatar;
		}
		set
		{
			_avatar = value;
			
			// If loading throws or finds no texture, the avatar falls back to "alien".
			try
			{
				_avatarTexture = Resources.Load("Textures/Avatars/" + _avatar) as Texture;
				if(_avatarTexture == null) throw new Exception("No avatar texture " + _avatar);
			}
			catch(Exception)
			{
				_avatar = "alien";
				_avatarTexture = Resources.Load("Textures/Avatars/" + _avatar) as Texture;
			}
		}
	}
	
	public virtual Texture avatarTexture
	{
		get
		{
			return _avatarTexture;
		}
	}
	
	public static int CompareByName(Player p1, Player p2)
	{
		// Has the Comparison<Player> shape, so it can be passed to List.Sort; it uses
		// culture-sensitive string order.
		return p1._name.CompareTo(p2._name);
	}
	
	public virtual Program GetProgram()
	{
		return _program;
	}
	
	public virtual void SetController(GameObject obj)
	{
		_controller = obj;
		// Expects the controller to have a "Player" child holding a "Lerpz" renderer and a
		// PlayerScript, plus a "PlayerName" child with a GUIText.
		_controllerData = _controller.GetComponent("ControllerObjectScript") as ControllerObjectScript;
		_objPlayer =_controller.transform.Find("Player").gameObject;
		// Tint components are 0–1 values, so (1,0,0) gives red; the name label also gets full
		// alpha.
		Color col = new Color(_tint.x, _tint.y, _tint.z);
		_objPlayer.transform.Find("Lerpz").renderer.material.color = col;
		PlayerScript scr = _objPlayer.GetComponent("PlayerScript") as PlayerScript;
		// This back-reference lets PlayerScript's death-zone trigger call ResetPosition.
		scr.curPlayer = this;
		_controller.transform.Find("PlayerName").guiText.text =  _name;
		_controller.transform.Find("PlayerName").guiText.color = new Color(_tint.x, _tint.y, _tint.z, 1);
	}

	public virtual void SetPosition(Vector3 pos)
	{
		_objPlayer.transform.localPosition = pos;
	}
	
	public virtual void SetIndex(int i)
	{
		_controllerData.indexPlayer = i;
	}

	public virtual GameObject GetController()
	{
		return _controller;
	}
	
	public virtual GameObject GetPlayerObject()
	{
		return _objPlayer;
	}
	
	public virtual Vector3 GetPosition()
	{
		return _objPlayer.transform.localPosition;
	}

	public virtual Quaternion GetRotation()
	{
		return _objPlayer.transform.localRotation;
	}

	public virtual void SetRotation(Quaternion rot)
	{
		_objPlayer.transform.localRotation = rot;
	}
	
	public virtual void Reset()
	{
		_program.Reset();
		_isBusy = false;
	}
	
	public virtual IEnumerator UpdateMovement()
	{
		_isBusy = true; // Indicates that the player moves on the screen
		// The tag of the returned object chooses the branch below.
		GameObject objTarget = _program.Execute();
		GameObject objMainGame = null;
	
		// Refresh the player
		if(objTarget.tag == "NoCollision" || objTarget.tag == "Target")
		{
			Vector3 posTarget = objTarget.transform.localPosition;
			Quaternion rotTarget = objTarget.transform.localRotation;
			
			// Move the player from its current position to the new position
			while( (_objPlayer.transform.localPosition != posTarget) || (_objPlayer.transform.localRotation != rotTarget) )
			{
				var v = Vector3.MoveTowards(_objPlayer.transform.localPosition, posTarget, 1f * Time.deltaTime);
				SetPosition(v);
				var q = Quaternion.RotateTowards(_objPlayer.transform.localRotation, rotTarget, 90f * Time.deltaTime);
				SetRotation(q);
				yield return null;
			}	
			// On a win, Reset drops the remaining program and _isBusy is set back to true so no
			// further steps run. The server notifies the winner and stops the game, while a client
			// sets GameWinned.
			if(objTarget.tag == "Target") // arrived target
			{
				Reset();
				Globals.RunState = false;
				Debug.Log("Player is busy -> Reached target!!");
				_isBusy = true;
				objMainGame = GameObject.Find("MainGame");
				
				if(Network.isServer)
				{
					objMainGame.SendMessage("NotifyForWinner", _netPlayer);
					objMainGame.SendMessage("SetGameState", GameState.GameStopped);
				}
				else
					objMainGame.SendMessage("SetGameState", GameState.GameWinned); 
			}
			else
			{
				_isBusy = false;
			}
			// The reached marker is removed in both the target and plain-move cases.
			UnityEngine.Object.Destroy(objTarget);
		}
		// When the player has to do an action
		else if(objTarget.tag == "Action")
		{
			// The Actions component names the source object and the connected object to remove.
			string strSource = (objTarget.transform.GetComponent("Actions") as Actions).source;
			string strConnectedWith = (objTarget.transform.GetComponent("Actions") as Actions).connectedWith;
			Debug.Log("Destroying: " + strConnectedWith);
			// The server relays both names through SendAction; a client destroys only the
			// connected object locally.
			if(Network.isServer)
			{
				string[] strObjects = new string[2];
				strObjects[0] = strSource;
				strObjects[1] = strConnectedWith;
				objMainGame = GameObject.Find("MainGame");
				objMainGame.SendMessage("SendAction", strObjects); // The server destoyes the two objects
			}
			else
				UnityEngine.Object.Destroy(GameObject.Find(strConnectedWith)); // Destroy object that the actions imposes
			UnityEngine.Object.Destroy(objTarget); // Destroy action
			_isBusy = false;
		}
		else // Fail!
		{
			// Any other tag counts as failure. Reset clears _isBusy, and only a Wall sets it true
			// again, leaving the pawn falling until ResetPosition.
			Reset(); // Destroy all actions that has yet to be performed by the player'ss program
			Globals.RunState = false; // Disable the run button
			if(objTarget.tag == "Wall")
			{
				Debug.Log("Player is busy -> falling!!!");
				_isBusy = true; // Fall
			}
			
			// Only the server reports the collision to that player.
			if(Network.isServer) // Send the collision message to the server
			{
				objMainGame = GameObject.Find("MainGame");
      			objMainGame.SendMessage("SendCollisionToPlayer", _netPlayer);
			}
		}
	}

  	public virtual void ResetPosition()
	{
	    // Acts only when the pawn has a Rigidbody: it removes it, restores rotation and
	    // _startPosition, and clears _isBusy.
	    if(_objPlayer.rigidbody)
	    {
			Debug.Log("Reseting player to -> " + _startPosition);
	    	UnityEngine.Object.Destroy(_objPlayer.GetComponent("Rigidbody") as Rigidbody);
	      	SetRotation(Quaternion.identity);
	      	SetPosition(_startPosition);
	      	_isBusy = false;
	    }
	}
}
