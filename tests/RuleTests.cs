/*
 * Checks the rules the play rests on, starting with how each track piece, facing and heading give
 * the train's next heading and state. It then covers grid-edge and end-tile cases, when clicks are
 * refused, and where a turn leaves the train. Last, it checks how a slow run's score is kept
 * against the saved best. The headings are numbered 0 to 3, so adding 2 gives the reverse and
 * adding 1 gives a quarter turn.
 */
using UnityEngine;
using Xunit;
using Dir = GridSystem.TrackDir;
using Heading = TrainController.TrainDir;
using State = TrainController.TrainState;

// The rules that the game rests on: track, turning, the train's run and the score.
public class RuleTests : Play
{
	[Theory]
	[InlineData(GridSystem.TrackType.Straight, 2)]
	[InlineData(GridSystem.TrackType.Turn, 2)]
	[InlineData(GridSystem.TrackType.Threeway1, 3)]
	[InlineData(GridSystem.TrackType.Threeway2, 3)]
	[InlineData(GridSystem.TrackType.Fourway, 4)]
	[InlineData(GridSystem.TrackType.Blank, 0)]
	public void TrackRulesAgreeForEveryFacingAndHeading(GridSystem.TrackType type, int ways)
	{
		Load("Level 1");
		// The second tile faces one step further, so the rules are checked to turn with the piece.
		NodeManager tile = Tile(2, 2), turned = Tile(4, 2);
		tile.Type = turned.Type = type;
		for (int facing = 0; facing < 4; facing++) {
			tile.Dir = (Dir)facing;
			turned.Dir = (Dir)((facing + 1) % 4);
			int open = 0;
			for (int h = 0; h < 4; h++) {
				Heading next = tile.GetNextDirection((Heading)h);
				State state = tile.GetNextState((Heading)h);
				// No way on means a crash, and any change of heading means turning.
				Assert.Equal(next == Heading.None, state == State.Crashed);
				Assert.Equal(next != Heading.None && next != (Heading)h, state == State.Turning);
				// No piece sends the train back the way it came.
				Assert.NotEqual((Heading)((h + 2) % 4), next);
				if (state == State.Turning) {
					// The expected angles are indexed by heading number, so heading 1 wants 270
					// degrees.
					Assert.Equal(new[] { 0f, 270f, 180f, 90f }[(int)next], tile.GetDesiredRotation(next, Quaternion.identity).eulerAngles.z, 3);
				}
				// The piece turned a quarter clockwise leads the turned heading the turned way.
				Assert.Equal(next == Heading.None ? next : (Heading)(((int)next + 1) % 4), turned.GetNextDirection((Heading)((h + 1) % 4)));
				if (next != Heading.None) open++;
			}
			// Open headings per facing: 2 for straight and turn, 3 for either three-way, 4 for
			// four-way, 0 for blank.
			Assert.Equal(ways, open);
		}
	}

	[Fact]
	public void EndTileFinishesWhateverItsTrackAndStartTileCrashesTowardsTheEdge()
	{
		Load("Level 1");
		NodeManager end = Tile(5, 3);
		// All six track types finish the train on the end tile.
		for (int type = 0; type < 6; type++) {
			end.Type = (GridSystem.TrackType)type;
			Assert.Equal(State.Finished, end.GetNextState(Heading.North));
			Assert.Equal(Heading.None, end.GetNextDirection(Heading.North));
		}
		// The level's start is cleared first, since only one tile may hold it.
		Tile(1, 1).StartNode = false;
		NodeManager start = Tile(0, 0);
		start.Type = GridSystem.TrackType.Fourway;
		start.StartNode = true;
		// At the top-left corner, North and West lead off the grid and crash.
		Assert.Equal(new[] { State.Crashed, State.Forward, State.Forward, State.Crashed },
			new[] { start.GetNextState(Heading.North), start.GetNextState(Heading.East), start.GetNextState(Heading.South), start.GetNextState(Heading.West) });
		start.StartNode = false;
		start = Tile(6, 4);
		start.Type = GridSystem.TrackType.Fourway;
		start.StartNode = true;
		// At the bottom-right corner, East and South crash instead.
		Assert.Equal(new[] { State.Forward, State.Crashed, State.Crashed, State.Forward },
			new[] { start.GetNextState(Heading.North), start.GetNextState(Heading.East), start.GetNextState(Heading.South), start.GetNextState(Heading.West) });
	}

	[Fact]
	public void TurningIsRefusedOnALockedOrBlankTileUnderATrainOrCarAndAfterTheEnd()
	{
		Load("Level 1");
		Click(0, 4, 3);
		Click(0, 0, 0);
		Click(0, 1, 1);
		Assert.Equal(Dir.South, Tile(4, 3).Dir);
		Assert.Equal(Dir.North, Tile(0, 0).Dir);
		Assert.Equal(Dir.East, Tile(1, 1).Dir);
		// Clicks on (4, 3), (0, 0) and the start tile (1, 1) change nothing and do not ready the
		// train.
		Assert.False(Lead.ReadyToGo);
		GameObject.FindWithTag("Train").transform.position = Tile(2, 2).transform.position;
		Engine.Step(Step);
		// With the car moved onto (2, 2), that tile cannot be turned.
		Click(0, 2, 2);
		Assert.Equal(Dir.North, Tile(2, 2).Dir);
		Find<ScoreSystem>().StopTime(true);
		// Once StopTime(true) has been called, clicks are refused.
		Click(0, 3, 1);
		Assert.Equal(Dir.West, Tile(3, 1).Dir);
	}

	[Fact]
	public void TurnLeavesTheTrainFacingTheNewWayOnTheTileEdge()
	{
		Load("Level 1");
		Click(0, 3, 1);
		RunUntil(() => Lead.Dir == Heading.South);
		Engine.Step(Step);
		RunUntil(() => Lead.timeTraversingNode == 0);
		// Zero time on a tile means the train stands on a boundary: (6, -3) lies between tiles (3,
		// 1) and (3, 2).
		Assert.True(Lead.transform.position == new Vector3(6, -3, 0));
		Assert.Equal(180, Lead.transform.rotation.eulerAngles.z, 3);
	}

	[Fact]
	public void SlowRunScoresItsStarsAloneAndBestScoreAndStarsAreKeptApart()
	{
		PlayerPrefs.SetInt("scoreLevel1", 1500);
		Load("Level 1");
		Run(80);
		Win();
		// After an 80 second wait the score is 1000, below the saved 1500, which is kept, while
		// the stars are saved on their own.
		Assert.Equal("Score: 1000", Label("Score"));
		Assert.Equal(1500, PlayerPrefs.GetInt("scoreLevel1"));
		Assert.Equal(1, PlayerPrefs.GetInt("starsLevel1"));
	}
}
