using UnityEngine;

public class ShareManager {
	// Both records hold a day (yyyy-MM-dd): the day of the last daily share and the day the
	// free continue was given. The free continue lasts the rest of that day.
	private const string SHARE_TIME_RECORD = "ShareTime";
	private const string FREE_CONTINUE_RECORD = "FreeContinue";

	private static ShareManager _instance;
	public static ShareManager GetInstance(){
		if(_instance == null){
			_instance = new ShareManager();
		}
		return _instance;
	}

	private ShareManager(){
	}

	private static string Today(){
		return System.DateTime.Now.ToString("yyyy-MM-dd");
	}

	public bool IsShareReady {
		get { return PlayerPrefs.GetString(SHARE_TIME_RECORD, "") != Today(); }
	}

	public bool IsFreeContinue {
		get { return PlayerPrefs.GetString(FREE_CONTINUE_RECORD, "") == Today(); }
	}

	public void StartFreeContinue(){
		PlayerPrefs.SetString(FREE_CONTINUE_RECORD, Today());
		PlayerPrefs.Save();
	}

	public void UpdateShareTime(){
		PlayerPrefs.SetString(SHARE_TIME_RECORD, Today());
		PlayerPrefs.Save();
	}
}
