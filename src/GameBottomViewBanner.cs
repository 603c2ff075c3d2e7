/*
 * Tracks which of the hammer and bomb props is armed, at most one at a time, and shows it on their
 * buttons. PropPressed toggles one and disarms the other, or fires the time prop at once.
 * NotifyPropUsed disarms the used prop, sets the engine's score factor back to x1 and logs the
 * use. Both end by refreshing the buttons.
 */
using UnityEngine;

/// <summary>
/// The prop bar under the board: 1 hammer, 2 time (+60 s), 3 bomb. A tapped hammer or bomb is armed
/// until the next cube released takes it (GameCube) or the button is tapped again; the time prop flies
/// at once.
/// </summary>
public class GameBottomViewBanner : MonoBehaviour {
	public const int PROP_CHUI = 1;
	public const int PROP_TIME = 2;
	public const int PROP_BOMB = 3;

	private static GameBottomViewBanner _instance;

	public GameObject chuiPropBulletPrefab;
	public GameObject bombPropBulletPrefab;
	public GameObject timePropBulletPrefab;
	public PropButtonScript prop1Script;
	public PropButtonScript prop2Script;
	public PropButtonScript prop3Script;

	private bool _chuiPressed;
	private bool _bombPressed;

	void Awake() {
		_instance = this;
	}

	public static GameBottomViewBanner GetInstance() {
		return _instance;
	}

	public bool ChuiPressed {
		get {
			return _chuiPressed;
		}
	}

	public bool BombPressed {
		get {
			return _bombPressed;
		}
	}

	public void PropPressed(int propId) {
		switch(propId) {
		case PROP_CHUI:
			_chuiPressed = !_chuiPressed;
			_bombPressed = false;
			break;
		case PROP_BOMB:
			_bombPressed = !_bombPressed;
			_chuiPressed = false;
			break;
		case PROP_TIME:
			GameObject bullet = Instantiate(timePropBulletPrefab) as GameObject;
			bullet.transform.parent = this.transform.parent;
			bullet.transform.localScale = new Vector3(100, 100, 1);
			// The bullet goes under the banner's parent, scaled up 100 times, and sits 0.1 units
			// in front of the time button's position.
			bullet.transform.position = new Vector3(prop2Script.transform.position.x, prop2Script.transform.position.y, prop2Script.transform.position.z - 0.1f);
			NotifyPropUsed(PROP_TIME);
			break;
		}
		UpdateButtons();
	}

	public void NotifyPropUsed(int propId) {
		switch(propId) {
		case PROP_CHUI:
			_chuiPressed = false;
			GameEngine.GetInstance().ResetScoreFactor();
			Umeng.GA.Use("Hammer", 1, 0);
			break;
		case PROP_TIME:
			Umeng.GA.Use("Time", 1, 0);
			break;
		case PROP_BOMB:
			_bombPressed = false;
			GameEngine.GetInstance().ResetScoreFactor();
			Umeng.GA.Use("Bomb", 1, 0);
			break;
		}
		UpdateButtons();
	}

	private void UpdateButtons() {
		// Only the hammer and bomb buttons show an armed state; the time button keeps none.
		prop1Script.SetArmed(_chuiPressed);
		prop3Script.SetArmed(_bombPressed);
	}
}
