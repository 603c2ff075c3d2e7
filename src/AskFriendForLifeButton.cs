/// <summary>
/// Unity button component whose OnClick plays the click sound and hands off through
/// NotifyAskFruitForLifeButtonClicked; LogCallback only logs response text.
/// </summary>
public class AskFriendForLifeButton : UnityEngine.MonoBehaviour {
    public AskFriendForLifeButton() {
    }
    void Start() {
    }
    void Update() {
    }
    void OnClick() {
        MusicManager.GetInstance().PlayButtonClickSound();
        FacebookLeaderboardPannel.GetInstance().NotifyAskFruitForLifeButtonClicked();
    }
    void LogCallback(FBResult response) {
        UnityEngine.Debug.Log("LogCallback  enter  text=" + response.Text);
    }
}
