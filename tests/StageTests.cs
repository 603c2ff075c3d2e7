/*
 * Loads numbered stages through StageManager.ReInitStageData and checks per-cell background
 * queries, stage mode, move and time limits, and gather targets. It then reaches victory by adding
 * gathered fruits or rescues. Cells are addressed (row, column), and the top row's index is
 * GetToppestRow. Also covers saving scores, how HighestStage lays out the map, and the tap flow
 * from a map node into the game view.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests {
	[Fact]
	public void StageWithChainsIceAndMudAnswersPerCell() {
		TestScene.Start();
		StageManager sm = StageManager.GetInstance();
		sm.ReInitStageData(3);
		Assert.Equal(8, sm.GetToppestRow());
		Assert.Equal(25, sm.StageMoves);
		// Rows are listed top first: row 8 is the first line of the grid.
		Assert.True(sm.BackgroundBlockChain(8, 2));
		Assert.True(sm.BackgroundBlockDChain(7, 1));
		Assert.True(sm.BackgroundBlockTChain(6, 2));
		Assert.True(sm.BackgroundSpreadIce(5, 0));
		Assert.True(sm.BackgroundBlockGold(5, 2));
		Assert.True(sm.BackgroundSpreadIce(4, 0) && sm.BackgroundBlockGold(4, 0));
		Assert.True(sm.BackgroundBlankNoFruitMud(3, 0) && sm.BackgroundBlankNoFruitMud1(3, 2));
		Assert.True(sm.BackgroundBlankNoFruitMud2(3, 5) && sm.BackgroundBlankNoFruitMud3(3, 7));
		// Coordinates off the grid, a row above the top or a negative column, answer false instead
		// of throwing.
		Assert.False(sm.BackgroundBlockWall(0, 0) || sm.BackgroundBlockChain(9, 2) || sm.BackgroundBlockChain(8, -1));

		// Broken ice keeps a gold background; a broken double chain leaves a single one.
		sm.SetBackgroundBlank(4, 0);
		Assert.False(sm.BackgroundSpreadIce(4, 0));
		Assert.True(sm.BackgroundBlockGold(4, 0));
		sm.SetBackgroundChain1(7, 1);
		// SetBackgroundChain1 on a double-chained cell leaves it reporting a single chain.
		Assert.True(sm.BackgroundBlockChain(7, 1));

		// Targets: 12 of fruit 1 and 12 of fruit 2.
		Assert.Equal(1, sm.GetGatherType(1));
		Assert.Equal(12, sm.GetGatherTarget(2));
		for(int i = 0; i < 12; i++) {
			// Type 5 is not a target, so its adds do not count toward anything.
			sm.AddGatherType(1);
			sm.AddGatherType(5);
		}
		Assert.Equal(12, sm.GetGatheredNum(1));
		// Only the first of the two targets is met.
		Assert.False(sm.CheckVictory());
		for(int i = 0; i < 12; i++) {
			sm.AddGatherType(2);
		}
		Assert.True(sm.CheckVictory());

		// A restart loads the stage afresh.
		sm.ReInitStageData(3);
		Assert.True(sm.BackgroundBlockDChain(7, 1) && sm.BackgroundSpreadIce(4, 0));
		// The gathered counts are reset along with the grid.
		Assert.Equal(0, sm.GetGatheredNum(1));
	}

	[Fact]
	public void ModesTargetsAndDefault() {
		TestScene.Start();
		StageManager sm = StageManager.GetInstance();
		sm.ReInitStageData(2);
		// Stage 2 is limited by StageTime instead of moves.
		Assert.Equal(90, sm.StageTime);
		Assert.True(sm.BackgroundBlockWall(8, 0) && sm.BackgroundBlockBlankNoFruit(4, 3));
		sm.ReInitStageData(4);
		Assert.Equal(4, sm.StageMode);
		// Stage 4's first gather entry is 100, not a fruit type.
		Assert.Equal(100, sm.GetGatherType(1));
		sm.ReInitStageData(5);
		// Mode 12 gathers pigs and reports no egg gathering.
		Assert.True(sm.StageMode == 12 && sm.IsGatherPig() && !sm.IsGatherEgg());
		sm.ReInitStageData(6);
		Assert.True(sm.StageMode == StageManager.MODE_EGG && sm.IsGatherEgg());
		Assert.True(sm.BackgroundChainKey(7, 2) && sm.BackgroundChainLock(3, 1));

		sm.ReInitStageData(7);
		Assert.True(sm.BackgroundBlockBlankTrappedFruit(5, 1) && sm.BackgroundBlockTrappedInMudFruit(5, 6));
		Assert.True(sm.BackgroundBlankFruitBug(7, 2) && sm.BackgroundBlankFruitBugMud3(3, 7));
		// Each stage 7 rescue target is met by RescueNum, so adding two rescues turns the check to
		// victory.
		Assert.Equal(15, sm.GetRescueCredit(2));
		Assert.False(sm.CheckVictory());
		sm.RescueNum += 2;
		Assert.True(sm.CheckVictory());

		sm.ReInitStageData(10);
		// Stage 10 is taller than the default: its top row is 11, not 8.
		Assert.Equal(11, sm.GetToppestRow());
		Assert.True(sm.BackgroundBlackHole1(3, 1) && sm.BackgroundBlackHole9(6, 5) && sm.BackgroundWhiteMine1(4, 0));
		Assert.Equal(4, StageData.GetInstance().GetStageMineNum());
		Assert.Equal(5, StageData.GetInstance().GetCubeTypeCount());

		// A stage without an entry: 9 rows of plain cells, moves, three fruits to gather.
		sm.ReInitStageData(57);
		Assert.Equal(8, sm.GetToppestRow());
		Assert.Equal(25, sm.StageMoves);
		// The default targets include fruit type 4 as the third.
		Assert.Equal(4, sm.GetGatherType(3));
		Assert.False(sm.BackgroundBlockWall(4, 4));
	}

	[Fact]
	public void SaveStageScoreKeepsTheBestAndRaisesHighestStage() {
		TestScene.Start();
		StageManager.SaveStageScore(3, 5000);
		// A lower score never overwrites the best one.
		StageManager.SaveStageScore(3, 1000);
		StageManager.SaveStageScore(2, 9000);
		Assert.Equal(5000, StageManager.StageScore(3));
		Assert.Equal(9000, StageManager.StageScore(2));
		// Saving stage 2 after stage 3 does not lower HighestStage.
		Assert.Equal(3, StageManager.HighestStage);
		// A stage never played reads 0.
		Assert.Equal(0, StageManager.StageScore(4));
	}

	[Fact]
	public void MapCloudsAndCentreFollowHighestStage() {
		TestScene.Start();
		string map = Scene.Show();
		Assert.Contains("centred on Stage1 ", map);
		Assert.Contains("clouds 20/20", map);
		Assert.Contains("Stage1 open  Stage2 locked", map);

		StageManager.SaveStageScore(30, 20000);
		// Building the scene again lays out the map from the saved progress.
		Scene.Build();
		map = Scene.Show();
		// The map centres on the stage after the highest one cleared, and the clouds drop from 20
		// to 16 as stages open.
		Assert.Contains("centred on Stage31 ", map);
		Assert.Contains("clouds 16/20", map);
		// A score of 20000 on stage 30 earns 2 stars.
		Assert.Contains("Stage30 cleared 2*  Stage31 open  Stage32 locked", map);
	}

	[Fact]
	public void TappingAnOpenNodeAndPlayStartsTheStage() {
		TestScene.Start();
		TestScene.Play("tap Stage1");
		Assert.True(MainView.GetInstance().IsStageViewShow());
		Assert.Contains("description: Stage 1  Collect  Moves: 20  targets: Fruit1Gather x3 Fruit2Gather x3", Scene.Show());

		TestScene.Play("tap Play-Button");
		// View 2 is the game view, and UserManager records the chosen stage.
		Assert.Equal(2, UIManager.GetInstance().CurrentView());
		Assert.Equal(1, UserManager.GetInstance().Stage);
		Assert.False(Scene.Map.activeSelf);
		// Twenty frames are given for the game cubes to appear.
		Host.Frames(20);
		Assert.Contains(Host.Objects(), go => go != null && go.activeInHierarchy && go.GetComponent(typeof(GameCube)) != null);
		Assert.Contains("view: game", Scene.Show());
	}

	[Fact]
	public void LockedNodeStaysShutAndBlankTapClosesTheDescription() {
		TestScene.Start();
		TestScene.Play("tap Stage5");
		// Stage 5 is locked on a fresh save, so no description opens.
		Assert.False(MainView.GetInstance().IsStageViewShow());
		TestScene.Play("tap Stage1", "tap StageDesc-Blank");
		Assert.False(MainView.GetInstance().IsStageViewShow());
		// The map view stays current, as view 1.
		Assert.Equal(1, UIManager.GetInstance().CurrentView());
	}
}
