/*
 * Drives one piece on a puzzle board built with Unity, NGUI sprites and iTween: its type and look,
 * its obstacle layers, its touch input, its motion and its removal. Each frame Update runs a fixed
 * priority chain. It first checks global pauses, then the frame-counted waits for diamond gather,
 * slide, destroy and fall, then steps toward the cell position GameEngine reports, then advances
 * the small bounce animation held in _sniff. Ice, chains, traps, cases and black holes absorb hits
 * in DestroyMe before a real removal starts. Every change of cell, type or existence is reported
 * back to the GameEngine singleton, which owns the board.
 */
using UnityEngine;

public class GameCube : MonoBehaviour {
	
	/// <summary>
	/// Base factor stored in _speedFactor by every move starter; StartMove multiplies it by its
	/// fast argument, so fast 2 stores 2.3.
	/// </summary>
	private const float SPEED_FACTOR_STEP = 1.15f;

	private const int PENDING_DESTROY_FRAME_COUNT = 12;
	/// <summary>
	/// Frames a pending destroy or a pending slide waits before it completes, 9 + 6 = 15. Update
	/// adds _delayFrames, so a delay of 3 completes on the 18th counted frame.
	/// </summary>
	private const int PENDING_DESTROY_FRAME_COUNT_FALL = 9 + 6;
	
	/// <summary>
	/// Frames FallOneLevel and FallNLevel wait before StartFall begins the drop. Update compares
	/// with ==, so the counter must be reset to 0 whenever a fall is queued.
	/// </summary>
	private const int PENDING_FALL_FRAME_COUNT = 6;
	
	/// <summary>
	/// Values for _sniff, the one bounce animation running at a time. 0 means none, and every
	/// starter tests _sniff &gt; 0 to stop the running one first.
	/// </summary>
	private const int SNIFF_TYPE_NONE = 0;
	private const int SNIFF_TYPE_FALL_JUMP = 1;
	private const int SNIFF_TYPE_SELECT_JUMP = 2;
	private const int SNIFF_TYPE_STAGE_JUMP = 3;
	private const int SNIFF_TYPE_DRAG_SWIPE = 4;
	private const int SNIFF_TYPE_VER_SCALE = 5;
	private const int SNIFF_TYPE_ROTATE = 6;
	private const int SNIFF_TYPE_DESTROY_SCALE = 7;
	
	private const int SNIFF_RATE_MAX = 10000;
	
	/// <summary>
	/// Swipe directions returned by CheckDirection and taken by HintWithDirection and
	/// EnableSpreadIce.
	/// </summary>
	public const int TOUCH_DIRECTION_NONE = 0;
	public const int TOUCH_DIRECTION_UP = 1;
	public const int TOUCH_DIRECTION_DOWN = 2;
	public const int TOUCH_DIRECTION_LEFT = 3;
	public const int TOUCH_DIRECTION_RIGHT = 4;

    /// <summary>
    /// Power kinds. ChangeToPowerCube sets the matching flag, InvokePower fires each set flag
    /// through GameEngine, and FruitPowerFlyToRandomFruit hands them to a flying power object.
    /// </summary>
    public const int POWER_BOMB = 1;
    public const int POWER_DESTROY_ROW = 2;
    public const int POWER_DESTROY_COLUM = 3;
    public const int POWER_DESTROY_CROSS = 4;
    public const int POWER_DESTROY_THIS_TYPE = 5;

    /// <summary>
    /// Link directions for SetSelectedType. The four straight ones draw the line one tile width
    /// long, and the four diagonal ones 1.5 tile widths long.
    /// </summary>
    private const int SELECTED_NONE = 0;
    private const int SELECTED_LEFT = 1;
    private const int SELECTED_RIGHT = 2;
    private const int SELECTED_UP = 3;
    private const int SELECTED_DOWN = 4;
    private const int SELECTED_LEFTUP = 5;
    private const int SELECTED_LEFTDOWN = 6;
    private const int SELECTED_RIGHTUP = 7;
    private const int SELECTED_RIGHTDOWN = 8;

    /// <summary>
    /// Direction stored by NotifyCubePowerGen and read back through GetPowerDirect.
    /// </summary>
    public const int CUBE_POWER_DIRECTION_LR = 1;
    public const int CUBE_POWER_DIRECTION_UD = 2;

    /// <summary>
    /// Trap looks. TRAPPED_TYPE_1 draws the overlay with the CubeTrappedFg sprite, and any other
    /// value uses trappedMud.
    /// </summary>
    public const int TRAPPED_TYPE_1 = 1;
    public const int TRAPPED_TYPE_IN_MUD = 2;

    private const float SPLIT_ALPHA_STEP = 0.04f;
    private const float SPLIT_SCALE_STEP = 1.01f;
    private const float SPLIT_SCALE_MAX = 1.1f;
	
	/// <summary>
	/// Prefabs assigned in the Unity inspector. DestroyEffectGreen marks the start of a pending
	/// destroy, and DestroyEffectPurple marks its completion or a mine stage change.
	/// </summary>
	public GameObject DestroyEffectRed;
	public GameObject DestroyEffectBlue;
	public GameObject DestroyEffectYellow;
	public GameObject DestroyEffectGreen;
	public GameObject DestroyEffectOri;
	public GameObject DestroyEffectPurple;
	public GameObject SelecteEffect;
    public GameObject skullDeathPrefab;
    public GameObject mineParticlePrefab;
    public GameObject coinsBulletPrefab;
    public GameObject coinsLightPrefab;
    public GameObject caseNumPrefab;
    public GameObject blackHoleNumPrefab;
    public GameObject hintDotPrefab;
    public GameObject DestroyRockEffectPrefab;
    public GameObject DestroyRockEffectPrefab1;
    public GameObject DestroyIceEffectPrefab;
    public GameObject mushroomDowngradePrefab;
    public GameObject EggBulletPrefab;
    public GameObject fruitTrappedBulletPrefab;
    public GameObject cubePowerPrefab;
    /// <summary>
    /// Power token attached while the cube is selected at certain selection counts. Every removal
    /// path that finds it reparents it to the power panel and sends it flying before the cube goes,
    /// so it outlives this object.
    /// </summary>
    private GameObject _cubePowerObj = null;
    public GameObject DestroyingEffectPrefab;
    public GameObject FruitScorePrefab;
    public GameObject GatherBulletPrefab;
    public GameObject TrappedPrefab;
    public GameObject TrappedLabelPrefab;
    public GameObject FruitChainPrefab;
    public GameObject TrappedEffectPrefab;
    public GameObject bombSplashPrefab;

	/// <summary>
	/// _xCo is the index that falls lower and _yCo is the other board index. Together they name the
	/// cell that GameEngine.GetCubePosition turns into the target position, and a negative value in
	/// either makes Update skip all board work.
	/// </summary>
	private int _xCo;
	private int _yCo;
	private int _currentPosX;
	private int _currentPosY;
	/// <summary>
	/// Set by every move starter and cleared on arrival. While it is set, CheckSniff does nothing
	/// and OnPress ignores presses.
	/// </summary>
	private bool _moving;
	private float _moveSpeed = 0;
	/// <summary>
	/// Makes the landing sound play only on the cube's first arrival.
	/// </summary>
	private bool _falled;
	
	private int _type;

    /// <summary>
    /// Cell where the cube last came to rest, written on arrival in Update and -1 before that.
    /// Removal, power and fall notifications report this cell rather than the current target.
    /// </summary>
    private int _lastCOX = -1;
    private int _lastCOY = -1;
	
	/// <summary>
	/// Cell last reported through NotifyMoveCubes, used as the old cell of the next report.
	/// SetGameCoordinate skips its report while these are still -1.
	/// </summary>
	private int _lastXTemp = -1;
	private int _lastYTemp = -1;
	
	/// <summary>
	/// Starts the shake-then-remove countdown. Once it is set, DestroyMe only lengthens
	/// _delayFrames and SetGameCoordinate ignores new cells, while ChangeToPowerCube clears it and
	/// so cancels the removal.
	/// </summary>
	private bool _pendingDestroy;
	private int _pendingDestroyFrameCount;
	
	private bool _destroying;
	private float destroyingTweenTime = 0.5f;
	private bool _pendingFall;
	
	private bool _falling;
	private int _pendingFallFrameCount;
	
	private float _speedFactor = 1;

	/// <summary>
	/// Sends the cube down to y = -400 instead of to its cell, and lets Update keep running while
	/// the game is paused. It is cleared on arrival without registering the cube through
	/// CubeAtPosition.
	/// </summary>
	private bool _fallingClear;
	
	/// <summary>
	/// Scale of the random shake during a pending destroy. Integer offsets from -4 to 3 times 0.6
	/// give a jitter from -2.4 to 1.8 units around lastPosition.
	/// </summary>
	private float destroyingShakeFactor = 0.6f;

	/// <summary>
	/// Extra frames added to the 15-frame destroy or slide wait. While a destroy is pending,
	/// DestroyMe keeps the largest value requested.
	/// </summary>
	private int _delayFrames;

	/// <summary>
	/// Position captured when the pending destroy starts. The shake is always computed from it, so
	/// jitter never builds up from frame to frame.
	/// </summary>
	private Vector3 lastPosition;
	
	private Quaternion cubeLineOrigRotation;
	
	/// <summary>
	/// Together with the _sniffOri fields below, this is the bounce animation state. BackupSniffPos
	/// records the transform, CheckSniff offsets from that record, and StopSniff puts it back.
	/// </summary>
	private int _sniff;
	private bool _sniffFlag;
	private float _sniffHorAmt;
	private float _sniffHorAmtMax;
	private Vector3 _sniffOriPosition;
	private Quaternion _sniffOriRotate;
	private Vector3 _sniffOriScale;
	private float _sniffRotateAmt;
	private float _sniffRotateAmttMax;

    /// <summary>
    /// Screen position of the first touch at press time; the release in OnPress and
    /// GetDragDirection both measure the swipe from it.
    /// </summary>
    private bool _press;
    private Vector3 _touchStartPosition;

    private UILabel _label;
    private UISprite _foregroundSprite;

    /// <summary>
    /// Power flags. IsPowerCube is true when any of them is set, and such a cube ignores DestroyMe
    /// until PowerFruitsLiveOneStepFlag is set.
    /// </summary>
    private bool _powerBomb;
    private bool _powerDestroyRow;
    private bool _powerDestroyColum;
    private bool _powerDestroyCross;
    private bool _powerDestroyThisType;
    public int _cubePowerDirection = CUBE_POWER_DIRECTION_LR;
    private GameObject _cubePowerObject;
    public GameObject _powerBombPrefab;
    public GameObject _powerDestroyRowPrefab;
    public GameObject _powerDestroyColumPrefab;
    public GameObject _powerDestroyThisTypePrefab;

    /// <summary>
    /// Changed with a bounce and a repaint through the Selected setter. DestroyMe and EggGrow also
    /// write the field directly, which skips the bounce.
    /// </summary>
    private bool _selected;
    private int _selectedType;
    private bool _starFlag;
    private bool _covered;
    public GameObject _cubePowerObjEx;
    private UISprite _cubeLine;

    /// <summary>
    /// A trap holds the cube until _trappedCredit rises past _targetTrappedCredit. DestroyMe adds
    /// 1, DestroyMeByPower adds 5, and the TrappedCredit setter frees the cube.
    /// </summary>
    private bool _trapped;
    private int _trappedCredit;
    private int _targetTrappedCredit;
    private UIFilledSprite _trappedFillSprite;
    private UILabel _trappedLabel;
    private int _trappedType = TRAPPED_TYPE_1;

