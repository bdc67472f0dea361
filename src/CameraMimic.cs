using UnityEngine;

public class CameraMimic : MonoBehaviour {
	public Camera parentCamera;
	
	// Update is called once per frame
	void Update () {
		// Copies the zoom from parentCamera each frame so both cameras frame the same area.
		if (camera.orthographicSize != parentCamera.orthographicSize) {
			camera.orthographicSize = parentCamera.orthographicSize;
		}
	}
}
