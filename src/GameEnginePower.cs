using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Powers, special cubes, props and purchases: the half of the engine that GameCube's special rules call.
/// </summary>
public partial class GameEngine : MonoBehaviour {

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
	/// A press on a power cube waits for its release: released where it was pressed it is a tap that fires
	/// the power (the press is consumed); moved, it is a drag like any other.
	/// </summary>
	public bool NotifyClickCube(int x, int y, GameObject cube) {
		GameCube gc = cube.GetComponent(typeof(GameCube)) as GameCube;
		if(gc == null || !gc.IsPowerCube()) {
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
	/// After a move, once the board is still: the cubes may take power hits again, ice spreads unless some
	/// broke, a bug moves unless one was destroyed and a pig comes out on pig stages.
	/// </summary>
	private void CheckFruitsMoving() {
		ResetPowerHits();
		if(!_iceDestroyed) {
			SpreadIce();
		}
		if(!_bugDestroyed) {
			MoveBug();
		}
		_iceDestroyed = false;
		_bugDestroyed = false;
		if(StageManager.GetInstance().StageMode == 12 || StageManager.GetInstance().IsGatherPig()) {
			int px, py;
			GameObject fruit = GetARandomFruitForPig(out px, out py);
			if(fruit != null) {
				GameCube cube = fruit.GetComponent(typeof(GameCube)) as GameCube;
				cube.ChangeCubeType(52);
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
				target.ChangeCubeType(26);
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
			Umeng.GA.Bonus(corns, (Umeng.GA.BonusSource)6);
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

} /**** end of file ****/
