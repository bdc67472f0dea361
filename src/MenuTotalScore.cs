using UnityEngine;

public class MenuTotalScore : MonoBehaviour {

	private int totalScore;			//total score will contain the score level
	private int totalStars;			//total stars will contain the star level
	public int levelamount;			//public level varaible for the amount of score levels
	private string localStars;		//local star variable will contain the "starLevel" plus level amount to get the level of the texture
	private string localScore;		//local score variable will contain the "scoreLevel" plus level amount to get the level of the texture
	public UpdateLabels shownTotals;	//the menu's total labels, which show the totals once they are worked out
	
	// Use this for initialization
	void Start () {
		totalScore = 0;												//constructs totalscore to 0
		totalStars = 0;												//constructs totalstars to 0
		FindScore ();												//loop method
		FindStars ();												//loop method
		// The totals are worked out again on each Start and overwrite the stored values.
		PlayerPrefs.SetInt ("totalscore", totalScore);				//will save the score to player prefs
		PlayerPrefs.SetInt ("totalstars", totalStars);				//will save the stars to the player prefs
		shownTotals.totalScore.text = totalScore.ToString();		//shows the totals in the menu's labels
		shownTotals.totalStars.text = totalStars.ToString();
	}
	
	void Update () {
	}
	
	private void FindScore(){					//method to get the score of each level and total it up
		// Score keys are scoreLevel0 to scoreLevel(levelamount), as the star keys are; missing keys add 0.
		for(int i = 0; i <= levelamount; i++){	
			localScore = "scoreLevel" + i;		//puts the score level and level amount together to get the local score
			totalScore += PlayerPrefs.GetInt(localScore);	//total score adds up the level scores to its own variable
		}
	}
	
	private void FindStars(){					//method to get the star of each level and total the up
		// The star keys run from starsLevel0 to starsLevel(levelamount), as the score keys do.
		for(int i = 0; i <= levelamount; i++){
			localStars = "starsLevel" + i;		//puts the star level and level amount together to get the local star
			totalStars += PlayerPrefs.GetInt(localStars);	//tottal star adds up the level stars to its own variable
		}
	}
}