    /// <summary>
    /// A covered cube gets a 30% grey tint on its Background sprite and OnPress ignores it;
    /// clearing the flag restores white. The setter needs a child named Background.
    /// </summary>
    public bool Covered {
        get {
            return _covered;
        }
        set {
            _covered = value;

            GameObject bg = this.transform.FindChild("Background").gameObject;
            UISprite us = bg.GetComponent(typeof(UISprite)) as UISprite;
            if (_covered) {
                us.color = new Color(0.3f, 0.3f, 0.3f, 1);
            }else {
                us.color = new Color(1, 1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Records the power object and direction handed over by GameEngine, then repaints with the
    /// current type. SetCubeType treats a non-null _cubePowerObjEx as powered, so a fruit of type 1
    /// to 6 switches to its Power sprite.
    /// </summary>
    public void NotifyCubePowerGen(GameObject cubeObj, int direct) {
        _cubePowerObjEx = cubeObj;
        _cubePowerDirection = direct;
        SetCubeType(_type, _selected);
    }

    public void NotifyCubePowerGenEx(int pType) {
        ChangeToPowerCube(pType);
    }

    /// <summary>
    /// The kind tests compare _type with the same fixed codes that SetCubeType maps to sprites.
    /// </summary>
    public bool IsDiamondCube() {
        if (_type == 100) {
            return true;
        }
        return false;
    }

    public bool IsBugCube() {
        if (_type == 26) {
            return true;
        }
        return false;
    }

    public bool IsPigCube() {
        if (_type == 52) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the three flower stages, any case cube and all three mine stages as flowers, so
    /// callers treat all of them alike.
    /// </summary>
    public bool IsFlowerCube() {
        if (_type == 46 || _type == 47 || _type == 48) {
            return true;
        }else if (IsCase()) {
            return true;
        }else if (IsWhiteMine1() || IsWhiteMine2() || IsWhiteMine3()) {
            return true;
        }else {
            return false;
        }
    }

    public bool IsEggCube() {
        if (_type == 31 || _type == 32 || _type == 33) {
            return true;
        }
        return false;
    }

    public bool IsEnemyCube() {
        if (_type == 15 || _type == 14 || _type == 13) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True while any power flag is set; SetCubeType then paints fruits 1 to 6 with their Power
    /// sprite.
    /// </summary>
    public bool IsPowerCube() {
        return (_powerDestroyColum || _powerDestroyCross || _powerDestroyRow || _powerBomb || _powerDestroyThisType);
    }

    /// <summary>
    /// Reports one kind, checking bomb first, then column, row and this-type. A cube whose only
    /// flag is cross yields -1.
    /// </summary>
    public int GetPowerType() {
        if (_powerBomb) {
            return POWER_BOMB;
        }else if (_powerDestroyColum) {
            return POWER_DESTROY_COLUM;
        }else if (_powerDestroyRow) {
            return POWER_DESTROY_ROW;
        }else if (_powerDestroyThisType) {
            return POWER_DESTROY_THIS_TYPE;
        }
        return -1;
    }

    public int GetPowerDirect() {
        return _cubePowerDirection;
    }

    /// <summary>
    /// Setting this does not refresh the counter; the number shown changes on the next Trapped or
    /// TrappedCredit assignment.
    /// </summary>
    public int TargetTrappedCredit {
        get {
            return _targetTrappedCredit;
        }
        set {
            _targetTrappedCredit = value;
        }
    }

    /// <summary>
    /// Jewels the black hole still has to swallow. It drives the number label and the spin speed in
    /// Update.
    /// </summary>
    private bool _blackHole;
    private int _blackHoleSize = 1;
    private UILabel _blackHoleNumLabel;
    private GameObject _mineParticle;
    public int BlackHoleSize {
        get {
            return _blackHoleSize;
        }
    }

    public bool IsBlackHole() {
        return _blackHole;
    }

    public bool IsWhiteMine1() {
        return _type == 80;
    }

    public bool IsWhiteMine2() {
        return _type == 81;
    }

    public bool IsWhiteMine3() {
        return _type == 82;
    }

    /// <summary>
    /// Turns the cube into the first mine stage and adds a particle child. The child is created
    /// once and kept through later stage changes.
    /// </summary>
    public void EnableWhiteMine1() {
        SetCubeType(80, false);
        if (_mineParticle == null) {
            _mineParticle = Instantiate(mineParticlePrefab) as GameObject;
            _mineParticle.transform.parent = this.transform;
            _mineParticle.transform.localScale = new Vector3(1, 1, 1);
            _mineParticle.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void EnableWhiteMine2() {
        SetCubeType(81, false);
    }

    public void EnableWhiteMine3() {
        SetCubeType(82, false);
    }

    /// <summary>
    /// Makes the cube a black hole of size sSize with type 63 and shows the size. IsChained then
    /// returns true, so OnPress ignores the cube, and DestroyMe returns before any removal.
    /// </summary>
    public void EnableBlackHole(int sSize) {
        _blackHole = true;
        _blackHoleSize = sSize;
        SetCubeType(63, false);

        // The label is created once, 1 unit in front of the cube, at depth 72 so it draws above
        // fruit sprites painted at 15 or 63.
        if (_blackHoleNumLabel == null) {
            GameObject numObj = Instantiate(blackHoleNumPrefab) as GameObject;
            numObj.transform.parent = this.transform;
            numObj.transform.localPosition = new Vector3(0, 0, -1);

            _blackHoleNumLabel = numObj.GetComponent(typeof(UILabel)) as UILabel;
            _blackHoleNumLabel.transform.localScale = new Vector3(25, 25, 10);
            _blackHoleNumLabel.depth = 72;
        }
        _blackHoleNumLabel.text = BlackHoleSize.ToString();
    }

    /// <summary>
    /// _caseCredit counts delivered jewels toward _caseTargetCredit. _caseNumSprite shows the
    /// remainder as a sprite named "+" followed by the number.
    /// </summary>
    private bool _case;
    private int _caseType = 1;
    private int _caseCredit;
    private int _caseTargetCredit = 1;
    private UISprite _caseNumSprite;
    private UISprite _caseBulletSprite;
    /// <summary>
    /// Flies a copy of the swallowed piece from offset (xD, yD) to the cube centre over 0.3 s.
    /// Bullet types 31 and 32 use egg sprites, and any other value uses Fruit, the number and
    /// Gather. The bullet is passed as the completion parameter, so the callback destroys the right
    /// one even after _caseBulletSprite points to a later bullet.
    /// </summary>
    public void BlackHoleJewelMoveInStart(float xD, float yD, int bulletType) {
        GameObject cj = Instantiate(caseNumPrefab) as GameObject;
        cj.transform.parent = this.transform;
        cj.transform.localPosition = new Vector3(xD, yD, 0);

        _caseBulletSprite = cj.GetComponent(typeof(UISprite)) as UISprite;
        _caseBulletSprite.MakePixelPerfect();
        _caseBulletSprite.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        _caseBulletSprite.depth = 72;

        if (bulletType == 31) {
            Debug.Log("BlackHoleJewelMoveInStart   egg1");
            _caseBulletSprite.spriteName = "cubeEgg1";
        }else if (bulletType == 32) {
            Debug.Log("BlackHoleJewelMoveInStart   egg2");
            _caseBulletSprite.spriteName = "cubeEgg2";
        }else {
            Debug.Log("BlackHoleJewelMoveInStart   jewel");
            _caseBulletSprite.spriteName = "Fruit" + bulletType + "Gather";
        }

        iTween.MoveTo(_caseBulletSprite.gameObject, 
                                    iTween.Hash(
                                        "position", new Vector3(0, 0, 0), 
                                        "time", 0.3f, 
                                        "easetype", iTween.EaseType.linear, 
                                        "islocal", true,
                                        "onComplete", "BlackHoleJewelsMoveComplete",
                                        "onCompleteTarget", this.gameObject,
                                        "onCompleteParams", _caseBulletSprite.gameObject
                                    ));

        // For stage 101 only, the training banner and hint close when the flight starts, and the
        // arrival callback advances the training.
        if (UserManager.GetInstance().Stage == 101) {
            Debug.Log("BlackHoleJewelsMoveComplete   CloseTrainingBanner");
            MessageWindow.GetInstance().CloseTrainingBannerIM();
            GameHint.GetInstance().Hide();
        }

        MusicManager.GetInstance().PlaySE(32, 100, 3);
    }

    /// <summary>
    /// Runs when one jewel reaches the centre: it removes the bullet, lowers the size by one and
    /// updates the label. At zero the label hides and the type becomes 64; size 2, for example,
    /// closes after the second arrival. The spin in Update stops because it needs a size above
    /// zero.
    /// </summary>
    private void BlackHoleJewelsMoveComplete(GameObject bullet) {
        Object.Destroy(bullet);
        _caseBulletSprite = null;

        if (UserManager.GetInstance().Stage == 101) {
            Debug.Log("BlackHoleJewelsMoveComplete   CheckNextTrainingStep");
            MessageWindow.GetInstance().CheckNextTrainingStep();
        }
        _blackHoleSize--;
        _blackHoleNumLabel.text = BlackHoleSize.ToString();
        if (BlackHoleSize <= 0) {
            _blackHoleNumLabel.alpha = 0;
            SetCubeType(64, false);
        }
    }

    /// <summary>
    /// Makes the cube a case of type caseType that needs cTarget jewels. The credit restarts at 0,
    /// and the counter sprite shows +cTarget, for example +3 for a target of 3. That sprite is
    /// created once, 20 units below the centre.
    /// </summary>
    public void EnableCase(int caseType, int cTarget) {
        _case = true;
        _caseType = caseType;
        _caseCredit = 0;
        _caseTargetCredit = cTarget;

        SetCubeType(caseType, false);

        if (_caseNumSprite == null) {
            GameObject cj = Instantiate(caseNumPrefab) as GameObject;
            cj.transform.parent = this.transform;
            cj.transform.localPosition = new Vector3(0, -20, 0);

            _caseNumSprite = cj.GetComponent(typeof(UISprite)) as UISprite;
            _caseNumSprite.MakePixelPerfect();
            _caseNumSprite.depth = 72;
        }
        _caseNumSprite.spriteName = "+" + (_caseTargetCredit - _caseCredit).ToString();
    }

    /// <summary>
    /// Flies a key sprite from (xD, yD) to the centre in 0.3 s; on arrival LockKeyMoveComplete
    /// breaks this cube's chain.
    /// </summary>
    public void LockKeyMoveInStart(float xD, float yD) {
        GameObject cj = Instantiate(caseNumPrefab) as GameObject;
        cj.transform.parent = this.transform;
        cj.transform.localPosition = new Vector3(xD, yD, 0);

        _caseBulletSprite = cj.GetComponent(typeof(UISprite)) as UISprite;
        _caseBulletSprite.MakePixelPerfect();
        _caseBulletSprite.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        _caseBulletSprite.depth = 72;
        _caseBulletSprite.spriteName = "ChainKey";

        iTween.MoveTo(_caseBulletSprite.gameObject,
                      iTween.Hash(
                          "position", new Vector3(0, 0, 0),
                          "time", 0.3f,
                          "easetype", iTween.EaseType.linear,
                          "islocal", true,
                          "onComplete", "LockKeyMoveComplete",
                          "onCompleteTarget", this.gameObject,
                          "onCompleteParams", _caseBulletSprite.gameObject
                      ));

        if (UserManager.GetInstance().Stage == 91) {
            MessageWindow.GetInstance().CloseTrainingBanner();
            GameHint.GetInstance().Hide();
        }

        MusicManager.GetInstance().PlaySE(32, 100, 3);
    }

    /// <summary>
    /// Unlocks the cube. The rock effect plays, the chain child is removed, the board background
    /// under the cell is blanked and the cube is deselected, and only then is GameEngine told that
    /// the cell is no longer chained.
    /// </summary>
    private void LockKeyMoveComplete(GameObject bullet) {
        Object.Destroy(bullet);
        _caseBulletSprite = null;

        GameObject rockObj = Instantiate(DestroyRockEffectPrefab) as GameObject;
        rockObj.transform.parent = this.transform;
        rockObj.transform.localPosition = new Vector3(0, 0, -100);
        rockObj.transform.localScale = new Vector3(1, 1, 1);

        DisableChain();

        StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);

        SetSelectedType(SELECTED_NONE);
        Selected = false;

        GameEngine.GetInstance().NotifyCubeNChained(_xCo, _yCo, _type, this.gameObject);

        MusicManager.GetInstance().PlaySE(16, 100, 2);

        if (UserManager.GetInstance().Stage == 61) {
            Debug.Log("CaseJewelsMoveComplete   CheckNextTrainingStep");
            MessageWindow.GetInstance().CheckNextTrainingStep();
        }
    }

    /// <summary>
    /// Flies a jewel matching this case's type from (xD, yD) to the centre. Types 55 to 59 each
    /// pick their own gather sprite, and any other type keeps the prefab's sprite. On arrival one
    /// credit is added.
    /// </summary>
    public void CaseJewelMoveInStart(float xD, float yD) {
        GameObject cj = Instantiate(caseNumPrefab) as GameObject;
        cj.transform.parent = this.transform;
        cj.transform.localPosition = new Vector3(xD, yD, 0);

        _caseBulletSprite = cj.GetComponent(typeof(UISprite)) as UISprite;
        _caseBulletSprite.MakePixelPerfect();
        _caseBulletSprite.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        _caseBulletSprite.depth = 72;

        if (_type == 56) {
            _caseBulletSprite.spriteName = "Fruit2Gather";
        }

        if (_type == 55) {
            _caseBulletSprite.spriteName = "Fruit1Gather";
        }

        if (_type == 57) {
            _caseBulletSprite.spriteName = "Fruit6Gather";
        }

        if (_type == 59) {
            _caseBulletSprite.spriteName = "Fruit5Gather";
        }

        if (_type == 58) {
            _caseBulletSprite.spriteName = "Fruit4Gather";
        }

        iTween.MoveTo(_caseBulletSprite.gameObject, 
                                    iTween.Hash(
                                        "position", new Vector3(0, 0, 0), 
                                        "time", 0.3f, 
                                        "easetype", iTween.EaseType.linear, 
                                        "islocal", true,
                                        "onComplete", "CaseJewelsMoveComplete",
                                        "onCompleteTarget", this.gameObject,
                                        "onCompleteParams", _caseBulletSprite.gameObject
                                    ));

        if (UserManager.GetInstance().Stage == 61) {
            MessageWindow.GetInstance().CloseTrainingBanner();
            GameHint.GetInstance().Hide();
        }

        MusicManager.GetInstance().PlaySE(32, 100, 3);
    }

    /// <summary>
    /// Removes the arrived bullet, advances the training on stage 61, and adds one jewel to the
    /// case.
    /// </summary>
    private void CaseJewelsMoveComplete(GameObject bullet) {
        Object.Destroy(bullet);
        _caseBulletSprite = null;

        if (UserManager.GetInstance().Stage == 61) {
            Debug.Log("CaseJewelsMoveComplete   CheckNextTrainingStep");
            MessageWindow.GetInstance().CheckNextTrainingStep();
        }

        CaseAddJewel();
    }

    /// <summary>
    /// Adds one jewel. On reaching the target, the counter hides, gather type 60 is added to the
    /// stage, the cube becomes the full case and its cell turns golden; target 2 shows +1 after the
    /// first jewel and turns full on the second. EnableCase must have run first, since it creates
    /// the counter sprite.
    /// </summary>
    public void CaseAddJewel() {
        _caseCredit++;
        if (_caseCredit >= _caseTargetCredit) {
            _caseNumSprite.alpha = 0;
            StageManager.GetInstance().AddGatherType(60);
            SetCubeType(60, false);

            GameEngine.GetInstance().SetBackgroundGolden(_xCo, _yCo);
        }else {
            _caseNumSprite.spriteName = "+" + (_caseTargetCredit - _caseCredit).ToString();
        }
    }

    /// <summary>
    /// True once the delivered jewels reach the target, and it stays true if more arrive.
    /// </summary>
    public bool CaseFull() {
        return _caseCredit >= _caseTargetCredit;
    }

    public bool IsCase() {
        return _case;
    }

    /// <summary>
    /// hintPos holds four corner points as x,y pairs in local units; hintIndex counts the legs the
    /// dot has started.
    /// </summary>
    private int[] hintPos;
    private int hintIndex = 0;
    private GameObject hintDot;
    /// <summary>
    /// Replaces any running hint dot with a new one. The dot starts at the fourth corner and walks
    /// the square for the chosen direction, 0.4 s per side, with its first leg going to corner 0.
    /// On the first call direct must be one of the four directions, because only those cases fill
    /// hintPos.
    /// </summary>
    public GameObject HintWithDirection(int direct) {
        if (hintDot != null) {
            Destroy(hintDot);
        }
        switch (direct) {
            case TOUCH_DIRECTION_LEFT:
                hintPos = new int[]{-40,120, 40,120, 40,-40, -40,-40};
                break;
            case TOUCH_DIRECTION_RIGHT:
                hintPos = new int[]{-40,40, 40,40, 40,-120, -40,-120};
                break;
            case TOUCH_DIRECTION_UP:
                hintPos = new int[]{-120,40, 40,40, 40,-40, -120,-40};
                break;
            case TOUCH_DIRECTION_DOWN:
                hintPos = new int[]{-40,40, 120,40, 120,-40, -40,-40};
                break;
        }
        hintIndex = 0;
        hintDot = Instantiate(hintDotPrefab) as GameObject;
        hintDot.transform.parent = this.transform;
        hintDot.transform.localScale = new Vector3(1,1,1);
        hintDot.transform.localPosition = new Vector3(hintPos[6], hintPos[7], -10);

        iTween.MoveTo(hintDot, iTween.Hash("position", new Vector3(hintPos[hintIndex*2], hintPos[hintIndex*2+1], -10), "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true, "onComplete", "HintDotMoveComplete", "onCompleteTarget", this.gameObject));

        hintIndex++;
        return hintDot;
    }

    /// <summary>
    /// Chains the next leg each time a leg ends. hintIndex % 4 wraps the corners, so the legs run
    /// to corners 0,1,2,3,0,1,2,3, and at hintIndex 8 the dot is destroyed after eight legs, 3.2 s
    /// in all. A null hintDot, left after OnPress removes the dot, ends the chain.
    /// </summary>
    private void HintDotMoveComplete() {
        if (hintDot == null) {
            return;
        }
        if (hintIndex >= 8) {
            Destroy(hintDot);
            hintDot = null;
            return;
        }

        iTween.MoveTo(hintDot, iTween.Hash("position", new Vector3(hintPos[(hintIndex%4)*2], hintPos[(hintIndex%4)*2+1], -10), "time", 0.4f, "easetype", iTween.EaseType.linear, "islocal", true, "onComplete", "HintDotMoveComplete", "onCompleteTarget", this.gameObject));
        hintIndex++;
    }

    public int TrappedType {
        get {
            return _trappedType;
        }
        set {
            _trappedType = value;
        }
    }

    /// <summary>
    /// Setting true creates, or finds by name, the overlay child CubeTrappedBg and the counter
    /// child CubeTrappedFg, picks the look from TrappedType and shows target minus credit. Setting
    /// false only hides both children, so a later trap reuses them. The names must stay as they
    /// are, because every lookup goes through FindChild.
    /// </summary>
    public bool Trapped { 
        get {
            return _trapped;
        }
        set {
            _trapped = value;
            if (_trapped) {
                GameObject go = null;
                if (this.transform.FindChild("CubeTrappedBg") != null) {
                    go = this.transform.FindChild("CubeTrappedBg").gameObject;
                }else {
                    go = Instantiate(TrappedPrefab) as GameObject;
                    go.transform.parent = this.transform;
                    go.transform.localPosition = new Vector3(0, 0, 0);
                    go.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                    go.name =  "CubeTrappedBg";
                }
                _trappedFillSprite = go.GetComponent(typeof(UIFilledSprite)) as UIFilledSprite;
                if (_trappedType == TRAPPED_TYPE_1) {
                    _trappedFillSprite.spriteName = "CubeTrappedFg";
                }else {
                    _trappedFillSprite.spriteName = "trappedMud";
                }
                _trappedFillSprite.fillAmount = 1f;
                _trappedFillSprite.color = new Color(0.8f, 0.8f, 0.8f, 0.88f);
                _trappedFillSprite.alpha = 0.88f;
                _trappedFillSprite.depth = 19;

                if (this.transform.FindChild("CubeTrappedFg") != null) {
                    go = this.transform.FindChild("CubeTrappedFg").gameObject;
                }else {
                    go = Instantiate(TrappedLabelPrefab) as GameObject;
                    go.transform.parent = this.transform;
                    go.transform.localPosition = new Vector3(30, -30, -20);
                    go.transform.localScale = new Vector3(35, 35, 1);
                    go.name =  "CubeTrappedFg";
                }
                _trappedLabel = go.GetComponent(typeof(UILabel)) as UILabel;
                _trappedLabel.text = (_targetTrappedCredit - _trappedCredit).ToString();
                _trappedLabel.alpha = 1;
                _trappedLabel.depth = 72;
            }else {
                GameObject go = null;
                if (this.transform.FindChild("CubeTrappedBg") != null) {
                    go = this.transform.FindChild("CubeTrappedBg").gameObject;
                    _trappedFillSprite = go.GetComponent(typeof(UIFilledSprite)) as UIFilledSprite;
                    _trappedFillSprite.fillAmount = 1f;
                    _trappedFillSprite.alpha = 0f;
                }
                
                if (this.transform.FindChild("CubeTrappedFg") != null) {
                    go = this.transform.FindChild("CubeTrappedFg").gameObject;
                    _trappedLabel = go.GetComponent(typeof(UILabel)) as UILabel;
                    _trappedLabel.alpha = 0;
                }
            }
        }
    }

    /// <summary>
    /// Applies the collected credit to the target, floored at 0; a target of 5 with credit 3 leaves
    /// 2. When the target reaches 0, the trap hides and the rescue count rises by one.
    /// </summary>
    public void UpdateTrappedCredit() {
        _targetTrappedCredit -= _trappedCredit;
        if (_targetTrappedCredit < 0) {
            _targetTrappedCredit = 0;
        }
        if (TargetTrappedCredit <= 0) {
            Trapped = false;
            StageManager.GetInstance().RescueNum += 1;
        }
    }

    /// <summary>
    /// Sets the credit and rebuilds or refreshes the overlay and the counter. The counter shows
    /// target minus credit while the credit does not exceed the target, so with target 3, credit 3
    /// shows 0 and credit 4 frees the cube.
    /// </summary>
    public int TrappedCredit {
        get {
            return _trappedCredit;
        }
        set {
            _trappedCredit = value;
            GameObject go = null;
            if (this.transform.FindChild("CubeTrappedBg") != null) {
                go = this.transform.FindChild("CubeTrappedBg").gameObject;
            }else {
                go = Instantiate(TrappedPrefab) as GameObject;
                go.transform.parent = this.transform;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
                go.name =  "CubeTrappedBg";
            }
            _trappedFillSprite = go.GetComponent(typeof(UIFilledSprite)) as UIFilledSprite;
            if (_trappedType == TRAPPED_TYPE_1) {
                _trappedFillSprite.spriteName = "CubeTrappedFg";
            }else {
                _trappedFillSprite.spriteName = "trappedMud";
            }
            _trappedFillSprite.fillAmount = 1f;
            _trappedFillSprite.color = new Color(0.8f, 0.8f, 0.8f, 0.88f);
            _trappedFillSprite.alpha = 0.88f;
            _trappedFillSprite.depth = 19;

            if (this.transform.FindChild("CubeTrappedFg") != null) {
                go = this.transform.FindChild("CubeTrappedFg").gameObject;
            }else {
                go = Instantiate(TrappedLabelPrefab) as GameObject;
                go.transform.parent = this.transform;
                go.transform.localPosition = new Vector3(30, -30, -20);
                go.transform.localScale = new Vector3(35, 35, 1);
                go.name =  "CubeTrappedFg";
            }
            _trappedLabel = go.GetComponent(typeof(UILabel)) as UILabel;
            _trappedLabel.alpha = 1;
            _trappedLabel.depth = 20;
            if (_targetTrappedCredit >= _trappedCredit) {
                _trappedLabel.text = (_targetTrappedCredit - _trappedCredit).ToString();
            }else {
                // Trapped is cleared before DestroyMe is called, so DestroyMe skips its trapped
                // branch instead of adding credit and coming back into this setter. The rescue is
                // counted, the top banner is refreshed, and victory is checked.
                _trappedLabel.text = string.Empty;
                Trapped = false;

                DestroyMe();
                StageManager.GetInstance().RescueNum += 1;
                GameTopBannerView.GetInstance().UpdateTargetObj();
                if (StageManager.GetInstance().CheckVictory()) {
                    GameEngine.GetInstance().GameVictoryPending();
                }
            }
        }
    }

    private int _fruitScore = 200;
    public int FruitScore {
        get {
            return _fruitScore;
        }
        set {
            _fruitScore = value;
        }
    }

    private UISprite _cubeBackgroundSprite;
    private UIImageButton _cubeImageButton;
	
	// Use this for initialization
	private void Start () {
        // Reads the move speed from GameEngine and caches the Background sprite and the image
        // button. Update's black hole spin uses that sprite, and SetCubeTypeSelected does nothing
        // until the button is cached.
        _moveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed();
		_pendingFall = false;
		_falling = false;
		_destroying = false;
		_fallingClear = false;

        _cubeBackgroundSprite = this.transform.FindChild("Background").GetComponent(typeof(UISprite)) as UISprite;
        _cubeImageButton = this.GetComponent(typeof(UIImageButton)) as UIImageButton;
        _press = false;
        _sniffOriPosition = this.transform.localPosition;
        _selected = false;
        _selectedType = SELECTED_NONE;
        int nato = UnityEngine.Random.Range(1, 5);
	}

    /// <summary>
    /// A change in either direction plays the select bounce, and then the sprite is repainted for
    /// the new state. While selected past stage 2, a power token is attached once when
    /// GameEngine.SelectedJewels is 6, 12, 17, 21, 24, 27 or 30. Deselecting, or any stage up to 2,
    /// destroys the token, while being selected at any other count keeps an existing one.
    /// </summary>
    public bool Selected {
        get {
            return _selected;
        }
        set {
            if (value && !_selected) {
                SniffSelectJump();
            }
            if (!value && _selected) {
                SniffSelectJump();
            }
            _selected = value;
            SetCubeType(_type, _selected);
            if (_selected && UserManager.GetInstance().Stage > 2) {
                if (GameEngine.GetInstance().SelectedJewels == 6 || GameEngine.GetInstance().SelectedJewels == 12 || GameEngine.GetInstance().SelectedJewels == 17 || GameEngine.GetInstance().SelectedJewels == 21 || GameEngine.GetInstance().SelectedJewels == 24 || GameEngine.GetInstance().SelectedJewels == 27 || GameEngine.GetInstance().SelectedJewels == 30) {
                    Debug.Log("cube power generated!!!!!!!!!!!!!!");
                    if (_cubePowerObj == null) {
                        _cubePowerObj = Instantiate(cubePowerPrefab) as GameObject;
                        _cubePowerObj.transform.parent = this.transform;
                        _cubePowerObj.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                        _cubePowerObj.transform.localPosition = new Vector3(0, 0, 0);
                    }
                }
            }else {
                if (_cubePowerObj != null) {
                    Destroy(_cubePowerObj);
                    _cubePowerObj = null;
                }
            }
        }
    }
    
    private void SetCubeLineColor() {

    }

    /// <summary>
    /// Plays the destroying effect at the cube's world position, 0.1 lower in z, then switches the
    /// type and paints it unselected. DestroyMeByPower uses it for stepwise upgrades.
    /// </summary>
    public void ChangeCubeType(int t) {
        GameObject go = Instantiate(DestroyingEffectPrefab) as GameObject;
        go.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
        SetCubeType(t, false);
    }

    public GameObject cubeLinePrefab;

    /// <summary>
    /// Creates the link line child once, keeping its starting rotation and an almost invisible
    /// alpha of 0.01 until SetSelectedType raises it. After DestroyCubeLine, Unity's null check
    /// treats the destroyed sprite as null, so a fresh line is built.
    /// </summary>
    private void CreateCubeLine() {
        if (_cubeLine == null) {
            GameObject cl = Instantiate(cubeLinePrefab) as GameObject;
            cl.transform.parent = this.transform;
            cl.transform.localPosition = new Vector3(0, 0, 0);
            cl.name =  "CubeLine";
            _cubeLine = cl.GetComponent(typeof(UISprite)) as UISprite;
            cubeLineOrigRotation = _cubeLine.transform.localRotation;
            _cubeLine.alpha = 0.01f;
        }
        // Each direction turns the line from where it was made, not from the last direction.
        _cubeLine.transform.localRotation = cubeLineOrigRotation;
    }

    /// <summary>
    /// Destroys the line's object. The field keeps its reference, but Unity compares destroyed
    /// objects equal to null, so CreateCubeLine works again later.
    /// </summary>
    private void DestroyCubeLine() {
        if (_cubeLine != null) {
            Destroy(_cubeLine.gameObject);
        }
    }

    /// <summary>
    /// Stores the link direction and, only while selected, draws the line. Right keeps the starting
    /// rotation, up turns it 90°, left 180° and down 270°, while the diagonals turn it 45°, 135°,
    /// 225° and 315° and stretch it to 1.5 tile widths. SELECTED_NONE or any other value removes
    /// the line. A direction stored while unselected is not drawn until this is called again.
    /// </summary>
    public void SetSelectedType(int t) {
        _selectedType = t;
        if (!_selected) {
            return;
        }
        switch (_selectedType) {
            case SELECTED_LEFT:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 180);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHT:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_DOWN:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 270);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_UP:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 90);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHTUP:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 45);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_LEFTUP:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 135);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_LEFTDOWN:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 225);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            case SELECTED_RIGHTDOWN:
                this.CreateCubeLine();
                SetCubeLineColor();
                _cubeLine.alpha = 1;
                _cubeLine.transform.Rotate(new Vector3(0, 0, 1), 315);
                _cubeLine.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth * 1.5f, GameEngine.GetInstance().tileWidth, 1);
                _cubeLine.MarkAsChanged();
                break;
            default:
                this.DestroyCubeLine();
                break;
        }
    }

	// Update is called once per frame
    private void Update() {

        // Black holes with jewels left spin at 15° per second per jewel, so size 3 turns at 45°
        // per second, and a level-3 chain spins its sprite at a fixed 45° per second. Both run
        // before the pause check, so they keep turning while paused.
        if (IsBlackHole() && BlackHoleSize > 0) {
            _cubeBackgroundSprite.transform.Rotate(new Vector3(0, 0, -1), 15 * BlackHoleSize * Time.deltaTime);
        }

        if (IsChain3()) {
            chainSprite.transform.Rotate(new Vector3(0, 0, -1), 15 * (3) * Time.deltaTime);
        }
		
		// A pause freezes everything except a falling-clear drop, which has to finish leaving the
		// board.
		if (GameEngine.GetInstance().IsGamePause() && !_fallingClear) {
			return;
		}
		
		// While cubes splash, or powers or eggs fly, only the bounce animation advances; board
		// moves and countdowns wait, and their frames are not counted.
		if (GameEngine.GetInstance().SplashingCubes) {
			CheckSniff();
			return;
		}

		if (GameEngine.GetInstance().HavePowerFlying()) {
			CheckSniff();
			return;
		}
		
		if (GameEngine.GetInstance().HaveEggFlying()) {
			CheckSniff();
			return;
		}
		
		// A cube without a board cell does no board work and does not bounce.
		if (_xCo < 0 || _yCo < 0) {
			return;
		}

        // A queued diamond gather fires on the 37th counted frame, because the index must exceed
        // 36.
        if (_pendingDiamondGather) {
            _pendingDiamondFrameIndex++;
            if (_pendingDiamondFrameIndex > DIAMOND_GATHER_PENDING_FRAMES) {
                DiamondGather();
                _pendingDiamondGather = false;
            }
        }

        // A queued slide waits 15 + _delayFrames frames. It then reports this cube gone from its
        // old cell, takes the new cell and starts moving at normal speed.
        if (_pendingSlide) {
            _pendingSlideFrameIndex ++;
            if (_pendingSlideFrameIndex == (PENDING_DESTROY_FRAME_COUNT_FALL + _delayFrames)) {
                _pendingSlide = false;
                GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _xCo, _yCo, false);
                _xCo = _pendingSlideX;
                _yCo = _pendingSlideY;
                StartMove(1.0f);
            }
        }

		// During a pending destroy the cube shakes around lastPosition every frame, runs its
		// destroy swell, and returns before any fall or move. The removal fires when the count
		// reaches 15 + _delayFrames; a false result from NotifyDestroyed steps the count back, so
		// the same count is reached again next frame.
		if (_pendingDestroy) {
			_pendingDestroyFrameCount ++;
			
			if (_pendingDestroyFrameCount == (PENDING_DESTROY_FRAME_COUNT_FALL+ _delayFrames)) {
                if (!NotifyDestroyed(false)) {
                    _pendingDestroyFrameCount --;
                }
            }
			
			this.transform.localPosition = new Vector3(lastPosition.x + UnityEngine.Random.Range(-4, 4) * destroyingShakeFactor, lastPosition.y + UnityEngine.Random.Range(-4, 4) * destroyingShakeFactor, lastPosition.z);
			
			CheckDestroySniff();
			return;
		}
		
		// A queued fall waits 6 frames before StartFall begins the actual drop.
		if (_pendingFall) {
			_pendingFallFrameCount ++;
			if (_pendingFallFrameCount == PENDING_FALL_FRAME_COUNT) {
				StartFall();
                _pendingFall = false;
            }
		}
		
		// A moving cube holds still while any cube is being destroyed, so falls only go ahead once
		// removals finish.
		if (_moving) {
			if (GameEngine.GetInstance().HaveDestroyingCubes()) {
				CheckSniff();
				return;
			}
			
			// The target is the current cell's position from GameEngine; a falling-clear cube
			// keeps x but heads for y = -400.
			Vector3 target = GameEngine.GetInstance().GetCubePosition(_xCo, _yCo);
			if (_fallingClear) {
                target = new Vector3(target.x, -400f, target.z);
			}
			bool hitStageFloor = false;
			// Arrival needs x and y to be exactly equal, which the snapping below provides once
			// less than one step is left. On arrival the cube bounces, clears its move flags,
			// records this cell in _lastCOX and _lastCOY and registers with GameEngine, while a
			// falling-clear cube only drops its flag.
			if (this.transform.localPosition.x == target.x && this.transform.localPosition.y == target.y) {
                if (sniffDragSwiping) {
                    sniffDragSwiping = false;
                    this.transform.localRotation = _sniffOriRotate;
                    SetCubeType(_type, false);
                    GameEngine.GetInstance().NotifyCubeDragSwipeFinished(_lastCOX, _lastCOY, this.gameObject);
                    SniffDragSwipe(sniffDragSwipLeft);
                }else {
                    SniffFallJump();
                }
				_moving = false;
                _fruitsMoveFlag = false;
                _fruitsDragFlag = false;

                _lastCOX = _xCo;
                _lastCOY = _yCo;
				_falling = false;
				if (!_fallingClear) {
					GameEngine.GetInstance().CubeAtPosition(_xCo, _yCo, _type, this.gameObject);
				}else {
					_fallingClear = false;
				}
				// The landing sound plays once per cube, on its first arrival.
				if (!_falled) {
					_falled = true;
					MusicManager.GetInstance().PlaySE(2, 100, 2);
				}
				return;
			}else {

                // Vertical step: when less than one step is left the cube snaps to the target;
                // otherwise it moves by MoveSpeed. Every step sets z to 0.
                if (this.transform.localPosition.y != target.y) {
                    if (this.transform.localPosition.y > target.y) {
                        if (this.transform.localPosition.y - target.y < MoveSpeed) {
                            this.transform.localPosition = new Vector3(this.transform.localPosition.x, target.y, 0);
                            if (Trapped && TrappedType == TRAPPED_TYPE_1) {
                                Debug.Log("Update  enter stop move  y=" + this.transform.localPosition.y);
                            }
                        }else {
                            float nextCubePosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo);
                            float nextLeftTopPosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo + 1);
                            float nextRightTopPosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo - 1);
                            if (this.transform.localPosition.x == target.x) {
                                nextCubePosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo);
                            }else if (this.transform.localPosition.x < target.x) {
                                nextCubePosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo + 1);
                            }else {
                                nextCubePosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo - 1);
                            }
                            nextCubePosY = GameEngine.GetInstance().GetCubePosYWithTargetEx(_xCo - 1, _yCo);
                            // When the cell below reports a positive y, the cube stops one tile
                            // above it. With y 300, MoveSpeed 20, a value of 150 below and
                            // tileHeight 80, 280 > 230, so it moves to 280. Once a step would come
                            // within a tile, hitStageFloor holds the cube this frame and blocks
                            // sideways steps other than a final snap. A value of 0 or less lets it
                            // fall freely.
                            if (nextCubePosY > 0) {
                                if (this.transform.localPosition.y - MoveSpeed > nextCubePosY + GameEngine.GetInstance().tileHeight) {
                                    this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - MoveSpeed, 0);
                                }else {
                                    hitStageFloor = true;
                                }
                            }else {
                                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - MoveSpeed, 0);
                            }
                        }
                    }else {
                        // Moving up needs no floor check: the cube steps up, or snaps when within
                        // one step.
                        if (target.y - this.transform.localPosition.y < MoveSpeed) {
                            this.transform.localPosition = new Vector3(this.transform.localPosition.x, target.y, 0);
                        }else {
                            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + MoveSpeed, 0);
                        }
                    }
                }
				
				// The horizontal step mirrors the vertical one: it snaps when within one step, and
				// otherwise steps unless the floor check held the cube this frame.
				if (this.transform.localPosition.x != target.x) {
					if (this.transform.localPosition.x > target.x) {
						if (this.transform.localPosition.x - target.x < MoveSpeed) {
							this.transform.localPosition = new Vector3(target.x, this.transform.localPosition.y, 0);

						}else if (!hitStageFloor) {
							this.transform.localPosition = new Vector3(this.transform.localPosition.x - MoveSpeed, this.transform.localPosition.y, 0);
                        }
                    }else {
						if (target.x - this.transform.localPosition.x < MoveSpeed) {
							this.transform.localPosition = new Vector3(target.x, this.transform.localPosition.y,0);
                        }else if (!hitStageFloor) {
							this.transform.localPosition = new Vector3(this.transform.localPosition.x + MoveSpeed, this.transform.localPosition.y,0);
                        }
                    }
                }
			}
		}//move
		// Bounce animations advance after movement. CheckSniff does nothing while the cube is
		// moving or waiting to fall or to be destroyed.
		CheckSniff();
	}//update

    /// <summary>
    /// Every Sniff starter stops the running animation, which restores the saved pose. It then
    /// saves the current transform as the new rest pose and resets its own amount to 1, phase to 1
    /// and direction to true. dLeft picks the side the wobble tilts to.
    /// </summary>
    public void SniffDragSwipe(bool dLeft) {
        if (_sniff > 0) {
            StopSniff();
        }

        BackupSniffPos();
        _sniff = SNIFF_TYPE_DRAG_SWIPE;
        sniffDragSwipeToLeft = dLeft;
        sniffDragSwipeDirection = true;
        sniffDragSwipeWScaleAmt = 1;
        sniffDragSwipeScaleTimes = 1;
    }

    /// <summary>
    /// Starts the destroy swell, which CheckDestroySniff runs during the pending destroy because
    /// CheckSniff is idle then.
    /// </summary>
    public void SniffDestroyJump() {
        if (_sniff > 0) {
            StopSniff();
        }

        BackupSniffPos();
        _sniff = SNIFF_TYPE_DESTROY_SCALE;
        sniffDestroyScaleDirection = true;
        sniffDestroyScaleAmt = 1;
        sniffDestroyScaleTimes = 1;
    }

    /// <summary>
    /// Starts the stage bounce, which CheckSniff steps by a fixed 0.075 per frame, not by elapsed
    /// time.
    /// </summary>
    public void SniffStageJump() {
        if (_sniff > 0) {
            StopSniff();
        }

        BackupSniffPos();
        _sniff = SNIFF_TYPE_STAGE_JUMP;
        sniffStageJumpDirection = true;
        sniffStageJumpWScaleAmt = 1;
        sniffStageJumpScaleTimes = 1;
    }

    /// <summary>
    /// Starts the select bounce. The Selected setter plays it on every change of selection, and
    /// mine and flower upgrades play it too.
    /// </summary>
    public void SniffSelectJump() {
        if (_sniff > 0) {
            StopSniff();
        }

        BackupSniffPos();
        _sniff = SNIFF_TYPE_SELECT_JUMP;
        sniffSelectJumpDirection = true;
        sniffSelectJumpWScaleAmt = 1;
        sniffSelectJumpScaleTimes = 1;
    }

    /// <summary>
    /// Starts the landing dip that Update plays when a cube arrives at its cell.
    /// </summary>
    public void SniffFallJump() {
        if (_sniff > 0) {
            StopSniff();
        }

        BackupSniffPos();
        _sniff = SNIFF_TYPE_FALL_JUMP;
        sniffFallJumpDirection = true;
        sniffFallJumpWScaleAmt = 1;
        sniffFallJumpScaleTimes = 1;
    }

    private bool _backupedPos;
    private bool sniffDragSwiping;
    private int _backupDragDirection;

    /// <summary>
    /// Saves the rest pose that the animations offset from and that StopSniff restores. Once any
    /// pose has been saved, _backupedPos stays set.
    /// </summary>
    private void BackupSniffPos() {
        _backupedPos = true;
        _sniffOriPosition = this.transform.localPosition;
        _sniffOriRotate = this.transform.localRotation;
        _sniffOriScale = this.transform.localScale;
    }

    private void CheckDestroySniff() {
        if (_sniff != SNIFF_TYPE_DESTROY_SCALE) {
            return;
        }
        // The cube swells to 1.2 and eases back to 1.1 over the pending destroy's frames.
        if (sniffDestroyScaleDirection) {
            // At 1.16 per second, the swell from 1 to 1.2 takes about 0.17 s and the ease back to
            // 1.1 about 0.09 s. Scale is written on x and y each frame, so after the swell ends
            // the cube keeps 1.1 until it is removed.
            sniffDestroyScaleAmt += sniffDestroyScaleStep * Time.deltaTime;
            if (sniffDestroyScaleAmt >= 1.2f) {
                sniffDestroyScaleDirection = false;
            }
        }else {
            sniffDestroyScaleAmt -= sniffDestroyScaleStep * Time.deltaTime;
            if (sniffDestroyScaleAmt <= 1.1f) {
                _sniff = SNIFF_TYPE_NONE;
            }
        }
        transform.localScale = new Vector3(sniffDestroyScaleAmt, sniffDestroyScaleAmt, 1);
    }

    /// <summary>
    /// Steps of the bounce amounts. Fall, select and destroy are per second and are multiplied by
    /// Time.deltaTime; stage and drag swipe are per frame.
    /// </summary>
    private const float sniffFallJumpScaleStep = 3f;

    private const float sniffSelectJumpScaleStep = 3f;

	private const float sniffStageJumpScaleStep = 0.075f;

    private const float sniffDragSwipeScaleStep = 0.04f;

    private const float sniffDestroyScaleStep = 1.16f;

    /// <summary>
    /// Per-animation state: direction true is the first half of the current phase, the amount is
    /// the value the vertical offset is computed from, and ScaleTimes counts the phases.
    /// </summary>
    private bool sniffFallJumpDirection = true;
    private float sniffFallJumpWScaleAmt = 1f;
    private int sniffFallJumpScaleTimes = 1;

    private bool sniffSelectJumpDirection = true;
    private float sniffSelectJumpWScaleAmt = 1f;
    private int sniffSelectJumpScaleTimes = 1;

    private bool sniffStageJumpDirection = true;
    private float sniffStageJumpWScaleAmt = 1f;
    private int sniffStageJumpScaleTimes = 1;
    private bool sniffDragSwipLeft = true;
    private bool sniffDragSwipeToLeft = true;
    private bool sniffDragSwipeDirection = true;
    private float sniffDragSwipeWScaleAmt = 1f;
    private int sniffDragSwipeScaleTimes = 1;
    private bool sniffDestroyScaleDirection = true;
    private float sniffDestroyScaleAmt = 1;
    private int sniffDestroyScaleTimes = 1;

    /// <summary>
    /// Advances the current animation by one frame. Each branch turns its amount into a y offset of
    /// tileHeight × (1 − amount) from the saved pose, so with tileHeight 80 an amount of 0.88 lifts
    /// the cube 9.6 and 1.08 lowers it 6.4. The end of a phase switches the direction or the phase,
    /// and the last phase calls StopSniff.
    /// </summary>
    private void CheckSniff() {
        
        // Animations wait while the cube is queued to fall, pending destroy or moving; the destroy
        // swell has its own runner, CheckDestroySniff.
        if (_pendingFall || _pendingDestroy || _moving) {
            return;
        }
        
        if (_sniff > 0) {
            switch (_sniff) {
                case SNIFF_TYPE_DESTROY_SCALE:
                    if (sniffDestroyScaleDirection) {
                        switch (sniffDestroyScaleTimes) {
                            case 1:
                                sniffDestroyScaleAmt += sniffDestroyScaleStep * Time.deltaTime;
                                if (sniffDestroyScaleAmt >= 1.2f) {
                                    sniffDestroyScaleDirection = false;
                                }else {
                                }
                                break;
                        }
                    }else {
                        switch (sniffFallJumpScaleTimes) {
                            case 1:
                                sniffDestroyScaleAmt -= sniffDestroyScaleStep * Time.deltaTime;
                                if (sniffDestroyScaleAmt <= 1.1f) {
                                    _sniff = SNIFF_TYPE_NONE;
                                    return;
                                }
                                break;
                        }
                    }
                    
                    float destroyOffset = GameEngine.GetInstance().tileHeight * (1f - sniffFallJumpWScaleAmt);
                    transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + destroyOffset, _sniffOriPosition.z);
                    break;
                // Landing dip: the amount rises to 1.08, which lowers the cube by 8% of a tile,
                // then falls back to 1, where the dip ends and the pose is restored.
                case SNIFF_TYPE_FALL_JUMP:
                    if (sniffFallJumpDirection) {
                        switch (sniffFallJumpScaleTimes) {
                            case 1:
                                sniffFallJumpWScaleAmt += sniffFallJumpScaleStep * Time.deltaTime;
                                if (sniffFallJumpWScaleAmt >= 1.08f) {
                                    sniffFallJumpDirection = false;
                                }else {
                                }
                                break;
                            case 2:
                                sniffFallJumpWScaleAmt += sniffFallJumpScaleStep * Time.deltaTime;
                                if (sniffFallJumpWScaleAmt >= 1.01f) {
                                    sniffFallJumpDirection = false;
                                    sniffFallJumpScaleTimes = 3;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                        }
                    }else {
                        switch (sniffFallJumpScaleTimes) {
                            case 1:
                                sniffFallJumpWScaleAmt -= sniffFallJumpScaleStep * Time.deltaTime;
                                if (sniffFallJumpWScaleAmt <= 1f) {
                                    sniffFallJumpScaleTimes = 2;
                                    sniffFallJumpDirection = true;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                            case 2:
                                sniffFallJumpWScaleAmt -= sniffFallJumpScaleStep * Time.deltaTime;
                                if (sniffFallJumpWScaleAmt <= 1f) {
                                    sniffFallJumpScaleTimes = 3;
                                    sniffFallJumpDirection = true;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                        }
                    }
                    
                    float fallOffset = GameEngine.GetInstance().tileHeight * (1f - sniffFallJumpWScaleAmt);
                    transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + fallOffset, _sniffOriPosition.z);
                    break;
                // Select bounce: the amount falls to 0.88, a lift of 12% of a tile, then rises to
                // 1.06, a dip of 6%, then falls again until 0.99 ends it.
                case SNIFF_TYPE_SELECT_JUMP:
                    if (sniffSelectJumpDirection) {
                        switch (sniffSelectJumpScaleTimes) {
                            case 1:
                                sniffSelectJumpWScaleAmt -= sniffSelectJumpScaleStep * Time.deltaTime;
                                if (sniffSelectJumpWScaleAmt <= 0.88f) {
                                    sniffSelectJumpDirection = false;
                                }else {
                                }
                                break;
                            case 2:
                                sniffSelectJumpWScaleAmt -= sniffSelectJumpScaleStep * Time.deltaTime;
                                if (sniffSelectJumpWScaleAmt <= 0.99f) {
                                    sniffSelectJumpDirection = false;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                        }
                    }else {
                        switch (sniffSelectJumpScaleTimes) {
                            case 1:
                                sniffSelectJumpWScaleAmt += sniffSelectJumpScaleStep * Time.deltaTime;
                                if (sniffSelectJumpWScaleAmt >= 1.06f) {
                                    sniffSelectJumpScaleTimes = 2;
                                    sniffSelectJumpDirection = true;
                                }else {
                                }
                                break;
                            case 2:
                                sniffSelectJumpWScaleAmt += sniffSelectJumpScaleStep * Time.deltaTime;
                                if (sniffSelectJumpWScaleAmt >= 1f) {
                                    sniffSelectJumpScaleTimes = 3;
                                    sniffSelectJumpDirection = true;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;

                        }
                    }
                    
                    float selectOffset = GameEngine.GetInstance().tileHeight * (1f - sniffSelectJumpWScaleAmt);
                    transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + selectOffset, _sniffOriPosition.z);
                    break;
                // Stage bounce, stepped per frame: the amount goes down to 0.84, up to 1.09, down
                // to 0.95, then up to 1, where it ends.
                case SNIFF_TYPE_STAGE_JUMP:
                    if (sniffStageJumpDirection) {
                        switch (sniffStageJumpScaleTimes) {
                            case 1:
                                sniffStageJumpWScaleAmt -= sniffStageJumpScaleStep;
                                if (sniffStageJumpWScaleAmt <= 0.84f) {
                                    sniffStageJumpDirection = false;
                                }else {
                                }
                                break;
                            case 2:
                                sniffStageJumpWScaleAmt -= sniffStageJumpScaleStep;
                                if (sniffStageJumpWScaleAmt <= 0.95f) {
                                    sniffStageJumpDirection = false;
                                }else {
                                }
                                break;
                        }
                    }else {
                        switch (sniffStageJumpScaleTimes) {
                            case 1:
                                sniffStageJumpWScaleAmt += sniffStageJumpScaleStep;
                                if (sniffStageJumpWScaleAmt >= 1.09f) {
                                    sniffStageJumpScaleTimes = 2;
                                    sniffStageJumpDirection = true;
                                }else {
                                }
                                break;
                            case 2:
                                sniffStageJumpWScaleAmt += sniffStageJumpScaleStep;
                                if (sniffStageJumpWScaleAmt >= 1f) {
                                    sniffStageJumpScaleTimes = 3;
                                    sniffStageJumpDirection = true;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                        }
                    }
                    float stageOffset = GameEngine.GetInstance().tileHeight * (1f - sniffStageJumpWScaleAmt);
                    transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + stageOffset, _sniffOriPosition.z);
                    break;
                // Drag-swipe wobble: the amount rises by 0.04 per frame to 1.14 while the cube
                // tilts 2° per frame toward the swipe side, then falls to 0.93 while it tilts
                // back. It then rises by 3 per second to 1.04 and falls to 1, where StopSniff
                // restores the saved rotation.
                case SNIFF_TYPE_DRAG_SWIPE:
                    if (sniffDragSwipeDirection) {
                        switch (sniffDragSwipeScaleTimes) {
                            case 1:
                                sniffDragSwipeWScaleAmt += sniffDragSwipeScaleStep;
                                if (sniffDragSwipeWScaleAmt >= 1.14f) {
                                    sniffDragSwipeDirection = false;
                                }else {
                                }
                                break;
                            case 2:
                                sniffDragSwipeWScaleAmt += 3 * Time.deltaTime;
                                if (sniffDragSwipeWScaleAmt >= 1.04f) {
                                    sniffDragSwipeDirection = false;
                                }else {
                                }
                                break;
                        }
                        transform.Rotate(new Vector3(0, 0, 1), sniffDragSwipeToLeft ? 2 : -2);
                        
                    }else {
                        switch (sniffDragSwipeScaleTimes) {
                            case 1:
                                sniffDragSwipeWScaleAmt -= sniffDragSwipeScaleStep;
                                if (sniffDragSwipeWScaleAmt <= 0.93f) {
                                    sniffDragSwipeScaleTimes = 2;
                                    sniffDragSwipeDirection = true;
                                }else {
                                }
                                break;
                            case 2:
                                sniffDragSwipeWScaleAmt -= sniffDragSwipeScaleStep;
                                if (sniffDragSwipeWScaleAmt <= 1f) {
                                    sniffDragSwipeScaleTimes = 3;
                                    sniffDragSwipeDirection = true;
                                    StopSniff();
                                    return;
                                }else {
                                }
                                break;
                        }
                        transform.Rotate(new Vector3(0, 0, 1), sniffDragSwipeToLeft ? -2 : 2);
                    }
                    float swipeOffset = GameEngine.GetInstance().tileHeight * (1f - sniffDragSwipeWScaleAmt);
                    transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + swipeOffset, _sniffOriPosition.z);
                    break;
                case SNIFF_TYPE_VER_SCALE:

                    break;
                // Rocks the rotation by adding to the quaternion's z component, 0.05 per frame,
                // between plus and minus _sniffHorAmtMax. On each frame near zero it stops with a
                // chance of 1 in 4, because Random.Range(0, 4) returns 0 to 3.
                case SNIFF_TYPE_ROTATE:
                    if (_sniffFlag) {
                        _sniffHorAmt += 0.05f;
                        if (_sniffHorAmt > _sniffHorAmtMax) {
                            _sniffFlag = !_sniffFlag;
                        }
                    }else {
                        _sniffHorAmt -= 0.05f;
                        if (_sniffHorAmt < -_sniffHorAmtMax) {
                            _sniffFlag = !_sniffFlag;
                        }
                    }
                    transform.localRotation = new Quaternion(_sniffOriRotate.x, _sniffOriRotate.y, _sniffOriRotate.z + _sniffHorAmt, _sniffOriRotate.w);

                    if (_sniffHorAmt < 0.05f && _sniffHorAmt > -0.05f) {
                        if (Random.Range(0, 4) == 1) {
                            StopSniff();
                        }
                    }
                    break;
            }
        }else {
        }
    }

    /// <summary>
    /// Puts the saved pose back, forces unit scale and marks no animation. With nothing running it
    /// does nothing, so callers can call it before any move.
    /// </summary>
    public void StopSniff() {
        if (_sniff <= 0) {
            return;
        }

        if (_backupedPos) {
            transform.localPosition = _sniffOriPosition;
            transform.localScale = _sniffOriScale;
            transform.localRotation = _sniffOriRotate;

            transform.localScale = new Vector3(1, 1, 1);
        }
        _sniff = SNIFF_TYPE_NONE;
    }

	private void OnClick() {
	}
	
	private void OnHover(bool isOver) {

	}

    /// <summary>
    /// Direction from the press point to where the first touch is now; TOUCH_DIRECTION_NONE when no
    /// finger is down.
    /// </summary>
    public int GetDragDirection() {
        int direction = TOUCH_DIRECTION_NONE;
        if (Input.touchCount > 0) {
            direction = CheckDirection(_touchStartPosition, Input.GetTouch(0).position);
        }
        return direction;
    }

    /// <summary>
    /// NGUI press handler, gated in order. It ignores the press while cubes are being destroyed or
    /// when this cube is moving or covered, and it removes any hint dot. An armed Chui or Bomb prop
    /// fires at this cube instead. Locked, iced, pig, case and mine cubes, and flying white jewels,
    /// stop the press. GameEngine.NotifyClickCube may consume it; otherwise a press records the
    /// touch start and a release reports the swipe direction.
    /// </summary>
    private void OnPress(bool press) {
        if (GameEngine.GetInstance().DestroyingCubes) {
            Debug.Log("[" + _xCo + "," + _yCo + "] OnPress   DestroyingCubes");
            return;
        }

        if (_moving) {
            return;
        }

        if (_covered) {
            Debug.Log("[" + _xCo + "," + _yCo + "] OnPress   _covered");
            return;
        }

        if (hintDot != null) {
            Destroy(hintDot);
            hintDot = null;
        }

        // A prop mode uses the press up: the bullet is made on release only, and the prop is
        // reported as used at the same time.
        if (GameBottomViewBanner.GetInstance().ChuiPressed) {
            if (!press) {
                GameObject bullet = Instantiate(GameBottomViewBanner.GetInstance().chuiPropBulletPrefab) as GameObject;
                bullet.transform.parent = this.transform;
                bullet.transform.localScale = new Vector3(90, 90, 1);
                bullet.transform.localPosition = new Vector3(90, 0, -2);
                ChuiPropBulletScript bulletScript = (ChuiPropBulletScript) bullet.GetComponent(typeof(ChuiPropBulletScript));
                bulletScript.SetTargetCube(this);
                GameBottomViewBanner.GetInstance().NotifyPropUsed(GameBottomViewBanner.PROP_CHUI);
            }
            return;
        }

        if (GameBottomViewBanner.GetInstance().BombPressed) {
            if (!press) {
                GameObject bullet = Instantiate(GameBottomViewBanner.GetInstance().bombPropBulletPrefab) as GameObject;
                bullet.transform.parent = GameBottomViewBanner.GetInstance().transform.parent;
                bullet.transform.localScale = new Vector3(100, 100, 1);
                bullet.transform.position = new Vector3(GameBottomViewBanner.GetInstance().prop3Script.transform.position.x, GameBottomViewBanner.GetInstance().prop3Script.transform.position.y, GameBottomViewBanner.GetInstance().prop3Script.transform.position.z - 0.1f);
                BombPropBulletScript bulletScript = (BombPropBulletScript) bullet.GetComponent(typeof(BombPropBulletScript));
                bulletScript.SetTargetCube(this);
                GameBottomViewBanner.GetInstance().NotifyPropUsed(GameBottomViewBanner.PROP_BOMB);
            }
            return;
        }

        if (IsChained()) {
            Debug.Log("[" + _xCo + "," + _yCo + "] OnPress   IsChained");
            return;
        }

        if (IsSpreadIce()) {
            return;
        }

        if (IsPigCube()) {
            return;
        }

        if (IsCase()) {
            return;
        }

        if (IsWhiteMine1() || IsWhiteMine2() || IsWhiteMine3()) {
            return;
        }

        if (GameEngine.GetInstance().WhiteJewelsFlying) {
            return;
        }

        	_press = true;
            if (GameEngine.GetInstance().NotifyClickCube(_xCo, _yCo, this.gameObject)) {
                return;
            }
            if (press) {
                Debug.Log("OnPress  enter");
                _press = true;

                // Reads the first touch, so both press and release depend on touch input.
                _touchStartPosition = Input.GetTouch(0).position;
            }else {
                int direction = CheckDirection(_touchStartPosition, Input.GetTouch(0).position);
                if (!_pendingDestroy) {
                    GameEngine.GetInstance().NotifyCubeDragged(_xCo, _yCo, direction, this.gameObject);
                }
                _press = false;
            }
    }

    /// <summary>
    /// A swipe shorter than 4 pixels counts as none. Otherwise the larger axis wins and ties go
    /// vertical, so an offset of (10, −10) gives DOWN and (12, 5) gives RIGHT.
    /// </summary>
    private int CheckDirection(Vector3 start, Vector3 end) {
        Vector3 offset = end - start;
        if (offset.magnitude < 4f) {
            return TOUCH_DIRECTION_NONE;
        }
        if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y)) {
            if (offset.x > 0) {
                return TOUCH_DIRECTION_RIGHT;
            }else {
                return TOUCH_DIRECTION_LEFT;
            }
        }else {
            if (offset.y > 0) {
                return TOUCH_DIRECTION_UP;
            }else {
                return TOUCH_DIRECTION_DOWN;
            }
        }
    }

    private void DestroyByChui() {

    }

	/// <summary>
	/// Completes a removal. With needCheckOverlap, it returns false when GameEngine's
	/// DestoryCubeCurrentFrameFlag is already set; otherwise it sets that flag, plays the effects,
	/// reports the removal, hands off the power token, destroys the cube and returns true. Type 3
	/// spawns the coin light and coin bullet prefabs instead of the destroy effect.
	/// </summary>
	private bool NotifyDestroyed(bool needCheckOverlap = false) {

        int tmpType = _type;

        if (needCheckOverlap) {
            if (GameEngine.GetInstance().DestoryCubeCurrentFrameFlag) {
                return false;
            }
        }
        GameEngine.GetInstance().DestoryCubeCurrentFrameFlag = true;

        if (tmpType == 3) {
            GameObject coinsLight = Instantiate(coinsLightPrefab) as GameObject;
            coinsLight.transform.parent = this.transform.parent;
            coinsLight.transform.localScale = new Vector3(1, 1, 1);
            coinsLight.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 10);

            GameObject coinsBullet = Instantiate(coinsBulletPrefab) as GameObject;
            coinsBullet.transform.parent = GameTopBannerView.GetInstance().transform;
            coinsBullet.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            coinsBullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);

        }else {
            InvokeDestroyEffect(false);
        }

		// Types 26, 52 and 15 each have their own report; every other path ends in
		// NotifyCubeDestroyed with true.
		if (tmpType == 15 || HaveDestroyedByPower || tmpType == 26 || tmpType == 52) {
			if (tmpType == 26) {
				GameEngine.GetInstance().BugDestroyed = true;
				GameEngine.GetInstance().NotifyBugDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
			}else if (tmpType == 52) {
                GameEngine.GetInstance().NotifyEnemyDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
            }else if (tmpType == 15) {
                GameEngine.GetInstance().NotifyEnemyDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
            }else {
                if (Selected || HaveDestroyedByPower) {
                    GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, true);
                }else {
                    GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);
                }
            }
        }else {
            GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, true);
        }

		// The token is reparented to the power panel before this object is destroyed, because
		// Unity destroys children along with their parent. Assigning a parent keeps the world
		// position, and z is then zeroed in panel space.
		if (_cubePowerObj != null) {
			_cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
			_cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
			CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
			cps.FlyToRandomFruit();
		}
		
		// Object.Destroy takes effect at the end of the frame, so this transform can still be read
		// for the trapped bullet below.
		Object.Destroy(this.gameObject);

        // If GameEngine picks a trapped cube for this type, a bullet flies from here to it.
        GameObject trappedTarget = GameEngine.GetInstance().GetRandomTrappedTarget(tmpType);
        if (trappedTarget != null) {
            GameObject go = Instantiate(fruitTrappedBulletPrefab) as GameObject;
            go.transform.parent = this.transform.parent;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = this.transform.localPosition;
            FruitTrappedBulletScript ftbs = (FruitTrappedBulletScript) go.GetComponent(typeof(FruitTrappedBulletScript));
            ftbs.FlyToFruit(trappedTarget);
        }
		
		return true;
	}

    private bool _pendingDiamondGather;
    private int _pendingDiamondFrameIndex;
    private const int DIAMOND_GATHER_PENDING_FRAMES = 36;
    private bool _splitting;
    /// <summary>
    /// Queues DiamondGather for 37 frames later. Frames are only counted when Update gets past its
    /// pause and busy checks.
    /// </summary>
    public void PendingDiamondGather() {
        _pendingDiamondGather = true;
        _pendingDiamondFrameIndex = 0;
    }

    /// <summary>
    /// Only type 100 is gathered. The engine's diamond count drops by one, a gather bullet flies to
    /// the top banner's diamond sprite, the cell is reported empty, and the cube is destroyed after
    /// handing off any power token.
    /// </summary>
    public void DiamondGather() {
        Debug.Log("GameCube  DiamondGather   enter");
        if (_type != 100) {
            Debug.Log("GameCube  DiamondGather   type is not 100: type=" + _type);
            return;
        }

        GameEngine.GetInstance().CurrentDiamondNum--;

        GameObject bullet = Instantiate(GatherBulletPrefab) as GameObject;
        bullet.transform.parent = this.transform.parent.parent;
        bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
        bullet.transform.localScale = new Vector3(1, 1, 1);

        UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
        sprite.spriteName = "CubeDiamondGather";
        sprite.depth = 50;

        GatherBullet gatherBullet = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
        gatherBullet.targetTransform = GameTopBannerView.GetInstance()._diamondSprite.transform;
        gatherBullet.cubeType = _type;

        GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);

        if (_cubePowerObj != null) {
            _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
            _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
            CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
            cps.FlyToRandomFruit();
        }
        
        Object.Destroy(this.gameObject);
    }

	/// <summary>
	/// With destroying true, it marks the start of a pending destroy with the green effect and a
	/// sound. Otherwise it marks completion with the purple effect, the gather bullets and
	/// GameEngine.NotifyDestroying. Effects are parented two levels up, not to the cube, and both
	/// paths return false.
	/// </summary>
	private bool InvokeDestroyEffect(bool destroying = false) {
		GameObject effect = null;
        if (destroying) {
           effect = Instantiate(DestroyEffectGreen) as GameObject;
            effect.transform.parent = this.transform.parent.parent;
            effect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
            effect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            MusicManager.GetInstance().PlaySE(1, 10, 1);
            return false;
        }
		effect = Instantiate(DestroyEffectPurple) as GameObject;
        effect.transform.parent = this.transform.parent.parent;
		effect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
		effect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
		
		InvokeCubeAttack();
        GameEngine.GetInstance().NotifyDestroying(_xCo, _yCo, effect);
		return false;
		
	}
	
	/// <summary>
	/// In pig mode or a pig-gather stage, a pig (type 52) not removed through DestoryPig sends a
	/// bullet to gather slot 2 and leaves a skull effect, and nothing else is sent in those modes.
	/// Outside those modes, bullets go only in gather mode, one to each of the three gather slots
	/// whose type equals this cube's type, so a type listed in two slots sends two.
	/// </summary>
	private void InvokeCubeAttack() {
		GameObject bullet = null;
		GatherBullet gb;
		
		if (StageManager.GetInstance().StageMode == StageManager.MODE_PIG || StageManager.GetInstance().IsGatherPig()) {
            if (_type == 52 && !pigDestroyFlag) {
                bullet = Instantiate(GatherBulletPrefab) as GameObject;
                bullet.transform.parent = this.transform.parent.parent;
                bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
                bullet.transform.localScale = new Vector3(1, 1, 1);

                UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
                sprite.spriteName = "FruitPig";
                sprite.depth = 50;

                gb = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
                gb.targetTransform = GameTopBannerView.GetInstance()._gatherFruit2.transform;
                gb.cubeType = _type;

                GameObject go = Instantiate(skullDeathPrefab) as GameObject;
                go.transform.parent = this.transform.parent;
                go.transform.localScale = new Vector3(1, 1, 1);
                go.transform.localPosition = this.transform.localPosition;
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z - 10);
                return;
            }
        }
		
		if (StageManager.GetInstance().StageMode == StageManager.MODE_PIG || StageManager.GetInstance().IsGatherPig()) {
			return;
		}
		
		if (StageManager.GetInstance().StageMode != StageManager.MODE_GATHER) {
			return;
		}
		
		if (_type == StageManager.GetInstance().GetGatherType(1)) {
			bullet = Instantiate(GatherBulletPrefab) as GameObject;
            bullet.transform.parent = this.transform.parent.parent;
            bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
			bullet.transform.localScale = new Vector3(1, 1, 1);
			
			UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
			sprite.spriteName = "Fruit" + _type + "Gather";
			sprite.depth = 50;
			
			gb = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
			gb.targetTransform = GameTopBannerView.GetInstance()._gatherFruit1.transform;
			gb.cubeType =_type;
		}

		if (_type == StageManager.GetInstance().GetGatherType(2)) {
			bullet = Instantiate(GatherBulletPrefab) as GameObject;
            bullet.transform.parent = this.transform.parent.parent;
            bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
			bullet.transform.localScale = new Vector3(1, 1, 1);
			
			UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
			sprite.spriteName = "Fruit" + _type + "Gather";
			sprite.depth = 50;
			
			gb = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
			gb.targetTransform = GameTopBannerView.GetInstance()._gatherFruit2.transform;
			gb.cubeType =_type;
		}

		if (_type == StageManager.GetInstance().GetGatherType(3)) {
			bullet = Instantiate(GatherBulletPrefab) as GameObject;
            bullet.transform.parent = this.transform.parent.parent;
            bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
			bullet.transform.localScale = new Vector3(1, 1, 1);
			
			UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
			sprite.spriteName = "Fruit" + _type + "Gather";
			sprite.depth = 50;
			
			gb = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
			gb.targetTransform = GameTopBannerView.GetInstance()._gatherFruit3.transform;
			gb.cubeType =_type;
		}
	}

    /// <summary>
    /// Starts a move toward the current cell at the base speed factor, without stopping the bounce.
    /// </summary>
    public void SetOrignalPosition(Vector3 v) {
        _moving = true;
        _speedFactor = SPEED_FACTOR_STEP;
    }
	
	/// <summary>
	/// Assigns a new cell and reports the move from the last reported cell. The first call only
	/// records, since the old cell is still -1, and calls during a pending destroy are ignored.
	/// </summary>
	public void SetGameCoordinate(int x, int y) {
		if (_pendingDestroy || _destroying) {
			Debug.Log("[" + _xCo + "," + _yCo + "]  fall one level  NOT do");
            return;
		}
        this._xCo = x;
        this._yCo = y;
        
		if (_lastXTemp >= 0 && _lastYTemp >= 0) {
			GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
		}
		_lastXTemp = _xCo;
		_lastYTemp = _yCo;
	}
	
    private bool _fruitsDragFlag;
    private bool _fruitsMoveFlag;
    /// <summary>
    /// Starts a swap move at 30% of the engine's move speed; StartMoveSlow below uses 16%. Arrival
    /// clears both flags.
    /// </summary>
    public void StartMoveSwitch() {
        StopSniff();
        _moving = true;
        _speedFactor = SPEED_FACTOR_STEP;
        _fruitsDragFlag = true;
    }

    private bool _pendingSlide;
    private int _pendingSlideFrameIndex;
    private int _pendingSlideX;
    private int _pendingSlideY;

    public void StartMoveSlow() {
        StopSniff();
        _moving = true;
        _speedFactor = SPEED_FACTOR_STEP;
        _fruitsMoveFlag = true;
    }

    /// <summary>
    /// Queues a slide to (slideX, slideY), which Update starts after 15 + _delayFrames counted
    /// frames.
    /// </summary>
    public void PendingSlideTo(int slideX, int slideY) {
        _pendingSlide = true;
        _pendingSlideFrameIndex = 0;
        _pendingSlideX = slideX;
        _pendingSlideY = slideY;
    }

	/// <summary>
	/// Starts moving toward the current cell. The bounce is stopped first, so its offset is removed
	/// from the position the move starts from.
	/// </summary>
	public void StartMove(float fast = 1) {
        if (Trapped && TrappedType == TRAPPED_TYPE_1) {
            Debug.Log("StartMove  enter  _sniff= " + _sniff + " //  y=" + this.transform.localPosition.y);
        }
        StopSniff();
		_moving = true;
		_speedFactor = SPEED_FACTOR_STEP * fast;
	}
	
	/// <summary>
	/// Marks the cube as falling and tells GameEngine which settled cell it left.
	/// </summary>
	public void StartFall() {
		_moving = true;
		_falling = true;
		_speedFactor = SPEED_FACTOR_STEP;
		GameEngine.GetInstance().NotifyFalling(_lastCOX, _lastCOY, this.gameObject);
	}

	/// <summary>
	/// Units per frame for Update's stepping: 30% of GetCubeMoveSpeed during a swap, 16% during a
	/// slow move, and the full value otherwise. At 20, a swap steps 6 and a slow move 3.2.
	/// </summary>
	public float MoveSpeed {
		get {
            float tmpMoveSpeed;
                if (_fruitsDragFlag) {
                    tmpMoveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed() * 0.3f;
                }else if (_fruitsMoveFlag) {
                    tmpMoveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed() * 0.16f;
                }else {
                    if (GameEngine.GetInstance().Splashing) {
                        tmpMoveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed();
                    }else {
                        tmpMoveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed();
                    }
                }
                return tmpMoveSpeed;
		}
	}
	
	/// <summary>
	/// Lowers _xCo by n and reports the move. A cube being destroyed only updates its cell, a cube
	/// already falling restarts its fall at once, and a resting cube waits 6 frames through
	/// _pendingFall.
	/// </summary>
	public void FallNLevel(int n) {
		if (_pendingDestroy || _destroying) {
			_xCo -= n;
            GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
			_lastXTemp = _xCo;
			_lastYTemp = _yCo;
			return;
        }
		
		if (_falling) {
            _xCo -= n;
			StartFall();
			GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
			_lastXTemp = _xCo;
			_lastYTemp = _yCo;
			return;
		}
		
		_moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();
        _xCo -= n;
		_pendingFall = true;
		_pendingFallFrameCount = 0;
        StopSniff();

        GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
		_lastXTemp = _xCo;
		_lastYTemp = _yCo;
	}
    
    /// <summary>
    /// Does the same as FallNLevel with n = 1.
    /// </summary>
    public void FallOneLevel() {
		if (_pendingDestroy || _destroying) {
			_xCo -= 1;
			GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
			_lastXTemp = _xCo;
			_lastYTemp = _yCo;
			return;
		}
		
		if (_falling) {
			_xCo -= 1;
			StartFall();
			GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
			_lastXTemp = _xCo;
			_lastYTemp = _yCo;
			return;
		}
		
		_moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();
		_xCo -= 1;
		_pendingFall = true;
		_pendingFallFrameCount = 0;
        StopSniff();
        GameEngine.GetInstance().NotifyMoveCubes(_lastXTemp, _lastYTemp, this.gameObject, _type, _xCo, _yCo);
		_lastXTemp = _xCo;
		_lastYTemp = _yCo;
	}
	
	public int GetCubeType() {
		return _type;
	}

    /// <summary>
    /// Repaints a fruit of type 1 to 6, chosen by _type, with its plain sprite at depth 66, so a
    /// cube waiting for removal draws above those at 15. Super bomb cubes, and cubes whose button
    /// Start has not cached yet, are left alone.
    /// </summary>
    public void SetCubeTypeSelected(int type) {
        if (IsPowerSuperBomb()) {
            return;
        }

        if (_cubeImageButton == null) {
            return;
        }

        switch (_type) {
            case 1:
                _cubeImageButton.normalSprite = "Fruit1";
                _cubeImageButton.hoverSprite = "Fruit1";
                _cubeImageButton.pressedSprite = "Fruit1";
                _cubeBackgroundSprite.spriteName = "Fruit1";
                _cubeBackgroundSprite.depth = 66;
                break;
            case 2:
                _cubeImageButton.normalSprite = "Fruit2";
                _cubeImageButton.hoverSprite = "Fruit2";
                _cubeImageButton.pressedSprite = "Fruit2";
                _cubeBackgroundSprite.spriteName = "Fruit2";
                _cubeBackgroundSprite.depth = 66;
                break;
            case 3:
                _cubeImageButton.normalSprite = "Fruit3";
                _cubeImageButton.hoverSprite = "Fruit3";
                _cubeImageButton.pressedSprite = "Fruit3";
                _cubeBackgroundSprite.spriteName = "Fruit3";
                _cubeBackgroundSprite.depth = 66;
                break;
            case 4:
                _cubeImageButton.normalSprite = "Fruit4";
                _cubeImageButton.hoverSprite = "Fruit4";
                _cubeImageButton.pressedSprite = "Fruit4";
                _cubeBackgroundSprite.spriteName = "Fruit4";
                _cubeBackgroundSprite.depth = 66;
                break;
            case 5:
                _cubeImageButton.normalSprite = "Fruit5";
                _cubeImageButton.hoverSprite = "Fruit5";
                _cubeImageButton.pressedSprite = "Fruit5";
                _cubeBackgroundSprite.spriteName = "Fruit5";
                _cubeBackgroundSprite.depth = 66;
                break;
            case 6:
                _cubeImageButton.normalSprite = "Fruit6";
                _cubeImageButton.hoverSprite = "Fruit6";
                _cubeImageButton.pressedSprite = "Fruit6";
                _cubeBackgroundSprite.spriteName = "Fruit6";
                _cubeBackgroundSprite.depth = 66;
                break;
        }
    }
    
    /// <summary>
    /// Sets the type and paints both the button and the Background sprite from it, looking up
    /// Background on each call. Super bomb cubes always show FruitSuper. Fruits 1 to 6 have three
    /// looks: Power at depth 63 when powered, plain when selected, and Off otherwise, both at 15.
    /// Each fixed type gets one sprite. Any unlisted type removes the Background's UISprite
    /// component.
    /// </summary>
    public void SetCubeType(int type, bool selected = false) {
        if (_type == 100) {
            Debug.Log("-----GameCube  SetCubeType  Type = " + type);
        }
		_type = type;
		GameObject go = this.transform.FindChild("Background").gameObject;
		UIImageButton ib = (UIImageButton)this.gameObject.GetComponent(typeof(UIImageButton));
        UISprite us = (UISprite)go.GetComponent(typeof(UISprite));

        if (IsPowerSuperBomb()) {
            ib.normalSprite = "FruitSuper";
            ib.hoverSprite = "FruitSuper";
            ib.pressedSprite = "FruitSuper";
            us.spriteName = "FruitSuper";
            us.depth = 63;
            return;
        }

		switch (_type) {
			case 1:
                // A cube given a power object by NotifyCubePowerGen, or holding any power flag,
                // shows the Power sprite whatever its selection.
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit1Power";
                    ib.hoverSprite = "Fruit1Power";
                    ib.pressedSprite = "Fruit1Power";
                    us.spriteName = "Fruit1Power";
                    us.depth = 63;
                }else if (selected) {
                    ib.normalSprite = "Fruit1";
                    ib.hoverSprite = "Fruit1";
                    ib.pressedSprite = "Fruit1";
                    us.spriteName = "Fruit1";
                    us.depth = 15;
                }else {
                    ib.normalSprite = "Fruit1Off";
                    ib.hoverSprite = "Fruit1Off";
                    ib.pressedSprite = "Fruit1Off";
                    us.spriteName = "Fruit1Off";
                    us.depth = 15;
                }
				break;
			case 2:
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit2Power";
                    ib.hoverSprite = "Fruit2Power";
                    ib.pressedSprite = "Fruit2Power";
                    us.spriteName = "Fruit2Power";
                    us.depth = 63;
                }else if (selected) {
					ib.normalSprite = "Fruit2";
					ib.hoverSprite = "Fruit2";
					ib.pressedSprite = "Fruit2";
					us.spriteName = "Fruit2";
					us.depth = 15;
				}else {
					ib.normalSprite = "Fruit2Off";
					ib.hoverSprite = "Fruit2Off";
					ib.pressedSprite = "Fruit2Off";
					us.spriteName = "Fruit2Off";
					us.depth = 15;
				}
				break;
			case 3:
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit3Power";
                    ib.hoverSprite = "Fruit3Power";
                    ib.pressedSprite = "Fruit3Power";
                    us.spriteName = "Fruit3Power";
                    us.depth = 63;
                }else if (selected) {
					ib.normalSprite = "Fruit3";
					ib.hoverSprite = "Fruit3";
					ib.pressedSprite = "Fruit3";
					us.spriteName = "Fruit3";
					us.depth = 15;
				}else {
					ib.normalSprite = "Fruit3Off";
					ib.hoverSprite = "Fruit3Off";
					ib.pressedSprite = "Fruit3Off";
					us.spriteName = "Fruit3Off";
					us.depth = 15;
				}
				break;
			case 4:
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit4Power";
                    ib.hoverSprite = "Fruit4Power";
                    ib.pressedSprite = "Fruit4Power";
                    us.spriteName = "Fruit4Power";
                    us.depth = 63;
                }else if (selected) {
					ib.normalSprite = "Fruit4";
					ib.hoverSprite = "Fruit4";
					ib.pressedSprite = "Fruit4";
					us.spriteName = "Fruit4";
					us.depth = 15;
				}else {
					ib.normalSprite = "Fruit4Off";
					ib.hoverSprite = "Fruit4Off";
					ib.pressedSprite = "Fruit4Off";
					us.spriteName = "Fruit4Off";
					us.depth = 15;
				}
				break;
			case 5:
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit5Power";
                    ib.hoverSprite = "Fruit5Power";
                    ib.pressedSprite = "Fruit5Power";
                    us.spriteName = "Fruit5Power";
                    us.depth = 63;
                }else if (selected) {
					ib.normalSprite = "Fruit5";
					ib.hoverSprite = "Fruit5";
					ib.pressedSprite = "Fruit5";
					us.spriteName = "Fruit5";
					us.depth = 15;
				}else {
					ib.normalSprite = "Fruit5Off";
					ib.hoverSprite = "Fruit5Off";
					ib.pressedSprite = "Fruit5Off";
					us.spriteName = "Fruit5Off";
					us.depth = 15;
				}
				break;
			case 6:
                if (_cubePowerObjEx != null || IsPowerCube()) {
                    ib.normalSprite = "Fruit6Power";
                    ib.hoverSprite = "Fruit6Power";
                    ib.pressedSprite = "Fruit6Power";
                    us.spriteName = "Fruit6Power";
                    us.depth = 63;
                }else if (selected) {
					ib.normalSprite = "Fruit6";
					ib.hoverSprite = "Fruit6";
					ib.pressedSprite = "Fruit6";
					us.spriteName = "Fruit6";
					us.depth = 15;
				}else {
					ib.normalSprite = "Fruit6Off";
					ib.hoverSprite = "Fruit6Off";
					ib.pressedSprite = "Fruit6Off";
					us.spriteName = "Fruit6Off";
					us.depth = 15;
				}
				break;
			case 62:
				ib.normalSprite = "ChainKey";
				ib.hoverSprite = "ChainKey";
				ib.pressedSprite = "ChainKey";
				us.spriteName = "ChainKey";
                us.depth = 15;
                us.MakePixelPerfect();
				break;
			case 26:
				ib.normalSprite = "fruitBug";
				ib.hoverSprite = "fruitBug";
				ib.pressedSprite = "fruitBug";
				us.spriteName = "fruitBug";
                us.depth = 15;
                us.MakePixelPerfect();
				break;
                case 52:
                    ib.normalSprite = "FruitPig";
                    ib.hoverSprite = "FruitPig";
                    ib.pressedSprite = "FruitPig";
                    us.spriteName = "FruitPig";
                    us.depth = 15;
                    us.MakePixelPerfect();
                    break;
                case 13:
                    ib.normalSprite = "FruitE3";
                    ib.hoverSprite = "FruitE3";
                    ib.pressedSprite = "FruitE3";
                    us.spriteName = "FruitE3";
                    us.depth = 15;
                    us.MakePixelPerfect();
                    break;
                case 14:
                    ib.normalSprite = "FruitE2";
                    ib.hoverSprite = "FruitE2";
                    ib.pressedSprite = "FruitE2";
                    us.spriteName = "FruitE2";
                    us.depth = 15;
                    us.MakePixelPerfect();
                    break;
                case 15:
                    ib.normalSprite = "FruitE1";
                    ib.hoverSprite = "FruitE1";
                    ib.pressedSprite = "FruitE1";
                    us.spriteName = "FruitE1";
                    us.depth = 15;
                    us.MakePixelPerfect();
                    break;
                
            case 31:
                ib.normalSprite = "cubeEgg1";
                ib.hoverSprite = "cubeEgg1";
                ib.pressedSprite = "cubeEgg1";
                us.spriteName = "cubeEgg1";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
            case 32:
                ib.normalSprite = "cubeEgg2";
                ib.hoverSprite = "cubeEgg2";
                ib.pressedSprite = "cubeEgg2";
                us.spriteName = "cubeEgg2";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
            case 33:
                ib.normalSprite = "cubeEgg3";
                ib.hoverSprite = "cubeEgg3";
                ib.pressedSprite = "cubeEgg3";
                us.spriteName = "cubeEgg3";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
            case 46:
                ib.normalSprite = "cubeFlower1";
                ib.hoverSprite = "cubeFlower1";
                ib.pressedSprite = "cubeFlower1";
                us.spriteName = "cubeFlower1";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
            case 47:
                ib.normalSprite = "cubeFlower2";
                ib.hoverSprite = "cubeFlower2";
                ib.pressedSprite = "cubeFlower2";
                us.spriteName = "cubeFlower2";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
            case 48:
                ib.normalSprite = "cubeFlower3";
                ib.hoverSprite = "cubeFlower3";
                ib.pressedSprite = "cubeFlower3";
                us.spriteName = "cubeFlower3";
                us.depth = 15;
                us.MakePixelPerfect();
                break;
                case 100:
                    ib.normalSprite = "CubeDiamond";
                    ib.hoverSprite = "CubeDiamond";
                    ib.pressedSprite = "CubeDiamond";
                    us.spriteName = "CubeDiamond";
                    break;
            case 56:
                ib.normalSprite = "caseBlueJewel";
                ib.hoverSprite = "caseBlueJewel";
                ib.pressedSprite = "caseBlueJewel";
                us.spriteName = "caseBlueJewel";
                us.depth = 15;
                break;
            case 57:
                ib.normalSprite = "caseWhiteJewel";
                ib.hoverSprite = "caseWhiteJewel";
                ib.pressedSprite = "caseWhiteJewel";
                us.spriteName = "caseWhiteJewel";
                us.depth = 15;
                break;
            case 59:
                ib.normalSprite = "casePurpleJewel";
                ib.hoverSprite = "casePurpleJewel";
                ib.pressedSprite = "casePurpleJewel";
                us.spriteName = "casePurpleJewel";
                us.depth = 15;
                break;
            case 55:
                ib.normalSprite = "caseRedJewel";
                ib.hoverSprite = "caseRedJewel";
                ib.pressedSprite = "caseRedJewel";
                us.spriteName = "caseRedJewel";
                us.depth = 15;
                break;
            case 58:
                ib.normalSprite = "caseGreenJewel";
                ib.hoverSprite = "caseGreenJewel";
                ib.pressedSprite = "caseGreenJewel";
                us.spriteName = "caseGreenJewel";
                us.depth = 15;
                break;
            case 60:
                ib.normalSprite = "caseFull";
                ib.hoverSprite = "caseFull";
                ib.pressedSprite = "caseFull";
                us.spriteName = "caseFull";
                us.depth = 15;
                break;
            case 63:
                ib.normalSprite = "blackHole";
                ib.hoverSprite = "blackHole";
                ib.pressedSprite = "blackHole";
                us.spriteName = "blackHole";
                us.depth = 15;
                break;

            case 64:
                ib.normalSprite = "blackHoleClose";
                ib.hoverSprite = "blackHoleClose";
                ib.pressedSprite = "blackHoleClose";
                us.spriteName = "blackHoleClose";
                us.depth = 15;
                break;

            case 80:
                ib.normalSprite = "mine1";
                ib.hoverSprite = "mine1";
                ib.pressedSprite = "mine1";
                us.spriteName = "mine1";
                us.depth = 15;
                break;
            case 81:
                ib.normalSprite = "mine2";
                ib.hoverSprite = "mine2";
                ib.pressedSprite = "mine2";
                us.spriteName = "mine2";
                us.depth = 15;
                break;
            case 82:
                ib.normalSprite = "mine3";
                ib.hoverSprite = "mine3";
                ib.pressedSprite = "mine3";
                us.spriteName = "mine3";
                us.depth = 15;
                break;

                default:
                    Object.Destroy(us);
                    break;
		}
    }

    /// <summary>
    /// Uses the shared Chain child, creating it if needed, and shows the ice sprite, sliding it in
    /// over 0.5 s from 80 units off centre. It starts above for UP, below for DOWN, to the right
    /// for LEFT and to the left for RIGHT; 0 places it at once. Ice and chains share this child, so
    /// ice replaces any chain sprite.
    /// </summary>
    public void EnableSpreadIce(int direction = 0) {
		UISprite us;
		if (this.transform.FindChild("Chain") == null) {
			GameObject cp = Instantiate(FruitChainPrefab) as GameObject;
			cp.transform.parent = this.transform;
			cp.transform.localPosition = new Vector3(0, 0, 0);
			cp.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
			cp.name =  "Chain";
			us = cp.GetComponent(typeof(UISprite)) as UISprite;
		}else {
			us = this.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
		}
		us.spriteName = "ChainIce";
        switch (direction) {
            case TOUCH_DIRECTION_UP:
                us.transform.localPosition = new Vector3(0, 8 * 10, 0);
                iTween.MoveTo(us.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.5f, "islocal", true));
                break;
            case TOUCH_DIRECTION_DOWN:
                us.transform.localPosition = new Vector3(0, -8 * 10, 0);
                iTween.MoveTo(us.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.5f, "islocal", true));
                break;
            case TOUCH_DIRECTION_LEFT:
                us.transform.localPosition = new Vector3(8 * 10, 0, 0);
                iTween.MoveTo(us.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.5f, "islocal", true));
                break;
            case TOUCH_DIRECTION_RIGHT:
                us.transform.localPosition = new Vector3(-8 * 10, 0, 0);
                iTween.MoveTo(us.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.5f, "islocal", true));
                break;
            default:
                us.transform.localPosition = new Vector3(0, 0, 0);
                break;
        }
        
		iceType = ICE_1;
	}
    
    /// <summary>
    /// Removes the shared Chain child, so any chain sprite goes with it, and clears the ice state
    /// with a sound. Without the child it does nothing, not even clearing iceType.
    /// </summary>
    public void DisableSpreadIce() {
		if (this.transform.FindChild("Chain") == null) {
			return;
		}else {
			GameObject cp = this.transform.FindChild("Chain").gameObject;
			Destroy(cp);
		}
		iceType = ICE_NONE;
		MusicManager.GetInstance().PlaySE(31, 100, 3);
	}
	
	public bool IsSpreadIce() {
		return iceType == ICE_1;
	}

    public const int ICE_NONE = 0;
    public const int ICE_1 = 1;
    public const int CHAIN_NONE = 0;
    public const int CHAIN_1 = 1;
    public const int CHAIN_2 = 2;
    public const int CHAIN_3 = 3;
    public const int CHAIN_4 = 4;
    public const int CHAIN_5 = 5;
	
    /// <summary>
    /// iceType and chainType record the layer state; the visible part of either is the single Chain
    /// child.
    /// </summary>
    private int iceType;
    private int chainType;
    private Quaternion origRotation;
    private UISprite chainSprite;

    /// <summary>
    /// Every chain level reuses or creates the Chain child and swaps its sprite. DestroyMe steps a
    /// chain from level 3 to 2, to 1, to none, one level per hit.
    /// </summary>
    public void EnableChain1() {
		if (this.transform.FindChild("Chain") == null) {
			GameObject cp = Instantiate(FruitChainPrefab) as GameObject;
			cp.transform.parent = this.transform;
			cp.transform.localPosition = new Vector3(0,0,0);
			cp.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
			cp.name =  "Chain";
			chainSprite = cp.GetComponent(typeof(UISprite)) as UISprite;
		}else {
			chainSprite = this.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
		}
		chainSprite.spriteName = "Chain1";
		chainType = CHAIN_1;
	}

    /// <summary>
    /// The lock is chain type 4. DestroyMe leaves locked cubes alone, and LockKeyMoveComplete
    /// removes the lock through DisableChain.
    /// </summary>
    public void EnableChainLock() {
        if (this.transform.FindChild("Chain") == null) {
            GameObject cp = Instantiate(FruitChainPrefab) as GameObject;
            cp.transform.parent = this.transform;
            cp.transform.localPosition = new Vector3(0,0,0);
            cp.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            cp.name =  "Chain";
            chainSprite = cp.GetComponent(typeof(UISprite)) as UISprite;
        }else {
            chainSprite = this.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
        }
        chainSprite.spriteName = "ChainLock";
        origRotation = chainSprite.transform.localRotation;
        chainType = CHAIN_4;
    }

    /// <summary>
    /// Saves the chain's starting rotation, so EnableChain2(true) can undo the spin Update gives
    /// level 3.
    /// </summary>
    public void EnableChain3() {
        if (this.transform.FindChild("Chain") == null) {
            GameObject cp = Instantiate(FruitChainPrefab) as GameObject;
            cp.transform.parent = this.transform;
            cp.transform.localPosition = new Vector3(0,0,0);
            cp.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            cp.name =  "Chain";
            chainSprite = cp.GetComponent(typeof(UISprite)) as UISprite;
        }else {
            chainSprite = this.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
        }
        chainSprite.spriteName = "Chain3";
        origRotation = chainSprite.transform.localRotation;
        chainType = CHAIN_3;
    }

    public void EnableChain2(bool restoreRotation = false) {
		if (this.transform.FindChild("Chain") == null) {
			GameObject cp = Instantiate(FruitChainPrefab) as GameObject;
			cp.transform.parent = this.transform;
			cp.transform.localPosition = new Vector3(0,0,0);
			cp.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
			cp.name =  "Chain";
			chainSprite = cp.GetComponent(typeof(UISprite)) as UISprite;
		}else {
			chainSprite = this.transform.FindChild("Chain").GetComponent(typeof(UISprite)) as UISprite;
		}
		chainSprite.spriteName = "Chain2";
        if (restoreRotation) {
            chainSprite.transform.localRotation = origRotation;
        }
		chainType = CHAIN_2;
	}
	
	/// <summary>
	/// Destroys the Chain child and clears the chain state. Without the child it changes nothing.
	/// </summary>
	public void DisableChain() {
		if (this.transform.FindChild("Chain") == null) {
			return;
		}else {
			GameObject cp = this.transform.FindChild("Chain").gameObject;
			Destroy(cp);
		}
		chainType = CHAIN_NONE;
	}
	
	public bool IsChain1() {
		if (chainType == CHAIN_1) {
			return true;
		}
		return false;
	}
	
	public bool IsChain2() {
		if (chainType == CHAIN_2) {
			return true;
		}
		return false;
	}

	public bool IsChain3() {
		if (chainType == CHAIN_3) {
			return true;
		}
		return false;
	}

    public bool IsChainLock() {
        if (chainType == CHAIN_4) {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Chain levels 1 to 4 and black holes count as chained, and OnPress ignores them. Ice is
	/// tracked separately, through IsSpreadIce.
	/// </summary>
	public bool IsChained() {
		if (chainType == CHAIN_2 || chainType == CHAIN_1 || chainType == CHAIN_3 || chainType == CHAIN_4) {
			return true;
		}
        if (IsBlackHole()) {
            return true;
        }
		return false;
	}
    
	/// <summary>
	/// Removes the cube at once, with no effect and no GameEngine report, after handing off any
	/// power token.
	/// </summary>
	public void DestroyMeIm() {
    		if (this.gameObject != null) {
    			if (_cubePowerObj != null) {
    				_cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
    				_cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
    				CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
    				cps.FlyToRandomFruit();
    			}
    			Object.Destroy(this.gameObject);
    		}
    	}

    public void TrappedRefill() {
        _trappedFill = false;
    }

	private bool _trappedFill;
	private bool haveDestroyedByPower;
	/// <summary>
	/// Set by DestroyMeByPower, which allows one power hit per cube until the flag is cleared.
	/// NotifyDestroyed and DestoryMeNoDelay read it to choose how the removal is reported.
	/// </summary>
	public bool HaveDestroyedByPower {
		get {
			return this.haveDestroyedByPower;
		}
		set {
			this.haveDestroyedByPower = value;
		}
	}
	private bool powerFruitsLiveOneStepFlag;
	/// <summary>
	/// Power cubes ignore DestroyMe while this is false; ChangeToPowerCube resets it.
	/// </summary>
	public bool PowerFruitsLiveOneStepFlag {
		get {
			return this.powerFruitsLiveOneStepFlag;
		}
		set {
			this.powerFruitsLiveOneStepFlag = value;
		}
	}

    public bool IsKey() {
        return this._type == 62;
    }
	
	/// <summary>
	/// Handles one power hit; staged cubes step instead of dying. Types 13→14→15→removed. Mines go
	/// 80→81→82, and 82 releases white jewels and returns to 80. Flowers go 46→47→48, and 48 flies
	/// to the flower counter and is removed. Bugs are removed. Unchained eggs go 31→32, and 32→33
	/// with a gather bullet and removal. Otherwise a trapped cube gains 5 credit, and types below
	/// 10 are passed to DestroyMe.
	/// </summary>
	public void DestroyMeByPower() {
		if (HaveDestroyedByPower) {
			return;
		}
		HaveDestroyedByPower = true;

        if (_type == 13) {
            ChangeCubeType(14);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);
        }else if (_type == 14) {
            ChangeCubeType(15);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);
        }else if (_type == 15) {
			DestroyMe();
        }else if (_type == 80) {
            ChangeCubeType(81);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);

            SniffSelectJump();
            
            GameObject effect = Instantiate(DestroyEffectPurple) as GameObject;
            effect.transform.parent = this.transform.parent.parent;
            effect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
            effect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        }else if (_type == 81) {
            ChangeCubeType(82);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);

            SniffSelectJump();

            GameObject effect = Instantiate(DestroyEffectPurple) as GameObject;
            effect.transform.parent = this.transform.parent.parent;
            effect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
            effect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        }else if (_type == 82) {
            Debug.Log("GameCube  white mine generate white jewels");

            GameEngine.GetInstance().NotifyWhiteJewelsAt(_xCo, _yCo);

            ChangeCubeType(80);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);

            SniffSelectJump();

            GameObject effect = Instantiate(DestroyEffectPurple) as GameObject;
            effect.transform.parent = this.transform.parent.parent;
            effect.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);
            effect.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
        }else if (_type == 46) {
			ChangeCubeType(47);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);

            SniffSelectJump();
        }else if (_type == 47) {
			ChangeCubeType(48);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);

            SniffSelectJump();
        }else if (_type == 48) {
            Debug.Log("GameCube  flower gather   enter");

            GameObject bullet = Instantiate(GatherBulletPrefab) as GameObject;
            bullet.transform.parent = this.transform.parent.parent;
            bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.01f);
            bullet.transform.localScale = new Vector3(1, 1, 1);

            UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeFlower3";
            sprite.depth = 50;

            GatherBullet gatherBullet = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
            gatherBullet.targetTransform = GameTopBannerView.GetInstance()._flowerSprite.transform;
            gatherBullet.cubeType = _type;

            GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);

            Object.Destroy(this.gameObject);

        }else if (_type == 26) {
			DestroyMe();
        }else if (_type == 31 && !IsChained()) {
            SetCubeType(32, false);
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, 32, this);
        }else if (_type == 32 && !IsChained()) {
            SetCubeType(33, false);

            GameObject bullet = Instantiate(GatherBulletPrefab) as GameObject;
            bullet.transform.parent = this.transform.parent.parent;
            bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.01f);
            bullet.transform.localScale = new Vector3(1, 1, 1);

            UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeEgg3";
            sprite.depth = 50;

            GatherBullet gatherBullet = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
            gatherBullet.targetTransform = GameTopBannerView.GetInstance()._gatherFruit2.transform;
            gatherBullet.cubeType = _type;

            GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);

            Object.Destroy(this.gameObject);
        }else {
            if (Trapped) {
                TrappedCredit += 5;
            }

			if (_type < 10) {
				DestroyMe();
			}
		}
	}

    private bool _eggGrowFlag = false;
    /// <summary>
    /// Runs only after DestroyMe has flagged this cube as the engine's last egg. Stage 31 becomes
    /// 32 and turns its last settled cell golden; stage 32 becomes 33, flies a bullet to gather
    /// slot 2 and is removed. Selection is cleared directly, which skips the select bounce.
    /// </summary>
    public void EggGrow() {
        if (!_eggGrowFlag) {
            return;
        }
        _eggGrowFlag = false;

		if (_type == 31) {
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, 32, this);

            SetSelectedType(SELECTED_NONE);
            _selected = false;
            SetCubeType(32, false);

            GameEngine.GetInstance().NotifyBackgroundGolden(_lastCOX, _lastCOY, this);
        }else if (_type == 32) {
            GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, 32, this);

            SetSelectedType(SELECTED_NONE);
            _selected = false;
            SetCubeType(33, false);

            GameObject bullet = Instantiate(GatherBulletPrefab) as GameObject;
                    bullet.transform.parent = this.transform.parent.parent;
                    bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.01f);
            bullet.transform.localScale = new Vector3(1, 1, 1);

            UISprite sprite = bullet.transform.FindChild("s").GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeEgg3";
            sprite.depth = 50;

            GatherBullet gatherBullet = (GatherBullet) bullet.GetComponent(typeof(GatherBullet));
            gatherBullet.targetTransform = GameTopBannerView.GetInstance()._gatherFruit2.transform;
            gatherBullet.cubeType = _type;

            GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, true);

            Object.Destroy(this.gameObject);

		}
	}

    public void InvokeDestroyMushroomEffect() {
        GameObject rockObj = Instantiate(DestroyRockEffectPrefab) as GameObject;
        rockObj.transform.parent = this.transform;
        rockObj.transform.localPosition = new Vector3(0, 0, -100);
        rockObj.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Removes a key at once, setting this frame's removal flag and reporting through
    /// NotifyCubeDestroyedEx1.
    /// </summary>
    public void DestroyKey() {
        GameEngine.GetInstance().DestoryCubeCurrentFrameFlag = true;

        GameEngine.GetInstance().NotifyCubeDestroyedEx1(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);

        Object.Destroy(this.gameObject);
    }

	/// <summary>
	/// Removes the cube in the current frame without the shake wait; keys (62) and black holes (63)
	/// refuse and return false. It follows NotifyDestroyed but ignores the frame flag, reports
	/// through NotifyCubeDestroyedEx1 with false for the types without their own report, and always
	/// returns true once past the two refusals.
	/// </summary>
	public bool DestoryMeNoDelay() {
		int tmpType = _type;
        if (_type == 62) {
            return false;
        }

        if (_type == 63) {
            return false;
        }

        GameEngine.GetInstance().DestoryCubeCurrentFrameFlag = true;

        if (tmpType == 3) {
            GameObject coinsLight = Instantiate(coinsLightPrefab) as GameObject;
            coinsLight.transform.parent = this.transform.parent;
            coinsLight.transform.localScale = new Vector3(1, 1, 1);
            coinsLight.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 10);

            GameObject coinsBullet = Instantiate(coinsBulletPrefab) as GameObject;
            coinsBullet.transform.parent = GameTopBannerView.GetInstance().transform;
            coinsBullet.transform.localScale = new Vector3(GameEngine.GetInstance().tileWidth, GameEngine.GetInstance().tileHeight, 1);
            coinsBullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.1f);

        }else {
            InvokeDestroyEffect(false);
        }

        if (tmpType == 15 || HaveDestroyedByPower || tmpType == 26 || tmpType == 52) {
            if (tmpType == 26) {
                GameEngine.GetInstance().BugDestroyed = true;
                GameEngine.GetInstance().NotifyBugDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
            }else if (tmpType == 52) {
                GameEngine.GetInstance().NotifyEnemyDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
            }else if (tmpType == 15) {
                GameEngine.GetInstance().NotifyEnemyDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
            }else {
                if (Selected || HaveDestroyedByPower) {
                    GameEngine.GetInstance().NotifyCubeDestroyedEx1(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);
                }else {
                    GameEngine.GetInstance().NotifyCubeDestroyedEx1(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);
                }
            }
        }else {
            GameEngine.GetInstance().NotifyCubeDestroyedEx1(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, false);
        }

        if (_cubePowerObj != null) {
            _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
            _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
            CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
            cps.FlyToRandomFruit();
        }

        Object.Destroy(this.gameObject);

        GameObject trappedTarget = GameEngine.GetInstance().GetRandomTrappedTarget(tmpType);
        if (trappedTarget != null) {
            GameObject go = Instantiate(fruitTrappedBulletPrefab) as GameObject;
            go.transform.parent = this.transform.parent;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = this.transform.localPosition;
            FruitTrappedBulletScript ftbs = (FruitTrappedBulletScript) go.GetComponent(typeof(FruitTrappedBulletScript));
            ftbs.FlyToFruit(trappedTarget);
        }

        return true;
    }

    private bool pigDestroyFlag;

    /// <summary>
    /// The flag stops InvokeCubeAttack from sending the pig gather bullet for this removal.
    /// </summary>
    public void DestoryPig() {
        pigDestroyFlag = true;
        DestroyMe();
    }

    /// <summary>
    /// Hands this cube's power to a new flying token, created under the cube to take its position
    /// and then moved to the power panel with that world position kept. Each set flag is checked in
    /// order and cleared, so when several are set, the last one checked decides PowerType.
    /// </summary>
    public void FruitPowerFlyToRandomFruit() {
        if (!IsPowerCube()) {
            return;
        }

        GameObject fp = Instantiate(cubePowerPrefab) as GameObject;
        fp.transform.parent = this.transform;
        fp.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        fp.transform.localPosition = new Vector3(0, 0, 0);

        fp.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
        fp.transform.localPosition = new Vector3(fp.transform.localPosition.x, fp.transform.localPosition.y, 0);
        CubePowerScript cps = (CubePowerScript) fp.GetComponent(typeof(CubePowerScript));
        if (_powerBomb) {
            cps.PowerType = POWER_BOMB;
            _powerBomb = false;
        }

        if (PowerDestroyRow) {
            cps.PowerType = POWER_DESTROY_ROW;
            PowerDestroyRow = false;
        }

        if (_powerDestroyColum) {
            cps.PowerType = POWER_DESTROY_COLUM;
            _powerDestroyColum = false;
        }

        if (_powerDestroyCross) {
            cps.PowerType = POWER_DESTROY_CROSS;
            _powerDestroyCross = false;
        }

        if (_powerDestroyThisType) {
            cps.PowerType = POWER_DESTROY_THIS_TYPE;
            _powerDestroyThisType = false;
        }

        cps.FlyToRandomFruit();
    }

    /// <summary>
    /// Applies one ordinary hit, checking in order. Cases, mines and power cubes not yet allowed to
    /// go ignore it. Enemies 13 to 15 and bugs are removed at once. Eggs feed or grow the engine's
    /// last egg, and traps take 1 credit. Ice, then chain levels 3, 2 and 1, lose one layer. Locks,
    /// keys and black holes ignore it. Only then does the 15 + delayFrames shake countdown begin.
    /// </summary>
    public void DestroyMe(int delayFrames = 0) {
        StopSniff();

        if (IsCase()) {
            return;
        }

        if (IsWhiteMine1() || IsWhiteMine2() || IsWhiteMine3()) {
            return;
        }

        if (IsPowerCube() && !PowerFruitsLiveOneStepFlag) {
            return;
        }

        if (_type == 15 || _type == 14 || _type == 13) {
            DestoryMeNoDelay();
            return;
        }

        if (_type == 26) {
            DestoryMeNoDelay();
            return;
        }

        // When this egg is the engine's last egg, it is flagged for EggGrow and stays. Any other
        // egg is removed, and an egg bullet carries its type to the last egg. With no last egg,
        // the cube goes on to the later checks.
        if (IsEggCube()) {
            if (GameEngine.GetInstance()._lastEggScript != null) {
                if (GameEngine.GetInstance()._lastEggScript.gameObject.Equals(this.gameObject)) {
                    _eggGrowFlag = true;
                    GameEngine.GetInstance().NotifyTrappedCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);
                }else {
                    Object.Destroy(this.gameObject);

                    GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY, true);

                    GameObject eggBullet = Instantiate(EggBulletPrefab) as GameObject;
                    eggBullet.transform.parent = this.transform.parent;
                    eggBullet.name = "eggBullet";
                    eggBullet.transform.localPosition = this.transform.localPosition;
                    EggBulletScript ebs = (EggBulletScript) eggBullet.GetComponent(typeof(EggBulletScript));
                    ebs.FlyTo(GameEngine.GetInstance()._lastEggScript);
                    ebs.SetType(_type);
                }
                return;
            }else {
                Debug.Log("GameCube DestroyMe  egg cube but no target egg");
            }
        }

        // A selected trapped cube is deselected without a bounce, reported as a trapped removal,
        // and hands off its token. Any trapped cube then gains one credit, which can free it
        // through the TrappedCredit setter.
        if (Trapped) {
            if (Selected) {
                SetSelectedType(SELECTED_NONE);
                _selected = false;
                SetCubeType(_type, false);

                GameEngine.GetInstance().NotifyTrappedCubeDestroyed(_xCo, _yCo, this.gameObject, _lastCOX, _lastCOY);

                if (_cubePowerObj != null) {
                    _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
                    _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
                    CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
                    cps.FlyToRandomFruit();
                    _cubePowerObj = null;
                }
            }
            TrappedCredit += 1;
            return;
        }

        // Breaking ice removes the layer, blanks the cell background unless it is gold, deselects
        // the cube and reports it free; the cube itself stays on the board.
        if (IsSpreadIce()) {
            GameObject go = Instantiate(DestroyIceEffectPrefab) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(0, 0, -100);
            go.transform.localScale = new Vector3(1, 1 ,1 );

            DisableSpreadIce();
            GameEngine.GetInstance().IceDestroyed = true;

            if (!StageManager.GetInstance().BackgroundBlockGold(_xCo, _yCo)) {
                StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);
            }

            SetSelectedType(SELECTED_NONE);
            Selected = false;
            GameEngine.GetInstance().NotifyCubeIceNChained(_xCo, _yCo, _type, this.gameObject);

            if (_cubePowerObj != null) {
                _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
                _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
                CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
                cps.FlyToRandomFruit();
                _cubePowerObj = null;
            }

            return;
        }

        // Breaking the last chain level removes the chain child, blanks the background, deselects
        // the cube and reports it unchained, handing off any token; the cube stays.
        if (IsChain1()) {
            GameObject go = Instantiate(DestroyRockEffectPrefab) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(0, 0, -100);
            go.transform.localScale = new Vector3(1, 1 ,1 );

            DisableChain();

            StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);

            SetSelectedType(SELECTED_NONE);
            Selected = false;

            GameEngine.GetInstance().NotifyCubeNChained(_xCo, _yCo, _type, this.gameObject);

            MusicManager.GetInstance().PlaySE(16, 100, 2);

            if (_cubePowerObj != null) {
                _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
                _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
                CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
                cps.FlyToRandomFruit();
                _cubePowerObj = null;
            }
            return;
        }

        // Chain 2 drops to chain 1, and chain 3 drops to chain 2 with the rotation saved before
        // the spin restored. Both set the cell background to its chain-1 look.
        if (IsChain2()) {
			GameObject go = Instantiate(DestroyRockEffectPrefab) as GameObject;
			go.transform.parent = this.transform;
			go.transform.localPosition = new Vector3(0, 0, -100);
			go.transform.localScale = new Vector3(1, 1 ,1 );

			EnableChain1();
            
            SetSelectedType(SELECTED_NONE);
            Selected = false;

			StageManager.GetInstance().SetBackgroundChain1(_xCo, _yCo);
			MusicManager.GetInstance().PlaySE(16, 100, 2);

            if (_cubePowerObj != null) {
                _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
                _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
                CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
                cps.FlyToRandomFruit();
                _cubePowerObj = null;
            }
			return;
		}
		
		if (IsChain3()) {
			GameObject go = Instantiate(DestroyRockEffectPrefab) as GameObject;
			go.transform.parent = this.transform;
			go.transform.localPosition = new Vector3(0, 0, -100);
			go.transform.localScale = new Vector3(1, 1 ,1 );
			
			EnableChain2(true);
            
            SetSelectedType(SELECTED_NONE);
            Selected = false;

            StageManager.GetInstance().SetBackgroundChain1(_xCo, _yCo);
			MusicManager.GetInstance().PlaySE(16, 100, 2);

            if (_cubePowerObj != null) {
                _cubePowerObj.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
                _cubePowerObj.transform.localPosition = new Vector3(_cubePowerObj.transform.localPosition.x, _cubePowerObj.transform.localPosition.y, 0);
                CubePowerScript cps = (CubePowerScript)_cubePowerObj.GetComponent(typeof(CubePowerScript));
                cps.FlyToRandomFruit();
                _cubePowerObj = null;
            }
            return;
        }

        if (IsChainLock() || IsKey() || IsBlackHole()) {
            return;
        }
		
		
		// A second hit while the destroy is pending only lengthens the wait to the larger delay.
		// If the pending delay is 2, a call with 5 sets 5, and a later call with 1 keeps 5.
		if (_pendingDestroy) {
			
			if (delayFrames > _delayFrames) {
				_delayFrames = delayFrames;
			}
			
			return;
		}
		
		// Starts the countdown: the cube shows its plain sprite, its shake centre is saved, the
		// destroy swell starts and the green effect plays. Update completes the removal through
		// NotifyDestroyed.
		_delayFrames = delayFrames;

        _selected = true;
        SetCubeTypeSelected(_type);

		_pendingDestroy = true;
		lastPosition = this.transform.localPosition;
		_pendingDestroyFrameCount = 0;

        SniffDestroyJump();

		InvokeDestroyEffect(true);
	}
	
	/// <summary>
	/// Sends the cube off the bottom toward y = -400. Update keeps running it through pauses and
	/// does not register it at a cell on arrival.
	/// </summary>
	public void FallClear() {
		_fallingClear = true;
		_moving = true;		
	}
	
	public int GetCOX(){
		return this._xCo;
	}
	
	public int GetCOY(){
		return this._yCo;
	}
	
	public bool IsMoving() {
		return this._moving;
	}
	
	/// <summary>
	/// True only during the pending countdown; immediate removals never set it.
	/// </summary>
	public bool IsDestroying() {
		return this._pendingDestroy;
	}
	
	/// <summary>
	/// True from the moment a fall is queued until arrival.
	/// </summary>
	public bool IsFalling() {
		return this._falling || this._pendingFall;
	}
	
	/// <summary>
	/// Last settled cell, or -1 before the first arrival.
	/// </summary>
	public int GetPrevX(){
		return _lastCOX;
	}
	
	public int GetPrevY(){
		return _lastCOY;
	}

    /// <summary>
    /// Plain accessors for the power flags. Setting them does not repaint the cube, as
    /// ChangeToPowerCube does.
    /// </summary>
    public bool PowerDestroyThisType {
        get {
            return this._powerDestroyThisType;
        }
        set {
            this._powerDestroyThisType = value;
        }
    }

    public bool PowerDestroyCross {
        get {
            return this._powerDestroyCross;
        }
        set {
            this._powerDestroyCross = value;
        }
    }

    public bool PowerDestroyColum {
        get {
            return _powerDestroyColum;
        }
        set {
            _powerDestroyColum = value;
        }
    }

    public bool PowerDestroyRow {
        get {
            return _powerDestroyRow;
        }
        set {
            _powerDestroyRow = value;
        }
    }

    public bool PowerBomb {
        get {
            return _powerBomb;
        }
        set {
            _powerBomb = value;
        }
    }

    /// <summary>
    /// Fires each set power once through GameEngine.InvokePowerGemEx at the last settled cell,
    /// clearing the flag first, so a cube with several flags fires all of them. The bomb also
    /// spawns a splash effect with TargetMatrix 3, moved to the power panel while keeping its world
    /// position.
    /// </summary>
    public void InvokePower() {
        if (_powerBomb) {
            _powerBomb = false;
            GameEngine.GetInstance().InvokePowerGemEx(_lastCOX, _lastCOY, POWER_BOMB, this, -1);
            GameObject effect = Instantiate(bombSplashPrefab) as GameObject;
            effect.transform.parent = this.transform;
            effect.name = "powerTag";
            effect.transform.localPosition = new Vector3(0, 0, -3);
            effect.transform.parent = GameEngine.GetInstance()._powerPanel.transform;
            BombPowerScript bps = (BombPowerScript) effect.GetComponent(typeof(BombPowerScript));
            bps.TargetMatrix = 3;
        }

        if (_powerDestroyColum) {
            _powerDestroyColum = false;
            GameEngine.GetInstance().InvokePowerGemEx(_lastCOX, _lastCOY, POWER_DESTROY_COLUM, this, -1);
        }

        if (_powerDestroyCross) {
            _powerDestroyCross = false;
            GameEngine.GetInstance().InvokePowerGemEx(_lastCOX, _lastCOY, POWER_DESTROY_CROSS, this, -1);
        }

        if (_powerDestroyRow) {
            _powerDestroyRow = false;
            GameEngine.GetInstance().InvokePowerGemEx(_lastCOX, _lastCOY, POWER_DESTROY_ROW, this, -1);
        }

        if (_powerDestroyThisType) {
            _powerDestroyThisType = false;
            GameEngine.GetInstance().InvokePowerGemEx(_lastCOX, _lastCOY, POWER_DESTROY_THIS_TYPE, this, -1);
        }
    }

    /// <summary>
    /// The super bomb is the destroy-this-type power; SetCubeType and SetCubeTypeSelected draw it
    /// as FruitSuper.
    /// </summary>
    public bool IsPowerSuperBomb() {
        return _powerDestroyThisType;
    }

    /// <summary>
    /// Turns the cube into type 6, repaints it unselected and reports the change to GameEngine.
    /// </summary>
    public void ChangeToWhiteJewel() {
        _type = 6;
        SetCubeType(_type, false);
        GameEngine.GetInstance().NotifyCubeTypeChanged(_xCo, _yCo, _type, this);
        
    }
	
	/// <summary>
	/// Trapped cubes and eggs cannot become power cubes. Otherwise a pending destroy is cancelled,
	/// the overlay prefab for the kind is attached and its flag is set. PowerFruitsLiveOneStepFlag
	/// is cleared so DestroyMe leaves the cube alone, and the cube is repainted. The cross kind
	/// sets its flag without an overlay.
	/// </summary>
	public void ChangeToPowerCube(int type) {
		if (Trapped) {
			return;
		}

        if (IsEggCube()) {
            return;
        }

        // Clearing the pending flag stops Update from completing a removal that began before the
        // cube became a power cube.
        if (_pendingDestroy) {
            _pendingDestroy = false;
        }

		GameObject go = this.transform.FindChild("Background").gameObject;
		UIImageButton ib = (UIImageButton)this.gameObject.GetComponent(typeof(UIImageButton));
		UISprite us = (UISprite)go.GetComponent(typeof(UISprite));
		
		switch (type) {
			case POWER_BOMB:
				go = Instantiate(_powerBombPrefab) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(0, 0, 0);
				go.transform.localScale = new Vector3(1, 1, 1);
                _powerBomb = true;
				break;
			case POWER_DESTROY_ROW:
				go = Instantiate(_powerDestroyColumPrefab) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(0, 0, 0);
				go.transform.localScale = new Vector3(1, 1, 1);
				_powerDestroyRow = true;
				break;
			case POWER_DESTROY_COLUM:
				go = Instantiate(_powerDestroyRowPrefab) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(0, 0, 0);
				go.transform.localScale = new Vector3(1, 1, 1);
				_powerDestroyColum = true;
				break;
			case POWER_DESTROY_CROSS:
                _powerDestroyCross = true;
				break;
                case POWER_DESTROY_THIS_TYPE:
                    ib.normalSprite = "FruitSuper";
                    ib.hoverSprite = "FruitSuper";
                    ib.pressedSprite = "FruitSuper";
                    us.spriteName = "FruitSuper";
                    _powerDestroyThisType = true;
                    break;
        }

        PowerFruitsLiveOneStepFlag = false;
        SetCubeType(_type, false);
	}
    
}
