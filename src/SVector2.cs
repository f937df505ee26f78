/*
 * Serializable copy of a Vector2, rebuilt by GetVector2.
 */
using System;
using UnityEngine;

[Serializable]
public struct SVector2
{
	public float x;
	public float y;
	
	public SVector2(Vector2 v) 
	{
		this.x = v.x;
		this.y = v.y;
	}
	
	public Vector2 GetVector2()
	{
		return new Vector2(x, y);
	}
}
