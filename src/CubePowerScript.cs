using UnityEngine;

/// <summary>
/// A power on its way: it flies to a random plain fruit and makes it a power cube. Without a PowerType
/// (the marker of a selected-jewel threshold) the fruit gets a bomb, a row or a column power at random.
/// </summary>
public class CubePowerScript : MonoBehaviour {
	private const float FLY_TIME = 0.5f;

	private int _powerType;
	private bool _flying;
	private GameCube _target;

	public int PowerType {
		set {
			_powerType = value;
		}
	}

	public bool Flying {
		get {
			return _flying;
		}
	}

	public void FlyToRandomFruit() {
		_target = null;
		int retry = 0;
		while(_target == null && retry++ < 20) {
			int x, y;
			GameObject fruit = GameEngine.GetInstance().GetARandomFruitForPig(out x, out y);
			if(fruit == null) {
				break;
			}
			GameCube cube = fruit.GetComponent(typeof(GameCube)) as GameCube;
			if(!cube.IsDestroying() && !cube.IsPowerCube()) {
				_target = cube;
			}
		}
		if(_target == null) {
			_flying = false;
			Destroy(gameObject);
			return;
		}
		_flying = true;
		GameEngine.GetInstance().NotifyPowerFlying(this);
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", new Vector3(_target.transform.position.x, _target.transform.position.y, transform.position.z),
			"time", FLY_TIME,
			"islocal", false,
			"easetype", iTween.EaseType.linear,
			"onComplete", "OnFlyComplete",
			"onCompleteTarget", gameObject
			));
	}

	private void OnFlyComplete() {
		// The fruit may have gone or changed on the way: look for another one.
		if(_target == null || _target.IsPowerCube() || _target.IsDestroying()) {
			FlyToRandomFruit();
			return;
		}
		_flying = false;
		int pType = _powerType;
		if(pType <= 0) {
			pType = UnityEngine.Random.Range(GameCube.POWER_BOMB, GameCube.POWER_DESTROY_COLUM + 1);
		}
		_target.NotifyCubePowerGen(gameObject, pType == GameCube.POWER_DESTROY_COLUM ? GameCube.CUBE_POWER_DIRECTION_UD : GameCube.CUBE_POWER_DIRECTION_LR);
		_target.NotifyCubePowerGenEx(pType);
		Destroy(gameObject);
	}
}
