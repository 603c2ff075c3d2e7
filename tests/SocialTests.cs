/*
 * Runs the Facebook and Parse flows end to end against account and score files on disk. Tests
 * connect and tap through leaderboards, invites, shares and lives, then read the accounts and
 * Parse data files back to check what was sent or stored. Parse writes happen on worker threads,
 * so their results are polled with Eventually. Restart keeps PlayerPrefs and rebuilds the scene,
 * and tests back-date stored timestamps before it to step past the ten-minute upload and download
 * limits. Other tests edit the data files before Connect to set up failing pictures, foreign
 * requests or friends who all play.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook and Parse, with the accounts and score rows the example ships: the player Alex, friends
/// Bea (highest stage 12), Carl (stages 1-5 and 7), Dana (3) who play, Eli and Fay who don't; Bea asks
/// Alex for a life and Carl gives him one.
/// </summary>
public class SocialTests {
	/// <summary>
	/// The constants are account ids from the accounts file; Gus is absent until
	/// AFriendsPictureThatFailsIsNotKept adds him.
	/// </summary>
	const string Me = "100000000000001", Bea = "100000000000002", Carl = "100000000000003", Eli = "100000000000005", Gus = "100000000000007";

	static int Coins { get { return UserManager.GetInstance().Corns; } }
	static int Lives { get { return LifeManager.GetInstance().CurrentLives; } }

	// Connects and waits for the friends' scores and pictures on the map.
	static void Connect() {
		TestScene.Play("tap FacebookConnect-Button");
		TestScene.Until("connect button: Connected");
		// A friend's picture on the map means the friend list, the Parse scores and the picture
		// downloads have all arrived, not just the login.
		TestScene.Until("Bea at Stage12 (picture)");
	}

	// The session ends (nothing in the game logs out); the connect button wakes up on the next frames.
	static void Logout() {
		FB.Logout();
		Host.Frames(2);
	}

	// Waits for what a Parse worker thread writes.
	static void Eventually(Func<bool> done) {
		// Polls up to 200 times 5 ms apart, about one second. Exceptions, such as reading a
		// half-written file, count as not done yet. The last call fails the assertion or throws.
		for(int i = 0; i < 200; i++) {
			try {
				if(done()) {
					return;
				}
			} catch(Exception) {
			}
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static JsonObject Load(string file) {
		return JsonNode.Parse(File.ReadAllText(file)).AsObject();
	}

	static JsonObject ParseRow(string fid) {
		// SingleOrDefault gives null when the account has no row yet and throws if it has two, so
		// callers also catch duplicate rows.
		return Load(ParseStandIn.DataFile)["JQSScore"].AsArray().OfType<JsonObject>().SingleOrDefault(r => (string)r["facebookId"] == fid);
	}

	static void EditAccounts(Action<JsonObject> edit) {
		JsonObject db = Load(FBStandIn.AccountsFile);
		edit(db);
		// Tests call this before Connect so that the session loads the edited accounts.
		File.WriteAllText(FBStandIn.AccountsFile, db.ToJsonString());
	}

	// Quits and starts again with the same saved game and the same Facebook session.
	static void Restart() {
		// Saving first lets the rebuilt scene read the same preferences, including timestamps
		// back-dated just before.
		PlayerPrefs.Save();
		Scene.Build();
	}

	[Fact]
	public void ConnectPays1000Once() {
		TestScene.Start();
		int coins = Coins;
		Connect();
		Assert.Equal(coins + 1000, Coins);
		string show = Scene.Show();
		Assert.Contains("facebook: Alex (picture)", show);
		Assert.Contains("connect button: Connected", show);
		Assert.Contains("Reward 1000 coins!", show);

		Logout();
		Assert.Contains("connect button: Connect", Scene.Show());
		Connect();
		// A second connect of the same account pays nothing.
		Assert.Equal(coins + 1000, Coins);
	}

	[Fact]
	public void LeaderboardsComeFromParseRows() {
		TestScene.Start();
		Connect();
		// The leaderboard lists the player's own row, so the test first waits until the worker has
		// written it.
		Eventually(() => ParseRow(Me) != null);
		TestScene.Play("tap Leaderboard-Button");
		// Players are ranked by highest stage. Carl shows 5, not 7, because stage 6 breaks his
		// run. Friends who have not installed are listed without a rank.
		string show = TestScene.Until("leaderboard (highest stage):\n  1. Bea  stage 12 (picture)\n  2. Carl  stage 5 (picture)\n  3. Dana  stage 3 (picture)\n"
			+ "  4. me  stage 0 (picture)\n  - Eli  (not playing yet) (picture)\n  - Fay  (not playing yet) (picture)\n");
		Assert.Contains("friends on map:  Bea at Stage12 (picture)  Carl at Stage5 (picture)  Dana at Stage3 (picture)", show);

		TestScene.Play("tap Stage1", "tap StageLeaderboard-Button");
		// The stage board ranks stage 1 scores instead of stages.
		TestScene.Until("leaderboard (stage scores):\n  1. Carl  5200 (picture)\n  2. Bea  2550 (picture)\n  3. Dana  1800 (picture)\n  4. me  0 (picture)\n");

		TestScene.Play("tap LeaderboardClose-Button", "frames 70");
		Assert.DoesNotContain("leaderboard", Scene.Show());
	}

	[Fact]
	public void AFriendsPictureThatFailsIsNotKept() {
		TestScene.Start();
		// Gus has no picture to serve.
		EditAccounts(db => {
			db["accounts"].AsArray().Add(new JsonObject { ["id"] = Gus, ["first_name"] = "Gus", ["name"] = "Gus Hale", ["installed"] = false,
				["friends"] = new JsonArray(Me) });
			// Gus is also appended to the first account's friend list, so the connected player
			// sees him.
			db["accounts"][0]["friends"].AsArray().Add(Gus);
		});
		Connect();
		TestScene.Play("tap Leaderboard-Button");
		string show = TestScene.Until("- Fay  (not playing yet) (picture)\n");
		// Gus's line has no "(picture)", and IsHaveProfile being false shows the failed download
		// left no profile behind.
		Assert.Contains("- Gus  (not playing yet)\n", show);
		Assert.False(UserProfileImageManager.GetInstance().IsHaveProfile(Gus));
	}

	[Fact]
	public void InvitePays100AFriendOnceADay() {
		TestScene.Start();
		Connect();
		int coins = Coins;
		TestScene.Play("tap Leaderboard-Button");
		Assert.Contains("invite: [Invite-Button: Invite]", Scene.Show());
		TestScene.Play("tap Invite-Button");
		string show = TestScene.Until("(reward in countdown)");
		// Two friends have not installed, so one invite pays 2 × 100 = 200.
		Assert.Equal(coins + 200, Coins);
		Assert.Contains("Reward 200 coins!", show);
		Assert.Contains("invite: [Invite-Button: 23:59:", show);

		TestScene.Play("tap Invite-Button", "frames 5");
		Assert.Equal(coins + 200, Coins);
		// Four invite requests mean both taps reached the two friends, and only the first paid.
		Assert.Equal(4, Load(FBStandIn.AccountsFile)["requests"].AsArray().Count(r => ((string)r["data"]).StartsWith("FriendInviteRequest")));
	}

	[Fact]
	public void SharePays500OnceADay() {
		TestScene.Start();
		Connect();
		int coins = Coins;
		TestScene.Play("tap Share-Button");
		Assert.Contains("share: Share to your facebook to get free coins.  reward 500 coins", Scene.Show());
		TestScene.Play("tap SharePost-Button");
		string show = TestScene.Until("share: Share to your facebook.  [SharePost-Button]");
		Assert.Equal(coins + 500, Coins);
		Assert.Contains("Post complete. Reward 500 coins!", show);

		TestScene.Play("tap SharePost-Button", "frames 5");
		Assert.Equal(coins + 500, Coins);
		// The second tap posted again but paid nothing.
		Assert.Equal(2, Load(FBStandIn.AccountsFile)["posts"].AsArray().Count);
	}

	[Fact]
	public void DailyShareStartsAFreeContinue() {
		TestScene.Start();
		Connect();
		// An error that has the letters "id" in it ("invalid") is no share.
		string accounts = File.ReadAllText(FBStandIn.AccountsFile);
		// Writing "x" makes the accounts file unreadable so the share fails; the real content is
		// restored before the retry.
		File.WriteAllText(FBStandIn.AccountsFile, "x");
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("Share failed.");
		File.WriteAllText(FBStandIn.AccountsFile, accounts);
		Assert.False(ShareManager.GetInstance().IsFreeContinue);
		TestScene.Play("tap DailyShare-Button");
		TestScene.Until("you can continue your game free now");
		Assert.True(ShareManager.GetInstance().IsFreeContinue);
		// The successful daily share used up the ready flag when it granted the free continue.
		Assert.False(ShareManager.GetInstance().IsShareReady);
	}

	[Fact]
	public void AShareTimeIsKeptWhenTheInviteTimeWasWrittenUnderAnotherLocale() {
		TestScene.Start();
		Connect();
		TestScene.Play("tap Share-Button", "tap SharePost-Button");
		TestScene.Until("share: Share to your facebook.  [SharePost-Button]");
		// The invite time as a phone set to German writes it.
		PlayerPrefs.SetString("LastInviteTimeRecord", "14.12.2026 21:00:00");
		Restart();
		TestScene.Until("Bea at Stage12 (picture)");
		TestScene.Play("tap Leaderboard-Button", "tap Share-Button");
		Assert.Contains("share: Share to your facebook.  [SharePost-Button]", Scene.Show());
		// The foreign-format invite time was read without throwing, and the earlier share still
		// counts as done.
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GivingALifeSpendsOneOnlyWhenSent() {
		TestScene.Start();
		Connect();
		TestScene.Until("Bea Chen Help! I need a life!");
		Assert.Equal(5, Lives);
		TestScene.Play("tap GiveLife-Button", "frames 5");
		Assert.Equal(4, Lives);
		JsonArray requests = Load(FBStandIn.AccountsFile)["requests"].AsArray();
		Assert.Contains(requests, r => (string)r["to"] == Bea && (string)r["data"] == "ConfirmFriendLifeRequest:" + Me);
		// Bea's ask to the player has been removed from the file once answered.
		Assert.DoesNotContain(requests, r => (string)r["from"] == Bea && (string)r["to"] == Me);

		// Asking goes to the friends who don't play yet.
		TestScene.Play("tap AskLife-Button", "frames 5");
		requests = Load(FBStandIn.AccountsFile)["requests"].AsArray();
		// Eli does not play, so the ask reaches him.
		Assert.Contains(requests, r => (string)r["to"] == Eli && (string)r["data"] == "FriendLifeRequest:" + Me);
	}

	[Fact]
	public void AReceivedLifeIsAdded() {
		TestScene.Start();
		// Removing the first request leaves Carl's gift as the only one to process.
		EditAccounts(db => db["requests"].AsArray().RemoveAt(0));
		// One life is spent so that the gift can bring lives back to 5.
		LifeManager.GetInstance().UseLife();
		Connect();
		TestScene.Until("Carl Diaz gives you a life!");
		Assert.Equal(5, Lives);
		// Processed requests are deleted from the file.
		Assert.Empty(Load(FBStandIn.AccountsFile)["requests"].AsArray());
	}

	[Fact]
	public void ARequestOfAnotherAppIsSkippedForTheNext() {
		TestScene.Start();
		EditAccounts(db => db["requests"][0]["application"] = "200000000000009");
		// Two lives are spent, so a total of 4 afterwards shows that only Carl's gift was counted.
		LifeManager.GetInstance().UseLife();
		LifeManager.GetInstance().UseLife();
		Connect();
		TestScene.Until("Carl Diaz gives you a life!");
		Assert.Equal(4, Lives);
		Assert.DoesNotContain(Load(FBStandIn.AccountsFile)["requests"].AsArray(), r => (string)r["from"] == Carl);
	}

	[Fact]
	public void ScoresGoUpAtMostOnceInTenMinutes() {
		TestScene.Start();
		Connect();
		Eventually(() => ParseRow(Me) != null);
		// A new row starts with level1 at 0.
		Assert.Equal(0, (int)ParseRow(Me)["level1"]);

		// A stage finished within ten minutes of the last upload stays on the device.
		StageManager.SaveStageScore(1, 900);
		FacebookLeaderboardPannel.GetInstance().NotifyStageFinished(1);
		Thread.Sleep(100);
		// Within ten minutes of the connect upload the Parse row stays at 0, while GetStageScore
		// reads the 900 kept on the device.
		Assert.Equal(0, (int)ParseRow(Me)["level1"]);
		Assert.Equal(900, ParseConnection.GetInstance().GetStageScore(Me, 1));

		// Back-dating the last upload by 11 minutes, in the current culture's DateTime format,
		// opens the upload window after the restart.
		PlayerPrefs.SetString("ParseLastUpdateDatetimeRecord", DateTime.Now.AddMinutes(-11).ToString());
		Restart();
		TestScene.Until("Bea at Stage12 (picture)");
		FacebookLeaderboardPannel.GetInstance().NotifyStageFinished(1);
		Eventually(() => (int)ParseRow(Me)["level1"] == 900);
		// The upload updates the existing row instead of adding a second one.
		Assert.Single(Load(ParseStandIn.DataFile)["JQSScore"].AsArray().OfType<JsonObject>(), r => (string)r["facebookId"] == Me);
	}

	[Fact]
	public void AfterTheRecordIsClearedTheNextAccountGetsARowOfItsOwn() {
		TestScene.Start();
		Connect();
		Eventually(() => ParseRow(Me) != null);
		// After ClearPlayerRecord, connecting as Eli must create a new row and leave the player's
		// row in place.
		ParseConnection.GetInstance().ClearPlayerRecord();
		Logout();
		FBStandIn.Account = Eli;
		try {
			TestScene.Play("tap FacebookConnect-Button");
			TestScene.Until("connect button: Connected");
			Eventually(() => ParseRow(Eli) != null);
		} finally {
			// Reset in finally so later tests connect as the default account.
			FBStandIn.Account = "";
		}
		Assert.NotNull(ParseRow(Me));
	}

	[Fact]
	public void FriendsScoresComeDownAtMostOnceInTenMinutes() {
		TestScene.Start();
		Connect();
		JsonObject db = Load(ParseStandIn.DataFile);
		// Bea's stage 13 score is written straight into the Parse file, so it only shows after a
		// download.
		db["JQSScore"].AsArray().OfType<JsonObject>().First(r => (string)r["facebookId"] == Bea)["level13"] = 4350;
		File.WriteAllText(ParseStandIn.DataFile, db.ToJsonString());

		// Within ten minutes the scores kept on the device are shown.
		Restart();
		TestScene.Until("Bea at Stage12 (picture)");

		// Back-dating the last retrieve past ten minutes forces a fresh download after the
		// restart.
		PlayerPrefs.SetString("ParseLastRetrieveDatetimeRecord", DateTime.Now.AddMinutes(-11).ToString());
		Restart();
		TestScene.Until("Bea at Stage13 (picture)");
	}

	[Fact]
	public void HighestStageIsTheUnbrokenRunFromStage1() {
		TestScene.Start();
		Connect();
		ParseConnection parse = ParseConnection.GetInstance();
		Assert.Equal(5, parse.GetHighestStage(Carl));
		Assert.Equal(0, parse.GetHighestStage(Me));
		// Carl stops at 5 because of the gap at stage 6. The player has a row with no stages
		// cleared, so 0. Eli has no row, so −1.
		Assert.Equal(-1, parse.GetHighestStage(Eli));
	}

	[Fact]
	public void ACancelledInvitePaysNothing() {
		TestScene.Start();
		// Every friend plays already: the invite dialog for friends who don't has nobody to pick.
		EditAccounts(db => {
			foreach(JsonObject a in db["accounts"].AsArray().OfType<JsonObject>()) {
				a["installed"] = true;
			}
		});
		Connect();
		int coins = Coins;
		TestScene.Play("tap Leaderboard-Button", "tap Invite-Button", "frames 5");
		Assert.Equal(coins, Coins);
		// The button still says Invite, so no countdown was started.
		Assert.Contains("invite: [Invite-Button: Invite]", Scene.Show());
	}
}
