using UnityEngine;

public class UserManager {
	private const string CORNS_RECORD = "Corns";
	private const string STAGE_RECORD = "Stage";
	// A new player's coins: enough for two paid restarts.
	private const int START_CORNS = 1000;

	private static UserManager _instance;
	public static UserManager GetInstance(){
		if(_instance == null){
			_instance = new UserManager();
		}
		return _instance;
	}

	private UserManager(){
	}

	// The values live in PlayerPrefs only, so they always follow the saved game.
	public int Corns {
		get { return PlayerPrefs.GetInt(CORNS_RECORD, START_CORNS); }
	}

	public void AddCorns(int n){
		SaveCorns(Corns + n);
	}

	public void UseCorns(int n){
		SaveCorns(Mathf.Max(0, Corns - n));
	}

	private void SaveCorns(int corns){
		PlayerPrefs.SetInt(CORNS_RECORD, corns);
		PlayerPrefs.Save();
	}

	public int Stage {
		get { return PlayerPrefs.GetInt(STAGE_RECORD, 1); }
		set {
			PlayerPrefs.SetInt(STAGE_RECORD, value);
			PlayerPrefs.Save();
		}
	}

	// AdBannerManager keeps this flag (DisableAd/EnableAd); it is read from the same record.
	public bool AdDisabled {
		get { return AdBannerManager.IsAdDisabled(); }
	}
}
