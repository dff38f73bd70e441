// The host's part: builds the scene that the Unity editor would load, with blank placeholder art, runs the
// player loop and takes the player's input from standard input, a line each (see README.md).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene from GameObjects, filling SpriteGenerator's public fields by reflection.
/// It then turns each input line into a slider change, a Back key press, a touch on a piece, a
/// wait, a dump of the scene, or a call to the SpriteGenerator method of that name. Start must run
/// before Do, since Do and Touch work through the static game field; the tests call both directly.
/// A command that goes through ends with one more frame, so the game's Update sees the key or the
/// new values at once.
/// </summary>
public static class Program {

	// each object is named after the SpriteGenerator field that holds it, and lies in the menu that shows it
	static readonly string[] scene = {
		"- mainMenu chooseDificultyMenu unlockMenu gameMenu puzzleDoneMenu gemsWonMenu settingsMenu moreAppsMenu rateMenu warrningMenu exitMenu pieceInPlaceEffect puzzleDoneEffect puzzleGrid bgRend",
		"mainMenu mainMenuGemDisplay getGemsMainMenu musicOnToggle effecsOnToggle mainMenuHolder",
		"chooseDificultyMenu previewImage diffSlider rotationCheckmark continuePuzzleButton",
		"unlockMenu unlockPriceGemDisplay unlockForGemsButton unlockForVideoButton",
		"gameMenu timerDisplay preview gameSettingsMenu",
		"gameSettingsMenu previewCheck fullPreviewCheck edgesCheck musicOnToggleGame effecsOnToggleGame",
		"puzzleDoneMenu puzzleDoneImage gemsWonGemDisplay"
	};

	public static SpriteGenerator game;

	static void Main(){
		Start ();
		string line;
		while (!PlayerLoop.quit && (line = Console.ReadLine ()) != null) {
			Do (line);
		}
		// Reached at the end of input, this quits the game, which in this host also saves the
		// prefs; after a quit by command it is not called a second time.
		if (!PlayerLoop.quit) {
			Application.Quit ();
		}
	}

	// a new run of the game: the scene is built and its first frame played
	public static void Start(){
		// Clears the roots and pending invokes, so a second Start, as the tests' Restart does,
		// begins with an empty scene and the prefs read again.
		PlayerLoop.Reset ();

		// Each component's Awake runs inside AddComponent, before assetScr, bgs and the menu
		// fields below are set; Start runs only at the first Frame, once the whole scene exists.
		GameObject controller = new GameObject ("Controller"); //the activity answers to this name
		game = controller.AddComponent<SpriteGenerator> ();
		controller.AddComponent<PieceGenerator> ();
		game.assetScr = controller.AddComponent<AssetsScript> ();
		// Twelve 240 x 240 images at 40 pixels a unit, so each spans 6 x 6 world units.
		game.assetScr.importedSet = new ImageSet { name = "Placeholders", images = new Sprite [12] };
		for (int i = 0; i < 12; i++) {
			game.assetScr.importedSet.images [i] = Blank ("image" + i, 240, 40);
		}
		game.bgs = new [] { Blank ("background0", 4, 1), Blank ("background1", 4, 1), Blank ("background2", 4, 1) };
		game.defaultPreviewColor = new Color (1, 1, 1, .3f);

		// Each line names a parent field ("-" for a root) and then the fields to create under it;
		// a parent must come from an earlier line, as gameSettingsMenu is made in the gameMenu
		// line before its own.
		foreach (string line in scene) {
			string[] names = line.Split (' ');
			Transform parent = names [0] == "-" ? null : ((GameObject)typeof (SpriteGenerator).GetField (names [0]).GetValue (game)).transform;
			foreach (string name in names.Skip (1)) {
				FieldInfo field = typeof (SpriteGenerator).GetField (name);
				GameObject go = Add (name, parent);
				// The field's type decides what it gets: a GameObject field gets the object, a
				// Transform field its transform, and any other type a new component of that type,
				// such as a Slider for a Slider field.
				field.SetValue (game, field.FieldType == typeof (GameObject) ? go : field.FieldType == typeof (Transform) ? go.transform : go.AddComponent (field.FieldType));
			}
		}
		game.diffSlider.value = 9;
		game.preview.AddComponent<Image> ();
		// Added before any piece, so fullImage is the puzzle grid's first child, which the tests
		// read as GetChild (0).
		Add ("fullImage", game.puzzleGrid).AddComponent<SpriteRenderer> ();
		for (int i = 0; i < 12; i++) {
			// Children go in the order image, lock, TimerHolder, and the tests index them that
			// way; only entries 10 and 11 start with their lock shown.
			Transform entry = Add ("entry" + i, game.mainMenuHolder).transform;
			Add ("image", entry).AddComponent<Image> ().sprite = game.assetScr.importedSet.images [i];
			Add ("lock", entry).SetActive (i >= 10);
			Transform timerHolder = Add ("TimerHolder", entry).transform;
			Add ("bestDificulty", timerHolder).AddComponent<Text> ();
			Add ("bestTime", timerHolder).AddComponent<Text> ();
		}

		AudioManager audio = Add ("AudioManager", null).AddComponent<AudioManager> ();
		audio.musicSource = audio.gameObject.AddComponent<AudioSource> ();
		audio.musicSource.clip = new AudioClip { name = "music" };
		audio.effectsSource = audio.gameObject.AddComponent<AudioSource> ();
		audio.buttonClick = new AudioClip { name = "click" };
		audio.puzzleInPlace = new AudioClip { name = "inPlace" };
		audio.puzzleDone = new AudioClip { name = "done" };

		// With size 10, the stub camera maps the 1920-pixel screen height onto 20 world units, 96
		// pixels a unit, centred on the origin.
		Camera camera = Add ("Main Camera", null).AddComponent<Camera> ();
		camera.transform.position = new Vector3 (0, 0, -10);
		camera.orthographicSize = 10;

		PlayerLoop.Frame (0);
	}

