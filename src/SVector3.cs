/*
 * Serializable copy of a Vector3's three components; GetVector3 rebuilds the Vector3.
 */
using System;
using UnityEngine;

[Serializable]
public struct SVector3
{
	public float x;
	public float y;
	public float z;
	
	public SVector3(Vector3 v)
	{
		this.x = v.x;
		this.y = v.y;
		this.z = v.z;
	}
	
	public Vector3 GetVector3()
	{
		return new Vector3(x, y, z);
	}
}
