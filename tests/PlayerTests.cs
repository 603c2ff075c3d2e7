/*
 * Each test begins with TestScene.Start, drives the game with tap, frames and show steps through
 * TestScene.Play, or waits for a text with TestScene.Until, and checks the Scene.Show text along
 * with state read from the manager singletons. Setup often bypasses the interface by calling
 * UserManager, LifeManager, GameEngine or GameView directly, then goes back to taps.
 * Host.PlayedSounds and Host.OpenedUrls record what the game played or tried to open.
 * PlayerPrefs.Save followed by Scene.Build stands for starting the game again with the saved
 * values.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Coins, lives and the windows around play: pause, coin shop, buying lives, rate us, daily share.
/// A new player has 1000 coins and 5 of 5 lives.
/// </summary>
public class PlayerTests {
	/// <summary>
	/// Read from UserManager, so a test can check the balance without parsing the Show text.
	/// </summary>
	static int Coins { get { return UserManager.GetInstance().Corns; } }

	// Stage 1 from the map, paused.
	static string PlayAndPause() {
		// Sixty frames pass after Play, so the assertion below sees the game view before Pause is
		// tapped.
		TestScene.Play("tap Stage1", "tap Play-Button", "frames 60");
		Assert.Contains("view: game", Scene.Show());
		TestScene.Play("tap Pause-Button");
		string show = Scene.Show();
		Assert.Contains("window PausePanel:", show);
		Assert.True(GameEngine.GetInstance().IsGamePause());
		return show;
	}

	[Fact]
	public void PauseBackFailsTheStage() {
		TestScene.Start();
		PlayAndPause();
		// Leaving from the pause panel ends the stage as failed, and the coin check below shows it
		// charges nothing.
		string show = TestScene.Play("tap PauseBack-Button", "show");
		Assert.DoesNotContain("window PausePanel", show);
		Assert.Contains("Stage failed", show);
		Assert.Equal(1000, Coins);
	}

	[Fact]
	public void ALostStageCostsALifeAndPlayNeedsOne() {
		TestScene.Start();
		PlayAndPause();
		// The failed stage costs one life, taking a new player from 5 to 4.
		Assert.Contains("lives: 4/5", TestScene.Play("tap PauseBack-Button", "show"));

		// Four more lives used take 4 down to 0, so the Play tap below is refused: the view stays
		// on the map and the warning window opens.
		for(int i = 0; i < 4; i++) {
			LifeManager.GetInstance().UseLife();
		}
		string show = TestScene.Play("tap ResultOK-Button", "tap Stage1", "tap Play-Button", "frames 60", "show");
		Assert.Contains("view: map", show);
		Assert.Contains("window WarningWindow: No life left!", show);
	}

	[Fact]
	public void PauseDoesNothingOnceTheStageIsWon() {
		TestScene.Start();
		TestScene.Play("tap Stage1", "tap Play-Button", "frames 60");
		// Marks the stage won without playing it, so the pause tap after it must open no panel and
		// leave the game unpaused.
		GameEngine.GetInstance().GameVictoryPending();
		string show = TestScene.Play("tap Pause-Button", "show");
		Assert.DoesNotContain("window PausePanel", show);
		Assert.False(GameEngine.GetInstance().IsGamePause());
	}

	[Fact]
	public void PauseRestartCosts500() {
		TestScene.Start();
		PlayAndPause();
		// Restart from the pause panel takes 500 of the 1000 coins, leaving 500.
		string show = TestScene.Play("tap PauseRestart-Button", "frames 60", "show");
		Assert.Contains("coins: 500", show);
		Assert.Contains("view: game", show);
		Assert.DoesNotContain("window PausePanel", show);
		Assert.False(GameEngine.GetInstance().IsGamePause());
		// PlayedSounds holds the names of clips that AudioSource was asked to play, so this checks
		// that SE19 played.
		Assert.Contains("SE19", Host.PlayedSounds);
	}

	[Fact]
	public void ResumeGoesOnForFree() {
		TestScene.Start();
		PlayAndPause();
		string show = TestScene.Play("tap PauseResume-Button", "show");
		Assert.DoesNotContain("window PausePanel", show);
		Assert.Contains("coins: 1000", show);
		Assert.False(GameEngine.GetInstance().IsGamePause());
	}

	[Fact]
	public void RestartIsFreeAfterTheDailyShare() {
		TestScene.Start();
		// The first tap connects to Facebook, the second shares.
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("connect button: Connected");
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("you can continue your game free now");
		TestScene.Play("tap WarningOK-Button", "tap CloseDailyShare-Button");
		Assert.DoesNotContain("window DailyShareWindow", Scene.Show());
		// The balance is read after the share, so any coins the share paid do not matter: a free
		// restart must leave this number unchanged.
		int coins = Coins;
		PlayAndPause();
		string show = TestScene.Play("tap PauseRestart-Button", "frames 60", "show");
		Assert.Contains("coins: " + coins, show);
		Assert.Contains("view: game", show);
		Assert.DoesNotContain("window PausePanel", show);
	}

	[Fact]
	public void RestartShortOfCoinsOpensTheShop() {
		TestScene.Start();
		// 1000 − 600 leaves 400 coins, below the 500 a restart costs, so the restart tap opens the
		// shop over the pause panel and charges nothing.
		UserManager.GetInstance().UseCorns(600);
		PlayAndPause();
		string show = TestScene.Play("tap PauseRestart-Button", "show");
		Assert.Contains("coins: 400", show);
		Assert.Contains("window CoinShopWindow: Coin shop [Buy2000C-Button: 2000 coins]", show);
		Assert.Contains("[FreeCoins-Button: Watch a video: 50 coins]", show);
		Assert.Contains("window PausePanel:", show);

		// The billing answers unpaid: a warning, and the coins stay.
		TestScene.Play("tap Buy2000C-Button", "frames 5");
		// The show text that Until returns once the warning appears still has 400 coins.
		show = TestScene.Until("The purchase did not go through.");
		Assert.Contains("coins: 400", show);
		show = TestScene.Play("tap WarningOK-Button", "tap ShopClose-Button", "show");
		Assert.DoesNotContain("window CoinShopWindow", show);
		Assert.Contains("window PausePanel:", show);
	}

	[Fact]
	public void BuyingLivesCosts50Each() {
		TestScene.Start();
		// Two lives used give 3 of 5, so filling up costs 2 × 50 = 100 coins and takes 1000 to
		// 900.
		LifeManager.GetInstance().UseLife();
		LifeManager.GetInstance().UseLife();
		// Closes the daily share window before the map text is checked and the buy button tapped.
		TestScene.Play("tap CloseDailyShare-Button");
		Assert.Contains("lives: 3/5", Scene.Show());
		Assert.Contains("buy lives: 100 coins", Scene.Show());
		string show = TestScene.Play("tap BuyLife-Button", "show");
		Assert.Contains("coins: 900  lives: 5/5", show);
		Assert.Contains("buy lives: 0 coins", show);

		// Short of coins: the shop opens and nothing is bought.
		UserManager.GetInstance().UseCorns(880);
		LifeManager.GetInstance().UseLife();
		show = TestScene.Play("frames 1", "tap BuyLife-Button", "show");
		Assert.Contains("coins: 20  lives: 4/5", show);
		Assert.Contains("window CoinShopWindow", show);
	}

	[Fact]
	public void FullLivesMakeTheBuyButtonInert() {
		TestScene.Start();
		// Emptied first, so the Empty check below sees only what this tap played: an inert button
		// plays no sound.
		Host.PlayedSounds.Clear();
		string show = TestScene.Play("tap BuyLife-Button", "show");
		Assert.Contains("coins: 1000  lives: 5/5", show);
		Assert.DoesNotContain("window CoinShopWindow", show);
		Assert.Empty(Host.PlayedSounds);
	}

	// A stage won: the engine reports the board cleared.
	static string WinStage1() {
		TestScene.Play("tap Stage1", "tap Play-Button", "frames 60");
		// Reports the board cleared without playing the stage, and two frames pass before show so
		// the result can appear.
		GameView.GetInstance().NotifyGameClearFinish();
		return TestScene.Play("frames 2", "show");
	}

	[Fact]
	public void RateUsPays5000AndOpensTheStore() {
		TestScene.Start();
		string show = WinStage1();
		Assert.Contains("window ReviewWindow: Enjoying the game? Rate us and get 5000 coins! [ReviewOK-Button: Rate us] [ReviewLater-Button: Later]", show);
		show = TestScene.Play("tap ReviewOK-Button", "show");
		Assert.Contains("coins: 6000", show);
		Assert.DoesNotContain("window ReviewWindow", show);
		// Exactly one entry means the store link was opened once; OpenURL only records it.
		Assert.Single(Host.OpenedUrls);
	}

	[Fact]
	public void ReviewRewardIsPaidOnce() {
		TestScene.Start();
		WinStage1();
		// ResultOK goes back to the map so the second WinStage1 can tap Stage1; 6000 after that
		// second win shows neither the review reward nor the win added coins.
		TestScene.Play("tap ReviewOK-Button", "tap ResultOK-Button");
		string show = WinStage1();
		Assert.DoesNotContain("window ReviewWindow", show);
		Assert.Contains("coins: 6000", show);

		// Put off, the window comes back after the next victory.
		TestScene.Start();
		WinStage1();
		TestScene.Play("tap ReviewLater-Button", "tap ResultOK-Button");
		Assert.Contains("window ReviewWindow", WinStage1());
		Assert.Equal(1000, Coins);
	}

	[Fact]
	public void DailyShareIsReadyOnceADay() {
		TestScene.Start();
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("connect button: Connected");
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("you can continue your game free now");
		// A share tap after the reward has been taken gives the claimed message instead of sharing
		// again.
		TestScene.Play("tap WarningOK-Button", "tap DailyShare-Button");
		TestScene.Until("You have claimed you share reward today");

		// Started again the same day: no daily share window.
		PlayerPrefs.Save();
		Scene.Build();
		Assert.DoesNotContain("window DailyShareWindow", Scene.Show());
		Assert.True(ShareManager.GetInstance().IsFreeContinue);

		// The next day it is offered again, and yesterday's free continue is over.
		string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
		PlayerPrefs.SetString("ShareTime", yesterday);
		PlayerPrefs.SetString("FreeContinue", yesterday);
		PlayerPrefs.Save();
		Scene.Build();
		Assert.Contains("window DailyShareWindow", Scene.Show());
		Assert.False(ShareManager.GetInstance().IsFreeContinue);
	}
}
