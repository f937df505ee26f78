/*
 * Swaps this object's GUITexture between a selection texture while the mouse hovers and an empty
 * texture once it leaves, both loaded from Resources at start.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIActionCommand : MonoBehaviour
{
    Texture selectionTexture;
    Texture emptyTexture;

    void Start() {
	    selectionTexture = Resources.Load("Textures/Commands/selectedCommand")as Texture;
	    emptyTexture = Resources.Load("Textures/Commands/emptyCommand") as Texture;
    }

    void Update() {}

    void OnMouseOver() {
	    (GetComponent(typeof(GUITexture))as GUITexture).texture = selectionTexture;
    }

    void OnMouseExit() {
	    (GetComponent(typeof(GUITexture))as GUITexture).texture = emptyTexture;
    }

    void OnMouseDown() {}
}
