/*
 * Serializable copy of a Quaternion's four components, rebuilt component by component by
 * GetQuaternion.
 */
using System;
using UnityEngine;

[Serializable]
public struct SQuaternion
{
	public float x;
	public float y;
	public float z;
	public float w;
	
	public SQuaternion(Quaternion q)
	{
		this.x = q.x;
		this.y = q.y;
		this.z = q.z;
		this.w = q.w;
	}

	public Quaternion GetQuaternion()
	{
		return new Quaternion(this.x, this.y, this.z, this.w);
	}
}
