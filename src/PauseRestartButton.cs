/*
 * Restarts the current stage from the pause menu. Unless the continue is free, this costs 500
 * coins, and the purchase window opens instead if the user has too few.
 */
using UnityEngine;

public class PauseRestartButton : MonoBehaviour {
	void OnClick ()
	{
		if( ShareManager.GetInstance().IsFreeContinue == false && 
		   UserManager.GetInstance().Corns < 500)
		{
			MusicManager.GetInstance().PlayButtonClickSound();
			MessageWindow.GetInstance().PurchaseGoldCorns();
			return;
		}
		
		// Closes the windows, tears down the engine and rebuilds the stage data before showing
		// view 2.
		MessageWindow.GetInstance().ClosePauseWindow();	
		MessageWindow.GetInstance().StageFailedClose();	
		
		MusicManager.GetInstance().PlaySE(19, 100, 2);

		if(ShareManager.GetInstance().IsFreeContinue == false){
			UserManager.GetInstance().UseCorns(500);
			Umeng.GA.Use("Continue", 1, 500f);
		}
			GameEngine.GetInstance().GameDestroy();
		StageManager.GetInstance().ReInitStageData( UserManager.GetInstance().Stage);
		
		StageDescPanel.GetInstance().PanelPreload();
		StageTargetObj.GetInstance().UpdateTarget();
		

		UIManager.GetInstance().ShowView(2);

		AdBannerManager.GetInstance().ShowInterstitialAD();
	}
}
