using UnityEngine;

public class LeadTrainController : TrainController {

	public int maxAdditionalTrainCars = 0;
	public GameObject trainCarPrefab;
	public float distanceBetweenCars;
	[SerializeField][HideInInspector]
	private bool readyOnStart = false;		// Test if player is going to be able to navigate the train, once the level has loaded
	[SerializeField]
	public bool ReadyOnStart {
		get { return readyOnStart; }
		set { readyOnStart = value; }
	}	
	public AudioClip trainStartSound;		// sound to play when the train is given the go
	public AudioClip trainCrashSound;		// Sound to play when the train hits an animal
	public AudioClip starPickupSound;		// Sound to play when the train picks up a star
	private System.Collections.Generic.List<GameObject> additionalCars = new System.Collections.Generic.List<GameObject>();
	public float starDivisor = 1.5f;		// Number that will determine how fast the train will move, after it picks up a star
	public float winScreenDelay = 1.25f;	// Delay before the score screen comes up
	public int whistleRange = 1;			// Number of tiles the whistle will clear

	// Use this for initialization
	new void Start () {
		switch (Dir) {										// Set the rotation of the train, according to it's direction
		case TrainDir.North:
			transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
			break;
		case TrainDir.East:
			transform.rotation = Quaternion.Euler(new Vector3(0,0,270));
			break;
		case TrainDir.South:
			transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
			break;
		case TrainDir.West:
			transform.rotation = Quaternion.Euler(new Vector3(0,0,90));
			break;
		}
		base.Start();	// Call the parent class start, for some good ol initialization
		// Each car starts later by the time the train needs to cover distanceBetweenCars at 2
		// units per timeToTraverseNode, multiplied by its place in line.
		for (int i = 0; i < maxAdditionalTrainCars; i++) {
			// Instantiate additional train car
			GameObject newCar = GameObject.Instantiate(trainCarPrefab,transform.position,transform.rotation) as GameObject;

			// Get the new car's TrainController
			TrainController controller = newCar.GetComponent<TrainController>();

			// Modify the newcar's settings
			controller.timeBeforeStart = timeBeforeStart + distanceBetweenCars/(2.0f/timeToTraverseNode)*(i+1);
			controller.parentSystem = parentSystem;
			controller.Dir = Dir;
			controller.timeToTraverseNode = timeToTraverseNode;
			additionalCars.Add(newCar);														// Add the newly instantiated car to the list
		}
		// Must run after the cars are made, so SetReadyToGo can also mark them ready.
		if (readyOnStart) {
			SetReadyToGo();
		}
	}
	/// <summary>
	/// The cars' FixedUpdateSimulated is driven from here, so the lead and its cars advance in the
	/// same step.
	/// </summary>
	new void FixedUpdate() {
		FixedUpdateSimulated(Time.deltaTime);							// Call OUR fixed update, then the one of each additional car
		foreach (GameObject g in additionalCars) {
			g.GetComponent<TrainController>().FixedUpdateSimulated(Time.deltaTime);
		}
	}
	
	override protected void StateChanged(TrainState newState) {		// A few more things to monitor about the state of things
		switch (newState) {												// Check what state we just changed to
		case TrainState.Crashed:										// If we're crashed, navigation is over
			AudioSource.PlayClipAtPoint(trainCrashSound,transform.position);															// Play the crash noise
			if (scoreSys != null) {										// Check if there's a score system to notify
				ScoreSystem sys = scoreSys.GetComponent<ScoreSystem>();	// Get the scoreSystem script
				sys.StopTime(true);										// Stop the score timer
				sys.DisplayLose();										// Ding off the losing score screen
			}
			// Crashed cars stay in the list, while finished ones are cleared from it below.
			foreach (GameObject g in additionalCars) {
				g.GetComponent<TrainController>().State = newState;				// Notify the other train cars of the crash
			}
			break;
		case TrainState.Finished:
			if (scoreSys != null) {										// Check if there's a score system to notify
				ScoreSystem sys = scoreSys.GetComponent<ScoreSystem>();	// Get the scoreSystem script
				sys.StopTime(false);										// Stop the score timer
				sys.DisplayWin(winScreenDelay);										// Ding off the winning score screen
			}
			foreach (GameObject g in additionalCars) {
				g.GetComponent<TrainController>().State = newState;				// Notify the other train cars of the finish
			}
			additionalCars.Clear();
			break;
		}
		base.StateChanged(newState);									// Call parent class's statechanged method
	}
	protected override void OnTriggerEnter2D (Collider2D other) {						// Collision detection method
		if (other.tag == "Tile") {										// Check if the point of contact is a tile
			base.OnTriggerEnter2D(other);								// Call parent's collision so we don't have to write duplicate code here
			if (other.gameObject.GetComponent<NodeManager>().AnimalOverlay) {							// Check if the tile has a cow overlay
				// Each animal costs one car from the back of the train, and only with no cars left
				// does the train crash.
				if (additionalCars.Count > 0) {
					// Destroy the last car on the train
					GameObject animalCaught = additionalCars[additionalCars.Count - 1];
					additionalCars.RemoveAt(additionalCars.Count - 1);
					Destroy(animalCaught);
					
					// Remove the overlay from the location of capturing
					other.gameObject.GetComponent<NodeManager>().AnimalOverlay = false;
				} else {
					State = TrainState.Crashed;												// We crashed into a cow, no more navigating
				}
			}
			if (other.gameObject.GetComponent<NodeManager>().Star) {										// Check if the tile has a star
				if (starPickupSound != null) {									// Check if the prefab has a starpickupsound
					AudioSource.PlayClipAtPoint(starPickupSound,transform.position);			// Play the star pickup sound
				}
				if (scoreSys != null) {										// Check if there's a score system to notify
					scoreSys.SendMessage ("AddStar",SendMessageOptions.DontRequireReceiver);	// Notify the score system to add in the star
				}
				other.gameObject.GetComponent<NodeManager>().Star = false;			// Clear the star from the tile, so we don't keep notifying the scoresystem
				// Stars stack: with divisor 1.5, two stars bring a 1.0 s crossing down to about
				// 0.44 s.
				TimeToTraverseNode = TimeToTraverseNode/starDivisor;			// Divide our base speed by the star divisor to make the train go faster
				// Update all the additional cars's speed
				foreach (GameObject car in additionalCars) {
					// Cars take the lowercase field, which the property setter above is expected
					// to have updated.
					car.GetComponent<TrainController>().TimeToTraverseNode = timeToTraverseNode;
				}
			}
		}
	}
	// Method to clear the cows within whistleRange tiles of the tile the train is on
	public void ClearCows () {
		parentSystem.ClearCows(currentNode, whistleRange);
	}
	// Method to notify the train that it can move along the tracks
	public void SetReadyToGo (bool playSound = true) {
		// Guard so the start sound and the car updates happen only once.
		if (ReadyToGo == true) {
			return;
		}
		ReadyToGo = true;
		foreach (GameObject car in additionalCars) {
			car.GetComponent<TrainController>().ReadyToGo = true;
		}
		if (trainStartSound != null && playSound) {
			AudioSource.PlayClipAtPoint(trainStartSound,Vector3.zero);
		}
	}
}
