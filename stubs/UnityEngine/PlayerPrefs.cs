// Stands in for Unity's PlayerPrefs: kept in a file, prefs.txt under Application.persistentDataPath, a key and its value a line.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class PlayerPrefs {
		static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "prefs.txt"); } }

		static PlayerPrefs () {
			Load ();
		}

		internal static void Load () {
			// Each PlayerLoop.Reset reads the file again, dropping values set but not saved; Unity
			// keeps them for the whole process.
			prefs = File.Exists (FilePath) ? File.ReadAllLines (FilePath).Select (line => line.Split ('\t')).ToDictionary (kv => kv [0], kv => kv [1]) : new Dictionary<string, string> ();
		}

		public static void Save () {
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllLines (FilePath, prefs.Select (kv => kv.Key + "\t" + kv.Value));
		}

		public static bool HasKey (string key) {
			return prefs.ContainsKey (key);
		}

		public static void DeleteKey (string key) {
			prefs.Remove (key);
		}

		public static int GetInt (string key) {
			return HasKey (key) ? int.Parse (prefs [key]) : 0;
		}

		public static void SetInt (string key, int value) {
			prefs [key] = value.ToString ();
		}

		public static float GetFloat (string key) {
			return HasKey (key) ? float.Parse (prefs [key], CultureInfo.InvariantCulture) : 0;
		}

		public static void SetFloat (string key, float value) {
			prefs [key] = value.ToString (CultureInfo.InvariantCulture);
		}
	}
}
