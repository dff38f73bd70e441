/*
 * Runs the jigsaw app's menus, puzzle sessions and rewards from one MonoBehaviour, which also
 * exposes itself through a static Instance. Start restores saved state from PlayerPrefs
 * (background, gems, audio, unlocked images, best results) and subscribes to DragScript events.
 * Button handlers then lead the player from image selection, through unlocking and difficulty
 * choice, into StartGame, which hands the image to PieceGenerator and starts a one-second timer.
 * Finishing or closing a puzzle writes progress, records and gems back to PlayerPrefs. On a
 * device, ads, sharing and rating are calls on the current Android activity, and static flags
 * carry video-ad results to Invoke checks that run after a delay.
 */
using UnityEngine;
using System;
using UnityEngine.UI;



public class SpriteGenerator : MonoBehaviour {

	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run.
	/// </summary>
	static public SpriteGenerator Instance;

	public GameObject pieceInPlaceEffect;
	public GameObject puzzleDoneEffect;
	public AssetsScript assetScr;

	public GameObject puzzlePrefab;
	public Transform puzzleGrid; // image on which we will generate puzzle
	public Transform mainMenuHolder;
	public Slider diffSlider;
	public GameObject continuePuzzleButton;
	/// <summary>
	/// Rotation mode for the current session; SelectImage loads it per image from PlayerPrefs and
	/// ToggleRotation flips it.
	/// </summary>
	static public bool useRotation = false;
	public GameObject rotationCheckmark;
	public GameObject mainMenu;
	public GameObject gameMenu;
	public GameObject unlockMenu;
	public GameObject chooseDificultyMenu;
	public GameObject exitMenu;
	public GameObject rateMenu;
	public GameObject puzzleDoneMenu;
	public GameObject settingsMenu;
	public GameObject moreAppsMenu;
	public GameObject warrningMenu;
	public Image previewImage;
	public Image puzzleDoneImage;


	/// <summary>
	/// Pieces per side, not the slider value: the slider holds its square, so a slider value of 16
	/// gives dificult 4. It is stored under the "LastDiff" and "highestDif" keys and sets the gem
	/// reward.
	/// </summary>
	static public int dificult; //dificulty level

	/// <summary>
	/// Raised by StartGame just before PieceGenerator builds the puzzle; skipped when nothing is
	/// subscribed.
	/// </summary>
	static public Action GameStarted;


	/// <summary>
	/// The gem balance lives in gems and is mirrored to the "gems" PlayerPrefs key after every
	/// change.
	/// </summary>
	[Header("Gems")]
	int gems = 0; //current gems amount



	public Text mainMenuGemDisplay;
	public Text unlockPriceGemDisplay;
	public Text gemsWonGemDisplay;

	public Button unlockForVideoButton;
	public Button unlockForGemsButton;

	/// <summary>
	/// Created in Start only outside the editor; every native call goes through obj_Activity, so
	/// each such call is guarded by Application.isEditor.
	/// </summary>
	static private AndroidJavaClass cls_UnityPlayer;
	static private AndroidJavaObject obj_Activity;


	[Header("Audio")]
	public GameObject musicOnToggle;
	public GameObject effecsOnToggle;
	public GameObject musicOnToggleGame;
	public GameObject effecsOnToggleGame;

	[Header("GetGemsButtons")]
	public GameObject getGemsMainMenu;
	public GameObject gemsWonMenu;

	[Header("BgControl")]
	public SpriteRenderer bgRend;
	public Sprite[] bgs;
	public Transform topY;
	public Transform botY;


	/// <summary>
	/// timer holds the elapsed puzzle time and TimerTick advances it; oneSecond and oneHour are
	/// fixed spans set in Start.
	/// </summary>
	[Header("Timer")]
	TimeSpan timer;
	TimeSpan oneSecond;
	TimeSpan oneHour;
	public Text timerDisplay;

	/// <summary>
	/// Indexes both assetScr.importedSet.images and mainMenuHolder's children, and prefixes the
	/// per-image PlayerPrefs keys, e.g. "12LastDiff".
	/// </summary>
	static public int selectedImage = 0;

	/// <summary>
	/// Set to id * 4 by SelectImage and charged by UnlockImage.
	/// </summary>
	int gemPrice = 0; //gems cost to unblock
	static public bool useRotForSliderCheck = false;

	Vector2 targetPos;

	/// <summary>
	/// True from OnPuzzleDone until the next StartGame, so CloseGameMenu does not save positions or
	/// time for a finished puzzle.
	/// </summary>
	bool isPuzzleDone;
	PieceGenerator pieceGenerator;

