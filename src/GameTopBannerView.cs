using UnityEngine;

public class GameTopBannerView : MonoBehaviour {
	// The moves (or time) counter and the coin counter: bullets fly to them.
	public GameObject targetMovesObj;
	public GameObject coinsBulletTargetObj;
	public UILabel movesLabel;
	public UILabel stageLabel;
	// The target icons: diamonds and flowers take slot 1's place when the stage gathers them.
	public UISprite _diamondSprite;
	public UISprite _flowerSprite;
	public UISprite _gatherFruit1;
	public UISprite _gatherFruit2;
	public UISprite _gatherFruit3;
	public UILabel gatherLabel1;
	public UILabel gatherLabel2;
	public UILabel gatherLabel3;
	public UILabel rescueLabel;

	private static GameTopBannerView _instance;

	public static GameTopBannerView GetInstance() {
		return _instance;
	}

	private void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Shown once the board is built.
	/// </summary>
	public void ShowWindow() {
		gameObject.SetActive(true);
		UpdateMoves();
		UpdateTargetObj();
	}

	public void UpdateMoves() {
		stageLabel.text = "Stage " + UserManager.GetInstance().Stage;
		bool timeStage = StageManager.GetInstance().StageTime > 0;
		movesLabel.gameObject.SetActive(!timeStage);
		movesLabel.text = StageManager.GetInstance().StageMoves.ToString();
	}

	/// <summary>
	/// Each target slot shows its icon and "gathered/target"; unused slots are hidden.
	/// </summary>
	public void UpdateTargetObj() {
		UpdateSlot(1, _gatherFruit1, gatherLabel1);
		UpdateSlot(2, _gatherFruit2, gatherLabel2);
		UpdateSlot(3, _gatherFruit3, gatherLabel3);
		int gatherType = StageManager.GetInstance().GetGatherType(1);
		bool slot1 = StageManager.GetInstance().GetGatherTarget(1) > 0;
		_diamondSprite.gameObject.SetActive(slot1 && gatherType == 100);
		_flowerSprite.gameObject.SetActive(slot1 && gatherType == 48);
		if(slot1 && (gatherType == 100 || gatherType == 48)) {
			_gatherFruit1.gameObject.SetActive(false);
		}
		int rescue = StageManager.GetInstance().GetRescueTarget();
		rescueLabel.gameObject.SetActive(rescue > 0);
		rescueLabel.text = StageManager.GetInstance().RescueNum + "/" + rescue;
	}

	private void UpdateSlot(int slot, UISprite icon, UILabel label) {
		int target = StageManager.GetInstance().GetGatherTarget(slot);
		icon.gameObject.SetActive(target > 0);
		label.gameObject.SetActive(target > 0);
		if(target <= 0) {
			return;
		}
		icon.spriteName = StageTargetObj.TargetSpriteName(StageManager.GetInstance().GetGatherType(slot));
		label.text = Mathf.Min(StageManager.GetInstance().GetGatheredNum(slot), target) + "/" + target;
	}
}
