using UnityEngine;

/// <summary>
/// Holds the imported set of puzzle images.
/// </summary>
public class AssetsScript : MonoBehaviour {

	public ImageSet importedSet;
}
