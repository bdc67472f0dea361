// The host's part: the game's two scenes, built in code as their scene files would hold them, with
// only the objects that their scripts need. Sprites, clips and prefabs are blank placeholders.
using UnityEngine;

/// <summary>
/// Builders for the game's scenes. Each runs inside Engine.LoadScene after the old scene is
/// destroyed, so every object made here lands in a fresh scene and gets its Start at the next
/// Engine.Step.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// These names are the keys that Application.LoadLevel and every LevelLoader.levelName must
		// match. An unregistered name only logs an error and leaves the current scene in place.
		Engine.RegisterScene("Main Menu", MainMenu);
		Engine.RegisterScene("Level 1", Level1);
	}

	static void MainMenu()
	{
		// One object holds both total labels and a LevelLoader with Reset set, and MenuTotalScore
		// is pointed at that same object through shownTotals below.
		UpdateLabels reset = new GameObject("Reset").AddComponent<UpdateLabels>();
		reset.totalScore = Label("Total Score", "0", null);
		reset.totalStars = Label("Total Stars", "0", null);
		reset.gameObject.AddComponent<LevelLoader>().Reset = true;
		MenuTotalScore totals = new GameObject("Totals").AddComponent<MenuTotalScore>();
		totals.levelamount = 1;
		totals.shownTotals = reset;
		new GameObject("Title").AddComponent<SetLabelToSceneName>().sceneName = Label("Scene Name", "", null);
		new GameObject("Exit").AddComponent<ExitGame>();
		// The AudioSource read on the next line is never added here. It has to come from
		// AddComponent adding the types named by MusicController's RequireComponent; otherwise
		// GetComponent gives null and the clip assignment throws.
		GameObject musicNode = new GameObject("Music Node") { tag = "MusicNode" };
		musicNode.AddComponent<MusicController>();
		musicNode.GetComponent<AudioSource>().clip = new AudioClip { name = "menu music" };
		// Clicking this object by name sends ToggleMusic rather than OnClick, since Program picks
		// the message by whether StartStopSound is present.
		new GameObject("Music").AddComponent<StartStopSound>();
		new GameObject("Play").AddComponent<LevelLoader>().levelName = "Level 1";
	}

	// Level 1, 7 x 5 tiles (x to the right, y down; the border is blank):
	//   y=1  (1,1) start, straight E-W   (2,1) straight E-W, star   (3,1) turn facing West
	//   y=2  (3,2) four-way, cow
	//   y=3  (3,3) turn facing East      (4,3) three-way, locked    (5,3) end, straight E-W
	// The train sets off East; the turns at (3,1) and (3,3) each need one left click.
	static void Level1()
	{
		Camera gridCamera = new GameObject("Grid Camera").AddComponent<Camera>();
		gridCamera.aspect = 16f / 9f;
		// A prefab stays out of the scene until it is copied, and Engine.Copy carries its tag,
		// NodeManager and collider size into every copy. The box side of 2 equals NodeSpacing, so
		// nodes placed 2 apart meet edge to edge and count as touching, because Touch compares
		// with <=.
		GameObject nodePrefab = Prefab("Node");
		nodePrefab.tag = "Tile";
		nodePrefab.AddComponent<NodeManager>();
		nodePrefab.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);

		GridSystem grid = new GameObject("Grid").AddComponent<GridSystem>();
		grid.nodePrefab = nodePrefab;
		grid.gridCamera = gridCamera;
		grid.startNodeOverlay = Prefab("start");
		grid.endNodeOverlay = Prefab("end");
		grid.lockOverlay = Prefab("lock");
		grid.starOverlay = Prefab("star");
		grid.animalOverlay = Prefab("cow");
		grid.desertUnderlay = Prefab("desert");
		grid.NodeSpacing = 2;
		grid.GridWidth = 7;
		grid.GridHeight = 5;
		grid.StraightTrack = new Sprite { name = "straight track" };
		grid.TurnTrack = new Sprite { name = "turn track" };
		grid.ThreewayTrack1 = new Sprite { name = "three-way track 1" };
		grid.ThreewayTrack2 = new Sprite { name = "three-way track 2" };
		grid.FourwayTrack = new Sprite { name = "four-way track" };
		grid.Blank = new Sprite { name = "blank" };

		// Tile reads grid.nodes while this builder is still running, before any Engine.Step has
		// called a Start, so the node objects have to exist once the fields above are set. For
		// example, (1,1) is index 7 × 1 + 1 = 8.
		Tile(grid, 1, 1, GridSystem.TrackType.Straight, GridSystem.TrackDir.East).StartNode = true;
		Tile(grid, 2, 1, GridSystem.TrackType.Straight, GridSystem.TrackDir.East).Star = true;
		Tile(grid, 3, 1, GridSystem.TrackType.Turn, GridSystem.TrackDir.West);
		Tile(grid, 3, 2, GridSystem.TrackType.Fourway, GridSystem.TrackDir.North).AnimalOverlay = true;
		Tile(grid, 3, 3, GridSystem.TrackType.Turn, GridSystem.TrackDir.East);
		Tile(grid, 4, 3, GridSystem.TrackType.Threeway1, GridSystem.TrackDir.South).Locked = true;
		Tile(grid, 5, 3, GridSystem.TrackType.Straight, GridSystem.TrackDir.East).EndNode = true;

		// The lead is tagged LeadTrain, so Program's count of Train-tagged objects counts only the
		// cars.
		LeadTrainController lead = Train<LeadTrainController>(new GameObject("Lead Train"), "LeadTrain");
		lead.parentSystem = grid;
		lead.Dir = TrainController.TrainDir.East;
		lead.timeBeforeStart = 0.5f;
		lead.maxAdditionalTrainCars = 1;
		lead.distanceBetweenCars = 1;
		// The car template is a prefab built by the same Train helper. It is not live, so
		// FindGameObjectsWithTag skips it and only the copies made from it in the scene are
		// counted.
		lead.trainCarPrefab = Train<TrainController>(Engine.CreatePrefab("Car"), "Train").gameObject;
		lead.trainStartSound = new AudioClip { name = "train start" };
		lead.trainCrashSound = new AudioClip { name = "train crash" };
		lead.starPickupSound = new AudioClip { name = "star pickup" };

		ScoreSystem score = new GameObject("Score System").AddComponent<ScoreSystem>();
		score.levelNameScore = "scoreLevel1";
		score.levelNameStars = "starsLevel1";
		score.startScore = 5000;
		score.system = grid;
		score.timer = Label("Timer", "00-00", null);
		score.inGameStars = Label("Stars so far", "0", null);
		// Pop-up is a plain parent for the result labels and loaders below. Live checks every
		// parent's activeSelf, so SetActive on Pop-up alone shows or hides all of them.
		score.PopUp = new GameObject("Pop-up");
		score.Score = Label("Score", "", score.PopUp);
		score.Stars = Label("Stars", "", score.PopUp);
		score.Fail = Label("Fail", "Crashed!", score.PopUp);
		LevelLoader next = Loader("Next", "", score.PopUp);
		next.nextLevel = true;
		next.creditsLevel = 2;
		score.Next = next.gameObject;
		LevelLoader retry = Loader("Retry", "", score.PopUp);
		retry.Retry = true;
		score.Retry = retry.gameObject;
		// Both of these loaders go back to Main Menu, the only other registered scene.
		score.MainMenu = Loader("Main Menu", "Main Menu", score.PopUp).gameObject;
		score.LevelSelect = Loader("Level Select", "Main Menu", score.PopUp).gameObject;

		TrainWhistle whistle = new GameObject("Whistle").AddComponent<TrainWhistle>();
		whistle.whistlesound = new AudioClip { name = "whistle" };
		whistle.delayBetweenWhistle = 3;

		GameObject uiCamera = new GameObject("UI Camera");
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<CameraMimic>().parentCamera = gridCamera;
	}

	/// <summary>
	/// Row-major lookup with index = GridWidth × y + x, so (5,3) is 7 × 3 + 5 = 26. x and y are not
	/// checked here: x = 7, y = 1 gives 14, which is tile (0,2).
	/// </summary>
	public static NodeManager Tile(GridSystem grid, int x, int y, GridSystem.TrackType type, GridSystem.TrackDir dir)
	{
		NodeManager tile = grid.nodes[grid.GridWidth * y + x].GetComponent<NodeManager>();
		tile.Type = type;
		tile.Dir = dir;
		return tile;
	}

	// A train body: sprite, controller, explosion, a point collider and an OverlapTile child whose
	// box is a little smaller than a tile.
	static T Train<T>(GameObject body, string tag) where T : TrainController
	{
		body.tag = tag;
		body.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "train" };
		T controller = body.AddComponent<T>();
		controller.timeToTraverseNode = 1;
		ExplodeHandler explode = body.AddComponent<ExplodeHandler>();
		explode.explosionParticlePrefab = Prefab("Explosion");
		explode.explosionSound = new AudioClip { name = "explosion" };
		body.AddComponent<BoxCollider2D>();
		// The overlap child is made at the origin and parented while the body is still there, so
		// its local position is zero and it follows the body. Its 1.8 box touches a node's 2 box
		// when the centres are within 1.9. A train centred on a tile is 2 from the next tile and
		// misses it, but midway between two tiles (1 from each) it touches both.
		GameObject overlap = new GameObject("Overlap");
		overlap.transform.parent = body.transform;
		overlap.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 1.8f);
		controller.tileCollider = overlap.AddComponent<OverlapTile>();
		return controller;
	}

	/// <summary>
	/// A prefab is never live, so its own Start and Update never run and the Find calls skip it.
	/// </summary>
	static GameObject Prefab(string name)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		prefab.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
		return prefab;
	}

	static UILabel Label(string name, string text, GameObject parent)
	{
		UILabel label = Child(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static LevelLoader Loader(string name, string levelName, GameObject parent)
	{
		LevelLoader loader = Child(name, parent).AddComponent<LevelLoader>();
		loader.levelName = levelName;
		return loader;
	}

	/// <summary>
	/// The child is made at the world origin, and setting the parent keeps that world position. Its
	/// local position is therefore zero only while the parent is still at the origin.
	/// </summary>
	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		if (parent != null) child.transform.parent = parent.transform;
		return child;
	}
}
