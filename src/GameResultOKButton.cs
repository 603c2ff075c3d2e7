/*
 * Closes the game result view through GameView's instance when the button is clicked.
 */
using UnityEngine;

public class GameResultOKButton : MonoBehaviour {
	void OnClick() {
		GameView.GetInstance().CloseResult();
	}
}
