/// <summary>
/// Each frame it matches the Facebook connect button's look to FB.IsLoggedIn. Once logged in, the
/// button is dimmed, ignores input and reads Connected. Otherwise it shows the 1000 reward offer
/// with its sprite until the login reward is recorded, then plain Connect. Presses darken the
/// button, and a click forwards to the leaderboard panel singleton.
/// </summary>
public class FacebookConnectButton : UnityEngine.MonoBehaviour {
    public UILabel rewardLabel;
    public UISprite rewardSprite;
    UISprite _sprite;
    bool _enabled;
    public FacebookConnectButton() {
    }
    void Start() {
        _sprite = base.GetComponent(typeof(UISprite)) as UISprite;
    }
    void Update() {
        if (FB.IsLoggedIn) {
            _enabled = false;
            _sprite.color = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1.0f);
            rewardLabel.alpha = 0.7f;
            rewardSprite.alpha = 0.7f;
        }
        else {
            // The button tint is not reset here; OnPress restores white on release.
            _enabled = true;
            rewardLabel.alpha = 1.0f;
            rewardSprite.alpha = 1.0f;
        }
        // This second check overrides the reward sprite alpha set just above, hiding it whenever
        // logged in.
        if (FB.IsLoggedIn) {
            rewardLabel.text = "Connected";
            rewardSprite.alpha = 0;
        }
        else {
            if (UserRewardManager.GetInstance().FacebookLoginRewarded) {
                rewardLabel.text = "Connect";
                rewardSprite.alpha = 0;
            }
            else {
                rewardLabel.text = "Connect get\n1000";
                rewardSprite.alpha = 1;
            }
        }
    }
    void OnPress(bool isPressed) {
        if (_enabled == false) {
            return;
        }
        if (isPressed) {
            _sprite.color = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1.0f);
        }
        else {
            _sprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }
    void OnClick() {
        if (_enabled == false) {
            return;
        }
        MusicManager.GetInstance().PlayButtonClickSound();
        FacebookLeaderboardPannel.GetInstance().NotifyLoginButtonClicked();
    }
}
