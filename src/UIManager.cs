/*
 * Keeps one of two views active and records which one it is. ShowView(2) turns on the game view
 * and then starts the game. ShowView(1) returns to the map and refreshes it; any other id does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Switches the screens: 1 the map, 2 the game.
/// </summary>
public class UIManager : MonoBehaviour {

	public GameObject mapView;
	public GameObject gameView;

	private int _currentView = 1;

	private static UIManager _instance;

	public static UIManager GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
	}

	void Start() {
		ShowView(1);
	}

	public int CurrentView() {
		return _currentView;
	}

	public void ShowView(int viewId) {
		if(viewId == 2) {
			_currentView = 2;
			gameView.SetActive(true);
			mapView.SetActive(false);
			GameEngine.GetInstance().GameStart();
		} else if(viewId == 1) {
			_currentView = 1;
			gameView.SetActive(false);
			mapView.SetActive(true);
			// MapPanel may have no instance yet. When it has one, the map moves to the first
			// uncleared stage, HighestStage + 1.
			if(MapPanel.GetInstance() != null) {
				MapPanel.GetInstance().UpdateAllStageStatus();
				MapPanel.GetInstance().GoStage(StageManager.HighestStage + 1);
			}
		}
	}
}
