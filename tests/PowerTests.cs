using System.Linq;
using UnityEngine;
using Xunit;

public class PowerTests {
	// Opens the stage from the map as a player does (the stage before it cleared) and lets the board settle.
	static void Play(int stage) {
		TestScene.Start();
		if(stage > 1) {
			StageManager.SaveStageScore(stage - 1, 1);
		}
		TestScene.Play("tap Stage" + stage, "tap Play-Button");
		Host.Frames(200);
	}

	static GameCube Cube(int x, int y) {
		foreach(GameObject go in Host.Objects()) {
			GameCube c = go.activeInHierarchy ? go.GetComponent(typeof(GameCube)) as GameCube : null;
			if(c != null && c.GetCOX() == x && c.GetCOY() == y && !c.IsDestroying()) {
				return c;
			}
		}
		return null;
	}

	// Lets frames pass until no cube moves or is being destroyed (a press is ignored meanwhile).
	static void Settle() {
		for(int i = 0; i < 600 && Host.Objects().Select(go => go.GetComponent(typeof(GameCube)) as GameCube)
				.Any(c => c != null && (c.IsDestroying() || c.IsMoving() || c.IsFalling())); i++) {
			Host.Frame();
		}
	}

	static GameObject[] Row(int x) {
		return Enumerable.Range(0, 8).Select(y => Cube(x, y).gameObject).ToArray();
	}

	static int PowerCubes() {
		return Host.Objects().Select(go => go.GetComponent(typeof(GameCube)) as GameCube).Count(c => c != null && c.IsPowerCube());
	}

	// A tap on the cube: pressed and released where it was pressed.
	static void TapCube(int x, int y) {
		Commands.Run("tap " + x + " " + y);
	}

	static int Seconds(string clock) {
		string[] p = clock.Split(':');
		return int.Parse(p[0]) * 60 + int.Parse(p[1]);
	}

