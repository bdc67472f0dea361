using UnityEngine;

/// <summary>
/// Plays a whistle on click no more often than delayBetweenWhistle seconds.
/// </summary>
public class TrainWhistle : MonoBehaviour {

	public AudioClip whistlesound;
	public float delayBetweenWhistle;
	private float timeSinceWhistle;

	// Use this for initialization
	void Start () {
		// Starting at the full delay allows the first click to whistle at once.
		timeSinceWhistle = delayBetweenWhistle;
	}
	
	// Update is called once per frame
	void Update () {
		timeSinceWhistle += Time.deltaTime;
	}

	public void OnClick()
	{
		if (timeSinceWhistle >= delayBetweenWhistle)
		{
			timeSinceWhistle = 0;
			// Each accepted whistle also calls SetReadyToGo(false) on the lead train's
			// LeadTrainController and clears the cows within its whistleRange.
			LeadTrainController leadTrain = GameObject.FindGameObjectWithTag("LeadTrain").GetComponent<LeadTrainController>();
			leadTrain.SetReadyToGo(false);
			leadTrain.ClearCows();
			AudioSource.PlayClipAtPoint(whistlesound, Vector3.zero);
		}
	}
}
