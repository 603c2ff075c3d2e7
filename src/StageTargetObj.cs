using UnityEngine;

/// <summary>
/// The stage's targets, one icon and count each: the gather slots, then the trapped fruit to free.
/// </summary>
public class StageTargetObj : MonoBehaviour {

	public UISprite[] targetSprites;
	public UILabel[] targetLabels;

	private static StageTargetObj _instance;

	public static StageTargetObj GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
	}

	public void UpdateTarget() {
		StageManager sm = StageManager.GetInstance();
		int n = 0;
		for(int slot = 1; slot <= 3; slot++) {
			if(sm.GetGatherTarget(slot) > 0) {
				SetTarget(n++, TargetSpriteName(sm.GetGatherType(slot)), sm.GetGatherTarget(slot));
			}
		}
		if(sm.GetRescueTarget() > 0) {
			SetTarget(n++, "CubeTrappedFg", sm.GetRescueTarget());
		}
		for(; n < targetSprites.Length; n++) {
			targetSprites[n].gameObject.SetActive(false);
		}
	}

	private void SetTarget(int i, string spriteName, int count) {
		if(i >= targetSprites.Length) {
			return;
		}
		targetSprites[i].gameObject.SetActive(true);
		targetSprites[i].spriteName = spriteName;
		targetLabels[i].text = "x" + count;
	}

	// The icon of a gathered type, on the description and on the game's top banner.
	public static string TargetSpriteName(int type) {
		switch(type) {
		case 33:
			return "cubeEgg3";
		case 48:
			return "cubeFlower3";
		case 52:
			return "FruitPig";
		case 60:
			return "caseFull";
		case 100:
			return "CubeDiamondGather";
		}
		return "Fruit" + type + "Gather";
	}
}
