using UnityEngine;

public class PauseBackButton : MonoBehaviour {
	/// <summary>
	/// Plays the click sound and ends the stage as failed through the game view.
	/// </summary>
	void OnClick ()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		
		GameView.GetInstance().StageFailed();
	}
}
