using UnityEngine;

public class PauseButton : MonoBehaviour {
	void OnClick ()
	{
		// Already paused (the time-out window is open): nothing to do.
		if(GameEngine.GetInstance().IsGamePause()){
			return;
		}
		MusicManager.GetInstance().PlayButtonClickSound();
		GameEngine.GetInstance().GamePause();
		PauseWindow.GetInstance().Show();
	}
}
