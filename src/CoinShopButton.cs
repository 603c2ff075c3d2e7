using UnityEngine;

public class CoinShopButton : MonoBehaviour {
	// The product's code, as GameEngine.PurchaseCorns names it, or "FreeCoins" for the rewarded video.
	public string product;

	void OnClick ()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		IAPConnection iap = IAPConnection.GetInstance();
		if(product == "FreeCoins"){
			AdVideoManager.ShowRewardedVideoAds();
			return;
		}
		// One purchase at a time; GameEngine.PurchaseCorns ends it with the billing's answer.
		if(iap.Purchasing){
			return;
		}
		iap.Purchasing = true;
		switch(product){
		case "2000C": iap.Buy2000Corns(); break;
		case "5000C": iap.Buy5000Corns(); break;
		case "12000C": iap.Buy12000Corns(); break;
		case "21000C": iap.Buy21000Corns(); break;
		case "32000C": iap.Buy32000Corns(); break;
		case "45000C": iap.Buy45000Corns(); break;
		case "99999C": iap.Buy99999Corns(); break;
		case "2MIN": iap.Buy2Minutes(); break;
		case "5MIN": iap.Buy5Minutes(); break;
		case "REMOVEAD": iap.BuyDisableAD(); break;
		case "FULL": iap.BuyFPackage(); break;
		}
	}
}
