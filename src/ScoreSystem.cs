/*
 * Runs a level's clock and star count and shows them on labels every frame. When the level is
 * finished without a crash, it computes a score and keeps the best score and best stars per level
 * in PlayerPrefs. StopTime ends the clock and locks the grid. DisplayWin(delay) arms a countdown
 * that Update turns into the win popup, while DisplayLose shows the popup at once.
 */
using UnityEngine;

public class ScoreSystem : MonoBehaviour {
	
	float currTime;
	int stars;

	public string levelNameStars;
	public string levelNameScore;

	bool isRunning;
	int localScore;

	public int startScore;
	public GameObject MainMenu,LevelSelect;
	public UILabel Score,Stars,inGameStars,Fail;
	public GameObject Next,Retry,PopUp;

	public GridSystem system;
	public UILabel timer;

	bool displayWin;
	float winDisplayDelay;
	float timeDelayingWinDisplay;

	void Start () {
		PopUp.SetActive(false);

		// Seeds both keys at 0, so the best-so-far comparisons in CalcutateFinalScore start from
		// zero.
		if(!PlayerPrefs.HasKey(levelNameStars)) {
			PlayerPrefs.SetInt(levelNameStars,0);
		}
		if(!PlayerPrefs.HasKey(levelNameScore)) {
			PlayerPrefs.SetInt(levelNameScore,0);
		}
		isRunning = true;
		currTime = 0.0f;
	}
	
	void Update () {
		if(isRunning) {
			currTime += Time.deltaTime;
			// For example, 125.4 s gives minutes 2 and seconds 5, shown as 02-05.
			string minutes = ((int)(currTime / 60)).ToString();
			if(minutes.Length == 1) minutes = "0" + minutes;
			string seconds = ((int)(currTime % 60)).ToString();
			if(seconds.Length == 1) seconds = "0" + seconds;

			timer.text = minutes + "-" + seconds;
			inGameStars.text = stars.ToString();
		}
		if(displayWin) {
			timeDelayingWinDisplay += Time.deltaTime;
		}
		if(displayWin && timeDelayingWinDisplay >= winDisplayDelay) {
			DisplayWin();
		}
	}

	public void AddStar() {
		stars++;
	}

	public void StopTime(bool crashed) {
		system.PreventUserManipulation = true;
		isRunning = false;
		if(!crashed) {
			CalcutateFinalScore();
		} else {

		}
	}

	void CalcutateFinalScore() {

		// The time part, 100 a second off startScore, counts only while it stays above zero;
		// past that the run scores its stars alone.
		if(startScore - (int)(100.0f * currTime) > 0) {
			// For example, startScore 5000, 30 s and 2 stars give 5000 - 3000 + 2000 = 4000.
			localScore = startScore - (int)(100.0f * currTime) + stars * 1000;
		} else {
			localScore = stars * 1000;
		}

		// Score and stars are compared and stored independently, so the saved best stars may come
		// from a different run than the saved best score.
		if(PlayerPrefs.GetInt(levelNameScore) < localScore) {
			PlayerPrefs.SetInt(levelNameScore,localScore);
		}
		if(PlayerPrefs.GetInt(levelNameStars) < stars) {
			PlayerPrefs.SetInt(levelNameStars,stars);
		}

		PlayerPrefs.Save();
	}

	public void DisplayLose() {
		PopUp.SetActive(true);
		MainMenu.SetActive(true);
		LevelSelect.SetActive(true);
		Retry.SetActive(true);
		Next.SetActive(false);
		Score.text = string.Empty;
		Stars.text = string.Empty;
	}

	public void DisplayWin() {
		PopUp.SetActive(true);
		MainMenu.SetActive(true);
		LevelSelect.SetActive(true);
		Next.SetActive(true);
		Score.text = "Score: " + localScore.ToString();
		Stars.text = "Stars: " + stars.ToString();
		Retry.SetActive(false);
		Fail.text = string.Empty;
	}

	public void DisplayWin(float delay) {
		winDisplayDelay = delay;
		displayWin = true;
	}


}
