/*
 * Animates the pawn by cross-fading to walk whenever its local pose changed since the last frame,
 * and to idle after it has stood still for over 0.15 s. On the server, entering a DeathZone
 * trigger sends it back to its start.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerScript : MonoBehaviour
{
	public Player curPlayer;
	private Vector3 prevPosition = Vector3.zero;
	private Quaternion prevRotation = Quaternion.identity;
	private float animTick = 0.0f;
	
	public virtual void Start ()
	{
		prevPosition = transform.localPosition;
		prevRotation = transform.localRotation;
		animation["walk"].layer = 1;
		animation["idle"].layer = 1;
		animation.wrapMode = WrapMode.Loop;
	}

	public virtual void Update ()
	{
    	// The comparison uses the previous frame's pose, which is refreshed at the end of Update.
    	if(prevPosition != transform.localPosition || prevRotation != transform.localRotation)    
		{
      		animation.CrossFade("walk");
			animTick = 0;
		}
    	else
		{
			// The idle animation takes some time, so don't call it if the pawn is already walking
			animTick += Time.deltaTime;
			if(animTick > 0.15f)
      			animation.CrossFade("idle");
		}
		
      	prevPosition = transform.localPosition;
	    prevRotation = transform.localRotation;
	}

  	public virtual void OnTriggerEnter(Collider other)
	{
		// Clients skip this, so only the server or an offline game resets the pawn.
		if(Network.isClient)
			return;
		
		if(other.tag == "DeathZone")
		{
			Debug.Log("Entered death zone!");
			curPlayer.ResetPosition();
		}
	}

}
