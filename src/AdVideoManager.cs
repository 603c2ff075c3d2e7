/*
 * Keeps a static handle to the live instance, starts Chartboost rewarded-video caching and Unity
 * Ads at startup, and serves reward requests from Chartboost first, falling back to the Unity Ads
 * rewarded zone. Unskipped Unity Ads completions with the matching key grant coins through the
 * shared user and message singletons.
 */
using UnityEngine;
using Umeng;

public class AdVideoManager : MonoBehaviour {
	
	private static AdVideoManager _instance;

	// Use this for initialization
	void Start () {

		_instance = this;

		ChartboostCacheVideoAds ();

		if (UnityEngine.Advertisements.Advertisement.isSupported) {
			UnityEngine.Advertisements.Advertisement.allowPrecache = true;
			UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		}
		// The completion handler is subscribed even when Unity Ads is unsupported and never
		// initialized.
		UnityEngine.Advertisements.UnityAds.OnVideoCompleted += UnityAdsVideoCompleted;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static AdVideoManager GetInstance(){
		return _instance;
	}

	void ChartboostCacheVideoAds () {
		ChartboostSDK.CBExternal.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
	}

	public void UnityAdsVideoCompleted (string rewardItemKey, bool skipped) {
		if(skipped)
		{
			//Do not reward
			return;
		}
		if(rewardItemKey.Equals("30Coins"))
		{
			UserManager.GetInstance().AddCorns(50);
			Umeng.GA.Bonus(50.0,GA.BonusSource.Source7);
			MessageWindow.GetInstance().ShowWarning("Thanks for watching. Reward 50 coins.");
		}
	}

	public static void ShowRewardedVideoAds(){
		// Returns silently until Start has run, since _instance is set only there.
		if (_instance == null) {
			return;
		}

		if (ChartboostSDK.CBExternal.hasRewardedVideo (ChartboostSDK.CBLocation.Default) == true) {
			ChartboostSDK.CBExternal.showRewardedVideo (ChartboostSDK.CBLocation.Default);
			// Caching right after showing requests the next rewarded video.
			ChartboostSDK.CBExternal.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
			return;
		} else {
			ChartboostSDK.CBExternal.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
			//check Unity
			if (UnityEngine.Advertisements.Advertisement.isReady ("rewardedVideoZone")) {
				UnityEngine.Advertisements.Advertisement.Show ("rewardedVideoZone");
			} else {
				MessageWindow.GetInstance ().ShowWarning ("No video at this time. Please try again later."); 
			}
		}
		
	}
}
