using UnityEngine;

/// <summary>
/// A friend's icon on the map: its picture (the UITexture on this object) comes from the cache of
/// UserProfileImageManager, or is requested once.
/// </summary>
public class FriendIconItemScript : MonoBehaviour {
	private string _facebookId;
	private bool _requested;

	public string FacebookId {
		get { return _facebookId; }
		set { _facebookId = value; }
	}

	// The widget that shows the picture.
	protected virtual UITexture Icon(){
		return GetComponent(typeof(UITexture)) as UITexture;
	}

	void Start () {
		UpdateFriendProfile();
	}

	public void UpdateFriendProfile(){
		if(string.IsNullOrEmpty(_facebookId)){
			return;
		}
		if(UserProfileImageManager.GetInstance().IsHaveProfile(_facebookId)){
			Icon().mainTexture = UserProfileImageManager.GetInstance().GetProfile(_facebookId);
		}
		else if(!_requested){
			// The manager tells the panel when the picture is in, and the panel calls back here.
			_requested = true;
			UserProfileImageManager.GetInstance().RequestProfile(_facebookId);
		}
	}
}
