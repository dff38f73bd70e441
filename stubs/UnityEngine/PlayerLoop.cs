// Stands in for the Unity engine's player loop, input and application, for the host to drive: a frame starts
// the behaviours new to the scene, updates the active ones, then runs the invokes whose time has come.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public static class PlayerLoop {
		public static List<Transform> roots = new List<Transform> ();
		internal static List<Invocation> invokes = new List<Invocation> ();
		internal static float time;
		public static bool quit;

		// a new run: an empty scene, the clock at 0 and PlayerPrefs read again from their file
		public static void Reset () {
			roots.Clear ();
			invokes.Clear ();
			time = 0;
			quit = false;
			PlayerPrefs.Load ();
		}

		// one frame, then the clock moves on by seconds
		public static void Frame (float seconds) {
			List<MonoBehaviour> active = new List<MonoBehaviour> ();
			foreach (Transform root in roots.ToArray ()) {
				Collect (root, active);
			}
			foreach (MonoBehaviour behaviour in active.Where (b => !b.started)) {
				behaviour.started = true;
				behaviour.Send ("Start");
			}
			foreach (MonoBehaviour behaviour in active) {
				behaviour.Send ("Update");
			}
			Input.key = KeyCode.None;

			time += seconds;
			Invocation due;
			while ((due = invokes.Where (i => i.time <= time).OrderBy (i => i.time).FirstOrDefault ()) != null) {
				if (due.repeatRate > 0) {
					due.time += due.repeatRate;
				} else {
					invokes.Remove (due);
				}
				due.behaviour.Send (due.methodName);
			}
		}

		static void Collect (Transform transform, List<MonoBehaviour> active) {
			if (transform.gameObject.activeSelf) {
				active.AddRange (transform.gameObject.components.OfType<MonoBehaviour> ());
				for (int i = 0; i < transform.childCount; i++) {
					Collect (transform.GetChild (i), active);
				}
			}
		}
	}

	public enum KeyCode {
		None,
		Escape
	}

	public static class Input {
		public static KeyCode key; // set by the host for one frame
		public static Vector3 mousePosition;

		public static bool GetKeyDown (KeyCode keyCode) {
			return keyCode == key;
		}
	}

	public static class Application {
		public static string persistentDataPath = "data";

		// the stand-in plays the device
		public static bool isEditor { get { return false; } }

		public static void Quit () {
			PlayerPrefs.Save ();
			PlayerLoop.quit = true;
		}
	}
}
