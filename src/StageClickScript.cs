/*
 * UpdateStatus turns the node's saved progress, read through Unlocked and Stars, into its sprite
 * and label. A click opens the stage view only when the node is unlocked.
 */
using UnityEngine;

/// <summary>
/// A stage node on the map: locked, open, or cleared with one to three stars.
/// </summary>
public class StageClickScript : MonoBehaviour {

	public int stage;
	public UISprite stageSprite;
	public UILabel stageLabel;

	public bool Unlocked {
		get {
			return stage <= StageManager.HighestStage + 1;
		}
	}

	public int Stars {
		get {
			if(stage > StageManager.HighestStage) {
				return 0;
			}
			int score = StageManager.StageScore(stage);
			int[] needed = StageData.GetInstance().GetStarScores(stage);
			int stars = 1;
			// A cleared stage always has at least one star. For example, with thresholds of 3000
			// and 5000 at indexes 1 and 2, a score of 3500 gives two stars.
			if(score >= needed[1]) {
				stars = 2;
			}
			if(score >= needed[2]) {
				stars = 3;
			}
			return stars;
		}
	}

	public void UpdateStatus() {
		int stars = Stars;
		if(stars > 0) {
			stageSprite.spriteName = "stageStar" + stars;
		} else if(Unlocked) {
			stageSprite.spriteName = "stageOpen";
		} else {
			stageSprite.spriteName = "stageLocked";
		}
		stageLabel.text = Unlocked ? stage.ToString() : string.Empty;
	}

	void OnClick() {
		if(!Unlocked) {
			return;
		}
		MusicManager.GetInstance().PlayButtonClickSound();
		MainView.GetInstance().ShowStageView(stage);
	}
}
