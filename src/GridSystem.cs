using UnityEngine;

/// <summary>
/// Runs in the editor too, so changing the width, height or spacing rebuilds the grid at edit time.
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class GridSystem : MonoBehaviour {
	public enum TrackType {Straight,Turn,Fourway,Blank,Threeway1,Threeway2};
	public enum TrackDir {North,East,South,West};
	public enum TerrainType {None,Desert};
	[HideInInspector][SerializeField]
	public TerrainType massTerrain = TerrainType.None;
	[HideInInspector][SerializeField]
	public TrackType oldTrackType = TrackType.Blank;			// Save the track type of selected nodes, so we can test if it changes
	[SerializeField][HideInInspector]
	public TrackType newTrackType = TrackType.Blank;			// Save the track type of the selected nodes, so we can use it to change nodes
	[HideInInspector][SerializeField]
	public GameObject[] nodes;
	[HideInInspector][SerializeField]
	private int gridWidth;
	[HideInInspector][SerializeField]
	private int gridHeight;
	[SerializeField][HideInInspector]
	private float nodeSpacing;
	public GameObject nodePrefab;
	public Camera gridCamera;
	[SerializeField][HideInInspector]
	private Sprite straightTrack;
	[SerializeField][HideInInspector]
	private Sprite turnTrack;
	[SerializeField][HideInInspector]
	private Sprite threewayTrack1;
	[HideInInspector][SerializeField]
	private Sprite threewayTrack2;
	[HideInInspector][SerializeField]
	private Sprite fourwayTrack;
	[HideInInspector][SerializeField]
	private Sprite blank;
	public GameObject startNodeOverlay;
	public GameObject endNodeOverlay;
	public GameObject lockOverlay;
	public GameObject starOverlay;
	public GameObject animalOverlay;
	public GameObject desertUnderlay;
	[HideInInspector][SerializeField]
	private bool lockTiles = false;
	[SerializeField][HideInInspector]
	private bool preventUserManipulation = false;
	[SerializeField]
	public int GridWidth {
		get { return gridWidth; }
		set {
			// Rebuilds only when the value changes, because each rebuild destroys and recreates
			// every node.
			if (value != gridWidth) {
				gridWidth = value;
				GenerateGrid();
			}
		}
	}
	
	[SerializeField]
	public int GridHeight {
		get { return gridHeight; }
		set {
			if (value != gridHeight) {
				gridHeight = value;
				GenerateGrid();
			}
		}
	}
	
	[SerializeField]
	public float NodeSpacing {
		get { return nodeSpacing; }
		set {
			if (value != nodeSpacing) {
				nodeSpacing = value;
				GenerateGrid();
			}
		}
	}
	[SerializeField]
	public Sprite StraightTrack {
		get { return straightTrack; }
		set {
			// Existing nodes are resprited before the field is stored, so UpdateSprites still sees
			// the old sprite state.
			if (value != straightTrack) {
				UpdateSprites (TrackType.Straight,value);
				straightTrack = value;
			}
		}
	}
	[SerializeField]
	public Sprite TurnTrack {
		get { return turnTrack; }
		set {
			if (value != turnTrack) {
				UpdateSprites(TrackType.Turn,value);
				turnTrack = value;
			}
		}
	}
	[SerializeField]
	public Sprite ThreewayTrack1 {
		get { return threewayTrack1; }
		set {
			if (value != threewayTrack1) {
				UpdateSprites(TrackType.Threeway1,value);
				threewayTrack1 = value;
			}
		}
	}
	public Sprite ThreewayTrack2 {
		get { return threewayTrack2; }
		set {
			if (value != threewayTrack2) {
				UpdateSprites(TrackType.Threeway2,value);
				threewayTrack2 = value;
			}
		}
	}
	[SerializeField]
	public Sprite FourwayTrack {
		get { return fourwayTrack; }
		set {
			if (value != fourwayTrack) {
				UpdateSprites(TrackType.Fourway,value);
				fourwayTrack = value;
			}
		}
	}
	[SerializeField]
	public Sprite Blank {
		get { return blank; }
		set {
			if (value != blank) {
				UpdateSprites(TrackType.Blank,value);
				blank = value;
			}
		}
	}
	[SerializeField]
	public bool LockTiles {
		get { return lockTiles; }
		set {
			if (value != lockTiles) {
				lockTiles = value;
			}
		}
	}
	public bool PreventUserManipulation {
		get { return preventUserManipulation; }
		set {
			if (value != preventUserManipulation) {
				preventUserManipulation = value;
			}
		}
	}
	// Use this for initialization
	void Start () {
		UpdateCamera();
	}

	/// <summary>
	/// DestroyImmediate is used because this also runs in edit mode, where Destroy is not allowed.
	/// </summary>
	private void GenerateGrid() {
		if (nodes != null) {
			foreach (GameObject g in nodes) {
				DestroyImmediate(g);
			}
		}
		// Nodes are stored row-major: index = gridWidth * y + x, e.g. (2,1) in a width-5 grid is
		// index 7.
		nodes = new GameObject[gridHeight * gridWidth];
		for (int y = 0; y < gridHeight; y++) {
			for (int x = 0; x < gridWidth; x++) {
				// Rows go down the screen: y grows downward, so the world offset is -y *
				// nodeSpacing.
				GameObject temp = GameObject.Instantiate(nodePrefab,transform.position + new Vector3(x * nodeSpacing , -y * nodeSpacing,0),Quaternion.Euler(new Vector3(0,0,0))) as GameObject;	// Instantiate the node prefab
				temp.GetComponent<NodeManager>().parentSystem = this;											// Set the node's parent to be this GridSystem
				// Every border row and column is forced to Blank, so track can only be laid on the
				// inner tiles.
				if (x == 0 || x == gridWidth - 1) {																// Check if the node is at the border
					temp.GetComponent<NodeManager>().Type = TrackType.Blank;									// If it is, then set it to be a blank track peice
				}
				if (y == 0 || y == gridHeight - 1) {
					temp.GetComponent<NodeManager>().Type = TrackType.Blank;
				}
				temp.GetComponent<NodeManager>().gridCoord = new Vector2(x,y);									// Set the node's grid coordinate
				temp.transform.parent = transform;
				nodes[gridWidth * y + x] = temp;																// Add the GameObject to the array of nodes
			}
		}
		UpdateCamera();
	}

	public GameObject FindStartNode() {
		for (int y = 0; y < gridHeight; y++) {
			for (int x = 0; x < gridWidth; x++) {
				// Returns the first start node in row order, or null with an error if there is
				// none.
				if (nodes[gridWidth * y + x].GetComponent<NodeManager>().StartNode) {				// Check if the node at hand is the start node
					return nodes[gridWidth * y + x];											// If it is, return a reference to that node
				}
			}
		}
		Debug.LogError("Error: no start node found in grid!");									// Debug: this should not happen
		return null;
	}


	// Update the sprites of the nodes
	private void UpdateSprites(TrackType type,Sprite newSprite) {
		// Assumes nodes holds exactly gridWidth * gridHeight entries, as GenerateGrid makes it.
		for (int i = 0; i < gridWidth * gridHeight; i++) {					// Loop through all of the tiles
			NodeManager m = nodes[i].GetComponent<NodeManager>();
			if (m.Type == type) {											// Check if this a node has been changeg to the specified type
				nodes[i].GetComponent<SpriteRenderer>().sprite = newSprite;	// If it has, change it to the new sprite
			}
		}
	}
	public bool HasStartNode (NodeManager asker = null) {
		for (int i = 0; i < gridHeight * gridWidth; i++) {
			// asker is left out so that a node can check whether some other node is already the
			// start.
			if (nodes[i].GetComponent<NodeManager>().StartNode && nodes[i].GetComponent<NodeManager>() != asker) {
				return true;
			}
		}
		return false;
	}
	public bool HasEndNode (NodeManager asker = null) {
		for (int i = 0; i < gridHeight * gridWidth; i++) {
			if (nodes[i].GetComponent<NodeManager>().EndNode && nodes[i].GetComponent<NodeManager>() != asker) {
				return true;
			}
		}
		return false;
	}
	
	// Method to store the current locations of the nodes as their original locations
	public void UpdateTileLocations() {
		for (int i = 0; i < gridWidth * gridHeight; i++) {
			nodes[i].GetComponent<NodeManager>().StoreNewOriginalPosition();
		}
	}
	
	// Method to update the camera according to our current width and height
	public void UpdateCamera() {
		if (gridCamera != null) {
			// Centers the camera on the grid, assuming each tile is 2 units wide: a 5x4 grid puts
			// it at (+4, -3).
			gridCamera.transform.position = new Vector3(transform.position.x + gridWidth - 1, transform.position.y -gridHeight + 1, -10);
			float x = gridWidth * 2;
			// Fits the width first: a grid 10 wide is 20 units, and at aspect 2 that needs a half
			// height of 5.
			float proposedHeight = x / gridCamera.aspect;	// Find the height we need
			float convertedHalfHeight = proposedHeight/2;
			// If the fit-to-width half height is smaller than gridHeight, gridHeight is used
			// instead so every row stays in view.
			if (convertedHalfHeight < gridHeight) {	// Check if the height we need is greater than the actual height amount
				gridCamera.orthographicSize = gridHeight;	// Zoom into the actual height amount
			} else {
				gridCamera.orthographicSize = convertedHalfHeight;
			}
		}
	}
	
	// Method to clear the cows from all tiles within the whistle range of the given node
	public void ClearCows(GameObject currentNode,int whistleRange) {
		NodeManager current = currentNode.GetComponent<NodeManager>();			// Get the NodeManager for the whistle originator
		// Clears a square (2r+1) tiles wide, e.g. range 1 clears a 3x3 block around the node.
		for (int y = -whistleRange; y <= whistleRange; y++) {
			for (int x = -whistleRange; x <= whistleRange; x++) {
				int referenceTileX = (int)current.gridCoord.x + x;
				int referenceTileY = (int)current.gridCoord.y + y;
				// Tiles outside the grid are skipped, so a whistle near the edge clears only part
				// of the square.
				if (referenceTileX >= 0 && referenceTileX < gridWidth && referenceTileY >= 0 && referenceTileY < gridHeight) {
					nodes[gridWidth * referenceTileY + referenceTileX].GetComponent<NodeManager>().AnimalOverlay = false;
				}
			}
		}
	}
}
