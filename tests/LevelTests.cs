/*
 * Plays Level 1 through host clicks and fixed 0.02 second steps, checking what a player sees. That
 * covers tile turning, the train and its car following the track, the win and crash pop-ups with
 * timer, score and saved prefs, star pickups, cows, the whistle and the timer label. The level
 * starts at (1, 1), needs turning at (3, 1) and (3, 3), has a star on (2, 1) and a cow on (3, 2),
 * and ends at (5, 3).
 */
using UnityEngine;
using Xunit;
using Dir = GridSystem.TrackDir;

// A level played as the example plays it.
public class LevelTests : Play
{
	[Fact]
	public void ClicksTurnATileEachWayAndSetTheTrainOff()
	{
		Load("Level 1");
		Assert.False(Lead.ReadyToGo);
		// A left click turns the tile from West to North and marks the train ready to go.
		Click(0, 3, 1);
		Assert.Equal(Dir.North, Tile(3, 1).Dir);
		Assert.True(Lead.ReadyToGo);
		Click(1, 3, 1);
		// Two right clicks turn the other way, from North round to South.
		Click(1, 3, 1);
		Assert.Equal(Dir.South, Tile(3, 1).Dir);
	}

	[Fact]
	public void TrainAndCarFollowTheTrackToTheEndTile()
	{
		Load("Level 1");
		// North leads to y - 1 and South to y + 1, matching rows that grow downward.
		Assert.Same(Tile(3, 1).gameObject, Tile(3, 2).GetNextNode(TrainController.TrainDir.North));
		Assert.Same(Tile(4, 2).gameObject, Tile(3, 2).GetNextNode(TrainController.TrainDir.East));
		Assert.Same(Tile(3, 3).gameObject, Tile(3, 2).GetNextNode(TrainController.TrainDir.South));
		Assert.Same(Tile(2, 2).gameObject, Tile(3, 2).GetNextNode(TrainController.TrainDir.West));
		// Clears the level's cow so the run reaches the end.
		Tile(3, 2).AnimalOverlay = false;
		// The car is the object tagged Train; the lead is found by its component.
		TrainController car = GameObject.FindWithTag("Train").GetComponent<TrainController>();
		Win();
		Assert.Equal(TrainController.TrainState.Finished, Lead.State);
		// (9, -6) is the west edge of the end tile, whose centre is (10, -6).
		Assert.True(Lead.transform.position == new Vector3(9, -6, 0));
		Assert.Equal(TrainController.TrainState.Finished, car.State);
	}

	[Fact]
	public void WinStopsTheTimerSavesTheScoreShowsThePopUpAndExplodes()
	{
		Load("Level 1");
		Click(0, 3, 1);
		Click(0, 3, 3);
		RunUntil(() => Lead.State == TrainController.TrainState.Finished);
		string time = Label("Timer");
		Assert.Null(GameObject.Find("Score"));
		// The pop-up appears only after a delay past the finish, and by then the timer has
		// stopped.
		Run(1.3f);
		Assert.Equal(time, Label("Timer"));
		// This run with its one star scores between 5500 and 5600, saved under the level's key.
		Assert.InRange(PlayerPrefs.GetInt("scoreLevel1"), 5500, 5600);
		Assert.Equal("Score: " + PlayerPrefs.GetInt("scoreLevel1"), Label("Score"));
		Assert.Equal("Stars: 1", Label("Stars"));
		Assert.Equal(1, PlayerPrefs.GetInt("starsLevel1"));
		Assert.NotNull(GameObject.Find("Next"));
		Assert.Null(GameObject.Find("Retry"));
		Assert.False(Lead.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(1, Count("[sound] explosion"));
	}

	[Fact]
	public void CrashPlaysItsSoundStopsTheTimerAndShowsTheLosePopUp()
	{
		Load("Level 1");
		Click(0, 3, 1);
		Run(8);
		Assert.Equal(TrainController.TrainState.Crashed, Lead.State);
		Assert.Equal(1, Count("[sound] train crash"));
		// Without the second turn the train crashes three seconds in, and the timer stays there.
		Assert.Equal("00-03", Label("Timer"));
		Assert.Equal("Crashed!", Label("Fail"));
		Assert.Equal("", Label("Score"));
		Assert.NotNull(GameObject.Find("Retry"));
		Assert.Null(GameObject.Find("Next"));
		// A crash saves no score, so the key reads its default of 0.
		Assert.Equal(0, PlayerPrefs.GetInt("scoreLevel1"));
	}

	[Fact]
	public void StarCountsSpeedsUpTrainAndCarAndLeavesTheTile()
	{
		Load("Level 1");
		TrainController car = GameObject.FindWithTag("Train").GetComponent<TrainController>();
		Click(0, 3, 1);
		Run(1.2f);
		Assert.Equal(1, Count("[sound] star pickup"));
		Assert.Equal("1", Label("Stars so far"));
		Assert.False(Tile(2, 1).Star);
		Assert.Null(GameObject.Find("star(Clone)"));
		// The star divides the time to cross a tile by 1.5, for the lead and its car alike.
		Assert.Equal(1 / 1.5f, Lead.TimeToTraverseNode, 5);
		Assert.Equal(1 / 1.5f, car.TimeToTraverseNode, 5);
	}

	[Fact]
	public void CowCostsTheLastCarThenCrashesTheTrainWithNoCarLeft()
	{
		Load("Level 1");
		Tile(3, 3).AnimalOverlay = true;
		Click(0, 3, 1);
		Click(0, 3, 3);
		Run(2.5f);
		// Meeting the cow on (3, 2) costs the only car and removes that cow, while the lead runs
		// on.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Train"));
		Assert.False(Tile(3, 2).AnimalOverlay);
		Assert.NotEqual(TrainController.TrainState.Crashed, Lead.State);
		Run(1);
		// With no car left, the cow on (3, 3) crashes the lead and stays on its tile.
		Assert.Equal(TrainController.TrainState.Crashed, Lead.State);
		Assert.True(Tile(3, 3).AnimalOverlay);
	}

	[Fact]
	public void WhistleSetsTheTrainOffAndClearsCowsInRangeNotSoonerThanItsDelay()
	{
		Load("Level 1");
		Tile(2, 2).AnimalOverlay = true;
		GameObject.Find("Whistle").SendMessage("OnClick");
		Engine.Step(Step);
		// One step after the click the train is ready, the near cow on (2, 2) is gone and the one
		// on (3, 2) stays.
		Assert.True(Lead.ReadyToGo);
		Assert.False(Tile(2, 2).AnimalOverlay);
		Assert.True(Tile(3, 2).AnimalOverlay);
		Assert.Equal(1, Count("[sound] whistle"));
		// The whistle plays its own sound, not the start sound.
		Assert.Equal(0, Count("[sound] train start"));
		Tile(2, 2).AnimalOverlay = true;
		GameObject.Find("Whistle").SendMessage("OnClick");
		// Clicked again at once, the whistle is ignored: no sound plays and the cow stays.
		Assert.True(Tile(2, 2).AnimalOverlay);
		Assert.Equal(1, Count("[sound] whistle"));
	}

	[Fact]
	public void TimerShowsMinutesAndSecondsAndTheStarsSoFar()
	{
		Load("Level 1");
		Run(75.4f);
		Find<ScoreSystem>().AddStar();
		Engine.Step(Step);
		// 75 seconds show as minutes and seconds, 01-15.
		Assert.Equal("01-15", Label("Timer"));
		Assert.Equal("1", Label("Stars so far"));
	}
}
