using UnityEngine;

/// <summary>
/// Drives the scrolling stage map. Start caches each stage child and cloud sprite, sizes the clip
/// area to the screen, and scrolls to the stage after the highest cleared one. GoStage moves the
/// panel and its clip window together, and it and the status updates refresh the cloud cover after
/// each change. The class keeps a static instance that other code can reach.
/// </summary>
public class MapPanel : MonoBehaviour {
	/// <summary>
	/// Caps stage numbers in GoStage and the status loop. Stages above stageNum have no cached
	/// object and are ignored.
	/// </summary>
	public static int STAGE_NUM = 300;



	private static MapPanel _instance;

	public int stageNum = 110;

	private GameObject playerObj;
	private UIPanel mapPanel;
	
	public GameObject contentWrapperObj;

	GameObject[] stages ;

	private UIPanel _dragPannel;

	/// <summary>
	/// Clamp range for GoStage's scroll target, in local units after the wrapper's scale.
	/// </summary>
	private float yOffMin = -1661;
	private float yOffMax = 201;

	private float xOffMin = -180;
	private float xOffMax = 2180;

	
	// Use this for initialization
	void Start () {
		// The stages array and the clouds must be filled before UpdateCloudMusk and GoStage below,
		// which index them.
		stages = new GameObject[stageNum];

		_instance = this;
		for(int i = 0; i < stageNum; i++){
			stages[i] = transform.FindChild("AAATempO").FindChild("Stage"+(i+1).ToString()).gameObject;
		}
		
		_dragPannel = GetComponent(typeof(UIPanel)) as UIPanel;
		playerObj = transform.FindChild("AAATempO").FindChild("Player-Obj").gameObject;

		
		mapMuskObj = transform.FindChild("AAATempO").FindChild("map-Musk").gameObject;
		
		// Slot 0 is left empty so that the indexes 1 to 20 match the muskCloud child names.
		muskClouds = new UISprite[21];
		
		for(int i = 1; i <= 20; i++){
			muskClouds[i] = mapMuskObj.transform.FindChild("muskCloud"+i).GetComponent(typeof(UISprite)) as UISprite;
		}
		
		UpdateCloudMusk();
		
		mapPanel = GetComponent(typeof(UIPanel)) as UIPanel;
		// Clip size is the screen size times the camera's orthographic size, so it follows
		// SetAutoScreenParams' scaling.
		mapPanel.clipRange = new Vector4(0,0,
		                                 Screen.width * MyUIRoot.GetInstance().UICameraSize(),
		                                 Screen.height * MyUIRoot.GetInstance().UICameraSize());
		
		magicMapYOffset = 0;

		
		magicMapYOffset = 20;

		
		// Opens on the stage after the highest one cleared. A value past STAGE_NUM is pulled back
		// to STAGE_NUM first.
		GoStage( StageManager.HighestStage + 1 );
		
		contentWrapperObj.transform.localPosition = new Vector3(0, magicMapYOffset, 0);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static MapPanel GetInstance(){
		return _instance;
	}


	public Vector3 GetStageWorldPosition(int targetStage){
		if (targetStage < 1 || targetStage > stageNum) {
			Debug.Log("MapPanel   GetStagePosition  000");
			return new Vector3 (0, 0, 0);
		} else {
			return stages[targetStage - 1].transform.position ;
		}
	}

	public Vector3 GetStagePositionEx(int targetStage){
			if (targetStage < 1 || targetStage > stageNum) {
			Debug.Log("MapPanel   GetStagePosition  000");
			return new Vector3 (0, 0, 0);
		} else {
			// Adds the map panel's local x and y offset to the stage's local position. The z value
			// stays the stage's own.
			return new Vector3 (stages[targetStage - 1].transform.localPosition.x + mapPanel.transform.localPosition.x,
			                    stages[targetStage - 1].transform.localPosition.y + mapPanel.transform.localPosition.y,
			                    stages[targetStage - 1].transform.localPosition.z );
		}
	}

	public Vector3 GetStagePosition(int targetStage){
		if (targetStage < 1 || targetStage > stageNum) {
			Debug.Log("MapPanel   GetStagePosition  000");
			return new Vector3 (0, 0, 0);
		} else {
			Debug.Log("MapPanel   GetStagePosition  enter");
			return stages[targetStage - 1].transform.localPosition ;
		}
	}


	private int magicMapYOffset;//低分辨率计算不正确的临时补偿

	/// <summary>
	/// Scales the stage's local position by the wrapper's scale and clamps it. The panel then moves
	/// by the negative of that, while the clip centre moves by the positive. For example, a stage
	/// at y -2000 with scale 1 clamps to -1661, so the panel goes to y 1661 and the clip centre to
	/// y -1661.
	/// </summary>
	public void GoStage( int targetStage ){
		if (targetStage > STAGE_NUM) {
			targetStage = STAGE_NUM;
		}

		if (targetStage < 1 || targetStage > stageNum)
			return;
	
		float tx = stages[targetStage - 1].transform.localPosition.x * contentWrapperObj.transform.localScale.x;
		float ty = stages[targetStage - 1].transform.localPosition.y * contentWrapperObj.transform.localScale.y;

		if(ty < yOffMin){
			ty = yOffMin;
		}
		if(ty > yOffMax){
			ty = yOffMax;
		}
		
		if(tx < xOffMin){
			tx = xOffMin;
		}
		if(tx > xOffMax){
			tx = xOffMax;
		}
		
		Debug.Log("GoStage  tx,ty=["+tx+","+ty+"]");
		
		transform.localPosition = new Vector3(
		                                      - tx,
		                                      - ty,
		                                      transform.localPosition.z
		                                      );
		_dragPannel.clipRange = new Vector4(tx, ty, _dragPannel.clipRange.z , _dragPannel.clipRange.w);
		UpdateCloudMusk();
	}
	
	public void UpdateAllStageStatus(){
		// Runs to STAGE_NUM, and UpdateStageStatus returns early for any stage above stageNum.
		for(int i = 1; i <= STAGE_NUM; i++){
			UpdateStageStatus(i);
		}
	}
	
	
	public void UpdateStageStatus(int stage){
		if (stage < 1 || stage > STAGE_NUM || stage > stageNum)
			return;

		StageClickScript s = stages[stage - 1].GetComponent(typeof(StageClickScript)) as StageClickScript ;
		s.UpdateStatus();		
		UpdateCloudMusk();
	}

	private GameObject mapMuskObj;

	private UISprite[] muskClouds;


	/// <summary>
	/// Each threshold hides its clouds by setting alpha to 0, and nothing here shows them again.
	/// Cloud 20 is set visible on every call.
	/// </summary>
	public void UpdateCloudMusk(){



		if(StageManager.HighestStage >= 8 ){//8
			muskClouds[1].alpha = 0;
			muskClouds[2].alpha = 0;
		}

		

		
		if(StageManager.HighestStage >= 27 ){//27
			muskClouds[3].alpha = 0;
			muskClouds[4].alpha = 0;
		}

		if(StageManager.HighestStage >= 40 ){//40
			muskClouds[5].alpha = 0;
			muskClouds[6].alpha = 0;
		}

		if(StageManager.HighestStage >= 53 ){//53
			muskClouds[7].alpha = 0;
			muskClouds[8].alpha = 0;
		}

		
		
		if(StageManager.HighestStage >= 74 ){//74
			muskClouds[9].alpha = 0;
			muskClouds[10].alpha = 0;
	}
		if(StageManager.HighestStage >= 90 ){//90
			muskClouds[11].alpha = 0;
			muskClouds[12].alpha = 0;
		}
		
		if(StageManager.HighestStage >= 118 ){//118
			muskClouds[13].alpha = 0;
			muskClouds[14].alpha = 0;
		}
		
		if(StageManager.HighestStage >= 142 ){//142
			muskClouds[15].alpha = 0;
			muskClouds[16].alpha = 0;
		}
		
		
		
		if(StageManager.HighestStage >= 170 ){//170
			muskClouds[17].alpha = 0;
			muskClouds[18].alpha = 0;
		}

		if(StageManager.HighestStage >= 194 ){//194
			muskClouds[19].alpha = 0;

		}
		muskClouds[20].alpha = 1;
	}
}
