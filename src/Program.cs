/*
 * Runs a player's list of integer commands one at a time, turning each into a marker GameObject
 * under the player's controller. Init binds the player and empties the list. Tick advances a
 * cursor and returns false once the list is exhausted. Execute then interprets the command at the
 * cursor using one-unit raycasts. It returns a marker moved or rotated relative to the player, or,
 * when a step is blocked, the obstacle that was hit.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Program
{
	/// <summary>
	/// Codes: 1 forward, 2 backward, 3 action, 4 turn left, 5 turn right; any other value returns
	/// an unmoved NoCollision marker.
	/// </summary>
	public List<int> Command;
	
	private Player currentPlayer;
	private Vector3 currentPosition;
	private Quaternion currentRotation;
	/// <summary>
	/// Starts at -1 before the first Tick, so GetCurrentCommand and Execute are only valid after
	/// Tick has returned true.
	/// </summary>
	private int currentCommand;
	private RaycastHit hit;
	
	public Program()
	{
		Command = new List<int>();
	}
	
	public virtual int GetCurrentCommand()
	{
		return Command[currentCommand];
	}
	
	public virtual void Init(Player curP)
	{
		this.currentPlayer = curP;
		this.Reset();
	}

	public virtual void Reset()
	{
		currentCommand = -1;
		Command.Clear();
	}
	
	public virtual bool Tick()
	{
		if(currentCommand==-1)	// Execution start
		{
			currentPosition = currentPlayer.GetPosition();
			currentRotation = currentPlayer.GetRotation();
		}
		
		// With 3 commands the cursor goes 0, 1, 2 over three true returns; the fourth Tick returns
		// false and leaves it at 2.
		if(currentCommand+1 < Command.Count)
		{
			currentCommand++;
			return true;
		}

		return false;
	}
	
	public virtual GameObject Execute()
	{
		// Raycast layer masks: 1024 is bit 10 and 2048 is bit 11, so each cast tests a single
		// layer.
		int layerObstacles = 1024;
		int layerCollisionable = 2048;
		
		Vector3 pos = Vector3.zero;
		Vector3 forward = Vector3.zero;
		
		GameObject go = new GameObject();
		
		go.transform.parent = currentPlayer.GetController().transform;
		go.transform.localPosition = currentPlayer.GetPlayerObject().transform.localPosition;
		go.transform.localRotation = currentPlayer.GetPlayerObject().transform.localRotation;
		go.tag = "NoCollision";

		switch(Command[currentCommand])
		{
			case 1:
			case 2:
				if(Command[currentCommand] == 1)
				{
					Debug.Log(currentPlayer._name + " -> Moving Forward");
					forward = currentPlayer.GetPlayerObject().transform.TransformDirection(Vector3.forward);
				}
				else
				{
					Debug.Log(currentPlayer._name + " -> Moving Backward");
					forward = currentPlayer.GetPlayerObject().transform.TransformDirection(Vector3.back);
				}

				// A collisionable hit within one unit ends the move as a Target marker one step
				// ahead.
				Physics.Raycast(currentPlayer.GetPlayerObject().transform.position, forward, out hit, 1, layerCollisionable);
				
				if (hit.collider != null)
				{
					Debug.Log(currentPlayer._name + " -> Reached target!!! -> "+hit.collider.transform.name);
					pos = currentPlayer.GetPlayerObject().transform.localPosition + (forward * 1);
					
					go.transform.localPosition = pos;
					go.tag = "Target";
					
					return go;
				}

				Physics.Raycast(currentPlayer.GetPlayerObject().transform.position, forward, out hit, 1, layerObstacles);
					
				if(hit.collider == null)
				{
					pos = currentPlayer.GetPlayerObject().transform.localPosition + (forward * 1);
								
					go.transform.localPosition = pos;

					return go;
				}
				else
				{
					// When blocked, the marker is destroyed and the obstacle is returned in its
					// place; a Wall also gets the player a Rigidbody pushed by ten times the
					// direction.
					Object.Destroy(go);
					
					Debug.Log(currentPlayer._name + " -> Collision with -> "+hit.collider.transform.name);

					if(hit.collider.tag == "Wall")
					{
						Debug.Log(currentPlayer._name + " -> Adding rigidbody to player");
						Rigidbody rb = (Rigidbody)currentPlayer.GetPlayerObject().AddComponent("Rigidbody");
						rb.AddForce(forward * 10);
					}
					
					return hit.collider.gameObject;
				}
		case 4:
			Debug.Log(currentPlayer._name + " -> Rotating left");
			go.transform.Rotate(Vector3.up*(-90));
			break;
		case 5:
			Debug.Log(currentPlayer._name + " -> Rotating right");
			go.transform.Rotate(Vector3.up*(90));
			break;
		case 3:
			Debug.Log(currentPlayer._name + " -> Action");
			forward = currentPlayer.GetPlayerObject().transform.TransformDirection(Vector3.forward);
				
			Physics.Raycast(currentPlayer.GetPlayerObject().transform.position, forward, out hit, 1, layerObstacles);
			
			if(hit.collider != null && hit.transform.GetComponent(typeof(Actions)) != null)
			{
				string strConnectedTo = ((Actions)hit.transform.GetComponent(typeof(Actions))).connectedWith;
				string strSource = ((Actions)hit.transform.GetComponent(typeof(Actions))).source;
				
				Debug.Log(currentPlayer._name + " -> Action -> Source: "+strSource);
				Debug.Log(currentPlayer._name + " -> Action -> Connected to: "+strConnectedTo);
				
				// A successful action rewrites the source to "Controller,<player>", so acting on
				// the same object again lands here.
				if(strConnectedTo.Equals("Controller,"+currentPlayer._name))
				{
					Debug.Log(currentPlayer._name + " -> Action -> Not connected to anything.");
				}
				else
				{
					// The marker carries the source's previous connection and its name, while the
					// source itself turns green.
					go.tag = "Action";
					go.AddComponent(typeof(Actions));
					
					((Actions)go.GetComponent(typeof(Actions))).connectedWith = strConnectedTo;
					((Actions)go.GetComponent(typeof(Actions))).source = hit.collider.gameObject.transform.name;
					
					hit.transform.renderer.material.color = Color.green;
					((Actions)hit.transform.GetComponent(typeof(Actions))).connectedWith = "Controller,"+currentPlayer._name;
				}
			}
			break;
		}

		return go;
	}
}
