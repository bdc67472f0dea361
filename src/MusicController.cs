using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour {
	public void ToggleMusic() {			// Method for user to test music, by clicking on something
		// Uses the AudioSource required by the class attribute.
		if (audio.isPlaying) {		// Check if music is playing
			audio.Stop();			// If it is, stop it
		} else {
			audio.Play();			// If the music isn't playing, play it
		}
	}
}
