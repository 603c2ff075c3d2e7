/*
 * Drives the scene with taps and frame steps to check the services around play. A shop purchase
 * must leave coins and IAP state alone and show a warning. Interstitials cycle through three ad
 * networks in a fixed order. Removing ads hides the banner and blocks interstitials. Only the
 * free-coins button pays coins; a completed 30Coins video does not.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceTests {
	[Fact]
	public void AShopPurchaseAnswersUnpaidAndChangesNothing() {
		TestScene.Start();
		int coins = UserManager.GetInstance().Corns;
		TestScene.Play("tap Shop-Button", "tap Buy2000C-Button", "frames 5");
		Assert.Equal(coins, UserManager.GetInstance().Corns);
		Assert.False(IAPConnection.GetInstance().Purchasing);
		Assert.Contains("window WarningWindow", Scene.Show());
		// Owned staying empty shows that no purchase reached the store side either.
		Assert.Empty(GoogleIABStandIn.Owned);
	}

	[Fact]
	public void InterstitialsRotateChartboostUnityAdmob() {
		TestScene.Start();
		Host.Frames(5);
		for(int i = 0; i < 4; i++) {
			AdBannerManager.GetInstance().ShowInterstitialAD();
			Host.Frames(5);
		}
		// Banner entries are filtered out so that only the interstitial order is compared; the
		// fourth call wraps back to the first network.
		Assert.Equal(new[] { "chartboost", "unityads defaultVideoAndPictureZone", "admob", "chartboost" },
			AdsStandIn.Shown.Where(s => s != "banner").ToArray());
	}

	[Fact]
	public void NoInterstitialOnceAdsAreRemoved() {
		TestScene.Start();
		Host.Frames(5);
		Assert.True(AdsStandIn.BannerVisible);
		AdBannerManager.GetInstance().DisableAd();
		AdBannerManager.GetInstance().ShowInterstitialAD();
		Host.Frames(5);
		Assert.False(AdsStandIn.BannerVisible);
		Assert.DoesNotContain("chartboost", AdsStandIn.Shown);
	}

	[Fact]
	public void RewardedVideoPaysOnlyForACompleted30CoinsVideo() {
		TestScene.Start();
		AdsStandIn.NoFill = "chartboost";
		try {
			Host.Frames(5);
			int coins = UserManager.GetInstance().Corns;
			TestScene.Play("tap Shop-Button", "tap FreeCoins-Button", "frames 5");
			Assert.Equal(coins + 50, UserManager.GetInstance().Corns);
			AdVideoManager.GetInstance().UnityAdsVideoCompleted("30Coins", true);
			Host.Frames(5);
			AdBannerManager.GetInstance().ShowInterstitialAD();
			Host.Frames(5);
			Assert.Contains("unityads defaultVideoAndPictureZone", AdsStandIn.Shown);
			Assert.Equal(coins + 50, UserManager.GetInstance().Corns);
		} finally {
			// NoFill is set on the class itself, so it is reset in finally to keep it from
			// carrying into later tests.
			AdsStandIn.NoFill = "";
		}
	}
}
