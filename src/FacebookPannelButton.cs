using UnityEngine;

/// <summary>
/// The buttons that open and close the Facebook leaderboard window and share from it.
/// "Leaderboard" opens the highest-stage leaderboard, "StageLeaderboard" the current stage's scores,
/// "Close" hides the window, "ShareOption" opens the share panel, "Share" posts to the feed.
/// </summary>
public class FacebookPannelButton : MonoBehaviour {
	public string action = "Leaderboard";

	void OnClick () {
		MusicManager.GetInstance().PlayButtonClickSound();
		FacebookLeaderboardPannel panel = FacebookLeaderboardPannel.GetInstance();
		if(action == "Leaderboard"){
			panel.ShowWindow(true);
		}
		else if(action == "StageLeaderboard"){
			panel.ShowWindow(false);
		}
		else if(action == "Close"){
			panel.HideWindow();
		}
		else if(action == "ShareOption"){
			panel.ShowFacebookShareOption();
		}
		else if(action == "Share"){
			panel.NotifyShareButtonClicked();
		}
	}
}
