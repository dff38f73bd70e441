using UnityEngine;

/// <summary>
/// Plays the music and the effects, each on its own source that can be muted.
/// </summary>
public class AudioManager : MonoBehaviour {

	static public AudioManager Instance;

	public AudioSource musicSource;
	public AudioSource effectsSource;

	public AudioClip buttonClick;
	public AudioClip puzzleInPlace;
	public AudioClip puzzleDone;

	void Awake(){
		Instance = this;
	}

	public void MuteMusic(){
		musicSource.mute = true;
	}

	public void EnableMusic(){
		musicSource.mute = false;
		musicSource.Play ();
	}

	public void MuteEffects(){
		effectsSource.mute = true;
	}

	public void EnableEffects(){
		effectsSource.mute = false;
	}

	public void PlayButtonClick(){
		effectsSource.PlayOneShot (buttonClick);
	}

	public void PlayPuzzleInPlaceSound(){
		effectsSource.PlayOneShot (puzzleInPlace);
	}

	public void PlayPuzzleDoneSound(){
		effectsSource.PlayOneShot (puzzleDone);
	}
}
