/*
 * Cuts the sprite tex into dificult x dificult sub-sprites, each on its own object under the
 * puzzle grid with a DragScript. The pieces are kept in the static pieces list, which DragScript
 * checks to tell when all of them are in place. A new puzzle scatters the pieces and, with
 * rotation on, turns them by quarter turns. A continued puzzle reads each piece's position, turn
 * and inPlace back from PlayerPrefs, where SavePiecesPositions wrote them. GeneratePuzzle destroys
 * the old pieces first, so saving must come before it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cuts the image into dificult x dificult pieces over the puzzle grid, and saves, shows and destroys the
/// current puzzle's pieces.
/// </summary>
public class PieceGenerator : MonoBehaviour {

	public Sprite tex; //image to cut

	static public List<DragScript> pieces = new List<DragScript> ();

	public void GeneratePuzzle(int dificult, bool isContinue){
		DestroyPieces ();

		Transform grid = SpriteGenerator.Instance.puzzleGrid;
		float ppu = tex.pixelsPerUnit;
		float w = tex.rect.width / dificult;
		float h = tex.rect.height / dificult;
		//bottom left corner of the full image, which lies centred on the grid
		Vector2 corner = new Vector2 (grid.position.x - tex.rect.width / ppu / 2, grid.position.y - tex.rect.height / ppu / 2);

		// Pieces go row by row from the bottom: with dificult 3, piece 5 is column 2 of row 1, and
		// its index is also its object's name and part of its save key.
		for (int i = 0; i < dificult * dificult; i++) {
			int x = i % dificult;
			int y = i / dificult;

			GameObject piece = new GameObject (i.ToString ());
			piece.transform.parent = grid;
			piece.AddComponent<SpriteRenderer> ().sprite = Sprite.Create (tex.texture, new Rect (tex.rect.x + x * w, tex.rect.y + y * h, w, h), new Vector2 (.5f, .5f), ppu);

			DragScript drag = piece.AddComponent<DragScript> ();
			// This is the centre of its cell: a 240-pixel image at 40 pixels a unit, on a grid at
			// the origin, has its corner at -3,-3, so with dificult 3, piece 0 belongs at -2,-2.
			drag.place = corner + new Vector2 ((x + .5f) * w / ppu, (y + .5f) * h / ppu);
			drag.isEdge = x == 0 || y == 0 || x == dificult - 1 || y == dificult - 1;
			pieces.Add (drag);

			if (isContinue) { //put it back as it was left
				piece.transform.position = new Vector2 (PlayerPrefs.GetFloat (Key (i) + "x"), PlayerPrefs.GetFloat (Key (i) + "y"));
				piece.transform.eulerAngles = new Vector3 (0, 0, PlayerPrefs.GetInt (Key (i) + "rot"));
				drag.inPlace = PlayerPrefs.GetInt (Key (i) + "inPlace") == 1;
			} else { //scatter it around the grid, off its place
				// Tried again while within half a piece of its place, so no piece starts close
				// enough to snap on its first drop.
				do {
					piece.transform.position = new Vector2 (grid.position.x + Random.Range (-1f, 1f) * tex.rect.width / ppu, grid.position.y + Random.Range (-1f, 1f) * tex.rect.height / ppu);
				} while (drag.IsNear ());
				if (SpriteGenerator.useRotation) {
					piece.transform.eulerAngles = new Vector3 (0, 0, Random.Range (0, 4) * 90);
				}
			}
		}
	}

	static string Key(int piece){
		return SpriteGenerator.selectedImage + "Piece" + piece;
	}

	static public void SavePiecesPositions(){
		for (int i = 0; i < pieces.Count; i++) {
			Transform piece = pieces [i].transform;
			PlayerPrefs.SetFloat (Key (i) + "x", piece.position.x);
			PlayerPrefs.SetFloat (Key (i) + "y", piece.position.y);
			PlayerPrefs.SetInt (Key (i) + "rot", Mathf.RoundToInt (piece.eulerAngles.z));
			PlayerPrefs.SetInt (Key (i) + "inPlace", pieces [i].inPlace ? 1 : 0);
		}
	}

	static public void DestroyPieces(){
		foreach (DragScript piece in pieces) {
			Destroy (piece.gameObject);
		}
		pieces.Clear ();
	}

	static public void ShowEdgesOnly(){
		foreach (DragScript piece in pieces) {
			piece.gameObject.SetActive (piece.isEdge);
		}
	}

	static public void ShowAll(){
		foreach (DragScript piece in pieces) {
			piece.gameObject.SetActive (true);
		}
	}
}
