/*
 * When clicked, sets the displayed text of both total labels to 0.
 */
using UnityEngine;

public class UpdateLabels : MonoBehaviour {

	public UILabel totalScore,totalStars;

	void OnClick() {
		totalScore.text = "0";
		totalStars.text = "0";
	}

}
