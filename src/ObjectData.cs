/*
 * Describes one scene object to be created: its parent and prefab names, its own name, the name it
 * is connected with, and a serializable position and rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectData
{
	// for parent name and dynamic prefab name
	public string strParent;
	public string strName;
	public string strPrefab;
	public string strConnectedWith;
	
	public SVector3 pos;
	public SQuaternion rot;

	/// <summary>
	/// Unset text fields start as empty strings rather than null, with zero position and identity
	/// rotation.
	/// </summary>
	public ObjectData()
	{
		this.strParent = string.Empty;
		this.strName = string.Empty;
		this.strPrefab = string.Empty;
		this.strConnectedWith = string.Empty;
		
		this.pos = new SVector3(Vector3.zero);
		this.rot = new SQuaternion(Quaternion.identity);
	}
}
