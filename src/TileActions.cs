/*
 * Mouse handlers for editor tiles that share state through EditWorld statics. Hovering records
 * currentTile and tints the tile green unless action is 4. A click, ignored while action is 3,
 * records actionTile and sets action 1 for Room or 2 for Dynamic tags.
 */
using UnityEngine;

[System.Serializable]
public class TileActions : MonoBehaviour
{
	public string connectedWith;
	
	public virtual void Start()
	{
	}

	public virtual void OnMouseEnter()
	{
		if(EditWorld.action!=4)
			renderer.material.color = Color.green;
		EditWorld.currentTile = transform.gameObject;
	}

	public virtual void OnMouseExit()
	{
		if(EditWorld.action!=4)
			renderer.material.color = Color.white;
	}
	
	public virtual void OnMouseDown()
	{
		if(EditWorld.action!=3)
		{
			EditWorld.actionTile = transform.gameObject;
			
			if(transform.tag == "Room")
				EditWorld.action = 1;

			if(transform.tag == "Dynamic")
				EditWorld.action = 2;
		}
	}
	
	// end of class
}