	[Fact]
	public void TappedRowPowerCubeClearsItsRow() {
		Play(12);
		Cube(2, 3).NotifyCubePowerGenEx(GameCube.POWER_DESTROY_ROW);
		GameObject[] row = Row(2);
		GameObject above = Cube(4, 3).gameObject;
		TapCube(2, 3);
		Host.Frames(40);
		Assert.All(row, go => Assert.True(go == null));
		Assert.True(above != null);
		Assert.True(GameView.GetInstance().Score >= 8 * 200);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SixJewelsInOneMoveMakeAPowerCubeElsewhere() {
		Play(12);
		// Rows 0-3, bottom up: swiping (0,3) up makes a line of 2 in row 0 and a line of 1 in row 1.
		int[,] rows = {
			{3, 2, 2, 1, 4, 3, 4, 3},
			{4, 1, 1, 2, 3, 4, 3, 4},
			{3, 5, 3, 5, 3, 5, 3, 5},
			{5, 4, 5, 4, 5, 4, 5, 4}
		};
		for(int x = 0; x < 4; x++) {
			for(int y = 0; y < 8; y++) {
				Cube(x, y).SetCubeType(rows[x, y], false);
			}
		}
		Commands.Run("swipe 0 3 up");
		// The sixth jewel's marker flies once its cube goes; cascades may send more.
		for(int i = 0; i < 600 && (PowerCubes() == 0 || GameEngine.GetInstance().HavePowerFlying()); i++) {
			Host.Frame();
		}
		Assert.True(PowerCubes() >= 1);
		Assert.False(GameEngine.GetInstance().HavePowerFlying());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HammerTakesOneLayerOfChainOrIcePerHit() {
		Play(3);
		GameCube chained = Cube(7, 1);
		Assert.True(chained.IsChain2());
		TestScene.Play("tap Prop1-Button");
		Assert.True(GameBottomViewBanner.GetInstance().ChuiPressed);
		TapCube(7, 1);
		Host.Frames(30);
		Assert.False(GameBottomViewBanner.GetInstance().ChuiPressed);
		Assert.True(chained.IsChain1());
		TestScene.Play("tap Prop1-Button");
		TapCube(7, 1);
		Host.Frames(30);
		Assert.True(chained != null && !chained.IsChained());

		GameCube iced = Cube(5, 0);
		Assert.True(iced.IsSpreadIce());
		TestScene.Play("tap Prop1-Button");
		TapCube(5, 0);
		Host.Frames(30);
		Assert.True(iced != null && !iced.IsSpreadIce());
		Assert.Equal(3, UmengStandIn.Events.Count(e => e.Name == "Use Hammer"));
	}

	static GameCube Diamond() {
		return Host.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent(typeof(GameCube)) as GameCube)
			.FirstOrDefault(c => c != null && c.IsDiamondCube() && !c.IsDestroying());
	}

	// Frames pass until the board is still and the cell holds a cube again.
	static GameCube StillAt(int x, int y) {
		Settle();
		for(int i = 0; i < 600 && Cube(x, y) == null; i++) {
			Host.Frame();
			Settle();
		}
		return Cube(x, y);
	}

	[Fact]
	public void ADiamondTakenByTheHammerIsBornAgain() {
		Play(4);
		GameCube diamond = Diamond();
		TestScene.Play("tap Prop1-Button");
		TapCube(diamond.GetCOX(), diamond.GetCOY());
		Host.Frames(30);
		Assert.True(diamond == null);
		// A cube is born in each column in turn; one of them is the next diamond.
		for(int y = 0; y < 8 && StillAt(8, y) != null && Diamond() == null; y++) {
			// A power cube made since the last swipe lives through the hammer: the cube under it goes instead.
			int x = 8;
			while(Cube(x, y).IsPowerCube()) {
				x--;
			}
			TestScene.Play("tap Prop1-Button");
			TapCube(x, y);
			Host.Frames(30);
		}
		// The last column's cube may still be on its way.
		StillAt(8, 7);
		Assert.NotNull(Diamond());
	}

	[Fact]
	public void RowPowerTakesOneLayerOfEachChainOnItsWay() {
		Play(3);
		Cube(7, 3).NotifyCubePowerGenEx(GameCube.POWER_DESTROY_ROW);
		GameCube left = Cube(7, 1), right = Cube(7, 6);
		TapCube(7, 3);
		Host.Frames(40);
		Assert.True(left.IsChain1() && right.IsChain1());
	}

	[Fact]
	public void BombAtTheBoardEdgeClearsWhatIsOnTheBoard() {
		Play(12);
		GameObject[] corner = { Cube(0, 0).gameObject, Cube(0, 1).gameObject, Cube(1, 0).gameObject, Cube(1, 1).gameObject };
		GameObject outside = Cube(2, 2).gameObject;
		TestScene.Play("tap Prop3-Button");
		Assert.True(GameBottomViewBanner.GetInstance().BombPressed);
		TapCube(0, 0);
		Host.Frames(75);
		Assert.All(corner, go => Assert.True(go == null));
		Assert.True(outside != null);
		Assert.False(GameBottomViewBanner.GetInstance().BombPressed);
		Assert.Single(UmengStandIn.Events, e => e.Name == "Use Bomb");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CellUnderAChainTakesACubeFromBesideOnceItIsRefilled() {
		Play(3);
		TestScene.Play("tap Prop3-Button");
		TapCube(6, 2);
		// The bomb empties (5,2) under the chain and both cells it takes a cube from.
		Host.Frames(75);
		Assert.Null(GameEngine.GetInstance().CubeAtCell(5, 2));
		int score = GameView.GetInstance().Score;
		for(int i = 0; i < 300 && GameEngine.GetInstance().CubeAtCell(5, 2) == null; i++) {
			Host.Frame();
		}
		// Filled once they are, before any match the refill made starts to clear.
		Assert.NotNull(GameEngine.GetInstance().CubeAtCell(5, 2));
		Assert.False(GameEngine.GetInstance().DestroyingCubes);
		Assert.Equal(score, GameView.GetInstance().Score);
	}

	[Fact]
	public void TimePropAddsSixtySeconds() {
		Play(2);
		int before = Seconds(GameClock.GetInstance().timeLabel.text);
		TestScene.Play("tap Prop2-Button");
		Host.Frames(60);
		int after = Seconds(GameClock.GetInstance().timeLabel.text);
		Assert.InRange(after - before, 55, 60);
		Assert.Single(UmengStandIn.Events, e => e.Name == "Use Time");
	}

	[Fact]
	public void CoinFruitPaysOneCoin() {
		Play(12);
		Cube(3, 3).SetCubeType(3, false);
		int coins = UserManager.GetInstance().Corns;
		TestScene.Play("tap Prop1-Button");
		TapCube(3, 3);
		Host.Frames(125);
		Assert.Equal(coins + 1, UserManager.GetInstance().Corns);
	}

	[Fact]
	public void MatchedFruitsGatherIntoTheStageTarget() {
		Play(1);
		// Stage 1's fixed board: row 1 reads 1 4 1 1, so the 1 swiped right makes a line of three.
		Commands.Run("swipe 1 0 right");
		Host.Frames(120);
		// A cascade of the cubes born after it may gather more; the banner shows the target met.
		Assert.True(StageManager.GetInstance().GetGatheredNum(1) >= 3);
		Assert.Contains("Fruit1Gather 3/3", Scene.Show());
	}

	[Fact]
	public void MatchBesideAFlowerAndAnEnemyHitsThemOnce() {
		Play(8);
		GameCube flower = Cube(7, 6), enemy = Cube(5, 5);
		Assert.Equal(46, flower.GetCubeType());
		Assert.Equal(14, enemy.GetCubeType());
		// Swiping (5,6) up makes 1 1 1 in row 6, under the flower and above the enemy.
		int[][] cells = { new[]{6, 5, 1}, new[]{6, 6, 2}, new[]{6, 7, 1}, new[]{5, 6, 1}, new[]{6, 4, 3}, new[]{5, 7, 3}, new[]{4, 6, 4} };
		foreach(int[] c in cells) {
			Cube(c[0], c[1]).SetCubeType(c[2], false);
		}
		Commands.Run("swipe 5 6 up");
		Host.Frames(60);
		Assert.Equal(47, flower.GetCubeType());
		Assert.Equal(15, enemy.GetCubeType());
	}

	// The sprites on the cube itself: its number and the jewels flying into it.
	static string[] Sprites(GameCube cube) {
		return Enumerable.Range(0, cube.transform.childCount).Select(i => cube.transform.GetChild(i).GetComponent(typeof(UISprite)) as UISprite)
			.Where(s => s != null).Select(s => s.spriteName).ToArray();
	}

	[Fact]
	public void JewelsFlyingTogetherIntoACaseOrABlackHoleEachCount() {
		Play(9);
		GameCube box = Host.Objects().Select(go => go.GetComponent(typeof(GameCube)) as GameCube).First(c => c != null && c.IsCase());
		box.CaseJewelMoveInStart(0, -100);
		box.CaseJewelMoveInStart(100, 0);
		Host.Frames(30);
		Assert.Contains("+1", Sprites(box));
		Assert.DoesNotContain(Sprites(box), s => s.EndsWith("Gather"));

		Play(10);
		GameCube hole = Host.Objects().Select(go => go.GetComponent(typeof(GameCube)) as GameCube).First(c => c != null && c.BlackHoleSize >= 2);
		int size = hole.BlackHoleSize;
		hole.BlackHoleJewelMoveInStart(0, -100, 1);
		hole.BlackHoleJewelMoveInStart(100, 0, 2);
		Host.Frames(30);
		Assert.Equal(size - 2, hole.BlackHoleSize);
		Assert.DoesNotContain(Sprites(hole), s => s.EndsWith("Gather"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TrappedFruitTakesCreditsFromItsTypeAndFromPowers() {
		Play(7);
		GameCube trapped = Cube(5, 1), other = Cube(5, 6);
		Assert.True(trapped.Trapped && other.Trapped);
		GameCube same = Enumerable.Range(0, 8).Select(y => Cube(0, y)).First(c => c != null);
		same.SetCubeType(trapped.GetCubeType(), false);
		TestScene.Play("tap Prop1-Button");
		TapCube(0, same.GetCOY());
		// The credit goes to a trapped fruit of that type (either, when both are).
		int credits = 0;
		for(int i = 0; i < 120 && credits == 0; i++) {
			Host.Frame();
			credits = trapped.TrappedCredit + (other.GetCubeType() == trapped.GetCubeType() ? other.TrappedCredit : 0);
		}
		Assert.Equal(1, credits);

		// Credits from fruits of its type may still arrive; the bomb's hit is the one step of 5 or more.
		// Trapped fruits fall like others: the bomb goes where it is now.
		Settle();
		// Fruits of its type may have brought it near its rescue, which would end the trap before the hit's 1.
		trapped.TargetTrappedCredit = trapped.TrappedCredit + 10;
		TestScene.Play("tap Prop3-Button");
		TapCube(trapped.GetCOX(), trapped.GetCOY());
		int step = 0;
		for(int i = 0; i < 120 && step < 5; i++) {
			int credit = trapped.TrappedCredit;
			Host.Frame();
			step = trapped.TrappedCredit - credit;
		}
		// 5 for the power hit, 1 for the hit itself.
		Assert.Equal(5 + 1, step);
	}

	[Fact]
	public void PaidPurchasesAreGrantedOnce() {
		TestScene.Start();
		TestScene.Play("tap Shop-Button");
		UserManager user = UserManager.GetInstance();
		int coins = user.Corns;
		GoogleIABStandIn.PayNextPurchase();
		TestScene.Play("tap Buy2000C-Button", "frames 10");
		Assert.Equal(coins + 2000, user.Corns);
		GoogleIABStandIn.PayNextPurchase();
		TestScene.Play("tap BuyREMOVEAD-Button", "frames 10");
		Assert.True(user.AdDisabled);
		Assert.Equal(coins + 2000, user.Corns);
		GoogleIABStandIn.PayNextPurchase();
		TestScene.Play("tap BuyFULL-Button", "frames 10");
		Assert.Equal(coins + 2000 + 99999, user.Corns);
		Assert.False(IAPConnection.GetInstance().Purchasing);
		Assert.Equal(2, UmengStandIn.Events.Count(e => e.Name.StartsWith("Bonus")));

		// Time is bought on a time stage: short of coins, the restart opens the shop.
		Play(2);
		UserManager.GetInstance().UseCorns(UserManager.GetInstance().Corns);
		TestScene.Play("tap Pause-Button", "tap PauseRestart-Button");
		int before = Seconds(GameClock.GetInstance().timeLabel.text);
		GoogleIABStandIn.PayNextPurchase();
		TestScene.Play("tap Buy2MIN-Button", "frames 10");
		Assert.InRange(Seconds(GameClock.GetInstance().timeLabel.text) - before, 115, 120);
	}
}
