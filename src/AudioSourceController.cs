using UnityEngine;

public class AudioSourceController : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		// Keeps this object alive across scene loads, so its audio is not cut off.
		DontDestroyOnLoad (this.gameObject);
	}
}
