using UnityEngine;

public class ExitGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The web player cannot quit, so the button removes itself there.
		if (Application.isWebPlayer) {			// Only exit the game if the game is running outside of the web player
			// Destroy the game object
			Destroy(gameObject);
		}
	}
	
	void OnClick () {
		Application.Quit();
	}
}
