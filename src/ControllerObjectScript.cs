/*
 * Writes this object's player index through the network view and, when reading a valid index,
 * binds the object as that player's controller, renaming it the first time and making it the
 * selected local player when names match.
 */
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class ControllerObjectScript : MonoBehaviour
{
	public int indexPlayer = -1;

	public void Start()
	{
	}

	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		var syncedIndex = -1;
		var previousIndex = indexPlayer;
		if (stream.isWriting)
		{
			syncedIndex = indexPlayer;
			stream.Serialize(ref syncedIndex);
		}
		else
		{
			stream.Serialize(ref syncedIndex);
			// Invalid or out-of-range indices are dropped, keeping the previous index.
			if (!IsValidPlayerIndex(syncedIndex))
			{
				Debug.Log("Ignored indexPlayer = " + syncedIndex);
				return;
			}
			indexPlayer = syncedIndex;
			Debug.Log("Got indexPlayer = " + indexPlayer);
			// Rename only when the index was still unset at -1.
			if (previousIndex == -1)
			{
				Debug.Log("Created object with name = " + Globals.Players[indexPlayer]._name);
				transform.name = "Controller," + Globals.Players[indexPlayer]._name;
			}

			Globals.Players[indexPlayer].SetController(transform.gameObject);
			if (Globals.Players[indexPlayer]._name == Globals.localPlayer._name)
			{
				Globals.SetSelectedPlayer(indexPlayer);
				Globals.localPlayer = Globals.Players[indexPlayer];
			}
		}
	}

	private static bool IsValidPlayerIndex(int index)
	{
		var players = Globals.Players;
		return players != null && index >= 0 && index < players.Count;
	}
}
