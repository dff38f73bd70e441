// Stands in for Unity's audio: clips are silent, and a sound that would be heard is printed.
using System;

namespace UnityEngine {

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool mute;

		public void Play () {
			PlayOneShot (clip);
		}

		public void PlayOneShot (AudioClip clip) {
			if (!mute) {
				Console.WriteLine ("sound: " + clip.name);
			}
		}
	}
}
