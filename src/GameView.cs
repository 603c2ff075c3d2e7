using UnityEngine;

public class GameView : MonoBehaviour {
	public UILabel scoreLabel;
	// The result of a stage: its window, title, score and stage labels.
	public GameObject resultWindow;
	public UILabel resultTitleLabel;
	public UILabel resultScoreLabel;
	public UILabel resultStageLabel;

	private int _score;
	private bool _finished;

	private static GameView _instance;

	public static GameView GetInstance() {
		return _instance;
	}

	private void Awake() {
		_instance = this;
	}

	public int Score {
		get {
			return _score;
		}
	}

	/// <summary>
	/// A new stage starts at score 0 with the result window closed.
	/// </summary>
	public void ResetScore() {
		_score = 0;
		_finished = false;
		scoreLabel.text = "0";
		resultWindow.SetActive(false);
	}

	public void AddScore(int points) {
		_score += points;
		scoreLabel.text = _score.ToString();
	}

	/// <summary>
	/// Each report of the victory lets the engine play the next step of the end sequence; the
	/// result comes when none is left.
	/// </summary>
	public void StageVictory() {
		if(GameEngine.GetInstance().NextVictoryPhase()) {
			return;
		}
		ShowVictory();
	}

	public void NotifyGameClearFinish() {
		ShowVictory();
	}

	public void StageLose() {
		ShowLose("Stage failed");
	}

	/// <summary>
	/// The player left the stage from the pause window or from the time-out window.
	/// </summary>
	public void StageFailed() {
		MessageWindow.GetInstance().ClosePauseWindow();
		MessageWindow.GetInstance().StageFailedClose();
		ShowLose("Stage failed");
	}

	private void ShowVictory() {
		if(_finished) {
			return;
		}
		_finished = true;
		int stage = UserManager.GetInstance().Stage;
		StageManager.SaveStageScore(stage, _score);
		if(FacebookLeaderboardPannel.GetInstance() != null) {
			FacebookLeaderboardPannel.GetInstance().NotifyStageFinished(stage);
		}
		ShowResult("Stage clear!");
		MessageWindow.GetInstance().ShowReviewWindow();
	}

	private void ShowLose(string title) {
		if(_finished) {
			return;
		}
		_finished = true;
		LifeManager.GetInstance().UseLife();
		ShowResult(title);
	}

	// Play stops under the result window.
	private void ShowResult(string title) {
		GameEngine.GetInstance().GamePause();
		resultTitleLabel.text = title;
		resultStageLabel.text = "Stage " + UserManager.GetInstance().Stage;
		resultScoreLabel.text = "Score " + _score;
		resultWindow.SetActive(true);
	}

	/// <summary>
	/// The result window's OK button: back to the map.
	/// </summary>
	public void CloseResult() {
		MusicManager.GetInstance().PlayButtonClickSound();
		resultWindow.SetActive(false);
		UIManager.GetInstance().ShowView(1);
	}
}
