/*
 * Builds the game screen's objects, components and prefabs, stores them in the fields of the
 * engine, banner, view, clock and cube prefab, and later reads the same objects back to write the
 * game's state as text. BuildGame must run before ShowGame, because ShowGame reaches every label
 * and panel only through the fields and singletons set up here. CubePrefab is shared static state,
 * so other parts of Scene can add more prefabs to the same cube component. TargetIcon and
 * EffectPrefab are small builders that BuildGame repeats for the three target slots and the many
 * effect prefabs.
 */
using System.Text;
using UnityEngine;

public static partial class Scene {
	/// <summary>
	/// BuildPowers reads the GameCube on this object, so BuildGame has to have run before it.
	/// </summary>
	public static GameObject CubePrefab;

	// The game screen: the engine on Scene.Engine, the board and power panels, the top banner with its
	// counters and target icons, the clock, the tutorial hint, the result window, and the cube and
	// bonus bullet prefabs.
	static partial void BuildGame() {
		// Engine must already have a child named Anchor, or the .gameObject access fails.
		// BuildPowers and BuildWindows look it up the same way.
		GameObject anchor = Engine.transform.FindChild("Anchor").gameObject;
		GameEngine engine = Add<GameEngine>(Engine);

		GameObject board = Obj("Board", anchor);
		board.transform.localPosition = new Vector3(40, 100, 0);
		// ShowGame searches this panel for GameCube children, so only cubes placed under it appear
		// on the printed board.
		engine._gamePanel = Obj("GamePanel", board);
		Add<UIPanel>(engine._gamePanel);
		engine._powerPanel = Obj("PowerPanel", board);

		GameObject top = Obj("GameTopBannerView", anchor);
		top.transform.localPosition = new Vector3(0, 860, 0);
		GameTopBannerView banner = Add<GameTopBannerView>(top);
		banner.stageLabel = Label(top, "Stage-Label", "");
		banner.movesLabel = Label(top, "Moves-Label", "");
		banner.movesLabel.transform.localPosition = new Vector3(80, 0, 0);
		// The moves target is the moves label's own object, not a separate one.
		banner.targetMovesObj = banner.movesLabel.gameObject;
		banner.coinsBulletTargetObj = Sprite(top, "Coins-Icon", "coin").gameObject;
		banner.coinsBulletTargetObj.transform.localPosition = new Vector3(560, 0, 0);
		// Slots 1 to 3 put their icons at x 310, 400 and 490 (see TargetIcon), each with its count
		// label below.
		banner._gatherFruit1 = TargetIcon(top, 1, out banner.gatherLabel1);
		banner._gatherFruit2 = TargetIcon(top, 2, out banner.gatherLabel2);
		banner._gatherFruit3 = TargetIcon(top, 3, out banner.gatherLabel3);
		banner._diamondSprite = Sprite(top, "Diamond-Icon", "CubeDiamondGather");
		// The diamond and flower icons take slot 1's exact place, x 310 and y -60, so they share
		// that spot with the first target icon.
		banner._diamondSprite.transform.localPosition = banner._gatherFruit1.transform.localPosition;
		banner._flowerSprite = Sprite(top, "Flower-Icon", "cubeFlower3");
		banner._flowerSprite.transform.localPosition = banner._gatherFruit1.transform.localPosition;
		banner.rescueLabel = Label(top, "Rescue-Label", "");
		banner.rescueLabel.transform.localPosition = new Vector3(480, -60, 0);

		GameView view = Add<GameView>(Obj("GameView", anchor));
		// The score label belongs to GameView but is parented to the top banner. This places it at
		// x 160, between the moves label at 80 and the coin icon at 560.
		view.scoreLabel = Label(top, "Score-Label", "0");
		view.scoreLabel.transform.localPosition = new Vector3(160, 0, 0);
		GameClock clock = Add<GameClock>(Obj("GameClock", top));
		// ShowGame prints the time only while this label is active.
		clock.timeLabel = Label(clock.gameObject, "Time-Label", "");

		GameObject hint = Obj("GameHint", anchor);
		Add<GameHint>(hint);
		Sprite(hint, "Hint-Finger", "hintFinger");
		hint.SetActive(false);

		GameObject result = Obj("GameResult-Window", anchor);
		result.transform.localPosition = new Vector3(320, 480, -20);
		Sprite(result, "Result-Back", "windowBack");
		// ShowGame checks whether this window is active before it prints a result line.
		view.resultWindow = result;
		view.resultTitleLabel = Label(result, "Result-Title-Label", "");
		view.resultStageLabel = Label(result, "Result-Stage-Label", "");
		view.resultScoreLabel = Label(result, "Result-Score-Label", "");
		Add<GameResultOKButton>(Sprite(result, "ResultOK-Button", "okButton").gameObject);
		result.SetActive(false);

		// The cube: its sprite child "Background" and the button whose sprites follow its type.
		CubePrefab = Prefab("Cube");
		// The button's target is this child, so the image button changes the Background sprite. No
		// sprite is added to the cube's root here.
		UISprite background = Sprite(CubePrefab, "Background", "");
		UIImageButton button = Add<UIImageButton>(CubePrefab);
		button.target = background;
		GameCube cube = Add<GameCube>(CubePrefab);
		cube.DestroyEffectRed = EffectPrefab("DestroyEffectRed");
		cube.DestroyEffectBlue = EffectPrefab("DestroyEffectBlue");
		cube.DestroyEffectYellow = EffectPrefab("DestroyEffectYellow");
		cube.DestroyEffectGreen = EffectPrefab("DestroyEffectGreen");
		cube.DestroyEffectOri = EffectPrefab("DestroyEffectOri");
		cube.DestroyEffectPurple = EffectPrefab("DestroyEffectPurple");
		cube.SelecteEffect = EffectPrefab("SelecteEffect");
		cube.DestroyingEffectPrefab = EffectPrefab("DestroyingEffect");
		// FruitScore is built as a label, because EffectPrefab can only add a UISprite.
		cube.FruitScorePrefab = Add<UILabel>(Prefab("FruitScore")).gameObject;
		cube.hintDotPrefab = EffectPrefab("hintDot");
		cube.cubeLinePrefab = EffectPrefab("cubeLine");
		cube.coinsLightPrefab = EffectPrefab("coinsLight");
		// BuildPowers builds its own coin bullet only while cube.coinsBulletPrefab is still null,
		// so the one built here is kept.
		GameObject coins = Prefab("coinsBullet");
		Add<UISprite>(coins).spriteName = "coin";
		Add<CoinsBulletScript>(coins);
		cube.coinsBulletPrefab = coins;
		// The engine and the cube prefab share the same prefab object.
		engine.cubePrefab = CubePrefab;

		GameObject bullet = Prefab("splashTimeBullet");
		Add<UISprite>(bullet).spriteName = "splashTimeBullet";
		Add<SplashTimeBulletScript>(bullet);
		engine.splashTimeBulletPrefab = bullet;
	}

