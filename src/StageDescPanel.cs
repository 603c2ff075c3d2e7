/*
 * PanelPreload fills the labels from the stage StageManager has loaded. It must run after Awake
 * has set the instance and after that stage was loaded.
 */
using UnityEngine;

/// <summary>
/// The stage description: stage number, what the stage asks, and its moves or time.
/// </summary>
public class StageDescPanel : MonoBehaviour {

	public UILabel stageLabel;
	public UILabel modeLabel;
	public UILabel movesLabel;

	private static StageDescPanel _instance;

	public static StageDescPanel GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
	}

	public void PanelPreload() {
		StageManager sm = StageManager.GetInstance();
		stageLabel.text = "Stage " + sm.CurrentStage;
		if(sm.StageMode == StageManager.MODE_DIAMOND) {
			modeLabel.text = "Bring down the diamonds";
		} else if(sm.StageMode == StageManager.MODE_PIG) {
			modeLabel.text = "Catch the pigs";
		} else if(sm.StageMode == StageManager.MODE_EGG) {
			modeLabel.text = "Hatch the eggs";
		} else if(sm.GetGatherTarget(1) == 0 && sm.GetRescueTarget() > 0) {
			modeLabel.text = "Free the trapped fruit";
		} else {
			modeLabel.text = "Collect";
		}
		// When a time limit is set, it is shown instead of the move count.
		if(sm.StageTime > 0) {
			movesLabel.text = "Time: " + sm.StageTime + "s";
		} else {
			movesLabel.text = "Moves: " + sm.StageMoves;
		}
	}
}
