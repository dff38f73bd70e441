using UnityEngine;

/// <summary>
/// A set of puzzle images; its name names the set.
/// </summary>
public class ImageSet : ScriptableObject {

	public Sprite[] images;
}
