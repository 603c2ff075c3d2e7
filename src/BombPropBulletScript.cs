/*
 * Flies a bomb prop projectile in world space to just in front of a target cube over 0.9 seconds.
 * When the flight ends, it removes itself, shakes the screen and sets off a bomb at the cube's
 * grid coordinates.
 */
using UnityEngine;

public class BombPropBulletScript : MonoBehaviour {
	private GameCube targetObj;

	// Use this for initialization
	void Start () {
		iTween.MoveTo(gameObject, iTween.Hash(
			"position",new Vector3(targetObj.transform.position.x,targetObj.transform.position.y, targetObj.transform.position.z - 0.2f),
			"time", 0.9f,
			"islocal", false,
			"onComplete", "OnTweenComplete",
			"onCompleteTarget", gameObject
			));
	}
		private void OnTweenComplete() {
		Destroy(gameObject);
			GameEngine.GetInstance().Shake(5);
			GameEngine.GetInstance().InvokeBombSquare(targetObj.GetCOX(),targetObj.GetCOY());
	}

	/// <summary>
	/// Start reads targetObj, so this has to be called before the object's first frame.
	/// </summary>
	public void SetTargetCube(GameCube t){
		targetObj = t;
	}
	
}
