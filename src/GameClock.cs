using UnityEngine;

public class GameClock : MonoBehaviour {
	public UILabel timeLabel;

	private static GameClock _instance;

	public static GameClock GetInstance() {
		return _instance;
	}

	private void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Shows the time left as m:ss on a time stage; a moves stage shows no clock.
	/// </summary>
	public void UpdateTime(double elapsedMs, int timeLimitSec) {
		bool timeStage = StageManager.GetInstance().StageTime > 0;
		timeLabel.gameObject.SetActive(timeStage);
		if(!timeStage) {
			return;
		}
		int left = (int)System.Math.Ceiling((timeLimitSec * 1000 - elapsedMs) / 1000);
		if(left < 0) {
			left = 0;
		}
		timeLabel.text = (left / 60) + ":" + (left % 60).ToString("00");
	}

	/// <summary>
	/// The clock during the time bonus, when the seconds left are counted down into coins.
	/// </summary>
	public void UpdateTimeEx(double elapsedMs, int timeLimitSec) {
		UpdateTime(elapsedMs, timeLimitSec);
	}
}
