using UnityEngine;

public class ExplodeHandler : MonoBehaviour {
	public GameObject explosionParticlePrefab;
	public AudioClip explosionSound;
	public int zParticleLocation = -3;
	public bool loopSound = false;
	public float loopSoundDelay = 1.0f;
	public float loopDuration = 5.0f;
	private float timeSinceSoundPlay = 0.0f;
	private float timeLooping = 0.0f;
	private bool exploded = false;
	
	// Update is called once per frame
	void Update () {
		if (loopSound && exploded) {
			timeSinceSoundPlay += Time.deltaTime;
			timeLooping += Time.deltaTime;
			// Replays the clip every loopSoundDelay seconds, e.g. delay 1 and duration 5 gives
			// about five replays after the first bang.
			if (timeSinceSoundPlay >= loopSoundDelay) {
				AudioSource.PlayClipAtPoint(explosionSound,transform.position);
				timeSinceSoundPlay = 0.0f;
			}
			// Looping stops for good once loopDuration has passed, since nothing sets loopSound
			// back to true.
			if (timeLooping >= loopDuration) {
				loopSound = false;
			}
		}
	}

	// Method to make the object explode
	public void Explode () {
		// Instantiate the burst effect
		Vector3 particleLocation = new Vector3(transform.position.x,transform.position.y,zParticleLocation);
		// The z comes from zParticleLocation rather than the object, so the effect can be drawn in
		// front of the tiles.
		Instantiate(explosionParticlePrefab,particleLocation,Quaternion.Euler(Vector3.zero));
		
		// Play an explosion sound
		AudioSource.PlayClipAtPoint(explosionSound,transform.position);

		// Hide the object's sprite
		exploded = true;
		// Only the sprite is hidden, so the object and its components stay alive while the sound
		// keeps looping.
		GetComponent<SpriteRenderer>().enabled = false;
		
		// Destroy all of the children of this object
		for (int i = 0; i < transform.childCount; i++) {
			// Destroy is deferred to the end of the frame, so childCount stays the same while this
			// loop runs.
			Destroy(transform.GetChild(i).gameObject);
		}
	}
}