	void Start(){

		Instance = this;

		oneSecond = new TimeSpan(0, 0, 1);
		oneHour = new TimeSpan (1, 0, 0);

		if (!Application.isEditor) {
			cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

		//Load background
		currentBg = PlayerPrefs.GetInt ("currentBG");
		// A missing "currentBG" key reads as 0, the first background.
		bgRend.sprite = bgs[currentBg];

		//Deactivate all other menus
		puzzleGrid.gameObject.SetActive (false);
		chooseDificultyMenu.SetActive (false);
		mainMenu.SetActive (true);
		gameMenu.SetActive (false);
		exitMenu.SetActive (false);
		moreAppsMenu.SetActive (false);
		settingsMenu.SetActive (false);
		unlockMenu.SetActive (false);
		puzzleDoneMenu.SetActive (false);
		chooseDificultyMenu.SetActive (false);
		rateMenu.SetActive (false);
		warrningMenu.SetActive (false);

		//Init drag and drop scripts
		DragScript.InitAtStart();
		DragScript.OnPieceInPlace += ShowParticles;
		DragScript.OnPuzzleDone += OnPuzzleDone;

		//Deactivat effects on start
		pieceInPlaceEffect.SetActive (false);

		pieceGenerator = GetComponent<PieceGenerator>();

		//Set gems
		if (PlayerPrefs.HasKey ("gems")) { //there are gems
			gems = PlayerPrefs.GetInt ("gems");
		} else { //this is first play, give player some gems as start
			PlayerPrefs.SetInt ("gems", 15);
			gems = 15;
		}

		//Rate us
		if (PlayerPrefs.GetInt ("rated") == 0) {
			int starts = PlayerPrefs.GetInt ("noOfStarts");
			starts += 1;
			if (starts >= 3) {
				starts = 0;
				rateMenu.SetActive (true);
			}
			PlayerPrefs.SetInt ("noOfStarts", starts);
		}

		//Respect sound rsettings by user
		if (PlayerPrefs.GetInt ("musicOn") == 0) {
			AudioManager.Instance.EnableMusic ();
			musicOnToggle.SetActive (true);
			musicOnToggleGame.SetActive (true);
		} else {
			AudioManager.Instance.MuteMusic ();
			musicOnToggle.SetActive (false);
			musicOnToggleGame.SetActive (false);
		}

		if (PlayerPrefs.GetInt ("effectsOn") == 0) {
			AudioManager.Instance.EnableEffects ();
			effecsOnToggle.SetActive (true);
			effecsOnToggleGame.SetActive (true);
		} else {
			AudioManager.Instance.MuteEffects ();
			effecsOnToggle.SetActive (false);
			effecsOnToggleGame.SetActive (false);
		}

		//Refresh main menu gem display
		RefreshGemDisplays ();

		//Refresh unlocked menu items
		for (int i = 10; i < mainMenuHolder.childCount; i++) { //start from 10 because 0-9 are freebies
			if (PlayerPrefs.GetInt ("Locked" + i) == 1) {
				mainMenuHolder.GetChild (i).GetChild (1).gameObject.SetActive (false);
			}
		}


		//Display best time and dificulty
		TimeSpan unpackedTime = new TimeSpan (0, 0, 0);


		// Each menu button's TimerHolder shows the difficulty squared in child 0 and the best time
		// in child 1; it is hidden when the image has no record.
		for (int i = 0; i < mainMenuHolder.childCount; i++) {

			Transform timerHolder = mainMenuHolder.GetChild (i).Find ("TimerHolder");
			//display the value, if there is one
			if (PlayerPrefs.HasKey ("highestDif" + i)) {
				timerHolder.gameObject.SetActive (true);
				timerHolder.GetChild (0).GetComponent<Text> ().text = Mathf.Pow (PlayerPrefs.GetInt ("highestDif" + i), 2).ToString (); //use value^2 for actual puzzle dificulty , becasue the slider plays with values under 1
				unpackedTime = TimeSpan.FromSeconds (PlayerPrefs.GetInt ("bestTime" + i));

				//Edit display time if necessary
				if (unpackedTime < oneHour) {
					timerHolder.GetChild (1).GetComponent<Text> ().text = unpackedTime.Minutes.ToString ("00") + ":" + unpackedTime.Seconds.ToString ("00"); //make sure we dont take hours into account
				} else {
					timerHolder.GetChild (1).GetComponent<Text> ().text = unpackedTime.ToString ();
				}
			} else { //deactivate if there is no value
				timerHolder.gameObject.SetActive (false);
			}
		}

		//Disable button for video gems
		getGemsMainMenu.SetActive (false);
		gemsWonMenu.SetActive (false);
		// One second later the main-menu get-gems button is shown only if isThereVideoAd is true
		// at that moment.
		Invoke ("ActivateGetGemsButtons", 1f);

		puzzleDoneEffect.SetActive (false);

		//Monetization 
		isThereVideoAd = false;
		ShowInterstitial ();
		ShowBanner ();
	}

	public void Update(){

		//Android back button 
		if (Input.GetKeyDown (KeyCode.Escape)) {

			if (gemsWonMenu.activeSelf) {
				ClaimGems ();
			} else if (rateMenu.activeSelf) {
				rateMenu.SetActive (false);
			} else if (moreAppsMenu.activeSelf) {
				moreAppsMenu.SetActive (false);
			} else if (settingsMenu.activeSelf) {
				settingsMenu.SetActive (false);
			} else if (unlockMenu.activeSelf) {
				unlockMenu.SetActive (false);
				ShowBanner ();
			} else if (warrningMenu.activeSelf) {
				warrningMenu.SetActive (false);
			} else if (chooseDificultyMenu.activeSelf) {
				chooseDificultyMenu.SetActive (false);
				ShowBanner ();
			} else if (puzzleDoneMenu.activeSelf) {
				puzzleDoneMenu.SetActive (false);
                CloseGameMenu();
                ShowBanner ();
			} else if (gameMenu.activeSelf) {
                if (gameSettingsMenu.activeSelf)
                {
                    ToggleGameSettingsMenu();
                } else
                {
                    CloseGameMenu();
                }
			} else if (mainMenu.activeSelf && !exitMenu.activeSelf) {
				exitMenu.SetActive (true);
			} else if (mainMenu.activeSelf && exitMenu.activeSelf) {
				exitMenu.SetActive (false);
			} 

			//Update BtG button after levels adjustments have been made
			ActivateGetGemsButtons ();
			AudioManager.Instance.PlayButtonClick ();
		}
	}

	/// <summary>
	/// Called half a second after SelectImage, so the video unlock button reflects the availability
	/// that IsThereVideo just queried.
	/// </summary>
	void ActivateUnlockForVideoButtons(){
		if (isThereVideoAd) {
			unlockForVideoButton.gameObject.SetActive (true);
		} else {
			unlockForVideoButton.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Images below 10 are free. Higher ones open the unlock menu unless "Locked"+id is 1; the
	/// price is id * 4, so image 12 costs 48 gems, and the gem button is disabled while gems is
	/// below the price. Free or unlocked images open the difficulty menu with a preview.
	/// </summary>
	public void SelectImage(int id){ //main menu image active + chose dificulty menu call

		IsThereVideo ();

		unlockForVideoButton.gameObject.SetActive (false);

		selectedImage = id;

		if (id >= 10) {
			if (PlayerPrefs.GetInt ("Locked" + id) == 0) { //if this image isnt unlocked already
				unlockMenu.SetActive (true);
				gemPrice = id * 4;
				unlockPriceGemDisplay.text = gemPrice.ToString ();
				if (gems < gemPrice) {
					unlockForGemsButton.interactable = false;
				} else {
					unlockForGemsButton.interactable = true;
				}
				Invoke ("ActivateUnlockForVideoButtons", .5f);
			} else {
				HideBanner ();
				previewImage.sprite = assetScr.importedSet.images [id];
				chooseDificultyMenu.SetActive (true);
			}
		} else {
			HideBanner ();
			previewImage.sprite = assetScr.importedSet.images [id];
			chooseDificultyMenu.SetActive (true);
		}

		//If preffered, set dificulty AS THE SLIDER PLAYS WITH VALUES UNDER 1, WE USE VALUE^2
		if (PlayerPrefs.HasKey (selectedImage + "LastDiff")) {
			int lastDif = PlayerPrefs.GetInt (selectedImage + "LastDiff");
			diffSlider.value = (lastDif * lastDif);
			continuePuzzleButton.SetActive (true);
		} else {
			continuePuzzleButton.SetActive (false);
		}

		//Prefered rotation set
		if (PlayerPrefs.GetInt(selectedImage + "useRotation") == 0) {
			useRotation = true;
			useRotForSliderCheck = true;
			rotationCheckmark.SetActive (true);
		} else {
			useRotation = false;
			useRotForSliderCheck = false;
			rotationCheckmark.SetActive (false);
		}
	}

	/// <summary>
	/// Flips the checkmark and useRotation and saves the choice for the selected image;
	/// useRotForSliderCheck is left as SelectImage set it.
	/// </summary>
	public void ToggleRotation(){
		if (rotationCheckmark.activeSelf) {
			rotationCheckmark.SetActive (false);
			useRotation = false;
			PlayerPrefs.SetInt (selectedImage + "useRotation", 1);
		} else {
			rotationCheckmark.SetActive (true);
			useRotation = true;
			PlayerPrefs.SetInt (selectedImage + "useRotation", 0);
		}

		// When the saved LastDiff equals dificult, the continue button's visibility is flipped; a
		// missing key reads as 0.
		if(PlayerPrefs.GetInt(selectedImage + "LastDiff") == dificult){
			continuePuzzleButton.SetActive (!continuePuzzleButton.activeSelf);
		}
	}

	/// <summary>
	/// Without video, gemPrice is deducted, the unlock is saved and the difficulty menu opens at
	/// once. With video, the ad is started and UnlockImageAfterVideo checks the result half a
	/// second later.
	/// </summary>
	public void UnlockImage(bool isVideo){

		HideBanner ();

		if (!isVideo) {
			gems -= gemPrice;
			PlayerPrefs.SetInt ("Locked" + selectedImage, 1);
			PlayerPrefs.Save ();
			PlayerPrefs.SetInt ("gems", gems);
			RefreshGemDisplays ();

			//Activate choose dificult menu
			previewImage.sprite = assetScr.importedSet.images [selectedImage];
			chooseDificultyMenu.SetActive (true);
			unlockMenu.SetActive (false);

			mainMenuHolder.GetChild (selectedImage).GetChild (1).gameObject.SetActive (false);
		} else {
			ShowVideoAd ();
			Invoke ("UnlockImageAfterVideo", .5f);
		}
	}

	/// <summary>
	/// Unlocks only if VideoAdFinished set didFinishedVideo before this delayed check; otherwise it
	/// just closes the unlock menu.
	/// </summary>
	void UnlockImageAfterVideo(){
		if (didFinishedVideo) {
			PlayerPrefs.SetInt ("Locked" + selectedImage, 1);
			PlayerPrefs.Save ();

			//Activate choose dificult menu
			previewImage.sprite = assetScr.importedSet.images [selectedImage];
			chooseDificultyMenu.SetActive (true);
			unlockMenu.SetActive (false);

			mainMenuHolder.GetChild (selectedImage).GetChild (1).gameObject.SetActive (false);
		} else {
			unlockMenu.SetActive (false);
		}
	}

	public void PlayClickAudio(){
		AudioManager.Instance.PlayButtonClick ();
	}

	/// <summary>
	/// Deleting the saved difficulty lets the next StartGame(false) skip the warning and start
	/// fresh.
	/// </summary>
	public void OverrideContinueToStartOver (){
		PlayerPrefs.DeleteKey (selectedImage + "LastDiff");
		warrningMenu.SetActive (false);
	}

	bool _isContinue;
	/// <summary>
	/// A fresh start while LastDiff exists shows the warning and returns before anything changes.
	/// Otherwise it swaps menus, puts the image on the grid's first child, sets the timer and
	/// preview, raises GameStarted, sets tex before GeneratePuzzle, and finally saves LastDiff to
	/// mark the image as in progress.
	/// </summary>
	public void StartGame(bool isContinue){ //load image onto puzzle and slice it
        _isContinue = isContinue;

        if (PlayerPrefs.HasKey(selectedImage + "LastDiff") && !isContinue)
        {
            warrningMenu.SetActive(true);
            return;
        }

        chooseDificultyMenu.SetActive(false);
        mainMenu.SetActive (false);
		puzzleGrid.gameObject.SetActive (true);

        gameSettingsMenu.SetActive(false);
		gameMenu.SetActive (true);



		puzzleGrid.GetChild (0).GetComponent<SpriteRenderer>().sprite = assetScr.importedSet.images[selectedImage];

		//Timer setup
		isPuzzleDone = false;
		// A fresh start takes dificult from the slider, which holds its square. A continue
		// restores the saved value.
		if (isContinue) {
			dificult = PlayerPrefs.GetInt (selectedImage + "LastDiff");
			// LastTimer holds the whole seconds that CloseGameMenu saved.
			timer = TimeSpan.FromSeconds (PlayerPrefs.GetInt (selectedImage + "LastTimer")) - oneSecond;
		} else {
			dificult = Mathf.RoundToInt (Mathf.Sqrt (diffSlider.value));
			timer = -oneSecond;
		}

		// The first tick fires immediately and shows the loaded time, so the timer starts one second
		// before it. A resumed 90 s puzzle shows 01:30 at once.
		InvokeRepeating ("TimerTick", 0f, 1f);

		//edges
		PlayerPrefs.SetInt("showEges", 0);

        //Preview
        currentBg = PlayerPrefs.GetInt("currentBG");
        // The "showPreview" value 0 shows the small preview; "showPreviewFull" 0 tints the grid
        // image with defaultPreviewColor, and 1 makes it clear.
        preview.GetComponent<Image>().sprite = assetScr.importedSet.images[selectedImage];

        if (PlayerPrefs.GetInt("showPreview") == 0)
        {
            preview.SetActive(true);
        }
        else
        {
            preview.SetActive(false);
        }

        if (PlayerPrefs.GetInt("showPreviewFull") == 0)
        {
            puzzleGrid.GetChild(0).GetComponent<SpriteRenderer>().color = defaultPreviewColor;
        } else
        {
            puzzleGrid.GetChild(0).GetComponent<SpriteRenderer>().color = Color.clear;
        }

		if (GameStarted != null) {
			GameStarted();
		}
		// The continue flag is passed on together with the grid size.
		pieceGenerator.tex = assetScr.importedSet.images[selectedImage];
		pieceGenerator.GeneratePuzzle (dificult, isContinue);

		//Save onto preffs
		ActivateGetGemsButtons ();
		// This marker stays until OnPuzzleDone deletes it.
		PlayerPrefs.SetInt (selectedImage + "LastDiff", dificult);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Fired each second by the InvokeRepeating in StartGame until CloseGameMenu or OnPuzzleDone
	/// cancels it.
	/// </summary>
	void TimerTick(){
		timer = timer.Add (oneSecond);
		//Display edits if needed
		if (timer < oneHour) {
			timerDisplay.text = timer.Minutes.ToString ("00") + ":" + timer.Seconds.ToString ("00"); //make sure we dont take hours into account
		} else {
			timerDisplay.text = timer.ToString ();
		}
	}

	/// <summary>
	/// Stops the timer. An unfinished puzzle saves piece positions and its rounded seconds as
	/// LastTimer so StartGame(true) can resume. Then it destroys the pieces, returns to the main
	/// menu, resets the camera size to 10, flushes prefs, rechecks ads and shows an interstitial.
	/// </summary>
	public void CloseGameMenu(){

		PlayerPrefs.SetInt ("showEges", 0);


		CancelInvoke ("TimerTick");
		if (!isPuzzleDone) { //we are closing the game, save the Pieces posititions
			PieceGenerator.SavePiecesPositions ();
			PlayerPrefs.SetInt (selectedImage + "LastTimer", Mathf.RoundToInt ((float)timer.TotalSeconds));
		}
		//Destroy prev children - use destroyimediate when using remove component in game
		PieceGenerator.DestroyPieces ();


		gameMenu.SetActive (false);
		mainMenu.SetActive (true);
		puzzleGrid.gameObject.SetActive (false);
        
		Camera.main.orthographicSize = 10f;

		PlayerPrefs.Save ();

		IsThereVideo ();
		Invoke ("ActivateGetGemsButtons", .5f);

		ShowInterstitial ();
	}

	/// <summary>
	/// The index wraps to 0 after the last image; SelectImage then opens the unlock or difficulty
	/// menu for it.
	/// </summary>
	public void PlayNextPuzzle(){
		CloseGameMenu ();

		int nextImg = selectedImage + 1;
		if (nextImg >= assetScr.importedSet.images.Length) {
			nextImg = 0;
		}
		puzzleDoneMenu.SetActive (false);
		SelectImage (nextImg);
	}

	/// <summary>
	/// Deactivating before moving restarts the effect at the new position.
	/// </summary>
	void ShowParticles(Vector2 position){
		pieceInPlaceEffect.SetActive (false);
		pieceInPlaceEffect.transform.position = position;
		pieceInPlaceEffect.SetActive (true);

		AudioManager.Instance.PlayPuzzleInPlaceSound();
	}

	public void RefreshGemDisplays(){
		mainMenuGemDisplay.text = gems.ToString ();
	}

	/// <summary>
	/// A higher difficulty than stored replaces both difficulty and time; an equal one keeps the
	/// shorter time; a lower one changes nothing. Example: stored 4 at 200 s, then finishing 4 in
	/// 150 s stores 150, and finishing 5 in 400 s stores 5 and 400. Missing keys read as 0.
	/// </summary>
	void OnPuzzleDone(){
		CancelInvoke ("TimerTick");

		// Removing LastDiff ends the in-progress state, so no continue button or warning appears
		// for this image.
		PlayerPrefs.DeleteKey (selectedImage + "LastDiff");
		//Remember rotation for next time
		PlayerPrefs.SetInt (selectedImage + "useRotation", useRotation ? 0 : 1);

		//Do the math for highest dificulties and timers
		if (PlayerPrefs.GetInt ("highestDif" + selectedImage) < dificult) { //setting the initial values
			PlayerPrefs.SetInt ("highestDif" + selectedImage, dificult);
			PlayerPrefs.SetInt ("bestTime" + selectedImage, Mathf.RoundToInt ((float)timer.TotalSeconds));
		} else if (PlayerPrefs.GetInt ("highestDif" + selectedImage) == dificult) {
			if (PlayerPrefs.GetInt ("bestTime" + selectedImage) > Mathf.RoundToInt ((float)timer.TotalSeconds)) {
				PlayerPrefs.SetInt ("bestTime" + selectedImage, Mathf.RoundToInt ((float)timer.TotalSeconds));
			}
		} 
		//Refresh display at main menu
		Transform timerHolder = mainMenuHolder.GetChild (selectedImage).Find ("TimerHolder");
		timerHolder.gameObject.SetActive (true);
		timerHolder.GetChild (0).GetComponent<Text> ().text = Mathf.Pow (PlayerPrefs.GetInt ("highestDif" + selectedImage), 2).ToString (); //use value^2 for actual puzzle dificulty , becasue the slider plays with values under 1
		TimeSpan unpackedTime = TimeSpan.FromSeconds (PlayerPrefs.GetInt ("bestTime" + selectedImage));

		//Edit display time if necessary
		if (unpackedTime < oneHour) {
			timerHolder.GetChild (1).GetComponent<Text> ().text = unpackedTime.Minutes.ToString ("00") + ":" + unpackedTime.Seconds.ToString ("00"); //make sure we dont take hours into account
		} else {
			timerHolder.GetChild (1).GetComponent<Text> ().text = unpackedTime.ToString ();
		}

		//Puzzle done
		_isContinue = false;
		isPuzzleDone = true;

		puzzleDoneEffect.SetActive (true);
		// The menu and reward wait two seconds behind the completion effect.
		Invoke ("DelayedPuzzleDone", 2f);

		AudioManager.Instance.PlayPuzzleDoneSound ();
	}

	/// <summary>
	/// The reward is dificult * 2, e.g. difficulty 5 earns 10 gems, and it is saved at once.
	/// </summary>
	void DelayedPuzzleDone(){
		puzzleDoneEffect.SetActive (false);
		puzzleDoneImage.sprite = assetScr.importedSet.images [selectedImage];
		puzzleDoneMenu.SetActive (true);

		int gemGain = dificult * 2;
		gemsWonGemDisplay.text = gemGain.ToString ();

		gems += gemGain; 

		RefreshGemDisplays ();

		PlayerPrefs.SetInt ("gems", gems);
		PlayerPrefs.Save ();
	}

	#region fb_meni
	public void QuitApp(){
		Application.Quit ();
	}

	public void MoreApps(){

		// Outside the editor the activity method is called by name with an empty string argument.
		if (!Application.isEditor) {
			obj_Activity.Call ("MoreApps", string.Empty);
		}
	}

	public void Rate(){

		if (!Application.isEditor) {
			obj_Activity.Call ("Rate", string.Empty);
			rateMenu.SetActive (false);

			// The stored 1 stops Start from showing the rate prompt again.
			PlayerPrefs.SetInt ("rated", 1);
			PlayerPrefs.Save ();
		}
	}

	public void ShareApp(){
		if (!Application.isEditor) {
			obj_Activity.Call ("ShareApp", string.Empty);	
		}
	}
	/// <summary>
	/// MoveImageToGalery sets shareName, so each share method clears it, calls that method first
	/// and then passes the saved file name to the activity.
	/// </summary>
	string shareName;
	public void ShareOnFacebook(){

		shareName = string.Empty;
		MoveImageToGalery ();

		if (!Application.isEditor) { //only if its runing on some device
			obj_Activity.Call ("ShareOnFacebook", shareName);
		}
	}

	public void ShareOnInstagram(){

		shareName = string.Empty;
		MoveImageToGalery ();

		if (!Application.isEditor) { //only if its runing on some device
			obj_Activity.Call ("ShareOnInstagram", shareName);
		}
	}

	public void ShareImageMore(){

        shareName = string.Empty;
        MoveImageToGalery ();

		if (!Application.isEditor) { //only if its runing on some device
			obj_Activity.Call ("ShareMore", shareName);
		}
	}

	/// <summary>
	/// Flips the key between 0 (on) and 1 (off) and keeps the main-menu and in-game toggles in
	/// step; the change is written at the next PlayerPrefs.Save.
	/// </summary>
	public void ToggleMusic(){

		if (PlayerPrefs.GetInt ("musicOn") == 0) {
            PlayerPrefs.SetInt("musicOn", 1);
            AudioManager.Instance.MuteMusic ();
			musicOnToggle.SetActive (false);
			musicOnToggleGame.SetActive (false);
		} else {
			PlayerPrefs.SetInt ("musicOn", 0);
			AudioManager.Instance.EnableMusic ();
			musicOnToggle.SetActive (true);
			musicOnToggleGame.SetActive (true);
		}
	}

	public void ToggleEffects(){
		if (PlayerPrefs.GetInt ("effectsOn") == 0) {
            PlayerPrefs.SetInt("effectsOn", 1);
            AudioManager.Instance.MuteEffects ();
			effecsOnToggle.SetActive (false);
			effecsOnToggleGame.SetActive (false);
		} else {
			PlayerPrefs.SetInt ("effectsOn", 0);
			AudioManager.Instance.EnableEffects ();
			effecsOnToggle.SetActive (true);
			effecsOnToggleGame.SetActive (true);
		}
	}

	/// <summary>
	/// Blits the selected image into a temporary 512x512 RenderTexture and makes it active so
	/// ReadPixels copies it into a Texture2D. Then it clears the active target and releases the
	/// temporary. The name is "JigsawPuzzle_", the set name and the index. On a device the bitmap
	/// goes to the activity and is disposed; snap is destroyed either way.
	/// </summary>
	public void MoveImageToGalery(){
		RenderTexture renderTexture = RenderTexture.GetTemporary(512, 512); //size of the image we are sharing
		RenderTexture.active = renderTexture;
		renderTexture.DiscardContents (); //Render the copy
		Graphics.Blit (assetScr.importedSet.images[selectedImage].texture, renderTexture);

		Texture2D snap = new Texture2D(512, 512);
		snap.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		snap.Apply();
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary (renderTexture);

		shareName = "JigsawPuzzle_" + assetScr.importedSet.name + "_" + selectedImage.ToString();

		if (!Application.isEditor) { //only if its runing on some device
			AndroidJavaObject bitmap = Texture2DToAndroidBitmap(snap);
			obj_Activity.Call("createDirectoryAndSaveFile", bitmap,shareName);
			bitmap.Dispose ();
		}
		Destroy (snap);
	}

	/// <summary>
	/// Encodes to PNG and decodes the bytes with Android's BitmapFactory.decodeByteArray into a
	/// Java Bitmap, which the caller disposes.
	/// </summary>
	public static AndroidJavaObject Texture2DToAndroidBitmap (Texture2D texture2D)
	{
		byte[] encoded = texture2D.EncodeToPNG();
		using(AndroidJavaClass bitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory"))
		{
			return bitmapFactory.CallStatic<AndroidJavaObject>("decodeByteArray", encoded, 0, encoded.Length);
		}
	}
	#endregion fb_meni

	#region video_monetization
	/// <summary>
	/// Static flags shared between ad requests and the delayed checks; VideoAdFinished and
	/// VideoAdFailed set them from the result.
	/// </summary>
	public static bool isThereVideoAd;
	static bool didFinishedVideo;

	/// <summary>
	/// In the editor the flag keeps whatever value it already has.
	/// </summary>
	public static void IsThereVideo(){
		if (!Application.isEditor) {
			isThereVideoAd = obj_Activity.Call<bool> ("IsThereVideoAd", string.Empty);
		}
	}

	/// <summary>
	/// Hides both gem buttons, starts the ad and checks half a second later; the reward menu opens
	/// only if the video finished, and ClaimGems adds 15.
	/// </summary>
	public void ShowVideoToGetGems(){
		gemsWonMenu.SetActive (false);
		getGemsMainMenu.SetActive (false);
		didFinishedVideo = false;
		ShowVideoAd ();

		Invoke ("AwardGems", .5f);
	}

	public void AwardGems(){
		if (didFinishedVideo) {
			gemsWonMenu.SetActive (true);
		}
	}

	public void ClaimGems(){
		gems += 15;
		PlayerPrefs.SetInt ("gems", gems);
		PlayerPrefs.Save ();
		RefreshGemDisplays ();
		gemsWonMenu.SetActive (false);
	}

	public void ActivateGetGemsButtons(){
		if (isThereVideoAd) {
			getGemsMainMenu.SetActive (true);
		} else {
			getGemsMainMenu.SetActive (false);
		}
	}

	public void VideoAdFailed (){
		didFinishedVideo = false;
		isThereVideoAd = false;
	}

	public void VideoAdFinished(){
		didFinishedVideo = true;
		isThereVideoAd = false;
	}

	public void ShowBanner(){
		if (!Application.isEditor) {
			obj_Activity.Call ("ShowBanner", string.Empty);
		}
	}

	public void HideBanner(){
		if (!Application.isEditor) {
			obj_Activity.Call ("HideBanner", string.Empty);
		}
	}

	public void ShowInterstitial(){
		if (!Application.isEditor) {
			obj_Activity.Call ("ShowInterstitial", string.Empty);
		}
	}

	/// <summary>
	/// Both flags are cleared first, so the delayed checks see a finished video only if
	/// VideoAdFinished runs after this request.
	/// </summary>
	public void ShowVideoAd(){
		if (!Application.isEditor) {
			didFinishedVideo = false;
			isThereVideoAd = false;
			obj_Activity.Call ("ShowVideoAd", string.Empty);
		}
	}

	#endregion video_monetization

    #region game_settings_meni

    [Header("GameSettings")]
    public Color defaultPreviewColor;
    public GameObject gameSettingsMenu;

    public GameObject previewCheck;
    public GameObject fullPreviewCheck;
    public GameObject edgesCheck;

    public GameObject preview;

    int currentBg = 0;

    /// <summary>
    /// Opening syncs each checkmark with its key before the menu shows; closing saves prefs.
    /// "showEges" is reversed: 1 checks the box.
    /// </summary>
    public void ToggleGameSettingsMenu ()
    {
        if (!gameSettingsMenu.activeSelf)
        {

            if (PlayerPrefs.GetInt("showPreview") == 0)
            {
                previewCheck.SetActive(true);
            }
            else
            {
                previewCheck.SetActive(false);
            }

            if (PlayerPrefs.GetInt("showPreviewFull") == 0)
            {
                fullPreviewCheck.SetActive(true);
            }
            else
            {
                fullPreviewCheck.SetActive(false);
            }

            if (PlayerPrefs.GetInt("showEges") == 0)
            {

                edgesCheck.SetActive(false);
            }
            else
            {
                edgesCheck.SetActive(true);
            }

            //Check sound toggles
            if (PlayerPrefs.GetInt("musicOn") == 0)
            {
                musicOnToggleGame.SetActive(true);
            }
            else
            {
                musicOnToggleGame.SetActive(false);
            }

            if (PlayerPrefs.GetInt("effectsOn") == 0)
            {
                effecsOnToggleGame.SetActive(true);
            }
            else
            {
                effecsOnToggleGame.SetActive(false);
            }

            //Activate menu
            gameSettingsMenu.SetActive(true);
        } else
        {
            PlayerPrefs.Save();
            gameSettingsMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Cycles through bgs, wrapping to 0, and stores the index that Start and StartGame read.
    /// </summary>
    public void ChangeBg()
    {
        currentBg += 1;
        if(currentBg >= bgs.Length)
        {
            currentBg = 0;
        }

        bgRend.sprite = bgs[currentBg];
        PlayerPrefs.SetInt("currentBG", currentBg);
    }

    public void TogglePreview()
    {
        if (PlayerPrefs.GetInt("showPreview") == 0)
        {
            PlayerPrefs.SetInt("showPreview", 1);
            preview.SetActive(false);
            previewCheck.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetInt("showPreview", 0);
            preview.SetActive(true);
            previewCheck.SetActive(true);
        }
    }

    /// <summary>
    /// Value 1 makes the grid image clear; value 0 restores defaultPreviewColor.
    /// </summary>
    public void TogglePreviewFull()
    {
        if (PlayerPrefs.GetInt("showPreviewFull") == 0)
        {
            PlayerPrefs.SetInt("showPreviewFull", 1);
            puzzleGrid.GetChild(0).GetComponent<SpriteRenderer>().color = Color.clear;
            fullPreviewCheck.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetInt("showPreviewFull", 0);
            puzzleGrid.GetChild(0).GetComponent<SpriteRenderer>().color = defaultPreviewColor;
            fullPreviewCheck.SetActive(true);
        }
    }

    /// <summary>
    /// Value 1 calls PieceGenerator.ShowEdgesOnly and value 0 calls ShowAll; StartGame and
    /// CloseGameMenu reset the key to 0.
    /// </summary>
    public void ToggleEdges()
    {
        if (PlayerPrefs.GetInt("showEges") == 0)
        {
            PlayerPrefs.SetInt("showEges", 1);
            edgesCheck.SetActive(true);
            PieceGenerator.ShowEdgesOnly();
        }
        else
        {
            PlayerPrefs.SetInt("showEges", 0);
            edgesCheck.SetActive(false);
            PieceGenerator.ShowAll();
        }
    }
    #endregion
}
