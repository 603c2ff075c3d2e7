using UnityEngine;

/// <summary>
/// The description's play button: starts the stage shown, as a restart does but without the fee.
/// </summary>
public class StageDescPlayButton : MonoBehaviour {

	void OnClick() {
		MusicManager.GetInstance().PlayButtonClickSound();
		if(LifeManager.GetInstance().CurrentLives <= 0) {
			MessageWindow.GetInstance().ShowWarning("No life left! Buy a life or ask a friend for one.");
			return;
		}

		int stage = MainView.GetInstance().SelectedStage;
		UserManager.GetInstance().Stage = stage;
		StageManager.GetInstance().ReInitStageData(stage);

		StageDescPanel.GetInstance().PanelPreload();
		StageTargetObj.GetInstance().UpdateTarget();

		MainView.GetInstance().HideStageView();
		UIManager.GetInstance().ShowView(2);
	}
}
