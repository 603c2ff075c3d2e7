using UnityEngine;

public class ReviewWindowOKButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// The 5000-coin reward and its flag are set before the store opens, whatever the user does
	/// there.
	/// </summary>
	void OnClick ()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		UserManager.GetInstance().AddCorns(5000);
		Umeng.GA.Bonus(5000,Umeng.GA.BonusSource.Source5);
		UserRewardManager.GetInstance().ReviewRewarded = true;

		MessageWindow.GetInstance().CloseReviewWindow();
		Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
	}
	
	
}
