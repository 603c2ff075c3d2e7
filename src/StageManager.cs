/*
 * Holds the one loaded stage, which ReInitStageData fills from StageData; the first GetInstance
 * call loads stage 1. Callers read targets and cell codes through the getters. They record
 * progress with AddGatherType and RescueNum, test it with CheckVictory, and overwrite cells with
 * the SetBackground methods as features are cleared. Scores and the highest cleared stage are
 * static PlayerPrefs records and do not depend on the loaded stage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage being played: its mode, moves or time, targets and what has been gathered so far, and the
/// background of every cell (x = row from the bottom, y = column). The best score of each stage and the
/// highest stage cleared are kept in PlayerPrefs.
/// </summary>
public class StageManager {

	/// <summary>
	/// Mode codes are only compared for equality. ReInitStageData picks MODE_GATHER for any mode
	/// string other than the three it names.
	/// </summary>
	public const int MODE_GATHER = 3;
	public const int MODE_DIAMOND = 4;
	public const int MODE_PIG = 12;
	public const int MODE_EGG = 5;

	/// <summary>
	/// Every grid is this wide, and lines of the stage file shorter than this are padded with wall
	/// cells.
	/// </summary>
	public const int COLUMNS = 8;

	// Cell backgrounds; the legend of the stage file names them.
	private static readonly string[] CELL_NAMES = {
		"plain", "wall", "blank", "mud", "mud1", "mud2", "mud3", "flower", "enemy3", "enemy2", "enemy1",
		"key", "bug", "bugMud", "bugMud1", "bugMud2", "bugMud3", "trapped", "trappedInMud",
		"chain", "doubleChain", "tripleChain", "lock", "spreadIce",
		"caseRed", "caseWhite", "caseBlue", "casePurple", "caseGreen",
		"blackHole1", "blackHole2", "blackHole3", "blackHole4", "blackHole5", "blackHole6", "blackHole7", "blackHole8", "blackHole9",
		"whiteMine",
		"fruitMud", "fruitMud1", "fruitMud2", "fruitMud3"
	};
	/// <summary>
	/// Each code is the index of its name in CELL_NAMES, so the array and these values must change
	/// together. Related names are consecutive: mud is 3 and mud1 to mud3 are 4 to 6, which the
	/// checks below reach as CELL_MUD + 1 to + 3.
	/// </summary>
	private const int CELL_PLAIN = 0, CELL_WALL = 1, CELL_BLANK = 2, CELL_MUD = 3, CELL_FLOWER = 7, CELL_ENEMY3 = 8, CELL_ENEMY2 = 9,
		CELL_ENEMY1 = 10, CELL_KEY = 11, CELL_BUG = 12, CELL_BUG_MUD = 13, CELL_TRAPPED = 17, CELL_TRAPPED_MUD = 18,
		CELL_CHAIN = 19, CELL_DCHAIN = 20, CELL_TCHAIN = 21, CELL_LOCK = 22, CELL_SPREAD_ICE = 23,
		CELL_CASE_RED = 24, CELL_CASE_WHITE = 25, CELL_CASE_BLUE = 26, CELL_CASE_PURPLE = 27, CELL_CASE_GREEN = 28,
		CELL_BLACK_HOLE1 = 29, CELL_WHITE_MINE = 38, CELL_FRUIT_MUD = 39;

	private static StageManager _instance;

	private int _stage;
	private int _stageMode;
	private int _stageMoves;
	private int _stageTime;
	/// <summary>
	/// The rescue count starts at 0 in ReInitStageData and is otherwise changed only from outside,
	/// through RescueNum.
	/// </summary>
	private int _rescueNum;
	private int _rescueTarget;
	private int _caseTarget;
	/// <summary>
	/// Index 0 of these arrays is never used. Rescue credits sit in slots 1 and 2 and gather
	/// entries in slots 1 to 3, matching the slot numbers the getters take.
	/// </summary>
	private int[] _rescueCredit = new int[3];
	private int[] _gatherType = new int[4];
	private int[] _gatherTarget = new int[4];
	private int[] _gathered = new int[4];

	private int _rows;
	/// <summary>
	/// Cells are indexed [x, y], with x counted from the bottom row. Gold is a separate flag, so a
	/// cell can have gold and another background, and replacing the background keeps the flag.
	/// </summary>
	private int[,] _cells;
	private bool[,] _gold;

	public static StageManager GetInstance() {
		if(_instance == null) {
			_instance = new StageManager();
			// A new instance loads stage 1 at once, so the grid and targets are set before any
			// caller reads them.
			_instance.ReInitStageData(1);
		}
		return _instance;
	}

	#region Saved scores

	public static int HighestStage {
		get {
			// The default is 0 when nothing has been cleared, which leaves stage 1 (HighestStage +
			// 1) as the only unlocked stage.
			return PlayerPrefs.GetInt("HighestStage", 0);
		}
	}

	public static int StageScore(int stage) {
		return PlayerPrefs.GetInt("StageScore" + stage, 0);
	}

	/// <summary>
	/// A cleared stage: keeps the better score and raises the highest stage.
	/// </summary>
	public static void SaveStageScore(int stage, int score) {
		// Only a higher score replaces the stored one, and HighestStage only rises. For example,
		// with HighestStage 7, clearing stage 3 with a better score updates only StageScore3.
		if(score > StageScore(stage)) {
			PlayerPrefs.SetInt("StageScore" + stage, score);
		}
		if(stage > HighestStage) {
			PlayerPrefs.SetInt("HighestStage", stage);
		}
		PlayerPrefs.Save();
	}

	#endregion

	#region The current stage

	/// <summary>
	/// Loads the stage's entry (or the default) afresh: targets, moves, time and the cell grid.
	/// </summary>
	public void ReInitStageData(int stage) {
		StageData data = StageData.GetInstance();
		// StageData is given the stage before any of its values are read below.
		data.SelectStage(stage);
		_stage = stage;

		switch(data.GetString(stage, "mode")) {
		case "diamonds":
			_stageMode = MODE_DIAMOND;
			break;
		case "pigs":
			_stageMode = MODE_PIG;
			break;
		case "eggs":
			_stageMode = MODE_EGG;
			break;
		default:
			_stageMode = MODE_GATHER;
			break;
		}
		_stageTime = data.GetInt(stage, "time");
		// On a time stage the move count is forced to 0, so an entry with both time and moves is
		// treated only as a time stage.
		_stageMoves = _stageTime > 0 ? 0 : data.GetInt(stage, "moves");

		List<object> gather = data.GetList(stage, "gather");
		// Every slot is reset before it is filled, so nothing from the previously loaded stage
		// remains. For example, a list of two entries fills slots 1 and 2 and leaves slot 3 at
		// type 0 and target 0.
		for(int slot = 1; slot <= 3; slot++) {
			_gatherType[slot] = 0;
			_gatherTarget[slot] = 0;
			_gathered[slot] = 0;
			if(slot <= gather.Count) {
				// Each gather entry is itself a list read as [type, target], and Convert.ToInt32
				// converts both numbers.
				List<object> pair = gather[slot - 1] as List<object>;
				_gatherType[slot] = System.Convert.ToInt32(pair[0]);
				_gatherTarget[slot] = System.Convert.ToInt32(pair[1]);
			}
		}
		List<object> credits = data.GetList(stage, "rescueCredit");
		for(int i = 1; i <= 2; i++) {
			// Credits missing from the list become 0.
			_rescueCredit[i] = i <= credits.Count ? System.Convert.ToInt32(credits[i - 1]) : 0;
		}
		_rescueTarget = data.GetInt(stage, "rescue");
		_rescueNum = 0;
		_caseTarget = data.GetInt(stage, "caseTarget");

		// grid[0] is the first line of the stage file and becomes the top row. With 9 lines,
		// grid[0] fills x = 8 and grid[8] fills x = 0.
		string[] grid = data.GetGrid(stage);
		_rows = grid.Length;
		_cells = new int[_rows, COLUMNS];
		_gold = new bool[_rows, COLUMNS];
		for(int i = 0; i < _rows; i++) {
			int x = _rows - 1 - i;
			for(int y = 0; y < COLUMNS; y++) {
				// Each character is mapped through the stage's legend by CellName, and columns
				// past the end of a short line become wall.
				string name = y < grid[i].Length ? data.CellName(grid[i][y]) : "wall";
				// CELL_NAMES has no gold code, so both gold names set the gold flag and keep only
				// the background underneath.
				if(name == "gold") {
					_gold[x, y] = true;
					name = "plain";
				} else if(name == "spreadIceOnGold") {
					_gold[x, y] = true;
					name = "spreadIce";
				}
				_cells[x, y] = System.Array.IndexOf(CELL_NAMES, name);
				// A name not found in CELL_NAMES becomes plain instead of -1, which keeps -1 free
				// to mean off-grid in Cell.
				if(_cells[x, y] < 0) {
					_cells[x, y] = CELL_PLAIN;
				}
			}
		}
	}

	public int CurrentStage {
		get {
			return _stage;
		}
	}

	public int StageMode {
		get {
			return _stageMode;
		}
	}

	public int StageMoves {
		get {
			return _stageMoves;
		}
		// The move count can be set from outside, and the next ReInitStageData overwrites it.
		set {
			_stageMoves = value;
		}
	}

	// Seconds of a time stage; 0 on a moves stage.
	public int StageTime {
		get {
			return _stageTime;
		}
	}

	public int RescueNum {
		get {
			return _rescueNum;
		}
		set {
			_rescueNum = value;
		}
	}

	public int GetRescueTarget() {
		return _rescueTarget;
	}

	public int GetRescueCredit(int slot) {
		// Slots other than 1 and 2 give 0 instead of throwing. The gather getters below do the
		// same for slots outside 1 to 3.
		return slot == 1 || slot == 2 ? _rescueCredit[slot] : 0;
	}

	public int GetCaseTarget() {
		return _caseTarget;
	}

	public int GetGatherType(int slot) {
		return slot >= 1 && slot <= 3 ? _gatherType[slot] : 0;
	}

	public int GetGatherTarget(int slot) {
		return slot >= 1 && slot <= 3 ? _gatherTarget[slot] : 0;
	}

	public int GetGatheredNum(int slot) {
		return slot >= 1 && slot <= 3 ? _gathered[slot] : 0;
	}

	/// <summary>
	/// One item of this type reached its target (fruit, 33 egg, 48 flower, 52 pig, 60 full case, 100 diamond).
	/// </summary>
	public void AddGatherType(int type) {
		// Each call credits only the first slot that has a positive target and this type. If no
		// slot matches, the item is not counted. A count can rise past its target.
		for(int slot = 1; slot <= 3; slot++) {
			if(_gatherTarget[slot] > 0 && _gatherType[slot] == type) {
				_gathered[slot] ++;
				return;
			}
		}
	}

	public bool IsGatherEgg() {
		// Both checks look only at slot 2, so an egg or pig target in slot 1 or 3 gives false.
		return GetGatherTarget(2) > 0 && GetGatherType(2) == 33;
	}

	public bool IsGatherPig() {
		return GetGatherTarget(2) > 0 && GetGatherType(2) == 52;
	}

	public bool CheckVictory() {
		// Empty slots have target 0 and always pass, and a rescue target of 0 also passes, so a
		// stage with no targets is won at once. For example, 12 of 10 gathered in slot 1, empty
		// slots 2 and 3, and 2 of 3 rescued gives false.
		for(int slot = 1; slot <= 3; slot++) {
			if(_gathered[slot] < _gatherTarget[slot]) {
				return false;
			}
		}
		return _rescueNum >= _rescueTarget;
	}

	/// <summary>
	/// Because x counts from the bottom, the top row's index is the row count minus one.
	/// </summary>
	public int GetToppestRow() {
		return _rows - 1;
	}

	#endregion

	#region Cell backgrounds

	private int Cell(int x, int y) {
		// Off-grid positions give -1, which matches no cell code, so every Background check below
		// is false there and SetCell leaves them alone.
		if(x < 0 || x >= _rows || y < 0 || y >= COLUMNS) {
			return -1;
		}
		return _cells[x, y];
	}

	private void SetCell(int x, int y, int code) {
		if(Cell(x, y) >= 0) {
			_cells[x, y] = code;
		}
	}

	public bool BackgroundBlockWall(int x, int y) { return Cell(x, y) == CELL_WALL; }
	public bool BackgroundBlockBlankNoFruit(int x, int y) { return Cell(x, y) == CELL_BLANK; }
	public bool BackgroundBlankNoFruitMud(int x, int y) { return Cell(x, y) == CELL_MUD; }
	public bool BackgroundBlankNoFruitMud1(int x, int y) { return Cell(x, y) == CELL_MUD + 1; }
	public bool BackgroundBlankNoFruitMud2(int x, int y) { return Cell(x, y) == CELL_MUD + 2; }
	public bool BackgroundBlankNoFruitMud3(int x, int y) { return Cell(x, y) == CELL_MUD + 3; }
	public bool BackgroundFlower1(int x, int y) { return Cell(x, y) == CELL_FLOWER; }
	public bool BackgroundBlockEnemy3(int x, int y) { return Cell(x, y) == CELL_ENEMY3; }
	public bool BackgroundBlockEnemy2(int x, int y) { return Cell(x, y) == CELL_ENEMY2; }
	public bool BackgroundBlockEnemy1(int x, int y) { return Cell(x, y) == CELL_ENEMY1; }
	public bool BackgroundChainKey(int x, int y) { return Cell(x, y) == CELL_KEY; }
	public bool BackgroundBlankFruitBug(int x, int y) { return Cell(x, y) == CELL_BUG; }
	public bool BackgroundBlankFruitBugMud(int x, int y) { return Cell(x, y) == CELL_BUG_MUD; }
	public bool BackgroundBlankFruitBugMud1(int x, int y) { return Cell(x, y) == CELL_BUG_MUD + 1; }
	public bool BackgroundBlankFruitBugMud2(int x, int y) { return Cell(x, y) == CELL_BUG_MUD + 2; }
	public bool BackgroundBlankFruitBugMud3(int x, int y) { return Cell(x, y) == CELL_BUG_MUD + 3; }
	public bool BackgroundBlockBlankTrappedFruit(int x, int y) { return Cell(x, y) == CELL_TRAPPED; }
	public bool BackgroundBlockTrappedInMudFruit(int x, int y) { return Cell(x, y) == CELL_TRAPPED_MUD; }
	public bool BackgroundBlockChain(int x, int y) { return Cell(x, y) == CELL_CHAIN; }
	public bool BackgroundBlockDChain(int x, int y) { return Cell(x, y) == CELL_DCHAIN; }
	public bool BackgroundBlockTChain(int x, int y) { return Cell(x, y) == CELL_TCHAIN; }
	public bool BackgroundChainLock(int x, int y) { return Cell(x, y) == CELL_LOCK; }
	public bool BackgroundSpreadIce(int x, int y) { return Cell(x, y) == CELL_SPREAD_ICE; }
	public bool BackgroundCaseJewelRed(int x, int y) { return Cell(x, y) == CELL_CASE_RED; }
	public bool BackgroundCaseJewelWhite(int x, int y) { return Cell(x, y) == CELL_CASE_WHITE; }
	public bool BackgroundCaseJewelBlue(int x, int y) { return Cell(x, y) == CELL_CASE_BLUE; }
	public bool BackgroundCaseJewelPurple(int x, int y) { return Cell(x, y) == CELL_CASE_PURPLE; }
	public bool BackgroundCaseJewelGreen(int x, int y) { return Cell(x, y) == CELL_CASE_GREEN; }
	public bool BackgroundBlackHole1(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1; }
	public bool BackgroundBlackHole2(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 1; }
	public bool BackgroundBlackHole3(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 2; }
	public bool BackgroundBlackHole4(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 3; }
	public bool BackgroundBlackHole5(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 4; }
	public bool BackgroundBlackHole6(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 5; }
	public bool BackgroundBlackHole7(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 6; }
	public bool BackgroundBlackHole8(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 7; }
	public bool BackgroundBlackHole9(int x, int y) { return Cell(x, y) == CELL_BLACK_HOLE1 + 8; }
	public bool BackgroundWhiteMine1(int x, int y) { return Cell(x, y) == CELL_WHITE_MINE; }

	public bool BackgroundBlockGold(int x, int y) {
		// The range check runs first so that an off-grid index never reaches _gold.
		return Cell(x, y) >= 0 && _gold[x, y];
	}

	public void SetBackgroundGold(int x, int y) {
		if(Cell(x, y) >= 0) {
			_gold[x, y] = true;
		}
	}

	// The cell's feature was used up; a gold background stays. A bug placed on mud leaves mud under fruit.
	public void SetBackgroundBlank(int x, int y) { SetCell(x, y, CELL_PLAIN); }
	/// <summary>
	/// These setters write the fruitMud codes 39 to 42, not mud 3 to 6, so the
	/// BackgroundBlankNoFruitMud checks stay false for these cells.
	/// </summary>
	public void SetBackgroundMud(int x, int y) { SetCell(x, y, CELL_FRUIT_MUD); }
	public void SetBackgroundMud1(int x, int y) { SetCell(x, y, CELL_FRUIT_MUD + 1); }
	public void SetBackgroundMud2(int x, int y) { SetCell(x, y, CELL_FRUIT_MUD + 2); }
	public void SetBackgroundMud3(int x, int y) { SetCell(x, y, CELL_FRUIT_MUD + 3); }
	/// <summary>
	/// Writes code 19 whatever the cell held before; for example, a double chain (20) becomes 19.
	/// </summary>
	public void SetBackgroundChain1(int x, int y) { SetCell(x, y, CELL_CHAIN); }

	#endregion
}
