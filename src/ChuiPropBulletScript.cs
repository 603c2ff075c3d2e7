using UnityEngine;

/// <summary>
/// Spins a prop projectile 45 degrees in 0.1 seconds. It then destroys the target cube if one was
/// set, removes itself, shakes the screen and plays sound effect 3.
/// </summary>
public class ChuiPropBulletScript : MonoBehaviour {
	private GameCube targetObj;

	// Use this for initialization
	void Start () {
		iTween.RotateTo(gameObject, iTween.Hash(
			"rotation", new Vector3(0,0,45),
			"time", 0.1f,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"onComplete", "RotationComplete",
			"onCompleteTarget", gameObject
			));
	}
	private void RotationComplete() {
			// A null target is skipped, so the projectile can still finish without a cube.
			if(targetObj != null)
			targetObj.DestroyMe(0);
		Destroy(gameObject);

			GameEngine.GetInstance().Shake(3);
			MusicManager.GetInstance().PlaySE(3, 100, 1);
	}

	public void SetTargetCube(GameCube t){
		targetObj = t;
	}
	
}
