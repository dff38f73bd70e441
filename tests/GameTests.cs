/*
 * Each test builds a fresh scene through Program.Start in its own temporary data folder, drives it
 * with the same command lines the host reads, and checks the game's fields and the printed output
 * captured from Console. Restart sends QuitApp, which saves the prefs, and then builds a new scene
 * that reads them again, so any check after a Restart tests what was kept. Printed returns the
 * output and clears it, so each check sees only what came after the one before.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test is a run of the example's scene, with its own prefs and gallery; the engine is static, so they run one by one.
public class GameTests : IDisposable {

	StringWriter output = new StringWriter ();
	SpriteGenerator game { get { return Program.game; } }

	public GameTests () {
		// Set before Start, so the prefs load from an empty folder and every test begins with the
		// game's defaults, such as the 15 gems the first test expects.
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
		Console.SetOut (output);
		Program.Start ();
	}

	public void Dispose () {
		// The folder exists only once something was written to it, such as prefs saved by QuitApp
		// or an image shared to the gallery.
		if (Directory.Exists (Application.persistentDataPath)) {
			Directory.Delete (Application.persistentDataPath, true);
		}
	}

	void Do (params string[] lines) {
		foreach (string line in lines) {
			Program.Do (line);
		}
	}

	void Restart () {
		// QuitApp saves the prefs and sets PlayerLoop.quit, as BackClosesTheTopmostMenuAndQuitEnds
		// checks; Start then clears the quit flag.
		Do ("QuitApp");
		Program.Start ();
	}

	string Printed () {
		string printed = output.ToString ();
		output.GetStringBuilder ().Clear ();
		return printed;
	}

	DragScript Piece (int i) {
		return game.puzzleGrid.Find (i.ToString ()).GetComponent<DragScript> ();
	}

	GameObject Lock (int image) {
		// The lock is an entry's second child, after its image, in the order Program adds them.
		return game.mainMenuHolder.GetChild (image).GetChild (1).gameObject;
	}

	Transform TimerHolder (int image) {
		return game.mainMenuHolder.GetChild (image).Find ("TimerHolder");
	}

	// the best dificulty (0) or time (1) on image 3's menu entry
	string Best (int line) {
		// bestDificulty and bestTime are TimerHolder's first and second children.
		return TimerHolder (3).GetChild (line).GetComponent<UnityEngine.UI.Text> ().text;
	}

	void Upright (DragScript piece) {
		// Each tap adds 90 degrees, so a piece is upright after at most three taps; the tap that
		// makes it upright also snaps it if it is near its place.
		while (piece.transform.eulerAngles.z != 0) {
			Do ("tap " + piece.gameObject.name);
		}
	}

	void Place (DragScript piece) {
		Upright (piece);
		// The piece is turned upright first so that the drop can snap; the drag puts its centre
		// exactly on its place.
		Do ("drag " + piece.gameObject.name + " " + piece.place.x + " " + piece.place.y);
	}

	void Play (int image, int slider) {
		// False asks for a new puzzle rather than a continued one; the slider value sets how many
		// pieces are made, 16 giving 16 in NewPuzzleTakesTheSliderDifficulty.
		Do ("SelectImage " + image, "slider " + slider, "StartGame False");
	}

	void Solve () {
		foreach (DragScript piece in PieceGenerator.pieces.ToArray ()) {
			Place (piece);
		}
		// Moves the clock on, so timed work runs before the tests look for the done menu.
		Do ("wait 2");
	}

	[Fact]
	public void StartShowsTheMainMenuAndAsksForAds () {
		Assert.Equal ("15", game.mainMenuGemDisplay.text);
		Assert.True (game.mainMenu.activeSelf);
		foreach (GameObject menu in new [] { game.gameMenu, game.unlockMenu, game.chooseDificultyMenu, game.exitMenu, game.rateMenu, game.puzzleDoneMenu, game.warrningMenu, game.gemsWonMenu, game.getGemsMainMenu }) {
			Assert.False (menu.activeSelf);
		}
		// Entries 10 and 11 start locked; with no best record yet, image 0's TimerHolder is
		// hidden.
		Assert.True (Lock (11).activeSelf);
		Assert.False (TimerHolder (0).gameObject.activeSelf);
		Assert.Equal ("sound: music\nactivity: ShowInterstitial\nactivity: ShowBanner\n", Printed ());
	}

	[Fact]
	public void RatePromptComesEveryThirdStartUntilRated () {
		Restart ();
		Assert.False (game.rateMenu.activeSelf);
		// The prompt is not shown at the second start, only at the third; once Rate is pressed it
		// stays away for the three starts after.
		Restart ();
		Assert.True (game.rateMenu.activeSelf);
		Do ("Rate", "MoreApps", "ShareApp");
		Assert.False (game.rateMenu.activeSelf);
		Assert.Contains ("activity: Rate\nactivity: MoreApps\nactivity: ShareApp\n", Printed ());
		for (int i = 0; i < 3; i++) {
			Restart ();
			Assert.False (game.rateMenu.activeSelf);
		}
	}

	[Fact]
	public void ChoosingAFreeImageOpensTheDifficultyMenu () {
		Do ("SelectImage 3");
		Assert.True (game.chooseDificultyMenu.activeSelf);
		Assert.Same (game.assetScr.importedSet.images [3], game.previewImage.sprite);
		Assert.True (game.rotationCheckmark.activeSelf);
		Assert.False (game.continuePuzzleButton.activeSelf);
		Assert.Contains ("activity: HideBanner", Printed ());
		Do ("back");
		Assert.False (game.chooseDificultyMenu.activeSelf);
		Assert.Contains ("activity: ShowBanner", Printed ());
	}

	[Fact]
	public void UnlockingWithGemsNeedsEnoughGems () {
		Do ("SelectImage 10");
		Assert.True (game.unlockMenu.activeSelf);
		Assert.Equal ("40", game.unlockPriceGemDisplay.text);
		Assert.False (game.unlockForGemsButton.interactable);
		// The price of 40 is more than the 15 gems, so the host refuses the press and the gems
		// stay at 15; with 45 gems the unlock leaves 45 - 40 = 5.
		Do ("UnlockImage False");
		Assert.Equal ("15", game.mainMenuGemDisplay.text);
		PlayerPrefs.SetInt ("gems", 45);
		Restart ();
		Do ("SelectImage 10");
		Assert.True (game.unlockForGemsButton.interactable);
		Do ("UnlockImage False");
		Assert.Equal ("5", game.mainMenuGemDisplay.text);
		Assert.True (game.chooseDificultyMenu.activeSelf);
		Assert.False (game.unlockMenu.activeSelf);
		Restart ();
		Assert.Equal ("5", game.mainMenuGemDisplay.text);
		Assert.False (Lock (10).activeSelf);
		Assert.True (Lock (11).activeSelf);
	}

	[Fact]
	public void UnlockingWithAVideo () {
		Do ("SelectImage 11", "wait 1");
		Assert.True (game.unlockForVideoButton.gameObject.activeSelf);
		// The stub activity sends VideoAdFinished at once; the waits let any timed work after it
		// run.
		Do ("UnlockImage True", "wait 1");
		Assert.False (Lock (11).activeSelf);
		Assert.True (game.chooseDificultyMenu.activeSelf);
		Assert.Equal ("15", game.mainMenuGemDisplay.text);
	}

	[Fact]
	public void RotationIsKeptPerImage () {
		// Rotation is turned off for image 2 only: image 3 still has it on, and after a restart
		// image 2's pieces all start upright.
		Do ("SelectImage 2", "ToggleRotation", "back", "SelectImage 3");
		Assert.True (game.rotationCheckmark.activeSelf);
		Restart ();
		Do ("SelectImage 2");
		Assert.False (game.rotationCheckmark.activeSelf);
		Do ("slider 16", "StartGame False");
		Assert.All (PieceGenerator.pieces, piece => Assert.Equal (0, piece.transform.eulerAngles.z));
	}

	[Fact]
	public void NewPuzzleTakesTheSliderDifficulty () {
		Play (3, 16);
		Assert.Equal (16, PieceGenerator.pieces.Count);
		Assert.All (PieceGenerator.pieces, piece => Assert.False (piece.IsNear ()));
		Assert.Contains (PieceGenerator.pieces, piece => piece.transform.eulerAngles.z != 0);
		Assert.True (game.gameMenu.activeSelf && game.preview.activeSelf);
		// GetChild (0) is fullImage, tinted by defaultPreviewColor, whose alpha is .3.
		Assert.Equal (.3f, game.puzzleGrid.GetChild (0).GetComponent<SpriteRenderer> ().color.a);
		Do ("wait 5");
		Assert.Equal ("00:05", game.timerDisplay.text);
	}

	[Fact]
	public void StartingOverASavedPuzzleWarnsFirst () {
		Play (3, 9);
		// Closing saves the puzzle, so a new game on the same image asks for a warning before it
		// starts over.
		Do ("CloseGameMenu", "StartGame False");
		Assert.True (game.warrningMenu.activeSelf);
		Assert.False (game.gameMenu.activeSelf);
		Do ("OverrideContinueToStartOver", "StartGame False");
		Assert.True (game.gameMenu.activeSelf);
	}

	[Fact]
	public void APieceSnapsOnlyNearItsPlaceAndUpright () {
		Play (3, 4);
		DragScript piece = Piece (0);
		Do ("drag 0 9 9");
		Assert.False (piece.inPlace);
		Upright (piece);
		// The tap turns the piece off upright, so dropping it right on its place does not snap;
		// the taps that bring it upright there do.
		Do ("tap 0", "drag 0 " + piece.place.x + " " + piece.place.y);
		Assert.False (piece.inPlace);
		Assert.False (game.pieceInPlaceEffect.activeSelf);
		Upright (piece);
		Assert.True (piece.inPlace);
		Assert.True (game.pieceInPlaceEffect.activeSelf);
		Assert.Contains ("sound: inPlace", Printed ());
		// A placed piece ignores later drags.
		Do ("drag 0 9 9");
		Assert.Equal (piece.place, (Vector2)piece.transform.position);
	}

	[Fact]
	public void SolvingRecordsTheBestAndPaysGems () {
		Play (3, 4);
		Do ("wait 5");
		Solve ();
		Assert.True (game.puzzleDoneMenu.activeSelf);
		// Solving the 4-piece puzzle after 5 seconds pays 4 gems (15 + 4 = 19) and records 4 and
		// 00:05 as image 3's best.
		Assert.Equal ("19", game.mainMenuGemDisplay.text);
		Assert.Equal ("4", game.gemsWonGemDisplay.text);
		Assert.Contains ("sound: done", Printed ());
		Do ("back");
		Assert.True (game.mainMenu.activeSelf);
		Restart ();
		Assert.Equal ("19", game.mainMenuGemDisplay.text);
		Assert.Equal ("4", Best (0));
		Assert.Equal ("00:05", Best (1));
		// a lower difficulty keeps the record; the same one in less time beats it
		Play (3, 1);
		Solve ();
		Do ("PlayNextPuzzle");
		Assert.Equal ("00:05", Best (1));
		Play (3, 4);
		// Solved with no wait, the same difficulty takes 00:00 and replaces the 00:05 record.
		Solve ();
		Assert.Equal ("4", Best (0));
		Assert.Equal ("00:00", Best (1));
	}

	[Fact]
	public void ALeftPuzzleContinuesAfterARestart () {
		Play (3, 9);
		Do ("wait 3");
		Place (Piece (0));
		Do ("drag 1 5 5");
		Transform left = Piece (1).transform;
		Printed ();
		Do ("CloseGameMenu");
		Assert.Contains ("activity: ShowInterstitial", Printed ());
		Restart ();
		// The slider is set to 1 before the image is chosen, yet choosing the saved puzzle puts it
		// back to 9.
		Do ("slider 1", "SelectImage 3");
		Assert.True (game.continuePuzzleButton.activeSelf);
		Assert.Equal (9, game.diffSlider.value);
		Do ("StartGame True");
		Assert.Equal (9, PieceGenerator.pieces.Count);
		Assert.True (Piece (0).inPlace);
		// left is the old piece's transform; it keeps the values it had when the scene was
		// cleared, so it can be compared with the new piece 1.
		Assert.Equal (left.position, Piece (1).transform.position);
		Assert.Equal (left.eulerAngles, Piece (1).transform.eulerAngles);
		Assert.Equal ("00:03", game.timerDisplay.text);
	}

	[Fact]
	public void NextPuzzleWrapsAfterTheLastImage () {
		// Image 11 is the last one, so the next puzzle after it is image 0.
		Do ("SelectImage 11", "UnlockImage True", "wait 1");
		Play (11, 1);
		Solve ();
		Do ("PlayNextPuzzle");
		Assert.False (game.puzzleDoneMenu.activeSelf);
		Assert.True (game.chooseDificultyMenu.activeSelf);
		Assert.Same (game.assetScr.importedSet.images [0], game.previewImage.sprite);
	}

	[Fact]
	public void GameSettingsAreAppliedAndKept () {
		Play (3, 9);
		Do ("ToggleGameSettingsMenu");
		Assert.True (game.gameSettingsMenu.activeSelf && game.previewCheck.activeSelf && game.fullPreviewCheck.activeSelf);
		Assert.False (game.edgesCheck.activeSelf);
		Do ("TogglePreview", "TogglePreviewFull", "ToggleEdges");
		Assert.False (game.preview.activeSelf);
		Assert.Equal (Color.clear, game.puzzleGrid.GetChild (0).GetComponent<SpriteRenderer> ().color);
		// With dificult 3, piece 4 is the only piece not on the border, so only it is hidden when
		// edges alone are shown.
		Assert.False (Piece (4).gameObject.activeSelf);
		Assert.True (Piece (3).gameObject.activeSelf);
		Do ("ToggleEdges");
		Assert.True (Piece (4).gameObject.activeSelf);
		Do ("ChangeBg", "back");
		Assert.False (game.gameSettingsMenu.activeSelf);
		Assert.True (game.gameMenu.activeSelf);
		Restart ();
		// The chosen background and the preview settings are still in force after a restart, and
		// for another image.
		Assert.Same (game.bgs [1], game.bgRend.sprite);
		Play (4, 4);
		Assert.False (game.preview.activeSelf);
		Assert.Equal (0, game.puzzleGrid.GetChild (0).GetComponent<SpriteRenderer> ().color.a);
	}

	[Fact]
	public void SoundSettingsAreKeptAndTheClickFollowsThem () {
		Do ("back");
		Assert.Contains ("sound: click", Printed ());
		Do ("ToggleMusic", "ToggleEffects", "back");
		Assert.False (game.musicOnToggle.activeSelf || game.effecsOnToggle.activeSelf);
		Restart ();
		// With both toggles off, neither Back nor PlayClickAudio makes a sound.
		Do ("back", "PlayClickAudio");
		Assert.False (game.musicOnToggle.activeSelf || game.effecsOnToggle.activeSelf);
		Assert.DoesNotContain ("sound", Printed ());
	}

	[Fact]
	public void BackClosesTheTopmostMenuAndQuitEnds () {
		// Each Back closes only the topmost menu; on the bare main menu it opens the exit menu.
		Do ("SelectImage 10", "back");
		Assert.False (game.unlockMenu.activeSelf);
		Do ("back");
		Assert.True (game.exitMenu.activeSelf);
		Do ("back");
		Assert.False (game.exitMenu.activeSelf);
		Play (3, 4);
		Do ("ToggleGameSettingsMenu", "back");
		Assert.True (game.gameMenu.activeSelf);
		Do ("back");
		Assert.True (game.mainMenu.activeSelf && !game.gameMenu.activeSelf);
		Do ("QuitApp");
		Assert.True (PlayerLoop.quit);
		Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, "prefs.txt")));
	}

	[Fact]
	public void AVideoEarnsGems () {
		Do ("SelectImage 0", "back");
		Assert.True (game.getGemsMainMenu.activeSelf);
		Do ("ShowVideoToGetGems", "wait 1");
		Assert.True (game.gemsWonMenu.activeSelf);
		Do ("back");
		Assert.False (game.gemsWonMenu.activeSelf);
		Restart ();
		// The video's reward is kept: 15 gems become 30.
		Assert.Equal ("30", game.mainMenuGemDisplay.text);
	}

	[Fact]
	public void SharingPutsTheImageInTheGallery () {
		Do ("SelectImage 3", "ShareOnFacebook", "ShareOnInstagram", "ShareImageMore");
		// The gallery file's name, like the printed share lines, is made from JigsawPuzzle, the
		// set's name and the image index.
		byte[] png = File.ReadAllBytes (Path.Combine (Application.persistentDataPath, "Gallery", "JigsawPuzzle_Placeholders_3.png"));
		Assert.Equal (new byte[] { 137, 80, 78, 71, 0, 0, 2, 0, 0, 0, 2, 0 }, new [] { png [0], png [1], png [2], png [3], png [16], png [17], png [18], png [19], png [20], png [21], png [22], png [23] });
		Assert.Contains ("activity: ShareOnFacebook JigsawPuzzle_Placeholders_3\nactivity: ShareOnInstagram JigsawPuzzle_Placeholders_3\nactivity: ShareMore JigsawPuzzle_Placeholders_3\n", Printed ());
	}
}
