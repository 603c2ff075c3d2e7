using UnityEngine;

public class MessageWindow : MonoBehaviour {
	// Window prefabs; each instance hangs under this object until its button closes it.
	public GameObject warningPrefab;
	public GameObject coinShopPrefab;
	public GameObject stageFailedPrefab;
	public GameObject reviewPrefab;
	public GameObject dailySharePrefab;
	public GameObject friendRequestPrefab;

	// The training banner lives on the game screen and is only shown or hidden.
	public GameObject trainingBanner;
	public UILabel trainingLabel;

	private GameObject _coinShop;
	private GameObject _stageFailed;
	private GameObject _review;
	private GameObject _dailyShare;

	private int _trainingStage;
	private int _trainingStep;

	private static MessageWindow _instance;
	public static MessageWindow GetInstance(){
		return _instance;
	}

	void Awake () {
		_instance = this;
	}

	void Start () {
		// The daily share is offered once a day, when the game starts.
		if(ShareManager.GetInstance().IsShareReady){
			_dailyShare = Open(dailySharePrefab);
		}
	}

	private GameObject Open(GameObject prefab){
		GameObject window = Instantiate(prefab) as GameObject;
		window.transform.parent = transform;
		window.transform.localPosition = new Vector3(0, 0, 0);
		window.transform.localScale = new Vector3(1, 1, 1);
		return window;
	}

	private void SetLabel(GameObject window, string name, string text){
		UILabel label = window.transform.FindChild(name).GetComponent(typeof(UILabel)) as UILabel;
		label.text = text;
	}

	/// <summary>
	/// Closes the window holding this object (a button of it).
	/// </summary>
	public void CloseWindow(GameObject part){
		Transform t = part.transform;
		while(t.parent != null && t.parent != transform){
			t = t.parent;
		}
		if(t.parent == transform){
			Destroy(t.gameObject);
		}
	}

	public void ShowWarning(string message){
		SetLabel(Open(warningPrefab), "Warning-Label", message);
	}

	/// <summary>
	/// requestType 1: the friend asks for a life, which the player may give; 2: the friend gave one.
	/// </summary>
	public void ShowFriendAppRequest(string fromId, string fromName, string message, int requestType){
		GameObject window = Open(friendRequestPrefab);
		SetLabel(window, "RequestName-Label", fromName);
		SetLabel(window, "RequestMessage-Label", message);
		GameObject give = window.transform.FindChild("GiveLife-Button").gameObject;
		(give.GetComponent(typeof(MessageWindowButton)) as MessageWindowButton).friendId = fromId;
		give.SetActive(requestType == 1);
		window.transform.FindChild("RequestLater-Button").gameObject.SetActive(requestType == 1);
		window.transform.FindChild("RequestOK-Button").gameObject.SetActive(requestType != 1);
	}

	public void PurchaseGoldCorns(){
		if(_coinShop == null){
			_coinShop = Open(coinShopPrefab);
		}
	}

	public void StageFailed(){
		ResetTraining();
		if(_stageFailed == null){
			_stageFailed = Open(stageFailedPrefab);
		}
	}

	public void StageFailedClose(){
		ResetTraining();
		if(_stageFailed != null){
			Destroy(_stageFailed);
			_stageFailed = null;
		}
	}

	public void ClosePauseWindow(){
		ResetTraining();
		PauseWindow.GetInstance().Hide();
	}

	/// <summary>
	/// The rate-us window, offered until its reward has been paid.
	/// </summary>
	public void ShowReviewWindow(){
		if(!UserRewardManager.GetInstance().ReviewRewarded && _review == null){
			_review = Open(reviewPrefab);
		}
	}

	public void CloseReviewWindow(){
		if(_review != null){
			Destroy(_review);
			_review = null;
		}
	}

	public void CloseDailyShareWindow(){
		if(_dailyShare != null){
			Destroy(_dailyShare);
			_dailyShare = null;
		}
	}

	/// <summary>
	/// Called after each turn and each training action: once the banner has been closed by the
	/// action, shows the next step of the stage's training (none after the last one).
	/// </summary>
	public void CheckNextTrainingStep(){
		int stage = UserManager.GetInstance().Stage;
		if(stage != _trainingStage){
			_trainingStage = stage;
			_trainingStep = 0;
		} else if(trainingBanner.activeSelf){
			// The step shown waits for the player's action, which closes the banner.
			return;
		}
		_trainingStep ++;
		string text = TrainingText(stage, _trainingStep);
		if(text == null){
			trainingBanner.SetActive(false);
			return;
		}
		trainingLabel.text = text;
		trainingBanner.SetActive(true);
	}

	// No closing animation here: both close at once.
	public void CloseTrainingBanner(){
		trainingBanner.SetActive(false);
	}

	public void CloseTrainingBannerIM(){
		trainingBanner.SetActive(false);
	}

	// The stage run ends: its training starts over next time.
	private void ResetTraining(){
		_trainingStage = 0;
		_trainingStep = 0;
		trainingBanner.SetActive(false);
	}

	private string TrainingText(int stage, int step){
		if(stage == 61){
			if(step == 1) return "Match jewels next to a case: they fly into it.";
			if(step == 2) return "Fill every case with its jewels!";
		}
		if(stage == 91){
			if(step == 1) return "Bring the key to the lock to open it.";
		}
		if(stage == 101){
			if(step == 1) return "Match jewels next to the black hole: it swallows them.";
			if(step == 2) return "Each jewel makes the hole smaller. Close it!";
		}
		return null;
	}
}
