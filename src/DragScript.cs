using UnityEngine;
using System;

/// <summary>
/// A puzzle piece: the player drags it and, with rotation on, turns it by a tap. Dropped near its place
/// and upright, it snaps there and stays.
/// </summary>
public class DragScript : MonoBehaviour {

	static public Action<Vector2> OnPieceInPlace;
	static public Action OnPuzzleDone;

	public Vector2 place; //where the piece lies in the full image
	public bool isEdge;
	public bool inPlace;

	Vector2 downPos;
	Vector2 offset;

	static public void InitAtStart(){
		OnPieceInPlace = null;
		OnPuzzleDone = null;
	}

	//within half a piece of its place
	public bool IsNear(){
		Sprite sprite = GetComponent<SpriteRenderer> ().sprite;
		return Vector2.Distance (transform.position, place) < sprite.rect.width / sprite.pixelsPerUnit / 2;
	}

	Vector2 MousePosition(){
		return Camera.main.ScreenToWorldPoint (Input.mousePosition);
	}

	void OnMouseDown(){
		downPos = MousePosition ();
		offset = (Vector2)transform.position - downPos;
	}

	void OnMouseDrag(){
		if (!inPlace) {
			transform.position = MousePosition () + offset;
		}
	}

	void OnMouseUp(){
		if (inPlace) {
			return;
		}
		if (SpriteGenerator.useRotation && Vector2.Distance (MousePosition (), downPos) < .1f) { //a tap turns it
			transform.eulerAngles += new Vector3 (0, 0, 90);
		}
		if (IsNear () && transform.eulerAngles.z == 0) {
			transform.position = place;
			inPlace = true;
			OnPieceInPlace (place);
			if (PieceGenerator.pieces.TrueForAll (piece => piece.inPlace)) {
				OnPuzzleDone ();
			}
		}
	}
}
