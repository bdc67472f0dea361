/*
 * Drives the main menu and the parts beside a level by sending the messages their buttons receive.
 * It checks the saved totals and reset, scene loading by Play, Retry and Next, and the music
 * toggle and exit. It also checks the UI camera that copies the grid camera's zoom, a collider
 * sized from its sprite, and the explosion. Level 7 and Level 8 are built on the fly, each holding
 * only a Next loader.
 */
using UnityEngine;
using Xunit;

// The menu, the buttons and the parts beside the level.
public class MenuTests : Play
{
	[Fact]
	public void MenuShowsTheSavedTotalsAndResetZeroesThem()
	{
		// These seeded saves are what the menu totals show.
		PlayerPrefs.SetInt("scoreLevel1", 3000);
		PlayerPrefs.SetInt("starsLevel1", 2);
		Load("Main Menu");
		Assert.Equal("3000", Label("Total Score"));
		Assert.Equal("2", Label("Total Stars"));
		GameObject.Find("Reset").SendMessage("OnClick");
		Assert.Equal("0", Label("Total Score"));
		Assert.Equal("0", Label("Total Stars"));
		// Reset deletes the per-level keys, not only the totals, and stays on the menu.
		Assert.False(PlayerPrefs.HasKey("scoreLevel1"));
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Fact]
	public void TotalsReadScoresAndStarsOverTheSameLevels()
	{
		foreach (string key in new[] { "scoreLevel0", "scoreLevel1", "scoreLevel2", "starsLevel0", "starsLevel1", "starsLevel2" }) {
			PlayerPrefs.SetInt(key, key.EndsWith("2") ? 100 : 10);
		}
		Load("Main Menu");
		// Levels 0 and 1 hold 10 and level 2 holds 100, so 20 shows that both totals add levels 0
		// and 1 and leave level 2 out.
		Assert.Equal(20, PlayerPrefs.GetInt("totalscore"));
		Assert.Equal(20, PlayerPrefs.GetInt("totalstars"));
	}

	[Fact]
	public void LevelButtonsLoadNamedNextRetryAndCreditsAfterTheLast()
	{
		// Each scene is made of one Next button carrying a LevelLoader.
		Engine.RegisterScene("Level 7", () => new GameObject("Next").AddComponent<LevelLoader>().nextLevel = true);
		Engine.RegisterScene("Level 8", () => new GameObject("Next").AddComponent<LevelLoader>().creditsLevel = 8);
		Engine.RegisterScene("Credits", () => { });
		Load("Main Menu");
		GameObject.Find("Play").SendMessage("OnClick");
		Assert.Equal("Level 1", Application.loadedLevelName);
		LeadTrainController before = Lead;
		Find<ScoreSystem>().DisplayLose();
		GameObject.Find("Retry").SendMessage("OnClick");
		Assert.Equal("Level 1", Application.loadedLevelName);
		// Unity's == reports the destroyed lead as null, while the reload has brought in a new
		// one.
		Assert.True(before == null && Lead != null);
		Load("Level 7");
		GameObject.Find("Next").SendMessage("OnClick");
		// With nextLevel set, Next goes from Level 7 to Level 8.
		Assert.Equal("Level 8", Application.loadedLevelName);
		GameObject.Find("Next").GetComponent<LevelLoader>().levelName = "Level 8";
		GameObject.Find("Next").SendMessage("OnClick");
		// With levelName "Level 8" matching creditsLevel 8, Next loads Credits instead.
		Assert.Equal("Credits", Application.loadedLevelName);
	}

	[Fact]
	public void SceneNameLabelShowsTheLoadedScene()
	{
		Load("Main Menu");
		Assert.Equal("Main Menu", Label("Scene Name"));
	}

	[Fact]
	public void MusicButtonTurnsTheMenuMusicOnAndOff()
	{
		Load("Main Menu");
		AudioSource music = GameObject.FindWithTag("MusicNode").GetComponent<AudioSource>();
		GameObject.Find("Music").SendMessage("ToggleMusic");
		Assert.True(music.isPlaying);
		GameObject.Find("Music").SendMessage("ToggleMusic");
		Assert.False(music.isPlaying);
		// Only starting the music reports it.
		Assert.Equal(1, Count("[music] menu music playing"));
	}

	[Fact]
	public void ExitButtonQuitsAndRemovesItselfInTheWebPlayer()
	{
		Load("Main Menu");
		GameObject.Find("Exit").SendMessage("OnClick");
		Assert.Equal(1, Count("[quit] Application.Quit"));
		// Set before the reload, so the menu sees a web player when it loads.
		Application.isWebPlayer = true;
		Load("Main Menu");
		Assert.Null(GameObject.Find("Exit"));
	}

	[Fact]
	public void SecondCameraKeepsTheGridCameraZoom()
	{
		Load("Level 1");
		Camera mimic = GameObject.Find("UI Camera").GetComponent<Camera>();
		Grid.gridCamera.orthographicSize = 9;
		Engine.Step(Step);
		// One step is enough for the UI camera to copy the grid camera's size.
		Assert.Equal(9, mimic.orthographicSize);
	}

	[Fact]
	public void BoxColliderFollowsItsSpriteSize()
	{
		Load("Main Menu");
		GameObject button = new GameObject("Button");
		BoxCollider box = button.AddComponent<BoxCollider>();
		button.AddComponent<BoxColliderMatchSprite>();
		button.GetComponent<UISprite>().localSize = new Vector2(30, 20);
		Engine.Step(Step);
		// After a step the collider takes the sprite's size, with a depth of 0.
		Assert.True(box.size == new Vector3(30, 20, 0));
	}

	[Fact]
	public void ExplosionBurstsInFrontHidesTheSpriteRemovesChildrenAndRepeatsItsSound()
	{
		Load("Level 1");
		ExplodeHandler explosion = Lead.GetComponent<ExplodeHandler>();
		explosion.loopSound = true;
		explosion.loopDuration = 3.5f;
		explosion.Explode();
		// The explosion sits at the lead's spot on start tile (1, 1), brought forward to z -3.
		Assert.True(GameObject.Find("Explosion(Clone)").transform.position == new Vector3(2, -2, -3));
		Assert.False(Lead.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(1, Lead.transform.childCount);
		Engine.Step(Step);
		// The sprite hides at once, but the children go only a step later.
		Assert.Equal(0, Lead.transform.childCount);
		Run(5);
		// Over five seconds with a 3.5 second loop, the sound plays four times in all.
		Assert.Equal(4, Count("[sound] explosion"));
	}
}
