using UnityEngine;

/// <summary>
/// A gathered cube flying to its target icon on the top banner, where it is counted.
/// </summary>
public class GatherBullet : MonoBehaviour {
	private const float FLY_TIME = 0.8f;

	public Transform targetTransform;
	public int cubeType;

	void Start() {
		if(targetTransform == null) {
			OnGatherArrive();
			return;
		}
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", new Vector3(targetTransform.position.x, targetTransform.position.y, transform.position.z),
			"time", FLY_TIME,
			"islocal", false,
			"easetype", iTween.EaseType.linear,
			"onComplete", "OnGatherArrive",
			"onCompleteTarget", gameObject
			));
	}

	private void OnGatherArrive() {
		Destroy(gameObject);
		StageManager.GetInstance().AddGatherType(cubeType);
		GameTopBannerView.GetInstance().UpdateTargetObj();
		if(StageManager.GetInstance().CheckVictory()) {
			GameEngine.GetInstance().GameVictoryPending();
		}
	}
}
