/*
 * Forwards a music toggle to the MusicController on the object tagged MusicNode, and does nothing
 * if either is missing.
 */
using UnityEngine;

public class StartStopSound : MonoBehaviour {

	public void ToggleMusic() {
		GameObject node = GameObject.FindWithTag("MusicNode");

		if(node != null) {
			if(node.GetComponent<MusicController>() != null) {
				node.GetComponent<MusicController>().ToggleMusic();
			}
		}

	}
}