	static GameObject Add(string name, Transform parent){
		GameObject go = new GameObject (name);
		go.transform.parent = parent;
		return go;
	}

	static Sprite Blank(string name, int size, float pixelsPerUnit){
		return Sprite.Create (new Texture2D (size, size) { name = name }, new Rect (0, 0, size, size), new Vector2 (.5f, .5f), pixelsPerUnit);
	}

	public static void Do(string line){
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		switch (words [0]) {
		case "slider":
			game.diffSlider.value = float.Parse (words [1]);
			break;
		case "back":
			// Held for one frame only: Frame clears the key after the Update calls.
			Input.key = KeyCode.Escape;
			break;
		case "drag":
			Touch (words [1], new Vector3 (float.Parse (words [2]), float.Parse (words [3]), 0));
			break;
		case "tap":
			Touch (words [1], null);
			break;
		case "wait":
			PlayerLoop.Frame (float.Parse (words [1]));
			break;
		case "show":
			foreach (Transform root in PlayerLoop.roots) {
				Show (root, "");
			}
			break;
		default: //a button
			// Calling the method directly would go past the button, so an unlock with gems is
			// refused while the button can't be pressed.
			if (line == "UnlockImage False" && !game.unlockForGemsButton.interactable) {
				Console.WriteLine ("the button can't be pressed");
				return;
			}
			MethodInfo method = typeof (SpriteGenerator).GetMethod (words [0]);
			if (method == null) {
				Console.WriteLine ("no such button: " + words [0]);
				return;
			}
			// Each word after the name becomes the next parameter, converted to its type:
			// "SelectImage 3" passes 3, and "StartGame False" passes false.
			method.Invoke (game, method.GetParameters ().Select ((p, i) => Convert.ChangeType (words [i + 1], p.ParameterType)).ToArray ());
			break;
		}
		PlayerLoop.Frame (0);
	}

	// a finger down on the piece, moved to the target (or kept still for a tap) and lifted
	static void Touch(string name, Vector3? to){
		Transform piece = game.puzzleGrid.Find (name);
		if (piece == null || !piece.gameObject.activeInHierarchy) {
			Console.WriteLine ("no piece " + name + " to touch");
			return;
		}
		// The finger goes down on the piece's centre, so the drag offset is zero and the centre
		// lands on the target; a tap leaves the mouse where it went down, and DragScript counts
		// that as a tap.
		Input.mousePosition = Camera.main.WorldToScreenPoint (piece.position);
		piece.gameObject.SendMessage ("OnMouseDown");
		Input.mousePosition = Camera.main.WorldToScreenPoint (to ?? piece.position);
		piece.gameObject.SendMessage ("OnMouseDrag");
		piece.gameObject.SendMessage ("OnMouseUp");
	}

	static void Show(Transform t, string indent){
		GameObject go = t.gameObject;
		if (!go.activeSelf) {
			return;
		}
		string line = indent + go.name;
		if (go.GetComponent<Text> () is Text text) {
			line += " \"" + text.text + "\"";
		}
		if (go.GetComponent<Slider> () is Slider slider) {
			line += " " + slider.value;
		}
		if (go.GetComponent<Button> () is Button button && !button.interactable) {
			line += " (can't be pressed)";
		}
		SpriteRenderer renderer = go.GetComponent<SpriteRenderer> ();
		Sprite sprite = renderer != null ? renderer.sprite : go.GetComponent<Image> ()?.sprite;
		if (sprite != null) {
			line += " " + sprite.texture.name + " [" + N (sprite.rect.x) + "," + N (sprite.rect.y) + " " + N (sprite.rect.width) + "x" + N (sprite.rect.height) + "]";
		}
		if (renderer != null) {
			line += " at " + N (t.position.x) + "," + N (t.position.y) + (t.eulerAngles.z != 0 ? " turned " + t.eulerAngles.z : "") + (renderer.color.a != 1 ? " alpha " + N (renderer.color.a) : "");
		}
		Console.WriteLine (line);
		for (int i = 0; i < t.childCount; i++) {
			Show (t.GetChild (i), indent + "  ");
		}
	}

	/// <summary>
	/// At most two decimals, with trailing zeros dropped: 2.5 gives "2.5", 3 gives "3", and 1.234
	/// gives "1.23".
	/// </summary>
	static string N(float f){
		return f.ToString ("0.##");
	}
}
