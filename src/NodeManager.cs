using UnityEngine;

// The NodeManager script is used to store a modifiable state of a specific node.
// The following information is recorded for each node: sprite type, direction, terrain.
// For the MVP, only the sprite type and direction are important.
[System.Serializable]
[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class NodeManager : MonoBehaviour {

    // Variables for declaring the state of the instance of the class.

    // Direction of the track piece being renderered to the screen.
    [SerializeField]
    [HideInInspector]
    GridSystem.TrackDir dir;

    // The type of track piece being rendered to screen.
    [HideInInspector]
    [SerializeField]
    GridSystem.TrackType type;

    // The type of terrain that the tile possesses.
    [HideInInspector]
    [SerializeField]
    GridSystem.TerrainType terrain;

    // Allow the terrain sprite to be set in the editor.
    [SerializeField]
    [HideInInspector]
    GameObject terrainUnderlay;

    // Access the grid system script.
    [HideInInspector]
    public GridSystem parentSystem;

    // This node's coordinate in the grid.
    [HideInInspector]
    public Vector2 gridCoord;

    // Check to see if the node is a start node.
    [HideInInspector]
    [SerializeField]
    bool startNode;

    // Start node overlay instance if the start node is set to true.
    [HideInInspector]
    [SerializeField]
    GameObject startNodeOverlay;

    // Check to see if the node is an end node.
    [HideInInspector]
    [SerializeField]
    bool endNode;

    // End node overlay instance if the end node is set to true.
    [HideInInspector]
    [SerializeField]
    GameObject endNodeOverlay;

    // Check to see if the tile is locked and cannot be modified.
    [SerializeField]
    [HideInInspector]
    bool locked;

    // The lock overlay for this tile, if it is set to locked in the inspector.
    [HideInInspector]
    [SerializeField]
    GameObject lockOverlay;

    // Check to see if the tile has a star on it.
    [SerializeField]
    [HideInInspector]
    bool star;

    // The star overlay for this tile, if it is set to star in the inspector.
    [SerializeField]
    [HideInInspector]
    GameObject starOverlay;

    // Check to see if there is an animal on the track using this tile.
    [SerializeField]
    [HideInInspector]
    bool animalOnTrack;

    // The animal overlay for this tile, if it is set to animalOnTrack in the inspector.
    [SerializeField]
    [HideInInspector]
    GameObject animalOverlay;

    // The original position of the node
    [SerializeField]
    [HideInInspector]
    Vector3 originalPosition;

    // Store the direction of the tile, and if it has been changed, re-render the tile.
    [SerializeField]
    public GridSystem.TrackDir Dir
    {
        get { return dir; }
        set {
            if (value != dir)
            {
                dir = value;
                SelectSprite();
                // Reset the rotation of the terrain, because they're independent.
                if (terrainUnderlay != null)
                    terrainUnderlay.transform.rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    // Store the type of the tile, and if it has been changed, re-render the tile.
    [SerializeField]
    public GridSystem.TrackType Type
    {
        get { return type; }
        set {
            if (value != type)
            {
                type = value;
                SelectSprite();
            }
        }
    }

    // Store the terrain of the tile, and if it has been changed, re-render the tile accordingly.
    public GridSystem.TerrainType Terrain
    {
        get { return terrain; }
        set
        {
            if (value != terrain)
            {
                terrain = value;
                SelectUnderlay();
            }
        }
    }

    // Store the start node information, and if it has been changed, re-render the tile to show/hide a start node overlay.
    public bool StartNode
    {
        get { return startNode; }
        set
        {
            // Check to see if the value has been changed
            if (value != startNode)
            {
                // if the grid system does not already have a start node, you can create one.
                if (!parentSystem.HasStartNode(null) || startNode)
                {
                    startNode = value;
                    // If this node is also an end node, the start node takes precedence.
                    if (startNode && EndNode) { EndNode = false; }
                    ToggleStartNodeOverlay();
                }
            }
        }
    }

    // Store the end node information, and if it has been changed, re-render the tile to show/hide an end node overlay.
    public bool EndNode
    {
        get { return endNode; }
        set
        {
            // Check to see if the value has been changed
            if (value != endNode)
            {
                // if the grid system does not already have an end node, you can create one.
                if (!parentSystem.HasEndNode(null) || endNode)
                {
                    endNode = value;
                    // If this node is also a start node, turn off the start node.
                    if (endNode && StartNode) { StartNode = false; }

                    ToggleEndNodeOverlay();
                }
            }
        }
    }

    // Store the lock information, and if it has been changed, re-render the tile to show/hide a lock overlay.
    public bool Locked
    {
        get { return locked; }
        set
        {
            // Check to see if the value has been changed
            if (value != locked)
            {
                locked = value;
                ToggleLockOverlay();
            }
        }
    }

    // Store the star information, and if it has been changed, re-render the tile to show/hide a star overlay.
    public bool Star
    {
        get { return star; }
        set
        {
            // Check to see if the value has been changed
            if (value != star)
            {
                star = value;
                ToggleStarOverlay();
            }
        }
    }

    // Store the animal-on-track information, and if it has been changed, re-render the tile to show/hide an animal overlay.
    public bool AnimalOverlay
    {
        get { return animalOnTrack; }
        set
        {
            // Check to see if the value has been changed
            if (value != animalOnTrack)
            {
                animalOnTrack = value;
                // Toggle the animal overlay
                ToggleAnimalOverlay();
            }
        }
    }

    // Setup the manager.
    void Start()
    {
        // Record the original position.
        originalPosition = transform.position;

        // If we're not in the editor, make sure the start node
        // overlay isn't there.
        // This is necessary because some weird bug that places
        // the start node overlay instance at each tile of the board.
        if (Application.isPlaying)
        // Destroy the start node overlay.
        Destroy(startNodeOverlay);
    }

    void Update()
    {
        // Make sure that tiles stay put in the editor.
        if (!Application.isPlaying && parentSystem.LockTiles && transform.position != originalPosition)
            transform.position = originalPosition;
    }

    // If you want to lock...
    public void StoreNewOriginalPosition()
    {
        originalPosition = transform.position;
    }

    // Select the sprite for the desired track piece (type and direction)
    void SelectSprite()
    {
        // Guaranteed to exist by RequireComponent on this class.
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        // Set the type of the track piece.
        switch (type)
        {
            case GridSystem.TrackType.Straight:
                spriteRenderer.sprite = parentSystem.StraightTrack;
                break;
            case GridSystem.TrackType.Turn:
                spriteRenderer.sprite = parentSystem.TurnTrack;
                break;
            case GridSystem.TrackType.Threeway1:
                spriteRenderer.sprite = parentSystem.ThreewayTrack1;
                break;
            case GridSystem.TrackType.Threeway2:
                spriteRenderer.sprite = parentSystem.ThreewayTrack2;
                break;
            case GridSystem.TrackType.Fourway:
                spriteRenderer.sprite = parentSystem.FourwayTrack;
                break;
            case GridSystem.TrackType.Blank:
                spriteRenderer.sprite = parentSystem.Blank;
                break;
            // Leaves the previous sprite in place when the type is unrecognised.
            default:
                Debug.LogWarning("Warning: no sprite type found!");
                break;
        }

        // Set the direction of the track piece.
        switch (dir)
        {
            case GridSystem.TrackDir.North:
                // Rotations are clockwise (negative Z) in quarter turns, matching the North, East,
                // South, West order used by the click handler.
                transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                break;
            case GridSystem.TrackDir.East:
                transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
                break;
            case GridSystem.TrackDir.South:
                transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -180f));
                break;
            case GridSystem.TrackDir.West:
                transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -270f));
                break;
            default:
                Debug.LogWarning("Warning: no sprite direction found!");
                break;
        }

        // Reset the rotation of the overlays.
        if (animalOverlay != null) { animalOverlay.transform.rotation = Quaternion.Euler(Vector3.zero); }
        if (starOverlay != null) { starOverlay.transform.rotation = Quaternion.Euler(Vector3.zero); }
        if (endNodeOverlay != null) { endNodeOverlay.transform.rotation = Quaternion.Euler(Vector3.zero); }

    }

    // Add or remove an icon showing the type of terrain of the node
    void SelectUnderlay()
    {
        // Remove the underlying texture, if there currently is one.
        if (terrainUnderlay != null)
            DestroyImmediate(terrainUnderlay);

        // Select the sprite according to the type of terrain that's specified.
        switch (terrain)
        {
            case GridSystem.TerrainType.Desert:
                // Created with world rotation zero and then parented, so the underlay stays
                // upright whatever the tile's facing.
                GameObject desertObj = (GameObject)Instantiate(parentSystem.desertUnderlay, transform.position, Quaternion.Euler(Vector3.zero));
                desertObj.transform.parent = transform;
                terrainUnderlay = desertObj;
                break;
        }
    }

    // Register mouse first to last mouse input
    public void OnMouseOver()
    {
        // If the train is on the piece, you can't modify it
        // Prevent it from crashing mid-route Silly man.
        if (GameObject.FindGameObjectWithTag("LeadTrain") != null 
            && GameObject.FindGameObjectWithTag("LeadTrain").GetComponent<TrainController>().IsTrainOnTile(this.gameObject))
            return;

        // Prevent wagons from forcing a rebuild of the track.
        GameObject[] trains = GameObject.FindGameObjectsWithTag("Train");
        foreach (GameObject train in trains)
        {
            if (train.GetComponent<TrainController>().IsTrainOnTile(this.gameObject))
                return;
        }

        // Only do something if the track piece isn't supposed to be locked in place.
        if (!parentSystem.PreventUserManipulation)
        if (!locked && type != GridSystem.TrackType.Blank)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Any rotation tells the lead train, through SendMessage, that it may set off
                // again.
                if (GameObject.FindGameObjectWithTag("LeadTrain") != null)
                    GameObject.FindGameObjectWithTag("LeadTrain").SendMessage("SetReadyToGo", true);

                // Clockwise step through the four facings: North(0) -> East(1) -> South(2) ->
                // West(3) -> North. The modulo keeps the value in 0..3, e.g. West 3 + 1 = 4, 4 % 4
                // = 0 (North). This relies on the enum holding exactly these four values in this
                // order.
                dir = (GridSystem.TrackDir)(((int)dir + 1) % 4);
                // dir is written directly rather than through Dir, so the overlay resets must be
                // repeated here by hand.
                SelectSprite();

                // Reset the rotation of the terrain, because they're independent rotations.
                if (terrainUnderlay != null)
                    terrainUnderlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of animal overlay to default
                if (animalOverlay != null)
                    animalOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of star overlay to default

                if (starOverlay != null)
                    starOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of end node overlay to default
                if (endNodeOverlay != null)
                    endNodeOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);
            }
            else if (Input.GetMouseButtonDown(1))
            {
                if (GameObject.FindGameObjectWithTag("LeadTrain") != null)
                    GameObject.FindGameObjectWithTag("LeadTrain").SendMessage("SetReadyToGo", true);

                // Counter-clockwise step. Subtracting from North (0) gives -1, which is not a
                // defined facing, so the next check wraps it to West.
                dir = (GridSystem.TrackDir)((int)dir - 1);
                // Casting an enum to int and back never throws, so an out-of-range -1 must be
                // caught here before SelectSprite sees it.
                if ((int)dir < 0)
                    dir = GridSystem.TrackDir.West;
                SelectSprite();

                // Reset the rotation of the terrain, because they're independent rotations.
                if (terrainUnderlay != null)
                    terrainUnderlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of animal overlay to default
                if (animalOverlay != null)
                    animalOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of star overlay to default
                if (starOverlay != null)
                    starOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);

                // Set rotation of end node overlay to default
                if (endNodeOverlay != null)
                    endNodeOverlay.transform.rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Returns the neighbouring tile the train enters when leaving this one in trainDir. Depends on
    /// gridCoord holding whole-number grid coordinates and on parentSystem.nodes being laid out
    /// row-major with GridWidth columns.
    /// </summary>
    public GameObject GetNextNode(TrainController.TrainDir trainDir)
    {
        switch (trainDir)
        {
            case TrainController.TrainDir.North:
                // Nodes are stored row-major, index = GridWidth * y + x. North means y - 1 (row
                // above), so on a 5-wide grid the tile at (2, 3) looks up index 5 * 2 + 2 = 12.
                // There is no bounds check: on the top row this index is negative, and on the left
                // or right edge East/West wrap into the neighbouring row.
                return parentSystem.nodes[parentSystem.GridWidth * ((int)gridCoord.y - 1) + (int)gridCoord.x];
            case TrainController.TrainDir.East:
                // East is x + 1 in the same row; on a 5-wide grid (2, 3) gives 5 * 3 + 3 = 18.
                return parentSystem.nodes[parentSystem.GridWidth * (int)gridCoord.y + (int)gridCoord.x + 1];
            case TrainController.TrainDir.South:
                // South is y + 1 (row below); (2, 3) on a 5-wide grid gives 5 * 4 + 2 = 22.
                return parentSystem.nodes[parentSystem.GridWidth * ((int)gridCoord.y + 1) + (int)gridCoord.x];
            case TrainController.TrainDir.West:
                // West is x - 1 in the same row; (2, 3) on a 5-wide grid gives 5 * 3 + 1 = 16.
                return parentSystem.nodes[parentSystem.GridWidth * (int)gridCoord.y + (int)gridCoord.x - 1];
            default:
                // Reached for TrainDir.None or any other value, so callers must handle a null
                // node.
                return null;
        }
    }

    // Get the next direction that the train should head in, given the current direction of the train.
    public TrainController.TrainDir GetNextDirection(TrainController.TrainDir trainDir)
    {
        // If the node is an end node, return "none".
        if (endNode)
        {
            // An end node stops the train regardless of its track shape, so its shape and facing
            // are never consulted.
            return TrainController.TrainDir.None;
        }
        // Take action based on the track type.
        else
        {
            switch (type)
            {
                case GridSystem.TrackType.Straight:
                    // Take the type of direction that the track possesses.
                    switch (dir)
                    {
                        // A straight piece is symmetric, so North and South facings behave alike,
                        // as do East and West below.
                        case GridSystem.TrackDir.North:
                        case GridSystem.TrackDir.South:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.South;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.East:
                        case GridSystem.TrackDir.West:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.West;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                    }
                    // Only reachable if dir is outside the four facings; it falls through to the
                    // warning and returns the train's own heading.
                    break;
                case GridSystem.TrackType.Turn:
                    // Take the type of direction that the track possesses.
                    switch (dir)
                    {
                        // The turn facing North joins a heading of North to West, and East to
                        // South. Each later facing is this pairing rotated a quarter turn
                        // clockwise.
                        case GridSystem.TrackDir.North:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.West;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.South;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.East:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.West;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.South:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.North;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.West:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.South;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                    }
                    break;
                case GridSystem.TrackType.Fourway:
                    // A fourway never changes the train's heading.
                    return trainDir;
                case GridSystem.TrackType.Blank:
                    return TrainController.TrainDir.None;
                case GridSystem.TrackType.Threeway1:
                    // Take the type of direction that the track possesses.
                    switch (dir)
                    {
                        // A three-way piece is a turn with one extra straight arm. Facing North,
                        // North and East turn as on a Turn piece and West passes straight through;
                        // South has no arm and stops the train.
                        case GridSystem.TrackDir.North:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.West;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.South;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.West;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.East:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.West;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.None;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.South:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.North;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.West:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.South;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.South;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                    }
                    // Reached only for a facing outside the four values, since every inner case
                    // returns.
                    return TrainController.TrainDir.None;
                case GridSystem.TrackType.Threeway2:
                    // Take the type of direction that the track possesses.
                    switch (dir)
                    {
                        // Threeway2 mirrors Threeway1: facing North, North turns East, West turns
                        // South, and East passes straight through.
                        case GridSystem.TrackDir.North:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.South;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.East:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.West;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.South;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.South;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.None;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.South:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.West;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.West;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                        case GridSystem.TrackDir.West:
                            switch (trainDir)
                            {
                                case TrainController.TrainDir.North:
                                    return TrainController.TrainDir.North;
                                case TrainController.TrainDir.East:
                                    return TrainController.TrainDir.None;
                                case TrainController.TrainDir.South:
                                    return TrainController.TrainDir.East;
                                case TrainController.TrainDir.West:
                                    return TrainController.TrainDir.North;
                                default:
                                    return TrainController.TrainDir.None;
                            }
                    }
                    return TrainController.TrainDir.None;
            }

            // Only reached when the type is outside the known track types or a straight/turn
            // facing is out of range. The train keeps its heading rather than stopping.
            Debug.LogWarning("Warning: no direction rule found!");
            return trainDir;
        }
    }

    // Get the next state that the train should be in, given the current direction that the train is traveling in.
    public TrainController.TrainState GetNextState(TrainController.TrainDir trainDir)
    {
        // STOP. Check to see if the tile is an end node. If it is, the track doesn't matter, you've won!
        if (endNode)
            return TrainController.TrainState.Finished;

        // Check to see if the tile is a start node and if so, if it faces any walls that would set you backwards.
        if (startNode)
        {
            // A train leaving a start node towards the board edge would step off the grid, so it
            // is reported as crashed before the track shape is checked. Only the start node does
            // this check; on other tiles GetNextNode has no edge check.
            switch (trainDir)
            {
                case TrainController.TrainDir.North:
                    // gridCoord is a float vector, so these equality tests rely on it holding
                    // exact whole numbers.
                    if (gridCoord.y == 0)
                        return TrainController.TrainState.Crashed;
                    break;
                case TrainController.TrainDir.East:
                    // Width 5 makes x = 4 the rightmost column.
                    if (gridCoord.x == parentSystem.GridWidth - 1)
                        return TrainController.TrainState.Crashed;
                    break;
                case TrainController.TrainDir.South:
                    if (gridCoord.y == parentSystem.GridHeight - 1)
                        return TrainController.TrainState.Crashed;
                    break;
                case TrainController.TrainDir.West:
                    if (gridCoord.x == 0) 
                        return TrainController.TrainState.Crashed;
                    break;
            }
        }

        // Take action based on the track type.
        switch (type)
        {
            // Crash if the track is a dead end.
            case GridSystem.TrackType.Blank:
                return TrainController.TrainState.Crashed;
            // A fourway is the same as a straight, really.
            case GridSystem.TrackType.Fourway:
                return TrainController.TrainState.Forward;
            case GridSystem.TrackType.Straight:
                // Take the type of direction that the track possesses.
                switch (dir)
                {
                    // If it is a north-south track, if traveling in any other direction it's a crash
                    case GridSystem.TrackDir.North:
                    case GridSystem.TrackDir.South:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Crashed;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    // If it is an east-west track, if traveling in any other direction it's a crash
                    case GridSystem.TrackDir.East:
                    case GridSystem.TrackDir.West:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Forward;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                }
                // As in GetNextDirection, these breaks are reached only for a facing outside the
                // four values, and end in the crash below.
                break;
            case GridSystem.TrackType.Turn:
                // Take the type of direction that the track possesses.
                switch (dir)
                {
                    // Turning is returned exactly for the headings that GetNextDirection turns;
                    // the others crash.
                    case GridSystem.TrackDir.North:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Crashed;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.East:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Crashed;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.South:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.West:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                }
                break;
            case GridSystem.TrackType.Threeway1:
                // Take the type of direction that the track possesses.
                switch (dir)
                {
                    case GridSystem.TrackDir.North:
                        switch (trainDir)
                        {
                            // Each three-way facing has one straight-through heading (Forward),
                            // two turning headings and one blocked heading (Crashed), matching
                            // GetNextDirection.
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Forward;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.East:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Crashed;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.South:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.West:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                }
                break;
            case GridSystem.TrackType.Threeway2:
                // Take the type of direction that the track possesses.
                switch (dir)
                {
                    case GridSystem.TrackDir.North:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.East:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Crashed;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.South:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Forward;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                    case GridSystem.TrackDir.West:
                        switch (trainDir)
                        {
                            case TrainController.TrainDir.North:
                                return TrainController.TrainState.Forward;
                            case TrainController.TrainDir.East:
                                return TrainController.TrainState.Crashed;
                            case TrainController.TrainDir.South:
                                return TrainController.TrainState.Turning;
                            case TrainController.TrainDir.West:
                                return TrainController.TrainState.Turning;
                            default:
                                Debug.LogWarning("Warning: no train state rule found.");
                                return TrainController.TrainState.Crashed;
                        }
                }
                break;
        } // Default Catch-all
        Debug.LogWarning("Warning: no train state rule found.");
        return TrainController.TrainState.Crashed;
    }

    /// <summary>
    /// Returns the train rotation for leaving the tile with heading dir. Only turning pieces set an
    /// absolute rotation; straight-through pieces keep the caller's current rotation.
    /// </summary>
    public Quaternion GetDesiredRotation(TrainController.TrainDir dir, Quaternion currentRotation)
    {
        switch (type)
        {
            // On these pieces the train keeps its current rotation.
            case GridSystem.TrackType.Straight:
            case GridSystem.TrackType.Fourway:
            case GridSystem.TrackType.Blank:
                return currentRotation;
            case GridSystem.TrackType.Turn:
                switch (dir)
                {
                    case TrainController.TrainDir.North:
                        return Quaternion.Euler(0f, 0f, 0f);
                    case TrainController.TrainDir.East:
                        // Z angles are counter-clockwise in Unity, so East is 270 and West is 90,
                        // while tiles facing East use -90. Both describe the same screen
                        // direction.
                        return Quaternion.Euler(0f, 0f, 270f);
                    case TrainController.TrainDir.South:
                        return Quaternion.Euler(0f, 0f, 180f);
                    case TrainController.TrainDir.West:
                        return Quaternion.Euler(0f, 0f, 90f);
                }
                // Reached for TrainDir.None and falls through to the warning, returning
                // currentRotation.
                break;
            case GridSystem.TrackType.Threeway1:
            // Three-way pieces use the same heading-to-rotation map as turns, including for the
            // straight-through heading.
            case GridSystem.TrackType.Threeway2:
                switch (dir)
                {
                    case TrainController.TrainDir.North:
                        return Quaternion.Euler(0f, 0f, 0f);
                    case TrainController.TrainDir.East:
                        return Quaternion.Euler(0f, 0f, 270f);
                    case TrainController.TrainDir.South:
                        return Quaternion.Euler(0f, 0f, 180f);
                    case TrainController.TrainDir.West:
                        return Quaternion.Euler(0f, 0f, 90f);
                }
                break;
        }
        // If a move wasn't found, return the current rotation.
        Debug.LogWarning("Warning: no rotation rule found!");
        return currentRotation;
    }

    // Create or destroy a start node overlay.
    void ToggleStartNodeOverlay()
    {
        // If we want a start node...
        if (startNode)
        {
            // Each call adds a new overlay instance; callers must only toggle when the state
            // actually changed, which the setters and ApplyEditorChanges both ensure.
            GameObject startNodeObj = (GameObject)Instantiate(parentSystem.startNodeOverlay, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            startNodeObj.transform.parent = transform;
            startNodeOverlay = startNodeObj;
        }
        // Otherwise, destroy it
        else
        {
            // DestroyImmediate is used in both modes here, while star and animal overlays choose
            // Destroy during play.
            DestroyImmediate(startNodeOverlay);
        }
    }
    // Create or destroy an end node overlay.
    void ToggleEndNodeOverlay()
    {
        // If we want an end node...
        if (endNode)
        {
            GameObject endNodeObj = (GameObject)Instantiate(parentSystem.endNodeOverlay, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            endNodeObj.transform.parent = transform;
            endNodeOverlay = endNodeObj;
        }
        // Otherwise, destroy it
        else
        {
            DestroyImmediate(endNodeOverlay);
        }
    }
    // Create or destroy a lock overlay.
    void ToggleLockOverlay()
    {
        // If we want a lock...
        if (locked)
        {
            GameObject lockObj = (GameObject)Instantiate(parentSystem.lockOverlay, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            lockObj.transform.parent = transform;
            lockOverlay = lockObj;
        }
        // Otherwise, destroy it
        else
        {
            DestroyImmediate(lockOverlay);
        }
    }

    // Create or destroy a star overlay.
    void ToggleStarOverlay()
    {
        // If we want a star...
        if (star)
        {
            GameObject starObj = (GameObject)Instantiate(parentSystem.starOverlay, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            starObj.transform.parent = transform;
            starOverlay = starObj;
        }
        // Otherwise, destroy it
        else
        {
            // DestroyImmediate is needed in edit mode, where Destroy has no effect outside play.
            if (!Application.isPlaying)
            {
                DestroyImmediate(starOverlay);
            }
            else
            {
                Destroy(starOverlay);
            }
        }
    }

    // Create or destroy an animal overlay.
    void ToggleAnimalOverlay()
    {
        // If we want a animalOnTrack...
        if (animalOnTrack)
        {
            GameObject animalObj = (GameObject)Instantiate(parentSystem.animalOverlay, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            animalObj.transform.parent = transform;
            animalOverlay = animalObj;
        }
        // Otherwise, destroy it
        else
        {
            if (!Application.isPlaying)
            {
                DestroyImmediate(animalOverlay);
            }
            else
            {
                Destroy(animalOverlay);
            }
        }
    }

    /// <summary>
    /// Rebuilds all visuals from the serialized fields after they were changed directly, for
    /// example in the inspector. Each overlay is toggled only when its flag and its instance
    /// disagree, so running this twice creates nothing extra.
    /// </summary>
    public void ApplyEditorChanges()
    {
        // Select the sprite according to the type of track it is and its direction.
        SelectSprite();

        // Select the underlay according to the type of terrain it is.
        SelectUnderlay();

        // Check for creation or destruction of animal overlay.
        if ((animalOnTrack && animalOverlay == null) || (!animalOnTrack && animalOverlay != null))
            ToggleAnimalOverlay();

        // Check for creation or destruction of star overlay
        if ((star && starOverlay == null) || (!star && starOverlay != null))
            ToggleStarOverlay();

        // Check for creation or destruction of lock overlay
        if ((locked && lockOverlay == null) || (!locked && lockOverlay != null))
            ToggleLockOverlay();

        // Check for creation or destruction of start node overlay
        // Prevent there from being more than one start node in the grid system.
        if ((startNode && startNodeOverlay == null) || (!startNode && startNodeOverlay != null))
        {
            // A cleared flag always removes the overlay. HasStartNode(this) is passed this node so
            // another start node in the grid blocks a new one; when blocked the flag is cleared
            // rather than the overlay made. Start and end are exclusive, and start takes precedence.
            if (!startNode || !parentSystem.HasStartNode(this))
            {
                if (startNode) { endNode = false; }
                ToggleStartNodeOverlay();
            }
            else
            {
                startNode = false;
            }
        }

        // Check for creation or destruction of end node overlay
        // Prevent there from being more than one end node in the grid system.
        if ((endNode && endNodeOverlay == null) || (!endNode && endNodeOverlay != null))
        {
            // The start node check above runs first, so a node flagged both start and end keeps
            // the start role when no other start exists.
            if (!endNode || (!parentSystem.HasEndNode(this) && !startNode))
            {
                ToggleEndNodeOverlay();
            }
            else
            {
                endNode = false;
            }
        }
    }
}
