using UnityEngine;

/// <summary>
/// The description's play button: starts the stage shown, as a restart does but without the fee.
/// </summary>
public class StageDescPlayButton : MonoBehaviour {

	void OnClick() {
		MusicManager.GetInstance().PlayButtonClickSound();

		int stage = MainView.GetInstance().SelectedStage;
		UserManager.GetInstance().Stage = stage;
		StageManager.GetInstance().ReInitStageData(stage);

		StageDescPanel.GetInstance().PanelPreload();
		StageTargetObj.GetInstance().UpdateTarget();

		MainView.GetInstance().HideStageView();
		UIManager.GetInstance().ShowView(2);
	}
}
