using UnityEngine;

/// <summary>
/// The invite button of the leaderboard. The panel greys it while the daily invite reward counts
/// down; invites can still be sent then, they just pay nothing.
/// </summary>
public class InviteRewardButton : MonoBehaviour {
	private UISprite _sprite;

	public void SetEnable(bool enable){
		if(_sprite == null){
			_sprite = GetComponent(typeof(UISprite)) as UISprite;
		}
		if(enable){
			_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else{
			_sprite.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
	}

	void OnClick () {
		FacebookLeaderboardPannel.GetInstance().NotifyInviteRewardButtonClick();
	}
}
