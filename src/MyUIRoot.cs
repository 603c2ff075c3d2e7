using UnityEngine;

/// <summary>
/// Fits the UI camera and the game area to the screen size and to whether an ad banner is shown.
/// Start records the UI root, camera and game objects before calling ResetGameEnginePos, because
/// that method uses all of them. Other code reads the results through the static instance.
/// </summary>
public class MyUIRoot : MonoBehaviour {
	
	public const float GAME_PANEL_SCALE        = 0.96f;
	private UIRoot _uiRoot;			//指向UIRoot的组件
	private Camera _uiCamera;		//指向主UICamera的组件
	

	private UIPanel _fixViewPanel;
		private GameObject gameEngine;
		private GameObject gameAnchor;

	private float pixelDist ;



	public float PixelDist{
		get{ return pixelDist ;}
	}


	private static MyUIRoot _instance;
	
	public static MyUIRoot GetInstance(){
		return _instance;
	}

	/// <summary>
	/// Scales the height to a 640-wide layout, minus 960, the banner and 20. For example, 640x1136
	/// without an ad gives 1136 - 960 - 20 = 156, so it returns 78. Values of 0 or less return 0.
	/// </summary>
	public int GetMagicHeight(){

		int magicValue;

		magicValue =  Screen.height * 640/Screen.width - 960 ;
		if(AdBannerManager.WillDisplayAD()){
			magicValue = magicValue - AdBannerManager.DEFINE_BANNER_HEIGHT;
		}

		magicValue = magicValue - 20;//向下偏
		
		if(magicValue <= 0){
			magicValue = 0;

		}

		return magicValue/2;
	}


		public void ResetGameEnginePos(){

		SetAutoScreenParams();
			// Runs after SetAutoScreenParams has set gameEngine's scale and position.
			gameAnchor.transform.localScale = new Vector3(GAME_PANEL_SCALE,GAME_PANEL_SCALE,1);
			gameAnchor.transform.localPosition = new Vector3(12.8000069f,14.400007f,0);
		}

	// Use this for initialization
	void Start () {
		_instance = this;

		_uiRoot = GetComponent(typeof(UIRoot)) as UIRoot;
		_uiCamera = transform.FindChild("Camera").GetComponent(typeof(Camera)) as Camera;

				// Uses manualHeight as it was set in the inspector, because SetAutoScreenParams
				// replaces it with Screen.height only afterwards.
				pixelDist = 2.0f/ _uiRoot.manualHeight ;//1个pixel的距离
				gameEngine =   GameObject.Find("GameEngine").gameObject;
				gameAnchor = gameEngine.transform.FindChild("Anchor").gameObject;
		ResetGameEnginePos();
	}
	
	private void SetAutoScreenParams(){

		_uiRoot.manualHeight = Screen.height;

		// Uses the larger ratio so that the whole 640x960 layout fits. For example, 640x1136 gives
		// 1.0 against about 0.845, so the size is 1.0.
		float sizeForWidth = 640.0f / Screen.width;
		float sizeForHeight = 960.0f / Screen.height;
		
		if(sizeForWidth > sizeForHeight){
			_uiCamera.orthographicSize = sizeForWidth;
		}else{

			_uiCamera.orthographicSize = sizeForHeight;
		}

		// 2/manualHeight is the same per-pixel factor as pixelDist, so game content is laid out in
		// pixel units.
		gameEngine.transform.localScale = new Vector3(2.0f/ _uiRoot.manualHeight,2.0f/ _uiRoot.manualHeight,2.0f/ _uiRoot.manualHeight);

		if(AdBannerManager.WillDisplayAD()){
			// The y offset depends on whether the ad banner is shown: -640 pixels with it and -725
			// without.
			gameEngine.transform.localPosition = new Vector3(-640.0f/ _uiRoot.manualHeight,-640.0f/ _uiRoot.manualHeight ,
			                                                 gameEngine.transform.localPosition.z);
		}else{
			gameEngine.transform.localPosition = new Vector3(-640.0f/ _uiRoot.manualHeight,-725.0f/ _uiRoot.manualHeight ,
			                                                 gameEngine.transform.localPosition.z);
		}


	}
	
	public float UICameraSize(){
		return _uiCamera.orthographicSize ;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
}
