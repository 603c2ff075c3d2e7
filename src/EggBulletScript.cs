using UnityEngine;

/// <summary>
/// A matched egg flying into the egg that grows; the target grows when it lands.
/// </summary>
public class EggBulletScript : MonoBehaviour {
	private const float FLY_TIME = 0.3f;

	private GameCube _target;

	public void FlyTo(GameCube targetEgg) {
		_target = targetEgg;
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", new Vector3(targetEgg.transform.localPosition.x, targetEgg.transform.localPosition.y, transform.localPosition.z),
			"time", FLY_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"onComplete", "OnFlyComplete",
			"onCompleteTarget", gameObject
			));
	}

	public void SetType(int type) {
		UISprite sprite = GetComponent(typeof(UISprite)) as UISprite;
		if(sprite != null) {
			sprite.spriteName = type == 32 ? "cubeEgg2" : "cubeEgg1";
		}
	}

	private void OnFlyComplete() {
		Destroy(gameObject);
		if(_target != null) {
			_target.EggGrow();
		}
	}
}