	/// <summary>
	/// Slot n gets its icon at x = 220 + 90n, y -60, and its count label 40 lower at y -100. For
	/// slot 2 that is x 400. The label is returned through count so the caller can store it in a
	/// gatherLabel field.
	/// </summary>
	static UISprite TargetIcon(GameObject top, int slot, out UILabel count) {
		UISprite icon = Sprite(top, "Target" + slot + "-Icon", "");
		icon.transform.localPosition = new Vector3(220 + slot * 90, -60, 0);
		count = Label(top, "Target" + slot + "-Label", "");
		count.transform.localPosition = new Vector3(220 + slot * 90, -100, 0);
		return icon;
	}

	/// <summary>
	/// The prefab's name is also its sprite name, so each effect needs a sprite with exactly that
	/// name.
	/// </summary>
	static GameObject EffectPrefab(string name) {
		GameObject prefab = Prefab(name);
		Add<UISprite>(prefab).spriteName = name;
		return prefab;
	}

	// The game: stage, score, moves or time, targets, and the board from its top row down, each cell the
	// cube's type (c chained, i iced, t trapped, * power), # a wall, _ a cell without fruit, . empty.
	static partial void ShowGame(StringBuilder sb) {
		// Reads everything through the singletons and the fields BuildGame set. It writes one
		// header line, one line per row in view, and a result line only when the result window is
		// open.
		GameEngine engine = GameEngine.GetInstance();
		GameTopBannerView banner = GameTopBannerView.GetInstance();
		GameClock clock = GameClock.GetInstance();
		sb.Append(banner.stageLabel.text + "  score " + GameView.GetInstance().Score);
		// Moves and time are printed only while their labels are active, so a hidden counter is
		// left out of the header.
		if(banner.movesLabel.gameObject.activeSelf) {
			sb.Append("  moves " + banner.movesLabel.text);
		}
		if(clock.timeLabel.gameObject.activeSelf) {
			sb.Append("  time " + clock.timeLabel.text);
		}
		sb.Append("  targets:");
		// Icons and counts are paired by index. A slot is printed as its icon's sprite name and
		// its count text, and only while the count label is active.
		UISprite[] icons = { banner._gatherFruit1, banner._gatherFruit2, banner._gatherFruit3 };
		UILabel[] counts = { banner.gatherLabel1, banner.gatherLabel2, banner.gatherLabel3 };
		for(int i = 0; i < 3; i++) {
			if(counts[i].gameObject.activeSelf) {
				sb.Append(" " + icons[i].spriteName + " " + counts[i].text);
			}
		}
		if(banner.rescueLabel.gameObject.activeSelf) {
			sb.Append(" rescue " + banner.rescueLabel.text);
		}
		sb.AppendLine();

		// cells is indexed by row and then column. A cell left null has no cube at that place.
		int rows = engine.row;
		string[,] cells = new string[rows, engine.colum];
		foreach(GameCube cube in engine._gamePanel.GetComponentsInChildren<GameCube>()) {
			// GetCOX serves as the row and GetCOY as the column. A cube outside 0 to row-1 or 0 to
			// colum-1 is skipped, so indexing cells cannot throw.
			int x = cube.GetCOX(), y = cube.GetCOY();
			if(x < 0 || x >= rows || y < 0 || y >= engine.colum) {
				continue;
			}
			// Only one mark is kept, checked in the order chained, iced, trapped, power. A cube
			// that is both chained and trapped shows only c.
			string mark = cube.IsChained() ? "c" : cube.IsSpreadIce() ? "i" : cube.Trapped ? "t" : cube.IsPowerCube() ? "*" : "";
			// For example, an iced cube whose type prints as 3 becomes "3i", which PadLeft later
			// turns into "  3i".
			cells[x, y] = cube.GetCubeType() + mark;
		}
		StageManager stages = StageManager.GetInstance();
		// Rows print from the top (row - 1) down to CurrentWindowStartRow. With 9 rows and a start
		// row of 0, the lines run from row 8 to row 0.
		for(int x = rows - 1; x >= engine.CurrentWindowStartRow; x--) {
			sb.Append("row " + x + ":");
			for(int y = 0; y < engine.colum; y++) {
				string cell = cells[x, y];
				if(cell == null) {
					// With no cube in the cell, the stage layout decides: wall wins over blank
					// without fruit, and anything else prints as a dot.
					cell = stages.BackgroundBlockWall(x, y) ? "#" : stages.BackgroundBlockBlankNoFruit(x, y) ? "_" : ".";
				}
				// PadLeft(4) right-aligns each cell in four characters. A longer entry is not cut,
				// so its row's later columns shift.
				sb.Append(cell.PadLeft(4));
			}
			sb.AppendLine();
		}
		GameView view = GameView.GetInstance();
		if(view.resultWindow.activeSelf) {
			sb.AppendLine("result: " + view.resultTitleLabel.text + "  " + view.resultStageLabel.text + "  " + view.resultScoreLabel.text + "  [ResultOK-Button]");
		}
	}
}
