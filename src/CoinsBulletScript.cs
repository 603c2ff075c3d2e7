using UnityEngine;

/// <summary>
/// Flies a coin over 1.5 seconds to the top banner's coin target, keeping its own depth. It then
/// removes itself and adds one coin to the user.
/// </summary>
public class CoinsBulletScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		iTween.MoveTo(gameObject, iTween.Hash(
			"position",new Vector3(GameTopBannerView.GetInstance().coinsBulletTargetObj.transform.position.x, GameTopBannerView.GetInstance().coinsBulletTargetObj.transform.position.y, transform.position.z ),
			"time", 1.5f,
			"islocal", false,
			"onComplete", "OnTweenComplete2",
			"onCompleteTarget", gameObject
		        ));
	}
	
	private void OnTweenComplete2() {
		Destroy(gameObject);

		UserManager.GetInstance().AddCorns(1);
	}
	/// <summary>
	/// Shrinks the coin by 2% each frame, for example 50 to 49 to 48.02. Once it is 40 or less it
	/// stays at 40.
	/// </summary>
	void Update(){
		if(transform.localScale.x <= 40){
			transform.localScale = new Vector3(40,40, 1);
		}else{
			transform.localScale = new Vector3(transform.localScale.x * 0.98f,transform.localScale.x * 0.98f, 1);
		}
	}
}
