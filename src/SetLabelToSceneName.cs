/*
 * Writes the loaded scene's name into a label once at start.
 */
using UnityEngine;

public class SetLabelToSceneName : MonoBehaviour {

	public UILabel sceneName;

	void Start () {
		sceneName.text = Application.loadedLevelName;
	}
	
}
