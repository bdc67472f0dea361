using UnityEngine;

/// <summary>
/// Moves the train tile by tile; each tile it enters decides its next state, direction and
/// rotation.
/// </summary>
public class TrainController : MonoBehaviour {
	
	
	//The direction the train is traveling in
	public enum TrainDir {North,
		East,
		South,
		West,
		None}
;
	
	//The train's current state
	public enum TrainState {Forward,Turning,Crashed,Finished}
;

	protected GameObject currentNode;
	protected GameObject scoreSys;
	
	//Desired rotation for the train to end in
	private Quaternion desiredRotation;
	
	//Current rotation for the train while turning
	private Quaternion currentRotation;
	
	//The parent system
	public GridSystem parentSystem;
	
	//The amount of time it should take for the train to traverse one node
	public float timeToTraverseNode;
	
	#region public properties
	
	//Train collider
	public OverlapTile tileCollider;
	public float TimeToTraverseNode
	{
		get{return timeToTraverseNode;}
		// Changing the traverse time mid-run rescales speed so the current move still ends on
		// time.
		set{timeToTraverseNode = value;
			if(state == TrainState.Forward)
				speed = (2.0f)/timeToTraverseNode;
			else if(state == TrainState.Turning) {
				// Angle left to turn, wrapped into -180..180 then made positive.
				float degrees = desiredRotation.eulerAngles.magnitude - 
					transform.rotation.eulerAngles.magnitude;
				if(degrees < -180)
					degrees += 360;
				else if(degrees > 180)
					degrees -= 360;
				degrees = Mathf.Abs(degrees);
				// Treats the turn as already done in proportion: 45 degrees left of a 90 degree
				// turn gives half the node time elapsed.
				timeTraversingNode = ((1- (degrees/90))) * timeToTraverseNode;
				speed = ((degrees)*(Mathf.PI/180.0f))/(timeToTraverseNode-timeTraversingNode);
			}
		}
	}
	#endregion
	
	//The time already spent by the train on the current node (reset when it reaches new node)
	[HideInInspector]
	public float timeTraversingNode;

	public float timeBeforeStart;
	private float timeWaitingToStart;
	
	//The current direction of the train
	[HideInInspector]
	[SerializeField]
	TrainDir dir;
	[SerializeField] public TrainDir Dir {
		get {return dir;}
		set {dir = value;}
	}
	
	//The current state of the train
	TrainState state;
	public TrainState State {
		get {return state;}
		// Crashed and Finished are final; once reached, no other state is accepted and
		// StateChanged is not called again.
		set {if(value != state && state != TrainState.Crashed && state != TrainState.Finished) {
				StateChanged(value);
				state = value;
			}
		}
	}

	//The current speed of the train along whatever direction we are traveling in
	float speed;

	[HideInInspector]
	[SerializeField]
	bool readyToGo;
	[SerializeField] public bool ReadyToGo {
		get {return readyToGo;}
		set {readyToGo = value;}
	}

	// Use this for initialization
	protected void Start () {
		State = TrainState.Forward;
		currentRotation = transform.rotation;
		desiredRotation = transform.rotation;
		currentNode = parentSystem.FindStartNode();
		transform.position = currentNode.transform.position;

		scoreSys = GameObject.Find("Score System");
	}


	/// <summary>
	/// Called with a simulated step rather than from FixedUpdate, which is empty.
	/// </summary>
	public void FixedUpdateSimulated(float deltaTime) {

		if(!readyToGo)
			return;

		// The start delay counts only after ReadyToGo is set.
		if(timeWaitingToStart < timeBeforeStart) {
			timeWaitingToStart += deltaTime;
			return;
		}

		//If we are crashed or done, return
		if(state == TrainState.Crashed || state == TrainState.Finished)
			return;

		timeTraversingNode += deltaTime;
		// t runs 0..1 across one node and drives the slerp while turning.
		float t = timeTraversingNode / timeToTraverseNode;
		
		if(state == TrainState.Turning) 
			transform.rotation = Quaternion.Slerp(currentRotation, desiredRotation, t);
		
		// Movement is always along the train's local up axis, so turning the sprite steers it.
		transform.position += transform.up * deltaTime * speed;
	}
	
	void FixedUpdate() {
	}
	
	//Called when the train collides with a node
	protected virtual void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Tile") {
			// Snaps rotation to the last target so small slerp errors do not build up over many
			// tiles.
			timeTraversingNode = 0.0f;
			currentRotation = desiredRotation;

			transform.rotation = desiredRotation;
			
			// Snaps position one unit past the previous node in the travel direction, which is
			// skipped during the start delay.
			if(timeWaitingToStart >= timeBeforeStart) {
			switch(dir) {
				case TrainDir.North:
					transform.position = currentNode.transform.position + new Vector3(0,1,0);
					break;
				case TrainDir.East:
					transform.position = currentNode.transform.position + new Vector3(1,0,0);
					break;
				case TrainDir.South:
					transform.position = currentNode.transform.position + new Vector3(0,-1,0);
					break;
				case TrainDir.West:
					transform.position = currentNode.transform.position + new Vector3(-1,0,0);
					break;
				default:
					break;
			}
			}


			//We've entered a new node, calculate new state
			//Take current node and find what the train should do when it enters the node	
			currentNode = other.gameObject;
			
			NodeManager nodeManager = currentNode.GetComponent<NodeManager>();
			
			// State is set from the incoming direction before dir is updated, so both lookups use
			// the same input.
			State = nodeManager.GetNextState(dir);
			dir = nodeManager.GetNextDirection(dir);
			
			if(state == TrainState.Turning)
				desiredRotation = nodeManager.GetDesiredRotation(dir, currentRotation);
			
			
			//Speed calc'd on whether it's turning or not
			if(state == TrainState.Forward)
				speed = (2.0f)/timeToTraverseNode;
			else if(state == TrainState.Turning)
				speed = ((90.0f)*(Mathf.PI/180.0f))/(timeToTraverseNode);
			
		}
		
	}


	//Returns whether or not the train is on top of the the provided tile (or the tile is on top of the train)
	public bool IsTrainOnTile(GameObject tile) {
		if(tileCollider == null) return false;
		return tileCollider.IsCoveringTile(tile);
	}
	
	
	
	protected virtual void StateChanged(TrainState newState) {
		switch(newState) {
			case TrainState.Crashed:
				break;
			case TrainState.Finished:
				// Only Finished sends Explode; no receiver is required.
				SendMessage("Explode",SendMessageOptions.DontRequireReceiver);
				break;
			default:
				break;
		}
	}
}
