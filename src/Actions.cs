/*
 * Holds two public string fields, both null by default, with no behavior.
 */
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class Actions : MonoBehaviour
{
	public string connectedWith = null;
	public string source = null;
}
