/*
 * Declares a MonoBehaviour whose Start method is empty and does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour {

	void Start () {
    }
}
