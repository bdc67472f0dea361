using UnityEngine;

public class LevelLoader : MonoBehaviour {
	public string levelName;
	public bool Retry = false;
	public bool Reset = false;
	public bool nextLevel = false;
	public int creditsLevel = 21;
	
	void OnClick () {
		if (nextLevel) {																			// Check if that next level check was clicked
			// Assumes scene names like "Level 7", where the number starts after 5 characters, so
			// this loads "Level 8".
			levelName = "Level " + (int.Parse(Application.loadedLevelName.Substring(5))+1).ToString();	// Replace the level name with the current loaded scene level attribute, +1
		}
		// Reaching the level after the last one goes to the credits scene.
		if (levelName == "Level " + creditsLevel.ToString()) {
			levelName = "Credits";
		}
		if (Retry) {
			Application.LoadLevel(Application.loadedLevelName);			// Reload the current scene
		} else if (Reset) {
			// Reset wipes all saved scores and stars and loads no scene.
			PlayerPrefs.DeleteAll();
		} else {
			try {
				Application.LoadLevel (levelName);
			} catch {
				Application.LoadLevel ("Credits");
			}
		}
	}
}
