using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameTests {
	// Stage 1 from the map, its board built and scrolled into place.
	static void StartStage1() {
		TestScene.Start();
		TestScene.Play("tap Stage1", "tap Play-Button");
		Host.Frames(90);
	}

	static GameCube Cube(int x, int y) {
		GameCube found = null;
		foreach(GameObject go in Host.Objects()) {
			GameCube c = go != null && go.activeInHierarchy ? go.GetComponent(typeof(GameCube)) as GameCube : null;
			if(c != null && c.GetCOX() == x && c.GetCOY() == y && !c.IsDestroying()) {
				found = c;
			}
		}
		return found;
	}

	static int[,] Types() {
		int[,] t = new int[9, 8];
		for(int x = 0; x < 9; x++) {
			for(int y = 0; y < 8; y++) {
				GameCube c = Cube(x, y);
				t[x, y] = c == null ? 0 : c.GetCubeType();
			}
		}
		return t;
	}

	static void Arrange(int[,] types) {
		for(int x = 0; x < 9; x++) {
			for(int y = 0; y < 8; y++) {
				Cube(x, y).SetCubeType(types[x, y], false);
			}
		}
	}

	static int Score() {
		return GameView.GetInstance().Score;
	}

	static int Moves() {
		return StageManager.GetInstance().StageMoves;
	}

	static bool Line(int[,] t, int x, int y) {
		int v = t[x, y], h = 1, w = 1;
		for(int j = y - 1; j >= 0 && t[x, j] == v; j--) h++;
		for(int j = y + 1; j < 8 && t[x, j] == v; j++) h++;
		for(int i = x - 1; i >= 0 && t[i, y] == v; i--) w++;
		for(int i = x + 1; i < 9 && t[i, y] == v; i++) w++;
		return h >= 3 || w >= 3;
	}

	static bool HasSwap(int[,] t) {
		for(int x = 0; x < 9; x++) {
			for(int y = 0; y < 8; y++) {
				for(int d = 0; d < 2; d++) {
					int nx = x + d, ny = y + 1 - d;
					if(nx >= 9 || ny >= 8) continue;
					int a = t[x, y];
					t[x, y] = t[nx, ny];
					t[nx, ny] = a;
					bool line = Line(t, x, y) || Line(t, nx, ny);
					t[nx, ny] = t[x, y];
					t[x, y] = a;
					if(line) return true;
				}
			}
		}
		return false;
	}

	// A board where no swap makes a line: rows of 1 2 3 4 shifted by two every other row.
	static int[,] NoMoveBoard() {
		int[,] t = new int[9, 8];
		for(int x = 0; x < 9; x++) {
			for(int y = 0; y < 8; y++) {
				t[x, y] = (y + 2 * (x % 2)) % 4 + 1;
			}
		}
		return t;
	}

	[Fact]
	public void SwipeThatMatchesClearsScoresRefillsAndUsesAMove() {
		StartStage1();
		string before = Scene.Show();
		Assert.Contains("Stage 1  score 0  moves 20", before);
		Assert.Contains("row 2:   1   5   3   4   5   4   4   3", before);

		// The 4 swapped right lines up with the two 4s beside it.
		GameCube[] four = { Cube(2, 3), Cube(2, 5), Cube(2, 6) };
		TestScene.Play("swipe 2 3 right");
		Host.Frames(120);

		string after = Scene.Show();
		Assert.Contains("moves 19", after);
		Assert.True(Score() >= 600, "score " + Score());
		foreach(GameCube c in four) {
			Assert.True(c == null, "a matched cube is still there");
		}
		Assert.DoesNotContain("row 2:   1   5   3   5   4   4   4   3", after);
		foreach(int v in Types()) {
			Assert.InRange(v, 1, 5);
		}
		Assert.Equal(72, GameEngine.GetInstance()._gamePanel.GetComponentsInChildren<GameCube>().Length);
	}

	[Fact]
	public void SwipeThatMatchesNothingSwapsBackAndCostsNothing() {
		StartStage1();
		int[,] before = Types();

		TestScene.Play("swipe 0 0 up");
		Host.Frames(90);

		Assert.Equal(before, Types());
		Assert.Equal(0, Score());
		Assert.Equal(20, Moves());
	}

	// A board whose swipe of (2,3) right clears again as cubes fall.
	static readonly int[,] FallingIntoLines = {
		{5, 4, 3, 2, 5, 3, 2, 4},
		{4, 3, 4, 5, 2, 5, 5, 1},
		{1, 3, 3, 2, 5, 5, 4, 4},
		{4, 4, 1, 5, 3, 4, 1, 5},
		{3, 2, 4, 1, 4, 5, 1, 3},
		{1, 4, 2, 3, 1, 5, 2, 4},
		{5, 3, 3, 4, 5, 2, 4, 1},
		{1, 2, 4, 4, 1, 5, 3, 2},
		{5, 5, 1, 2, 4, 2, 4, 1}
	};

	[Fact]
	public void CubesFallingIntoALineClearAgainForMoreScore() {
		StartStage1();
		Arrange(FallingIntoLines);

		// The 5 swapped in makes a column of three; what falls then lines up 3 3 3 and 4 4 4.
		TestScene.Play("swipe 2 3 right");
		Host.Frames(30);
		Assert.Equal(600, Score());
		Host.Frames(55);

		// 3 cubes at 200, then 6 at twice that.
		Assert.True(Score() >= 600 + 6 * 400, "score " + Score());
		Assert.Equal(19, Moves());
	}

	// Stage 12 gathers 15 of each fruit: the cascades can't win it.
	static void StartStage12() {
		TestScene.Start();
		StageManager.SaveStageScore(11, 1);
		TestScene.Play("tap Stage12", "tap Play-Button");
		Host.Frames(200);
		Arrange(FallingIntoLines);
	}

	[Fact]
	public void AHammerAfterACascadeScoresFromTimesOne() {
		StartStage12();
		TestScene.Play("swipe 2 3 right");
		// The cascades go on while the score still rises.
		int score;
		do {
			score = Score();
			Host.Frames(100);
		} while(Score() != score);
		int y = 0;
		while(Cube(0, y).IsPowerCube()) {
			y++;
		}
		TestScene.Play("tap Prop1-Button", "tap 0 " + y);
		for(int i = 0; i < 60 && Score() == score; i++) {
			Host.Frame();
		}
		Assert.Equal(score + 200, Score());
	}

	[Fact]
	public void ABoardWithNoPossibleSwapIsReshuffled() {
		StartStage1();
		int[,] stuck = NoMoveBoard();
		Arrange(stuck);
		Assert.False(HasSwap(Types()));

		// The idle hint finds nothing to show after 4 s, so the cubes shrink, change and grow back.
		Commands.Run("wait 4.5");
		Host.Frames(60);

		int[,] t = Types();
		Assert.NotEqual(stuck, t);
		Assert.True(HasSwap(t));
		Assert.Equal(20, Moves());
	}

	// Frames pass until the stage's result shows: the end bonus and the cascades before it run a varying number of frames.
	static void UntilResult() {
		for(int i = 0; i < 20000 && !GameView.GetInstance().resultWindow.activeSelf; i++) {
			Host.Frame();
		}
	}

	[Fact]
	public void MeetingTheTargetsWinsTheStageAndSavesItsScore() {
		StartStage1();
		int[,] board = NoMoveBoard();
		// Row 0 reads 1 1 2 1 2 2: swapping the middle pair lines up three 1s and three 2s, the targets.
		int[] row0 = {1, 1, 2, 1, 2, 2, 3, 4};
		for(int y = 0; y < 8; y++) {
			board[0, y] = row0[y];
		}
		Arrange(board);

		TestScene.Play("swipe 0 2 right");
		UntilResult();

		string shown = Scene.Show();
		Assert.Contains("result: Stage clear!  Stage 1  Score " + Score(), shown);
		Assert.True(Score() > 1200, "score " + Score());
		Assert.Equal(Score(), StageManager.StageScore(1));
		Assert.Equal(1, StageManager.HighestStage);

		TestScene.Play("tap ResultOK-Button");
		Assert.Contains("view: map", Scene.Show());
		Assert.Contains("Stage1 cleared", Scene.Show());
	}

	[Fact]
	public void TheLastMoveWithoutTheTargetsLosesTheStage() {
		StartStage12();
		StageManager.GetInstance().StageMoves = 1;

		TestScene.Play("swipe 2 3 right");
		UntilResult();

		string shown = Scene.Show();
		Assert.Contains("moves 0", shown);
		Assert.Contains("result: Stage failed  Stage 12", shown);
		Assert.Equal(0, StageManager.StageScore(12));
		Assert.Equal(11, StageManager.HighestStage);

		TestScene.Play("tap ResultOK-Button");
		Assert.Contains("view: map", Scene.Show());
	}
}
