/*
 * Flies a time prop projectile over 0.75 seconds to just in front of the top banner's moves
 * target. It then removes itself, plays sound effect 7 and adds 60 time to the game.
 */
using UnityEngine;

public class TimePropBulletScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		iTween.MoveTo(gameObject, iTween.Hash(
			"position",new Vector3(GameTopBannerView.GetInstance().targetMovesObj.transform.position.x,
			                       GameTopBannerView.GetInstance().targetMovesObj.transform.position.y,
			                       GameTopBannerView.GetInstance().targetMovesObj.transform.position.z - 0.2f),
			"time", 0.75f,
			"islocal", false,
			"onComplete", "OnTweenComplete",
			"onCompleteTarget", gameObject
			));
	}
	
	private void OnTweenComplete() {
		Destroy(gameObject);
		
			MusicManager.GetInstance().PlaySE(7, 100, 2);

				GameEngine.GetInstance().AddTime(60);

	}
}
