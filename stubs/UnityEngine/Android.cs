// Stands in for Unity's bridge to Java and for the Android side that the game calls. The Java classes are the small
// classes of the namespace Android below, found by their last name and called by reflection.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine {

	public class AndroidJavaObject : IDisposable {
		object target; // null for a class
		Type type;

		internal AndroidJavaObject (object target, Type type) {
			this.target = target;
			this.type = type;
		}

		public T GetStatic<T> (string fieldName) {
			return As<T> (type.GetField (fieldName).GetValue (null));
		}

		public void Call (string methodName, params object[] args) {
			Call<object> (methodName, args);
		}

		public T Call<T> (string methodName, params object[] args) {
			return As<T> (type.GetMethod (methodName).Invoke (target, args.Select (a => a is AndroidJavaObject o ? o.target : a).ToArray ()));
		}

		public T CallStatic<T> (string methodName, params object[] args) {
			return Call<T> (methodName, args);
		}

		public void Dispose () {
		}

		static T As<T> (object value) {
			return typeof (T) == typeof (AndroidJavaObject) ? (T)(object)new AndroidJavaObject (value, value.GetType ()) : (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (null, Type.GetType ("Android." + className.Substring (className.LastIndexOf ('.') + 1))) {
		}
	}
}

namespace Android {

	// com.unity3d.player.UnityPlayer
	public static class UnityPlayer {
		public static Activity currentActivity = new Activity ();

		// calls the method on the scene's root object of that name
		public static void UnitySendMessage (string objectName, string methodName, string arg) {
			PlayerLoop.roots.Find (root => root.gameObject.name == objectName).gameObject.SendMessage (methodName);
		}
	}

	// android.graphics.BitmapFactory: the bitmap is the PNG's bytes, handed on
	public static class BitmapFactory {
		public static byte[] decodeByteArray (byte[] data, int offset, int length) {
			return data [offset..(offset + length)];
		}
	}

	// The game's activity, with no ad, store or sharing service behind it: each request is printed, a video is
	// always ready and plays to its end, and a saved image lands in the gallery folder.
	public class Activity {
		static void Print (string arg, [CallerMemberName] string method = "") {
			Console.WriteLine ("activity: " + method + (arg == "" ? "" : " " + arg));
		}

		public void MoreApps (string arg) { Print (arg); }
		public void Rate (string arg) { Print (arg); }
		public void ShareApp (string arg) { Print (arg); }
		public void ShareOnFacebook (string name) { Print (name); }
		public void ShareOnInstagram (string name) { Print (name); }
		public void ShareMore (string name) { Print (name); }
		public void ShowBanner (string arg) { Print (arg); }
		public void HideBanner (string arg) { Print (arg); }
		public void ShowInterstitial (string arg) { Print (arg); }

		public bool IsThereVideoAd (string arg) {
			return true;
		}

		// the game is paused while the video plays, so the answer is there when it goes on
		public void ShowVideoAd (string arg) {
			Print (arg);
			UnityPlayer.UnitySendMessage ("Controller", "VideoAdFinished", "");
		}

		public void createDirectoryAndSaveFile (byte[] bitmap, string name) {
			string gallery = Path.Combine (Application.persistentDataPath, "Gallery");
			Directory.CreateDirectory (gallery);
			File.WriteAllBytes (Path.Combine (gallery, name + ".png"), bitmap);
		}
	}
}
