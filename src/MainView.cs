using UnityEngine;

/// <summary>
/// The map screen and its stage description popup.
/// </summary>
public class MainView : MonoBehaviour {

	public GameObject stageViewObj;

	private int _selectedStage = 1;

	private static MainView _instance;

	public static MainView GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
	}

	public int SelectedStage {
		get {
			return _selectedStage;
		}
	}

	public bool IsStageViewShow() {
		return stageViewObj.activeSelf;
	}

	/// <summary>
	/// Opens the description of a stage with its mode, moves or time and targets.
	/// </summary>
	public void ShowStageView(int stage) {
		_selectedStage = stage;
		StageManager.GetInstance().ReInitStageData(stage);
		StageDescPanel.GetInstance().PanelPreload();
		StageTargetObj.GetInstance().UpdateTarget();
		stageViewObj.SetActive(true);
	}

	public void HideStageView() {
		stageViewObj.SetActive(false);
	}
}
