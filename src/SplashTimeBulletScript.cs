using UnityEngine;

public class SplashTimeBulletScript : MonoBehaviour {
	private int _targetX;
	private int _targetY;

	/// <summary>
	/// Flies from the top banner to the cube at (x,y), which becomes a row or column power.
	/// </summary>
	public void SetTarget(int x, int y) {
		_targetX = x;
		_targetY = y;
		Vector3 target = GameEngine.GetInstance()._gamePanel.transform.TransformPoint(GameEngine.GetInstance().GetCubePosition(x, y));
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", new Vector3(target.x, target.y, transform.position.z),
			"time", 0.6f,
			"islocal", false,
			"onComplete", "OnTweenComplete",
			"onCompleteTarget", gameObject
		));
	}

	private void OnTweenComplete() {
		Destroy(gameObject);
		GameObject cubeObj = GameEngine.GetInstance().CubeAtCell(_targetX, _targetY);
		if(cubeObj == null) {
			return;
		}
		GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
		if(cube.IsPowerCube() || cube.IsDestroying() || cube.GetCubeType() < 1 || cube.GetCubeType() > 6) {
			return;
		}
		cube.NotifyCubePowerGenEx(Random.Range(0, 2) == 0 ? GameCube.POWER_DESTROY_ROW : GameCube.POWER_DESTROY_COLUM);
		// A bonus power fires at the next round of the bonus.
		cube.PowerFruitsLiveOneStepFlag = true;
	}
}
