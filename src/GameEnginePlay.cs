using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class GameEngine : MonoBehaviour {

	// Extra rows of delay in the lose animation.
	public const int GAME_BACKGROUND_SPLASH_GAP = 5;
	private const float BULLET_Z_OFFSET = 0.1f;
	private const int COIN_SOUND_FRAME_GAP = 4;
	private const int GAME_CLEAR_FRAME_COUNTS = 150;

	// Cells per second a cube moves; swaps and slow moves take a part of it (GameCube.MoveSpeed).
	private const float CUBE_MOVE_SPEED = 1200f;

	private static GameEngine _instance;

	public static GameEngine GetInstance() {
		return _instance;
	}

	public GameObject cubePrefab;
	public GameObject splashTimeBulletPrefab;
	public GameObject _gamePanel;
	public GameObject _powerPanel;
	public GameCube _lastEggScript;

	public float tileWidth = 80;
	public float tileHeight = 80;
	public int row = 9;
	public int colum = 8;

	private bool _shaking;
	private int shakeFrameIndex;
	private float shakeAmt;
	private Vector3 _shakeOrigPosition;

	private Vector3 _orignalPosition;
	private bool destroyCubeCurrentFrameFlag;

	private bool _pendingCheckIfCanSwitch;
	private int _pendingCheckFrameIndex;
	private bool _checkTraningPending;
	private int _checkTraningPendingFrameIndex;
	private bool _pendingCheckFruitsMoveFlag;
	private int _pendingCheckFruitsFrameIndex;
	private bool _gameReinitFlaging;
	private int _gameReinitFrameIndex;
	private DateTime lastMatchTime;

	private bool _superPowerFlag;
	private int _superPowerFrameIndex;
	private int _superBombTargetCubeType;
	private int _superBombTargetPowerType;

	private ArrayList allCubes = new ArrayList();
	private GameObject[,] _cubeData;
	private int[,] _data;
	private int _currentWindowStartRow;
	private bool _viewWindowSlipping;
	private float viewWindowSpeed = 100f;
	private bool gameInitFinished;

	private bool _splashTime;
	private int _splashTimeIndex;
	private int scoreFactor = 1;

	private bool _timeBonus;
	private int _timeFrameIndex;
	private int _timeBonusFrameGap = 3;
	private int _timeBonusValue;
	private int _timeBonusStep = 5;
	private int timeLimit;
	private bool timeMode;

	private bool _gameClear;
	private int _gameClearIndex;
	private bool _pendingGameLose;
	private bool _pendingGameVictory;
	private int _pendingFrameCount;
	private bool _gamePause;
	private bool _gamePlaying;
	private bool _gamePendingV;
	private DateTime _gameStartTime;

	private int _gameInitFrameIndex;
	private int _gameInitIndexX;
	private int _gameInitIndexY;
	private int _nextDiamondPos;
	private int _currentDiamondNum;

	private GameObject _trappedFruit1;
	private GameObject _trappedFruit2;
	private int _trappedFruit1Type;
	private int _trappedFruit2Type;

	private Queue birthQueue = new Queue();
	private int birthQueueIndex;

	private int _state;
	private int _selectedJewels;
	private bool _inMatchCheck;
	// The swap in flight: the two cubes, and whether it is the swap back of a swap that matched nothing.
	private GameCube _swapCubeA;
	private GameCube _swapCubeB;
	private bool _swapBack;
	// A player's move is being resolved (its matches, falls and cascades).
	private bool _turnPending;
	// 0 playing, 1 end-of-stage bonus, 2 clear and time bonus: the steps of a victory.
	private int _victoryPhase;
	private DateTime _pauseStartTime;
	// Births still queued per column, cubes waiting to slide, and cells already picked by bonus bullets.
	private int[] _birthPending = new int[8];
	private ArrayList _slidingCubes = new ArrayList();
	private bool[,] _backgroundBlockFlags;

	private int[,] stage1 = new int[,] {
		{2, 2, 3, 2, 4, 3, 2, 1},
		{1, 4, 1, 1, 5, 4, 4, 1},
		{1, 5, 3, 4, 5, 4, 4, 3},
		{4, 3, 4, 2, 3, 3, 1, 4},
		{2, 5, 4, 2, 1, 1, 2, 2},
		{3, 4, 3, 5, 3, 1, 4, 1},
		{2, 1, 3, 2, 4, 3, 5, 2},
		{1, 4, 2, 5, 5, 4, 2, 5},
		{1, 5, 5, 2, 2, 3, 5, 1}
	};
	private int[,] stage11 = new int[,] {
		{5, 1, 4, 4, 5, 1, 2, 4},
		{4, 3, 2, 1, 5, 4, 3, 1},
		{2, 3, 1, 4, 2, 5, 3, 4},
		{4, 4, 2, 3, 3, 2, 4, 2},
		{4, 5, 4, 1, 5, 1, 2, 2},
		{2, 3, 5, 3, 2, 3, 5, 4},
		{4, 4, 1, 5, 3, 5, 2, 2},
		{4, 2, 1, 1, 4, 3, 5, 1},
		{5, 1, 2, 4, 5, 3, 5, 2}
	};
	private int[,] stage21 = new int[,] {
		{5, 4, 3, 3, 2, 5, 3, 1},
		{1, 2, 4, 4, 3, 5, 3, 4},
		{2, 5, 1, 2, 2, 3, 5, 1},
		{1, 3, 4, 1, 5, 4, 5, 2},
		{4, 5, 3, 1, 4, 3, 1, 3},
		{1, 4, 3, 5, 1, 4, 2, 1},
		{5, 2, 2, 5, 3, 1, 3, 1},
		{3, 2, 5, 2, 3, 3, 2, 3},
		{1, 5, 5, 3, 1, 1, 3, 1}
	};
	private int[,] stage61 = new int[,] {
		{4, 5, 2, 2, 1, 2, 3, 1},
		{4, 4, 1, 1, 5, 2, 4, 4},
		{3, 4, 1, 3, 5, 3, 3, 1},
		{5, 3, 2, 3, 3, 1, 3, 1},
		{2, 5, 2, 4, 3, 3, 5, 3},
		{2, 1, 5, 4, 2, 2, 3, 4},
		{5, 2, 4, 5, 3, 5, 2, 5},
		{2, 1, 2, 3, 3, 5, 2, 4},
		{2, 3, 4, 1, 4, 3, 3, 2}
	};
	private int[,] stage71 = new int[,] {
		{1, 4, 1, 4, 2, 1, 2, 1},
		{5, 2, 2, 1, 1, 2, 2, 5},
		{4, 5, 4, 2, 5, 1, 1, 4},
		{3, 2, 2, 3, 4, 3, 5, 2},
		{2, 2, 4, 5, 5, 1, 1, 2},
		{3, 4, 1, 1, 5, 4, 2, 4},
		{3, 2, 3, 2, 4, 1, 3, 3},
		{5, 4, 4, 3, 2, 1, 3, 2},
		{5, 5, 3, 1, 2, 2, 1, 5}
	};
	private int[,] stage101 = new int[,] {
		{4, 4, 1, 1, 3, 4, 3, 1},
		{5, 2, 5, 3, 3, 5, 3, 4},
		{5, 4, 2, 5, 1, 5, 4, 2},
		{4, 5, 2, 1, 4, 3, 5, 5},
		{5, 1, 4, 1, 3, 1, 2, 4},
		{1, 1, 4, 3, 2, 3, 4, 4},
		{4, 3, 3, 2, 4, 3, 2, 3},
		{1, 2, 5, 5, 2, 1, 2, 4},
		{2, 3, 1, 1, 5, 5, 3, 5}
	};
	private int[,] stage151 = new int[,] {
		{3, 4, 4, 3, 1, 3, 3, 1},
		{1, 4, 1, 1, 3, 1, 3, 1},
		{5, 1, 2, 3, 2, 2, 4, 5},
		{4, 2, 1, 1, 2, 3, 3, 1},
		{4, 1, 1, 3, 3, 4, 5, 5},
		{5, 3, 5, 1, 4, 3, 2, 3},
		{2, 1, 2, 4, 5, 4, 3, 2},
		{4, 4, 2, 5, 4, 5, 1, 5},
		{4, 1, 5, 5, 1, 5, 5, 3}
	};
	private int[,] stage201 = new int[,] {
		{3, 1, 5, 4, 3, 4, 1, 2},
		{2, 4, 2, 3, 4, 1, 1, 5},
		{4, 4, 1, 2, 1, 2, 2, 4},
		{2, 3, 4, 4, 1, 1, 5, 4},
		{1, 5, 4, 3, 5, 2, 2, 5},
		{5, 2, 3, 1, 3, 2, 4, 5},
		{4, 5, 1, 2, 1, 5, 4, 4},
		{2, 2, 1, 2, 1, 2, 5, 2},
		{3, 2, 5, 5, 4, 1, 5, 2}
	};
	private int[,] stage251 = new int[,] {
		{2, 1, 4, 1, 2, 3, 1, 5},
		{1, 4, 4, 5, 3, 2, 5, 3},
		{2, 5, 1, 1, 3, 1, 3, 3},
		{1, 1, 2, 1, 5, 5, 1, 1},
		{5, 5, 1, 3, 5, 2, 4, 1},
		{1, 4, 3, 5, 2, 3, 5, 4},
		{3, 5, 2, 1, 5, 4, 5, 4},
		{5, 3, 3, 2, 5, 2, 4, 5},
		{2, 2, 4, 2, 4, 2, 5, 3}
	};

	private void Awake() {
		_instance = this;
	}

	#region Stage life

	/// <summary>
	/// Builds the board of the stage StageManager holds: the grids are sized from its rows, the
	/// time or moves mode is read, and Update's state 1 places the cubes row by row.
	/// </summary>
	public void GameStart() {
		GameDestroy();
		row = StageManager.GetInstance().GetToppestRow() + 1;
		colum = 8;
		timeLimit = StageManager.GetInstance().StageTime;
		timeMode = timeLimit > 0;
		if(!timeMode) {
			// A moves stage never runs out of time.
			timeLimit = 360000;
		}
		_cubeData = new GameObject[Mathf.Max(row, 9) + 1, colum];
		_data = new int[Mathf.Max(row, 9) + 1, colum];
		_backgroundBlockFlags = new bool[Mathf.Max(row, 9) + 1, colum];
		_birthPending = new int[colum];
		_gameInitFrameIndex = 0;
		_gameInitIndexX = 0;
		_gameInitIndexY = 0;
		_currentWindowStartRow = 0;
		_nextDiamondPos = UnityEngine.Random.Range(0, colum);
		_currentDiamondNum = 0;
		scoreFactor = 1;
		GameView.GetInstance().ResetScore();
		SetViewWindowByY(0);
		_orignalPosition = _gamePanel.transform.localPosition;
		GameTopBannerView.GetInstance().UpdateMoves();
		GameTopBannerView.GetInstance().UpdateTargetObj();
		ToState(1);
	}

	/// <summary>
	/// Tears the board down: every cube and effect goes, and every phase of play stops.
	/// </summary>
	public void GameDestroy() {
		foreach(GameObject cube in allCubes) {
			if(cube != null) {
				Destroy(cube);
			}
		}
		allCubes.Clear();
		if(_gamePanel != null) {
			foreach(Transform child in _gamePanel.transform) {
				Destroy(child.gameObject);
			}
			if(_gamePanel.transform.parent != null) {
				foreach(Transform child in _gamePanel.transform.parent) {
					if(child.gameObject != _gamePanel && child.gameObject != _powerPanel) {
						Destroy(child.gameObject);
					}
				}
			}
			_gamePanel.transform.localPosition = new Vector3(_gamePanel.transform.localPosition.x, 0, _gamePanel.transform.localPosition.z);
		}
		if(_powerPanel != null) {
			foreach(Transform child in _powerPanel.transform) {
				Destroy(child.gameObject);
			}
		}
		_cubeData = null;
		_data = null;
		birthQueue.Clear();
		_slidingCubes.Clear();
		_shaking = false;
		_pendingCheckIfCanSwitch = false;
		_checkTraningPending = false;
		_pendingCheckFruitsMoveFlag = false;
		_gameReinitFlaging = false;
		_superPowerFlag = false;
		_viewWindowSlipping = false;
		gameInitFinished = false;
		_splashTime = false;
		_timeBonus = false;
		_timeBonusValue = 0;
		_gameClear = false;
		_pendingGameLose = false;
		_pendingGameVictory = false;
		_gamePause = false;
		_gamePlaying = false;
		_gamePendingV = false;
		_trappedFruit1 = null;
		_trappedFruit2 = null;
		_lastEggScript = null;
		_swapCubeA = null;
		_swapCubeB = null;
		_turnPending = false;
		_victoryPhase = 0;
		_selectedJewels = 0;
		ToState(0);
	}

	private bool InState(int s) {
		return _state == s;
	}

	private void ToState(int s) {
		_state = s;
	}

	/// <summary>
	/// The board is built: the view starts on the top rows and slides down to the first nine, then
	/// the clock and the idle timer start.
	/// </summary>
	private void GamePostInit() {
		_currentWindowStartRow = 0;
		if(row > 9) {
			SetViewWindowByY(-(row - 9) * tileHeight);
		}
		viewWindowSpeed = 100f;
		_viewWindowSlipping = true;
		_gameStartTime = System.DateTime.Now;
		lastMatchTime = _gameStartTime;
		_gamePlaying = true;
		GameClock.GetInstance().UpdateTime(0, timeLimit);
	}

	public void GamePause() {
		if(!_gamePause) {
			_pauseStartTime = System.DateTime.Now;
		}
		_gamePause = true;
	}

	/// <summary>
	/// Ends a pause; the paused time is not counted on the clock.
	/// </summary>
	public void GameResume() {
		if(!_gamePause) {
			return;
		}
		_gamePause = false;
		TimeSpan paused = System.DateTime.Now.Subtract(_pauseStartTime);
		_gameStartTime = _gameStartTime.Add(paused);
		lastMatchTime = System.DateTime.Now;
	}

	public bool IsGamePause() {
		return _gamePause;
	}

	public bool IsGameVictoryPending() {
		return _gamePendingV;
	}

	// A tapped power cube or a prop scores from x1, as a swap does.
	public void ResetScoreFactor() {
		scoreFactor = 1;
	}

	/// <summary>
	/// The stage's targets are met: the clock stops and Update reports the victory once the board is still.
	/// </summary>
	public void GameVictoryPending() {
		if(_gamePendingV) {
			return;
		}
		_gamePendingV = true;
		_pendingGameLose = false;
		if(timeMode) {
			double spans = System.DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds;
			_timeBonusValue = Mathf.Max(0, timeLimit - (int)(spans / 1000));
		}
		_pendingGameVictory = true;
		_pendingFrameCount = 1;
	}

	/// <summary>
	/// GameView calls this at each report of the victory: it starts the next step of the end
	/// sequence (the bonus of leftover moves, then the clear and the time bonus) and returns false
	/// once there is none left.
	/// </summary>
	public bool NextVictoryPhase() {
		if(_victoryPhase == 0) {
			_victoryPhase = 1;
			_gamePlaying = false;
			if(!timeMode) {
				foreach(GameObject cbj in allCubes) {
					if(cbj == null) {
						continue;
					}
					GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
					if(cube.IsPowerCube()) {
						cube.PowerFruitsLiveOneStepFlag = true;
					}
				}
				_splashTime = true;
				_splashTimeIndex = 0;
				return true;
			}
		}
		if(_victoryPhase == 1) {
			_victoryPhase = 2;
			_gameClear = true;
			_gameClearIndex = 0;
			_timeFrameIndex = 0;
			return true;
		}
		return false;
	}

	#endregion

	#region Board geometry

	public int CurrentWindowStartRow {
		get {
			return _currentWindowStartRow;
		}
	}

	public int CurrentDiamondNum {
		get {
			return _currentDiamondNum;
		}
		set {
			_currentDiamondNum = value;
			if(_currentDiamondNum <= 0) {
				_currentDiamondNum = 0;
				_nextDiamondPos = UnityEngine.Random.Range(0, colum);
			}
		}
	}

	// No move is being played during the end-of-stage bonus.
	public int SelectedJewels {
		get {
			return _splashTime ? 0 : _selectedJewels;
		}
	}

	public Vector3 GetCubePosition(int x, int y) {
		return new Vector3(y * tileWidth, x * tileHeight, 0);
	}

	/// <summary>
	/// The y of the cube in (or heading to) the cell; -1 when the cell is empty or off the board.
	/// </summary>
	public float GetCubePosYWithTargetEx(int x, int y) {
		if(_cubeData == null || x < 0 || y < 0 || x >= _cubeData.GetLength(0) || y >= colum) {
			return -1;
		}
		if(_cubeData[x, y] == null) {
			return -1;
		}
		return _cubeData[x, y].transform.localPosition.y;
	}

	public float GetCubeMoveSpeed() {
		return CUBE_MOVE_SPEED * Time.deltaTime;
	}

	public float GetCubeFallSpeed() {
		return CUBE_MOVE_SPEED * Time.deltaTime;
	}

	private void SetViewWindowByY(float y) {
		_gamePanel.transform.localPosition = new Vector3(_gamePanel.transform.localPosition.x, y, _gamePanel.transform.localPosition.z);
	}

	private int GridRows() {
		return Mathf.Min(row, _cubeData.GetLength(0));
	}

	private bool InBoard(int x, int y) {
		return _cubeData != null && x >= _currentWindowStartRow && x < GridRows() && y >= 0 && y < colum;
	}

	/// <summary>
	/// A cell that holds fruit: neither a wall nor a blank without fruit.
	/// </summary>
	private bool CellHoldsFruit(int x, int y) {
		StageManager sm = StageManager.GetInstance();
		return !sm.BackgroundBlockWall(x, y)
			&& !sm.BackgroundBlockBlankNoFruit(x, y)
			&& !sm.BackgroundBlankNoFruitMud(x, y)
			&& !sm.BackgroundBlankNoFruitMud1(x, y)
			&& !sm.BackgroundBlankNoFruitMud2(x, y)
			&& !sm.BackgroundBlankNoFruitMud3(x, y);
	}

	/// <summary>
	/// The cube in cell (x,y), or null.
	/// </summary>
	public GameObject CubeAtCell(int x, int y) {
		if(!InBoard(x, y)) {
			return null;
		}
		return _cubeData[x, y];
	}

	private GameCube CubeAt(int x, int y) {
		if(!InBoard(x, y) || _cubeData[x, y] == null) {
			return null;
		}
		return _cubeData[x, y].GetComponent(typeof(GameCube)) as GameCube;
	}

	/// <summary>
	/// A cube that stays where it is: chained, locked, iced, a case, a black hole or a mine.
	/// </summary>
	private bool IsFixedCube(GameCube cube) {
		return cube.IsChained() || cube.IsSpreadIce() || cube.IsCase()
			|| cube.IsWhiteMine1() || cube.IsWhiteMine2() || cube.IsWhiteMine3();
	}

	// A cube resting in its own cell: not moving, falling, sliding or being destroyed.
	private bool IsSettled(GameCube cube, int x, int y) {
		return cube != null && cube.GetCOX() == x && cube.GetCOY() == y
			&& !cube.IsMoving() && !cube.IsFalling() && !cube.IsDestroying()
			&& !_slidingCubes.Contains(cube.gameObject);
	}

	#endregion

	#region Grid bookkeeping reported by the cubes

	private void NotifyCubeBirth(GameObject cube, int type, int x, int y) {
		_cubeData[x, y] = cube;
		_data[x, y] = type;
	}

	public void CubeAtPosition(int x, int y, int type, GameObject cube) {
		if(_cubeData == null || x < 0 || y < 0 || x >= _cubeData.GetLength(0) || y >= colum) {
			return;
		}
		if(_cubeData[x, y] != cube) {
			ClearCube(cube);
			_cubeData[x, y] = cube;
		}
		_data[x, y] = type;

		// A diamond that reaches the bottom of its column is gathered.
		if(type == 100 && IsColumnBottom(x, y)) {
			GameCube dc = cube.GetComponent(typeof(GameCube)) as GameCube;
			dc.PendingDiamondGather();
		}

		GameCube gc = cube.GetComponent(typeof(GameCube)) as GameCube;
		if(_swapCubeA != null && (gc == _swapCubeA || gc == _swapCubeB)) {
			if(_swapCubeA.IsMoving() || _swapCubeB.IsMoving()) {
				return;
			}
			SwapArrived();
			return;
		}
		CheckBoardSettled();
	}

	public void NotifyMoveCubes(int fromX, int fromY, GameObject cube, int type, int toX, int toY) {
		if(_cubeData == null) {
			return;
		}
		ClearCube(cube);
		if(toX >= 0 && toY >= 0 && toX < _cubeData.GetLength(0) && toY < colum) {
			_cubeData[toX, toY] = cube;
			_data[toX, toY] = type;
		}
	}

	public void NotifyFalling(int lastX, int lastY, GameObject cube) {
		// The grid already holds the cube at the cell it falls to (NotifyMoveCubes).
	}

	public void NotifyCubeDragSwipeFinished(int lastX, int lastY, GameObject cube) {
		// The swap ends in CubeAtPosition, which follows this call.
	}

	public void NotifyDestroying(int x, int y, GameObject effect) {
		Destroy(effect, 1f);
		// The effect a cube shows when its destroy starts ends with it.
		GameCube proto = cubePrefab.GetComponent(typeof(GameCube)) as GameCube;
		if(proto.DestroyEffectGreen != null && effect.transform.parent != null) {
			string greenName = proto.DestroyEffectGreen.name + "(Clone)";
			foreach(Transform child in effect.transform.parent) {
				if(child.name == greenName) {
					Destroy(child.gameObject, 0.5f);
				}
			}
		}
	}

	/// <summary>
	/// A cube left its cell: destroyed (and scored when scored), gathered, or sliding to a
	/// neighbouring column. The cells it leaves are filled again.
	/// </summary>
	public void NotifyCubeDestroyed(int x, int y, GameObject cube, int lastX, int lastY, bool scored) {
		if(_cubeData == null) {
			return;
		}
		if(_slidingCubes.Contains(cube) && !scored) {
			_slidingCubes.Remove(cube);
			if(InBoard(x, y) && _cubeData[x, y] == cube) {
				_cubeData[x, y] = null;
				_data[x, y] = 0;
			}
			CheckEmptyCubeAll();
			return;
		}
		ClearCube(cube);
		allCubes.Remove(cube);
		_slidingCubes.Remove(cube);
		GameCube gc = cube.GetComponent(typeof(GameCube)) as GameCube;
		if(scored) {
			GameView.GetInstance().AddScore(gc.FruitScore * scoreFactor);
			// A diamond taken (a gathered one comes with false) lets the next one be born.
			if(gc.IsDiamondCube()) {
				CurrentDiamondNum--;
			}
		}
		// A power cube fires when it is destroyed.
		if(gc.IsPowerCube()) {
			gc.InvokePower();
		}
		CheckEmptyCubeAll();
		CheckBoardSettled();
	}

	public void NotifyCubeDestroyedEx1(int x, int y, GameObject cube, int lastX, int lastY, bool scored) {
		NotifyCubeDestroyed(x, y, cube, lastX, lastY, scored);
	}

	// Removes the cube from every cell that holds it.
	private void ClearCube(GameObject cube) {
		for(int i = 0; i < _cubeData.GetLength(0); i++) {
			for(int j = 0; j < colum; j++) {
				if((object)_cubeData[i, j] == (object)cube) {
					_cubeData[i, j] = null;
					_data[i, j] = 0;
				}
			}
		}
	}

	private bool IsColumnBottom(int x, int y) {
		for(int i = x - 1; i >= _currentWindowStartRow; i--) {
			if(CellHoldsFruit(i, y)) {
				return false;
			}
		}
		return true;
	}

	public bool DestroyingCubes {
		get {
			return HaveDestroyingCubes();
		}
	}

	public bool HaveDestroyingCubes() {
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsDestroying()) {
				return true;
			}
		}
		return false;
	}

	private bool HaveMovingCubes() {
		for(int i = _slidingCubes.Count - 1; i >= 0; i--) {
			if((_slidingCubes[i] as GameObject) == null) {
				_slidingCubes.RemoveAt(i);
			}
		}
		if(_slidingCubes.Count > 0) {
			return true;
		}
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsMoving() || cube.IsFalling()) {
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Play

	/// <summary>
	/// The player swiped the cube at (x,y): it swaps with its neighbour that way when the board is
	/// still and both cubes may move.
	/// </summary>
	public void NotifyCubeDragged(int x, int y, int direction, GameObject cube) {
		if(direction == GameCube.TOUCH_DIRECTION_NONE || !CanPlay()) {
			return;
		}
		int nx = x;
		int ny = y;
		switch(direction) {
			case GameCube.TOUCH_DIRECTION_UP:
				nx = x + 1;
				break;
			case GameCube.TOUCH_DIRECTION_DOWN:
				nx = x - 1;
				break;
			case GameCube.TOUCH_DIRECTION_LEFT:
				ny = y - 1;
				break;
			case GameCube.TOUCH_DIRECTION_RIGHT:
				ny = y + 1;
				break;
		}
		GameCube a = CubeAt(x, y);
		GameCube b = CubeAt(nx, ny);
		if(a == null || b == null || a.gameObject != cube) {
			return;
		}
		if(!CanSwap(a, x, y) || !CanSwap(b, nx, ny)) {
			return;
		}
		// A power made in an earlier move may now be destroyed by a match.
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube pc = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(pc.IsPowerCube()) {
				pc.PowerFruitsLiveOneStepFlag = true;
			}
		}
		StartSwap(a, b, false);
	}

	private bool CanPlay() {
		if(!InState(2) || !gameInitFinished || _gamePause || !_gamePlaying || _gamePendingV) {
			return false;
		}
		if(_splashTime || _gameClear || _timeBonus || _pendingGameLose || _pendingGameVictory) {
			return false;
		}
		if(_gameReinitFlaging || _viewWindowSlipping || _superPowerFlag || _swapCubeA != null) {
			return false;
		}
		if(!timeMode && StageManager.GetInstance().StageMoves <= 0) {
			return false;
		}
		return !HaveMovingCubes() && !HaveDestroyingCubes() && birthQueue.Count == 0;
	}

	private bool CanSwap(GameCube cube, int x, int y) {
		return IsSettled(cube, x, y) && !IsFixedCube(cube) && !cube.IsPigCube() && !cube.IsKey();
	}

	private void StartSwap(GameCube a, GameCube b, bool back) {
		int ax = a.GetCOX();
		int ay = a.GetCOY();
		int bx = b.GetCOX();
		int by = b.GetCOY();
		a.SetGameCoordinate(bx, by);
		b.SetGameCoordinate(ax, ay);
		a.StartMoveSwitch();
		b.StartMoveSwitch();
		_swapCubeA = a;
		_swapCubeB = b;
		_swapBack = back;
	}

	// Both cubes of a swap have arrived: a match starts the move, otherwise they swap back.
	private void SwapArrived() {
		GameCube a = _swapCubeA;
		GameCube b = _swapCubeB;
		bool back = _swapBack;
		_swapCubeA = null;
		_swapCubeB = null;
		if(back) {
			lastMatchTime = System.DateTime.Now;
			return;
		}
		scoreFactor = 1;
		_selectedJewels = 0;
		if(CheckDisappearAll(a, b)) {
			if(StageManager.GetInstance().StageMoves > 0) {
				StageManager.GetInstance().StageMoves -= 1;
			}
			GameTopBannerView.GetInstance().UpdateMoves();
			_turnPending = true;
			CheckBoardSettled();
		} else {
			StartSwap(a, b, true);
		}
	}

	/// <summary>
	/// Called whenever a cube lands or leaves: once nothing moves, falls, waits to be born or is
	/// being destroyed, new matches are cleared (a cascade); when none is left the move ends.
	/// </summary>
	private void CheckBoardSettled() {
		if(!InState(2) || !gameInitFinished || _swapCubeA != null || _gameReinitFlaging || _inMatchCheck) {
			return;
		}
		if(_gameClear || _timeBonus || _pendingGameLose) {
			return;
		}
		if(HaveMovingCubes() || HaveDestroyingCubes() || birthQueue.Count > 0) {
			return;
		}
		// A cell under a fixed cube whose slide source was still busy is filled now.
		CheckEmptyCubeAll();
		if(HaveMovingCubes() || birthQueue.Count > 0) {
			return;
		}
		if(CheckDisappearAll()) {
			scoreFactor ++;
			if(HaveDestroyingCubes() || HaveMovingCubes()) {
				return;
			}
		}
		if(_turnPending && !_splashTime && !_pendingGameVictory && !_gamePendingV) {
			_turnPending = false;
			TurnEnded();
		}
	}

	// The player's move is resolved: targets, moves left and possible swaps are checked.
	private void TurnEnded() {
		_pendingCheckFruitsMoveFlag = true;
		_pendingCheckFruitsFrameIndex = 0;
		if(HaveFixedLayout(UserManager.GetInstance().Stage)) {
			_checkTraningPending = true;
			_checkTraningPendingFrameIndex = 0;
		}
		lastMatchTime = System.DateTime.Now;
		if(StageManager.GetInstance().CheckVictory()) {
			GameVictoryPending();
			return;
		}
		if(!timeMode && StageManager.GetInstance().StageMoves <= 0) {
			_gamePlaying = false;
			_pendingGameLose = true;
			_pendingFrameCount = 0;
			return;
		}
		if(!CheckIfCanSwitch()) {
			GameReinit();
		}
	}

	private bool HaveFixedLayout(int stage) {
		return stage == 1 || stage == 11 || stage == 21 || stage == 61 || stage == 71
			|| stage == 101 || stage == 151 || stage == 201 || stage == 251;
	}

	// The type a cube matches with, or 0 when it takes no part in lines.
	private int MatchType(GameCube cube) {
		if(cube == null || cube.IsPowerSuperBomb()) {
			return 0;
		}
		int t = cube.GetCubeType();
		if((t >= 1 && t <= 6) || t == 31 || t == 32) {
			return t;
		}
		return 0;
	}

	private int[,] MatchTypes() {
		int rows = GridRows();
		int[,] types = new int[rows, colum];
		for(int i = _currentWindowStartRow; i < rows; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube cube = CubeAt(i, j);
				types[i, j] = IsSettled(cube, i, j) ? MatchType(cube) : 0;
			}
		}
		return types;
	}

	private bool CheckDisappearAll() {
		return CheckDisappearAll(null, null);
	}

	/// <summary>
	/// Finds every line of 3 or more cubes of one type, selects and destroys them. A line of 4
	/// leaves a row or column power, of 5 a super bomb, and crossing lines a bomb, on the swapped
	/// cube when it is part of the line.
	/// </summary>
	private bool CheckDisappearAll(GameCube swapA, GameCube swapB) {
		if(_cubeData == null) {
			return false;
		}
		int rows = GridRows();
		int[,] types = MatchTypes();
		int[,] horRun = new int[rows, colum];
		int[,] verRun = new int[rows, colum];
		ArrayList runs = new ArrayList();
		for(int i = _currentWindowStartRow; i < rows; i++) {
			int j = 0;
			while(j < colum) {
				int t = types[i, j];
				int n = 1;
				while(t > 0 && j + n < colum && types[i, j + n] == t) {
					n ++;
				}
				if(t > 0 && n >= 3) {
					runs.Add(new int[]{i, j, n, 0});
					for(int k = 0; k < n; k++) {
						horRun[i, j + k] = n;
					}
				}
				j += n;
			}
		}
		for(int j = 0; j < colum; j++) {
			int i = _currentWindowStartRow;
			while(i < rows) {
				int t = types[i, j];
				int n = 1;
				while(t > 0 && i + n < rows && types[i + n, j] == t) {
					n ++;
				}
				if(t > 0 && n >= 3) {
					runs.Add(new int[]{i, j, n, 1});
					for(int k = 0; k < n; k++) {
						verRun[i + k, j] = n;
					}
				}
				i += n;
			}
		}
		if(runs.Count == 0) {
			return false;
		}
		lastMatchTime = System.DateTime.Now;

		// The cubes of each line, taken before any of them is touched: destroying one may move others.
		ArrayList runCubes = new ArrayList();
		foreach(int[] run in runs) {
			GameCube[] cubes = new GameCube[run[2]];
			for(int k = 0; k < run[2]; k++) {
				cubes[k] = run[3] == 0 ? CubeAt(run[0], run[1] + k) : CubeAt(run[0] + k, run[1]);
			}
			runCubes.Add(cubes);
		}
		_inMatchCheck = true;

		// Powers first, so that the cube made a power survives the destroy of its own line.
		ArrayList made = new ArrayList();
		for(int r = 0; r < runs.Count; r++) {
			int[] run = runs[r] as int[];
			GameCube[] cubes = runCubes[r] as GameCube[];
			GameCube keep = null;
			int power = 0;
			for(int k = 0; k < run[2]; k++) {
				int ci = run[3] == 0 ? run[0] : run[0] + k;
				int cj = run[3] == 0 ? run[1] + k : run[1];
				GameCube cube = cubes[k];
				int p = 0;
				if(run[2] >= 5) {
					p = GameCube.POWER_DESTROY_THIS_TYPE;
				} else if(horRun[ci, cj] >= 3 && verRun[ci, cj] >= 3) {
					p = GameCube.POWER_BOMB;
				} else if(run[2] == 4) {
					p = run[3] == 0 ? GameCube.POWER_DESTROY_ROW : GameCube.POWER_DESTROY_COLUM;
				}
				if(p == 0 || cube.IsPowerCube() || cube.Trapped || cube.IsEggCube() || IsFixedCube(cube)) {
					continue;
				}
				bool keepSwapped = keep != null && (keep == swapA || keep == swapB);
				if(keep == null
					|| ((cube == swapA || cube == swapB) && !keepSwapped)
					|| (p == GameCube.POWER_BOMB && power != GameCube.POWER_BOMB && !keepSwapped)) {
					keep = cube;
					power = p;
				}
			}
			if(keep != null) {
				keep.ChangeToPowerCube(power);
				made.Add(keep);
			}
		}

		ArrayList done = new ArrayList();
		for(int r = 0; r < runs.Count; r++) {
			int[] run = runs[r] as int[];
			GameCube[] cubes = runCubes[r] as GameCube[];
			_lastEggScript = null;
			foreach(GameCube cube in cubes) {
				if(_lastEggScript == null && cube.IsEggCube() && !cube.IsChained()) {
					// The eggs of a line fly into one of them, which grows.
					_lastEggScript = cube;
				}
			}
			for(int k = 0; k < run[2]; k++) {
				GameCube cube = cubes[k];
				if(cube == null || done.Contains(cube)) {
					continue;
				}
				done.Add(cube);
				if(!(cube.IsPowerCube() && !cube.PowerFruitsLiveOneStepFlag)) {
					_selectedJewels ++;
					cube.Selected = true;
					if(k < run[2] - 1) {
						cube.SetSelectedType(run[3] == 0 ? 2 : 3);
					}
				}
				cube.DestroyMe(0);
				// The special cubes beside a matched cube react to it.
				CheckSpecialsAround(run[3] == 0 ? run[0] : run[0] + k, run[3] == 0 ? run[1] + k : run[1], types[run[0], run[1]]);
			}
			_lastEggScript = null;
		}
		_inMatchCheck = false;
		if(_splashTime) {
			// During the end-of-stage bonus a new power fires at the next round.
			foreach(GameCube cube in made) {
				cube.PowerFruitsLiveOneStepFlag = true;
			}
		}
		return true;
	}

	#endregion

	#region Falls, slides and births

	/// <summary>
	/// Fills every empty fruit cell: the nearest cube above falls into it, a cell open to the top
	/// waits for a birth, and a cell under a fixed cube takes a cube sliding in from a column beside it.
	/// </summary>
	private void CheckEmptyCubeAll() {
		if(_cubeData == null) {
			return;
		}
		int rows = GridRows();
		for(int j = 0; j < colum; j++) {
			for(int i = _currentWindowStartRow; i < rows; i++) {
				if(_cubeData[i, j] != null || !CellHoldsFruit(i, j)) {
					continue;
				}
				int k = i + 1;
				while(k < rows && _cubeData[k, j] == null) {
					k ++;
				}
				if(k >= rows) {
					// Open to the top: one birth for every empty cell not yet waiting for one.
					int empties = 0;
					for(int e = i; e < rows; e++) {
						if(CellHoldsFruit(e, j)) {
							empties ++;
						}
					}
					while(_birthPending[j] < empties) {
						if(_splashTime || _pendingGameVictory) {
							// Update serves no queue during the end of a stage: born at once.
							BirthCube(j);
							empties --;
						} else {
							birthQueue.Enqueue(j);
							_birthPending[j] ++;
						}
					}
					break;
				}
				GameCube above = _cubeData[k, j].GetComponent(typeof(GameCube)) as GameCube;
				if(IsFixedCube(above) || above.IsDestroying() || _slidingCubes.Contains(above.gameObject) || above.GetCOX() != k) {
					i = k;
					continue;
				}
				above.FallNLevel(k - i);
			}
		}

		// Cells that nothing above can reach take a cube from the next column, one row up.
		for(int j = 0; j < colum; j++) {
			for(int i = _currentWindowStartRow; i < rows - 1; i++) {
				if(_cubeData[i, j] != null || !CellHoldsFruit(i, j) || !UnderFixedCube(i, j)) {
					continue;
				}
				GameCube from = SlideSource(i + 1, j - 1);
				if(from == null) {
					from = SlideSource(i + 1, j + 1);
				}
				if(from == null) {
					continue;
				}
				_slidingCubes.Add(from.gameObject);
				_cubeData[i, j] = from.gameObject;
				_data[i, j] = from.GetCubeType();
				from.PendingSlideTo(i, j);
			}
		}
	}

	// The first cube above the empty cell is one that cannot fall.
	private bool UnderFixedCube(int x, int y) {
		for(int k = x + 1; k < GridRows(); k++) {
			if(_cubeData[k, y] != null) {
				GameCube cube = _cubeData[k, y].GetComponent(typeof(GameCube)) as GameCube;
				return IsFixedCube(cube);
			}
		}
		return false;
	}

	private GameCube SlideSource(int x, int y) {
		GameCube cube = CubeAt(x, y);
		if(cube == null || !IsSettled(cube, x, y) || IsFixedCube(cube)) {
			return null;
		}
		return cube;
	}

	/// <summary>
	/// A new cube is born above the column and falls to the lowest empty cell open to the top.
	/// </summary>
	private void birthOneCubeDo(int column) {
		if(_birthPending[column] > 0) {
			_birthPending[column] --;
		}
		BirthCube(column);
	}

	private void BirthCube(int column) {
		if(_cubeData == null) {
			return;
		}
		int rows = GridRows();
		int target = -1;
		for(int i = rows - 1; i >= _currentWindowStartRow; i--) {
			if(_cubeData[i, column] != null) {
				break;
			}
			if(CellHoldsFruit(i, column)) {
				target = i;
			}
		}
		if(target < 0) {
			return;
		}
		int count = StageData.GetInstance().GetCubeTypeCount();
		int type = UnityEngine.Random.Range(1, count + 1);
		if(StageManager.GetInstance().StageMode == StageManager.MODE_DIAMOND && _currentDiamondNum == 0 && column == _nextDiamondPos
			&& StageManager.GetInstance().GetGatheredNum(1) < StageManager.GetInstance().GetGatherTarget(1)) {
			type = 100;
			_currentDiamondNum ++;
		}
		if((StageManager.GetInstance().StageMode == StageManager.MODE_EGG || StageManager.GetInstance().IsGatherEgg()) && type == 4) {
			type = 31;
		}

		// Born one row above the board, and above any newborn still on its way down this column.
		float spawnY = rows * tileHeight;
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube other = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(other.GetCOY() == column && other.IsMoving() && cbj.transform.localPosition.y + tileHeight > spawnY) {
				spawnY = cbj.transform.localPosition.y + tileHeight;
			}
		}
		GameObject cubeObj = MonoBehaviour.Instantiate(cubePrefab) as GameObject;
		cubeObj.transform.parent = _gamePanel.transform;
		cubeObj.transform.localScale = new Vector3(1, 1, 1);
		cubeObj.transform.localPosition = new Vector3(column * tileWidth, spawnY, 0);
		GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
		cube.SetGameCoordinate(target, column);
		cube.SetCubeType(type, false);
		cube.StartMove(1.0f);
		allCubes.Add(cubeObj);
		NotifyCubeBirth(cubeObj, type, target, column);
	}

	/// <summary>
	/// Removes the cubes of the rows at and above row (they left the view).
	/// </summary>
	private void DestoryCubesAboveRow() {
		ArrayList gone = new ArrayList();
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.GetCOX() >= row) {
				gone.Add(cbj);
			}
		}
		foreach(GameObject cbj in gone) {
			ClearCube(cbj);
			allCubes.Remove(cbj);
			Destroy(cbj);
		}
	}

	#endregion

	#region Possible swaps, hints and reshuffle

	private bool LineAt(int[,] types, int x, int y) {
		int t = types[x, y];
		if(t <= 0) {
			return false;
		}
		int rows = types.GetLength(0);
		int n = 1;
		for(int j = y - 1; j >= 0 && types[x, j] == t; j--) {
			n ++;
		}
		for(int j = y + 1; j < colum && types[x, j] == t; j++) {
			n ++;
		}
		if(n >= 3) {
			return true;
		}
		n = 1;
		for(int i = x - 1; i >= _currentWindowStartRow && types[i, y] == t; i--) {
			n ++;
		}
		for(int i = x + 1; i < rows && types[i, y] == t; i++) {
			n ++;
		}
		return n >= 3;
	}

	/// <summary>
	/// Looks for a swap of two neighbours that makes a line: {x, y, direction} of the cube to
	/// swipe, or null when there is none.
	/// </summary>
	private int[] FindSwitch() {
		if(_cubeData == null) {
			return null;
		}
		int rows = GridRows();
		int[,] types = MatchTypes();
		for(int i = _currentWindowStartRow; i < rows; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube a = CubeAt(i, j);
				if(a == null || !CanSwap(a, i, j)) {
					continue;
				}
				for(int d = 0; d < 2; d++) {
					int ni = d == 0 ? i : i + 1;
					int nj = d == 0 ? j + 1 : j;
					GameCube b = CubeAt(ni, nj);
					if(b == null || !CanSwap(b, ni, nj)) {
						continue;
					}
					int t = types[i, j];
					types[i, j] = types[ni, nj];
					types[ni, nj] = t;
					bool line = LineAt(types, i, j) || LineAt(types, ni, nj);
					types[ni, nj] = types[i, j];
					types[i, j] = t;
					if(line) {
						return new int[]{i, j, d == 0 ? GameCube.TOUCH_DIRECTION_RIGHT : GameCube.TOUCH_DIRECTION_UP};
					}
				}
			}
		}
		return null;
	}

	private bool CheckIfCanSwitch() {
		return FindSwitch() != null;
	}

	private bool ShowHintEx() {
		if(!CanPlay()) {
			return true;
		}
		int[] found = FindSwitch();
		if(found == null) {
			return false;
		}
		CubeAt(found[0], found[1]).HintWithDirection(found[2]);
		return true;
	}

	private void GameReinit() {
		if(_gameReinitFlaging) {
			return;
		}
		_gameReinitFlaging = true;
		_gameReinitFrameIndex = 0;
	}

	private void SetAllCubesScale(float s) {
		foreach(GameObject cbj in allCubes) {
			if(cbj != null) {
				cbj.transform.localScale = new Vector3(s, s, 1);
			}
		}
	}

	/// <summary>
	/// New random types for the basic cubes that can move, keeping special cubes, until the
	/// board holds no line and at least one possible swap.
	/// </summary>
	private void ReinitCubesTypes() {
		if(_cubeData == null) {
			return;
		}
		int rows = GridRows();
		int count = StageData.GetInstance().GetCubeTypeCount();
		for(int tries = 0; tries < 50; tries++) {
			for(int i = _currentWindowStartRow; i < rows; i++) {
				for(int j = 0; j < colum; j++) {
					GameCube cube = CubeAt(i, j);
					if(cube == null || !CanSwap(cube, i, j) || cube.IsPowerCube() || cube.Trapped) {
						continue;
					}
					int t = cube.GetCubeType();
					if(t < 1 || t > 6) {
						continue;
					}
					t = GenerateRandomType(i, j);
					cube.SetCubeType(t, false);
					_data[i, j] = t;
				}
			}
			int[,] types = MatchTypes();
			bool line = false;
			for(int i = _currentWindowStartRow; i < rows && !line; i++) {
				for(int j = 0; j < colum && !line; j++) {
					line = LineAt(types, i, j);
				}
			}
			if(!line && CheckIfCanSwitch()) {
				break;
			}
		}
	}

	/// <summary>
	/// A random basic type that makes no line with the two cells left of or below (x,y).
	/// </summary>
	private int GenerateRandomType(int x, int y) {
		int count = StageData.GetInstance().GetCubeTypeCount();
		int type = 1;
		for(int tries = 0; tries < 20; tries++) {
			type = UnityEngine.Random.Range(1, count + 1);
			bool left = y >= 2 && SameType(_data[x, y - 1], type) && SameType(_data[x, y - 2], type);
			bool below = x >= 2 && SameType(_data[x - 1, y], type) && SameType(_data[x - 2, y], type);
			bool right = y + 2 < colum && SameType(_data[x, y + 1], type) && SameType(_data[x, y + 2], type);
			bool middle = y >= 1 && y + 1 < colum && SameType(_data[x, y - 1], type) && SameType(_data[x, y + 1], type);
			bool above = x + 2 < _data.GetLength(0) && SameType(_data[x + 1, y], type) && SameType(_data[x + 2, y], type);
			bool vmiddle = x >= 1 && x + 1 < _data.GetLength(0) && SameType(_data[x - 1, y], type) && SameType(_data[x + 1, y], type);
			if(!left && !below && !right && !middle && !above && !vmiddle) {
				break;
			}
		}
		return type;
	}

	// Eggs stand for type 4 on egg stages.
	private bool SameType(int cell, int type) {
		return cell == type || (cell == 31 && type == 4);
	}

	private bool HavePigs() {
		foreach(GameObject cbj in allCubes) {
			if(cbj == null) {
				continue;
			}
			GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPigCube()) {
				return true;
			}
		}
		return false;
	}

	private void DestoryAllPigs() {
		foreach(GameObject cbj in allCubes.ToArray()) {
			if(cbj == null) {
				continue;
			}
			GameCube cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPigCube()) {
				cube.DestoryPig();
			}
		}
	}

	#endregion

	#region End-of-stage bonus

	private void ResetBackgroundBlockFlags() {
		if(_backgroundBlockFlags != null) {
			Array.Clear(_backgroundBlockFlags, 0, _backgroundBlockFlags.Length);
		}
	}

	/// <summary>
	/// A plain fruit in the view not yet picked by another bullet since the last reset.
	/// </summary>
	private GameObject GetARandomFruit(out int xCo, out int yCo) {
		xCo = yCo = 0;
		ArrayList cells = new ArrayList();
		int rows = GridRows();
		for(int i = _currentWindowStartRow; i < rows; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube cube = CubeAt(i, j);
				if(cube == null || _backgroundBlockFlags[i, j] || !IsSettled(cube, i, j)) {
					continue;
				}
				int t = cube.GetCubeType();
				if(t < 1 || t > 6 || cube.IsPowerCube() || IsFixedCube(cube) || cube.Trapped) {
					continue;
				}
				cells.Add(new int[]{i, j});
			}
		}
		if(cells.Count == 0) {
			return null;
		}
		int[] cell = cells[UnityEngine.Random.Range(0, cells.Count)] as int[];
		xCo = cell[0];
		yCo = cell[1];
		_backgroundBlockFlags[xCo, yCo] = true;
		return _cubeData[xCo, yCo];
	}

	#endregion

	#region Powers, special cubes, props and purchases

	private const int WHITE_JEWELS_NUM = 3;
	private const int WHITE_JEWELS_FLY_FRAMES = 20;
	private const int FULL_PACK_CORNS = 99999;
	private const int JEWEL_FLY_FRAMES = 24;

	// Prefab with CubePowerPieceScript (children "CubePowerPiece" and "powerPiece1"): row and column blasts.
	public GameObject cubePowerPiecePrefab;

	private List<GameObject> _powerPieces = new List<GameObject>();
	private List<CubePowerScript> _flyingPowers = new List<CubePowerScript>();
	private bool _whiteJewelsFlying;
	private bool _bugDestroyed;
	private bool _iceDestroyed;
	private GameObject _clickCube;
	private Vector3 _clickStart;
	private Dictionary<GameCube, int> _jewelFlights = new Dictionary<GameCube, int>();

	public bool WhiteJewelsFlying {
		get {
			return _whiteJewelsFlying;
		}
	}

	public bool BugDestroyed {
		set {
			_bugDestroyed = value;
		}
	}

	public bool IceDestroyed {
		set {
			_iceDestroyed = value;
		}
	}

	/// <summary>
	/// A press on a power cube, while the player may move, waits for its release: released where it was
	/// pressed it is a tap that fires the power (the press is consumed); moved, it is a drag like any other.
	/// </summary>
	public bool NotifyClickCube(int x, int y, GameObject cube) {
		GameCube gc = cube.GetComponent(typeof(GameCube)) as GameCube;
		if(gc == null || !gc.IsPowerCube() || !CanPlay()) {
			_clickCube = null;
			return false;
		}
		Vector3 pos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Vector3.zero;
		if(_clickCube != cube) {
			_clickCube = cube;
			_clickStart = pos;
			return false;
		}
		_clickCube = null;
		if((pos - _clickStart).magnitude >= 4f) {
			return false;
		}
		scoreFactor = 1;
		gc.InvokePower();
		return true;
	}

	/// <summary>
	/// Fires a power at (x,y): 1 bomb (3x3), 2 row, 3 column, 4 cross, 5 every cube of this type.
	/// </summary>
	public void InvokePowerGemEx(int x, int y, int powerType, GameCube cube, int targetType) {
		switch(powerType) {
		case GameCube.POWER_BOMB:
			InvokeBombSquare(x, y);
			break;
		case GameCube.POWER_DESTROY_ROW:
			ResetPowerHits();
			InvokeRowPowerAt(x, y);
			break;
		case GameCube.POWER_DESTROY_COLUM:
			ResetPowerHits();
			InvokeColumPowerAt(x, y);
			break;
		case GameCube.POWER_DESTROY_CROSS:
			ResetPowerHits();
			NotifySplashAt(x, y);
			break;
		case GameCube.POWER_DESTROY_THIS_TYPE:
			// Update destroys them once no "SuperPower" effect is left under the panel.
			_superBombTargetCubeType = targetType > 0 ? targetType : cube.GetCubeType();
			_superBombTargetPowerType = targetType;
			_superPowerFrameIndex = 0;
			_superPowerFlag = true;
			break;
		}
	}

	private void InvokeRowPowerAt(int x, int y) {
		SpawnPowerPiece(x, y, CubePowerPieceScript.DIRECT_LFET);
		SpawnPowerPiece(x, y, CubePowerPieceScript.DIRECT_RIGHT);
	}

	private void InvokeColumPowerAt(int x, int y) {
		SpawnPowerPiece(x, y, CubePowerPieceScript.DIRECT_UP);
		SpawnPowerPiece(x, y, CubePowerPieceScript.DIRECT_DOWN);
	}

	private void SpawnPowerPiece(int x, int y, int direct) {
		GameObject piece = MonoBehaviour.Instantiate(cubePowerPiecePrefab) as GameObject;
		piece.transform.parent = _gamePanel.transform;
		piece.transform.localScale = new Vector3(1, 1, 1);
		Vector3 pos = GetCubePosition(x, y);
		piece.transform.localPosition = new Vector3(pos.x, pos.y, -5);
		CubePowerPieceScript script = piece.GetComponent(typeof(CubePowerPieceScript)) as CubePowerPieceScript;
		script.SetDirection(direct);
		_powerPieces.Add(piece);
	}

	/// <summary>
	/// A power hit on the cell, if it is on the board and in the visible window (a power piece reports
	/// every cell it crosses, off the board too).
	/// </summary>
	public void DestroyCubeByPower(int x, int y) {
		GameCube cube = CubeAt(x, y);
		if(cube != null) {
			cube.DestroyMeByPower();
		}
	}

	/// <summary>
	/// Bomb: a power hit on each cell of the 3x3 square around (x,y).
	/// </summary>
	public void InvokeBombSquare(int x, int y) {
		ResetPowerHits();
		for(int i = x - 1; i <= x + 1; i++) {
			for(int j = y - 1; j <= y + 1; j++) {
				DestroyCubeByPower(i, j);
			}
		}
	}

	// A cube reacts to one power hit per wave; once no blast is running, the cubes that stayed may be hit again.
	private void ResetPowerHits() {
		if(HavePowerSplashing()) {
			return;
		}
		foreach(GameObject cubeObj in allCubes) {
			if(cubeObj == null) {
				continue;
			}
			GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube != null && !cube.IsDestroying()) {
				cube.HaveDestroyedByPower = false;
			}
		}
	}

	private bool HavePowerSplashing() {
		_powerPieces.RemoveAll(p => p == null);
		if(_powerPieces.Count > 0) {
			return true;
		}
		if(_powerPanel != null && _powerPanel.transform.FindChild("powerTag") != null) {
			return true;
		}
		return false;
	}

	public bool HavePowerFlying() {
		_flyingPowers.RemoveAll(p => p == null || !p.Flying);
		return _flyingPowers.Count > 0;
	}

	public void NotifyPowerFlying(CubePowerScript power) {
		if(!_flyingPowers.Contains(power)) {
			_flyingPowers.Add(power);
		}
	}

	public bool HaveEggFlying() {
		return _gamePanel != null && _gamePanel.transform.FindChild("eggBullet") != null;
	}

	public void NotifyCubeTypeChanged(int x, int y, int newType, GameCube cube) {
		if(InBoard(x, y)) {
			_data[x, y] = newType;
		}
	}

	/// <summary>
	/// A chain or lock came off: the cube is a plain cube of its cell again.
	/// </summary>
	public void NotifyCubeNChained(int x, int y, int type, GameObject cube) {
		if(InBoard(x, y)) {
			_cubeData[x, y] = cube;
			_data[x, y] = type;
		}
		// It may fall now, and so may the cubes it held up.
		CheckEmptyCubeAll();
	}

	public void NotifyCubeIceNChained(int x, int y, int type, GameObject cube) {
		NotifyCubeNChained(x, y, type, cube);
	}

	public void NotifyBugDestroyed(int x, int y, GameObject cube, int lastX, int lastY) {
		NotifyCubeDestroyed(x, y, cube, lastX, lastY, true);
	}

	public void NotifyEnemyDestroyed(int x, int y, GameObject cube, int lastX, int lastY) {
		NotifyCubeDestroyed(x, y, cube, lastX, lastY, true);
	}

	/// <summary>
	/// A trapped cube (or the egg that grows) was hit and stays in its cell.
	/// </summary>
	public void NotifyTrappedCubeDestroyed(int x, int y, GameObject cube, int lastX, int lastY) {
		if(InBoard(x, y)) {
			_cubeData[x, y] = cube;
		}
	}

	/// <summary>
	/// A still-trapped fruit of the destroyed cube's type, to fly a credit to; null when there is none.
	/// </summary>
	public GameObject GetRandomTrappedTarget(int type) {
		List<GameObject> targets = new List<GameObject>();
		if(IsTrappedTarget(_trappedFruit1, _trappedFruit1Type, type)) {
			targets.Add(_trappedFruit1);
		}
		if(IsTrappedTarget(_trappedFruit2, _trappedFruit2Type, type)) {
			targets.Add(_trappedFruit2);
		}
		if(targets.Count == 0) {
			return null;
		}
		return targets[UnityEngine.Random.Range(0, targets.Count)];
	}

	private bool IsTrappedTarget(GameObject fruit, int fruitType, int type) {
		if(fruit == null || fruitType != type) {
			return false;
		}
		GameCube cube = fruit.GetComponent(typeof(GameCube)) as GameCube;
		return cube != null && cube.Trapped;
	}

	/// <summary>
	/// A white mine fired: the plain fruits around it (or, short of them, anywhere in the window) turn into
	/// white jewels when the jewels land.
	/// </summary>
	public void NotifyWhiteJewelsAt(int x, int y) {
		List<GameCube> targets = new List<GameCube>();
		for(int i = x - 1; i <= x + 1; i++) {
			for(int j = y - 1; j <= y + 1; j++) {
				GameCube cube = PlainFruitAt(i, j);
				if(cube != null && cube.GetCubeType() != 6 && targets.Count < WHITE_JEWELS_NUM) {
					targets.Add(cube);
				}
			}
		}
		int retry = 0;
		while(targets.Count < WHITE_JEWELS_NUM && retry++ < 200) {
			GameCube cube = PlainFruitAt(UnityEngine.Random.Range(_currentWindowStartRow, row), UnityEngine.Random.Range(0, colum));
			if(cube != null && cube.GetCubeType() != 6 && !targets.Contains(cube)) {
				targets.Add(cube);
			}
		}
		if(targets.Count == 0) {
			return;
		}
		_whiteJewelsFlying = true;
		StartCoroutine(WhiteJewelsLand(targets));
	}

	private IEnumerator WhiteJewelsLand(List<GameCube> targets) {
		for(int i = 0; i < WHITE_JEWELS_FLY_FRAMES; i++) {
			yield return null;
		}
		foreach(GameCube cube in targets) {
			if(cube != null && !cube.IsDestroying()) {
				cube.ChangeToWhiteJewel();
			}
		}
		_whiteJewelsFlying = false;
	}

	/// <summary>
	/// A case was filled (its gather is counted) or an egg grew there: the cell turns gold.
	/// </summary>
	public void SetBackgroundGolden(int x, int y) {
		StageManager.GetInstance().SetBackgroundGold(x, y);
		GameTopBannerView.GetInstance().UpdateTargetObj();
		if(StageManager.GetInstance().CheckVictory()) {
			GameVictoryPending();
		}
	}

	public void NotifyBackgroundGolden(int lastX, int lastY, GameCube cube) {
		SetBackgroundGolden(lastX, lastY);
	}

	/// <summary>
	/// After a move, once the board is still: the cubes may take power hits again, the targets shown catch up
	/// (a fruit freed by a power), ice spreads unless some broke, a bug moves unless one was destroyed and a
	/// pig comes out on pig stages.
	/// </summary>
	private void CheckFruitsMoving() {
		ResetPowerHits();
		GameTopBannerView.GetInstance().UpdateTargetObj();
		if(!_iceDestroyed) {
			SpreadIce();
		}
		if(!_bugDestroyed) {
			MoveBug();
		}
		_iceDestroyed = false;
		_bugDestroyed = false;
		if(StageManager.GetInstance().StageMode == StageManager.MODE_PIG || StageManager.GetInstance().IsGatherPig()) {
			int px, py;
			GameObject fruit = GetARandomFruitForPig(out px, out py);
			if(fruit != null) {
				GameCube cube = fruit.GetComponent(typeof(GameCube)) as GameCube;
				cube.SetCubeType(52, false);
				NotifyCubeTypeChanged(px, py, 52, cube);
			}
		}
	}

	private void SpreadIce() {
		List<GameCube> ices = new List<GameCube>();
		for(int i = _currentWindowStartRow; i < row; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube cube = CubeAt(i, j);
				if(cube != null && cube.IsSpreadIce()) {
					ices.Add(cube);
				}
			}
		}
		while(ices.Count > 0) {
			GameCube ice = ices[UnityEngine.Random.Range(0, ices.Count)];
			ices.Remove(ice);
			int x = ice.GetCOX(), y = ice.GetCOY();
			// The ice slides in from its source cell: from above, below, the right or the left.
			int[,] ways = { {x - 1, y, GameCube.TOUCH_DIRECTION_UP}, {x + 1, y, GameCube.TOUCH_DIRECTION_DOWN},
				{x, y - 1, GameCube.TOUCH_DIRECTION_LEFT}, {x, y + 1, GameCube.TOUCH_DIRECTION_RIGHT} };
			List<int> open = new List<int>();
			for(int k = 0; k < 4; k++) {
				if(PlainFruitAt(ways[k, 0], ways[k, 1]) != null) {
					open.Add(k);
				}
			}
			if(open.Count > 0) {
				int k = open[UnityEngine.Random.Range(0, open.Count)];
				PlainFruitAt(ways[k, 0], ways[k, 1]).EnableSpreadIce(ways[k, 2]);
				return;
			}
		}
	}

	private void MoveBug() {
		List<GameCube> bugs = new List<GameCube>();
		for(int i = _currentWindowStartRow; i < row; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube cube = CubeAt(i, j);
				if(cube != null && cube.IsBugCube() && !cube.IsDestroying()) {
					bugs.Add(cube);
				}
			}
		}
		while(bugs.Count > 0) {
			GameCube bug = bugs[UnityEngine.Random.Range(0, bugs.Count)];
			bugs.Remove(bug);
			int x = bug.GetCOX(), y = bug.GetCOY();
			int[,] ways = { {x + 1, y}, {x - 1, y}, {x, y - 1}, {x, y + 1} };
			List<GameCube> open = new List<GameCube>();
			for(int k = 0; k < 4; k++) {
				GameCube fruit = PlainFruitAt(ways[k, 0], ways[k, 1]);
				if(fruit != null) {
					open.Add(fruit);
				}
			}
			if(open.Count > 0) {
				// The bug and the fruit change places.
				GameCube target = open[UnityEngine.Random.Range(0, open.Count)];
				int fruitType = target.GetCubeType();
				target.SetCubeType(26, false);
				NotifyCubeTypeChanged(target.GetCOX(), target.GetCOY(), 26, target);
				bug.SetCubeType(fruitType, false);
				NotifyCubeTypeChanged(x, y, fruitType, bug);
				return;
			}
		}
	}

	/// <summary>
	/// A cube of this type was matched away at (x,y): its neighbours react. A jewel flies into a case of its
	/// colour or into a black hole, a key flies to a lock, flowers, enemies, bugs and mines take a hit, a pig is
	/// caught.
	/// </summary>
	public void CheckSpecialsAround(int x, int y, int type) {
		int[,] ways = { {x + 1, y}, {x - 1, y}, {x, y - 1}, {x, y + 1} };
		bool jewelUsed = false;
		for(int k = 0; k < 4; k++) {
			GameCube cube = CubeAt(ways[k, 0], ways[k, 1]);
			if(cube == null || cube.IsDestroying()) {
				continue;
			}
			float xD = (y - cube.GetCOY()) * tileWidth;
			float yD = (x - cube.GetCOX()) * tileHeight;
			if(cube.IsCase()) {
				if(!jewelUsed && !cube.CaseFull() && CaseJewelType(cube.GetCubeType()) == type && !JewelInFlight(cube)) {
					jewelUsed = true;
					cube.CaseJewelMoveInStart(xD, yD);
				}
			} else if(cube.IsBlackHole()) {
				if(!jewelUsed && cube.BlackHoleSize > 0 && !JewelInFlight(cube)) {
					jewelUsed = true;
					cube.BlackHoleJewelMoveInStart(xD, yD, type);
				}
			} else if(cube.IsKey()) {
				OpenALock(cube);
			} else if(cube.IsPigCube()) {
				cube.DestroyMe(0);
			} else if(cube.IsEnemyCube() || cube.IsBugCube() || cube.IsFlowerCube() || cube.IsWhiteMine1() || cube.IsWhiteMine2() || cube.IsWhiteMine3()) {
				cube.DestroyMeByPower();
			}
		}
	}

	// The jewel a case takes: red 1, blue 2, green 4, purple 5, white 6.
	private int CaseJewelType(int caseType) {
		switch(caseType) {
		case 55:
			return 1;
		case 56:
			return 2;
		case 58:
			return 4;
		case 59:
			return 5;
		case 57:
			return 6;
		}
		return -1;
	}

	// One jewel or key at a time flies into a case, black hole or lock.
	private bool JewelInFlight(GameCube cube) {
		int until;
		if(_jewelFlights.TryGetValue(cube, out until) && Time.frameCount < until) {
			return true;
		}
		_jewelFlights[cube] = Time.frameCount + JEWEL_FLY_FRAMES;
		return false;
	}

	private void OpenALock(GameCube key) {
		for(int i = _currentWindowStartRow; i < row; i++) {
			for(int j = 0; j < colum; j++) {
				GameCube cube = CubeAt(i, j);
				if(cube != null && cube.IsChainLock() && !JewelInFlight(cube)) {
					float xD = (key.GetCOY() - j) * tileWidth;
					float yD = (key.GetCOX() - i) * tileHeight;
					key.DestroyKey();
					cube.LockKeyMoveInStart(xD, yD);
					return;
				}
			}
		}
	}

	// A basic fruit in the visible window that nothing holds: no power, chain, ice, trap, nor destroy.
	private GameCube PlainFruitAt(int x, int y) {
		if(x < _currentWindowStartRow || x >= row) {
			return null;
		}
		GameCube cube = CubeAt(x, y);
		if(cube == null || cube.GetCubeType() < 1 || cube.GetCubeType() > 6) {
			return null;
		}
		if(cube.IsPowerCube() || cube.IsChained() || cube.IsSpreadIce() || cube.Trapped
		   || cube.IsDestroying() || cube.IsMoving() || cube.IsFalling()) {
			return null;
		}
		return cube;
	}

	/// <summary>
	/// Panel shake: 12 frames of random jitter of up to amount units around where the panel is.
	/// </summary>
	public void Shake(int amount) {
		if(_gamePanel == null) {
			return;
		}
		if(!_shaking) {
			_shakeOrigPosition = _gamePanel.transform.localPosition;
		}
		_shaking = true;
		shakeFrameIndex = 0;
		shakeAmt = amount;
	}

	public void AddTime(int seconds) {
		timeLimit += seconds;
		if(_gamePlaying && timeMode) {
			GameClock.GetInstance().UpdateTime(System.DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds, timeLimit);
		}
	}

	/// <summary>
	/// Grants a purchase that billing reports paid, or ends a failed one.
	/// </summary>
	public void PurchaseCorns(string code) {
		IAPConnection.GetInstance().Purchasing = false;
		int corns = 0;
		switch(code) {
		case "2000C":
			corns = 2000;
			break;
		case "5000C":
			corns = 5000;
			break;
		case "12000C":
			corns = 12000;
			break;
		case "21000C":
			corns = 21000;
			break;
		case "32000C":
			corns = 32000;
			break;
		case "45000C":
			corns = 45000;
			break;
		case "99999C":
			corns = 99999;
			break;
		case "2MIN":
			AddPurchasedTime(120);
			break;
		case "5MIN":
			AddPurchasedTime(300);
			break;
		case "REMOVEAD":
			AdBannerManager.GetInstance().DisableAd();
			break;
		case "FULL":
			AdBannerManager.GetInstance().DisableAd();
			corns = FULL_PACK_CORNS;
			break;
		case "FAIL":
			MessageWindow.GetInstance().ShowWarning("The purchase did not go through.");
			return;
		}
		if(corns > 0) {
			UserManager.GetInstance().AddCorns(corns);
			Umeng.GA.Bonus(corns, Umeng.GA.BonusSource.Source6);
		}
	}

	// Bought time counts only on a stage being played with a clock; when the time was up, play goes on.
	private void AddPurchasedTime(int seconds) {
		if(!_gamePlaying || !timeMode) {
			return;
		}
		bool timedOut = _gamePause && _pauseStartTime.Subtract(_gameStartTime).TotalMilliseconds > timeLimit * 1000;
		AddTime(seconds);
		if(timedOut) {
			MessageWindow.GetInstance().StageFailedClose();
			GameResume();
		}
	}

	#endregion

} /**** end of file ****/
