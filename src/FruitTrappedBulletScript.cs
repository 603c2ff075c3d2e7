using UnityEngine;

/// <summary>
/// A destroyed fruit's credit flying to the trapped fruit of its type; it adds one credit on arrival.
/// </summary>
public class FruitTrappedBulletScript : MonoBehaviour {
	private const float FLY_TIME = 0.4f;

	private GameObject _target;

	public void FlyToFruit(GameObject target) {
		_target = target;
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, transform.localPosition.z),
			"time", FLY_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"onComplete", "OnFlyComplete",
			"onCompleteTarget", gameObject
			));
	}

	private void OnFlyComplete() {
		Destroy(gameObject);
		if(_target == null) {
			return;
		}
		GameCube cube = _target.GetComponent(typeof(GameCube)) as GameCube;
		if(cube != null && cube.Trapped) {
			cube.TrappedCredit += 1;
		}
	}
}
