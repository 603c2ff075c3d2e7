using UnityEngine;

/// <summary>
/// A button of the prop bar; propId as GameBottomViewBanner numbers them.
/// </summary>
public class PropButtonScript : MonoBehaviour {
	public int propId;

	void OnClick() {
		MusicManager.GetInstance().PlayButtonClickSound();
		GameBottomViewBanner.GetInstance().PropPressed(propId);
	}

	// An armed prop's button stands out.
	public void SetArmed(bool armed) {
		UISprite sprite = GetComponent(typeof(UISprite)) as UISprite;
		if(sprite != null) {
			sprite.color = armed ? new Color(1f, 0.8f, 0.3f, 1f) : new Color(1f, 1f, 1f, 1f);
		}
	}
}
