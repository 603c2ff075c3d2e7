/*
 * Keeps two reward flags in PlayerPrefs as 1 or 0, so they persist across sessions. Every
 * assignment is written to disk at once.
 */
using UnityEngine;

public class UserRewardManager {
	private const string FACEBOOK_LOGIN_RECORD = "FacebookLoginRewarded";
	private const string REVIEW_RECORD = "ReviewRewarded";

	private static UserRewardManager _instance;
	public static UserRewardManager GetInstance(){
		if(_instance == null){
			_instance = new UserRewardManager();
		}
		return _instance;
	}

	private UserRewardManager(){
	}

	public bool FacebookLoginRewarded {
		// Only a stored 1 reads as true, so a missing record reads as false.
		get { return PlayerPrefs.GetInt(FACEBOOK_LOGIN_RECORD, 0) == 1; }
		set { SaveFlag(FACEBOOK_LOGIN_RECORD, value); }
	}

	public bool ReviewRewarded {
		get { return PlayerPrefs.GetInt(REVIEW_RECORD, 0) == 1; }
		set { SaveFlag(REVIEW_RECORD, value); }
	}

	private void SaveFlag(string record, bool value){
		PlayerPrefs.SetInt(record, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
