using UnityEngine;

public class PauseButton : MonoBehaviour {
	void OnClick ()
	{
		// Already paused (the time-out window is open), or the stage is won: nothing to do.
		if(GameEngine.GetInstance().IsGamePause() || GameEngine.GetInstance().IsGameVictoryPending()){
			return;
		}
		MusicManager.GetInstance().PlayButtonClickSound();
		GameEngine.GetInstance().GamePause();
		PauseWindow.GetInstance().Show();
	}
}
