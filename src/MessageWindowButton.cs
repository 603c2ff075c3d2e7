using UnityEngine;

public class MessageWindowButton : MonoBehaviour {
	// "Close" closes the window, "GiveLife" gives the asking friend a life and closes,
	// "DailyShare" posts the daily share (the window stays until closed), "Shop" opens the coin shop,
	// "Resume" closes the pause window and play goes on.
	public string action = "Close";
	public string friendId;

	void OnClick ()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		if(action == "DailyShare"){
			FacebookLeaderboardPannel.GetInstance().NotifyShareDailyLife();
			return;
		}
		if(action == "Shop"){
			MessageWindow.GetInstance().PurchaseGoldCorns();
			return;
		}
		if(action == "Resume"){
			PauseWindow.GetInstance().Hide();
			GameEngine.GetInstance().GameResume();
			return;
		}
		if(action == "GiveLife"){
			FacebookLeaderboardPannel.GetInstance().GiveFriendLife(friendId);
		}
		MessageWindow.GetInstance().CloseWindow(gameObject);
		FacebookLeaderboardPannel.GetInstance().CheckPendingAppRequest();
	}
}
