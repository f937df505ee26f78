/*
 * When network-instantiated, raycasts straight down with layer mask 512 and, if something is hit,
 * reparents this object under that collider's root transform.
 */
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class DynamicScript : MonoBehaviour
{
	public void OnNetworkInstantiate(NetworkMessageInfo info)
	{
		var layerMask = 512;
		var hit = default(RaycastHit);
		Physics.Raycast(transform.position, -Vector3.up, out hit, float.PositiveInfinity, layerMask);
		if (hit.collider != null)
		{
			transform.parent = hit.collider.transform.root;
		}
	}
}
