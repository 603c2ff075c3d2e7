using UnityEngine;

/// <summary>
/// A leaderboard row: the friend's picture goes on the UITexture of its "iconObj", from the cache of
/// UserProfileImageManager, or is requested once.
/// </summary>
public class FriendScoreItemScript : MonoBehaviour {
	private string _facebookId;
	private bool _requested;

	public string FacebookId {
		get { return _facebookId; }
		set { _facebookId = value; }
	}

	void Start () {
		UpdateFriendProfile();
	}

	public void UpdateFriendProfile(){
		if(string.IsNullOrEmpty(_facebookId)){
			return;
		}
		if(UserProfileImageManager.GetInstance().IsHaveProfile(_facebookId)){
			UITexture icon = transform.FindChild("iconObj").GetComponent(typeof(UITexture)) as UITexture;
			icon.mainTexture = UserProfileImageManager.GetInstance().GetProfile(_facebookId);
		}
		else if(!_requested){
			_requested = true;
			UserProfileImageManager.GetInstance().RequestProfile(_facebookId);
		}
	}
}
