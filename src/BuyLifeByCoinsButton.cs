/// <summary>
/// Each frame it grays out the button and shows a price of 0 while lives are full; otherwise it
/// prices the missing lives at 50 coins each. A click then either spends that price and adds five
/// lives, or opens the gold purchase prompt when the balance is too low.
/// </summary>
public class BuyLifeByCoinsButton : UnityEngine.MonoBehaviour {
    public UILabel _priceLabel;
    UISprite _sprite;
    int _price;
    bool _enabled = true;
    public BuyLifeByCoinsButton() {
    }
    void Start() {
        _sprite = base.GetComponent(typeof(UISprite)) as UISprite;
    }
    void Update() {
        if (LifeManager.GetInstance().LifeFull) {
            _enabled = false;
            _sprite.color = new UnityEngine.Color(0.4f, 0.4f, 0.4f, 1.0f);
            _priceLabel.text = "0";
        }
        else {
            _enabled = true;
            _sprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
            // Example: MaxLives 5 and CurrentLives 2 give 3 missing lives, so the price is 150;
            // the label recomputes the same formula.
            _price = (LifeManager.GetInstance().MaxLives - LifeManager.GetInstance().CurrentLives) * 50;
            _priceLabel.text = ((LifeManager.GetInstance().MaxLives - LifeManager.GetInstance().CurrentLives) * 50).ToString();
        }
    }
    void OnClick() {
        // _enabled is false only when lives were full at the last Update, so a click then spends
        // nothing.
        if (_enabled == false) {
            return;
        }
        MusicManager.GetInstance().PlayButtonClickSound();
        // _price is the value computed by the latest Update, not recomputed at click time.
        if (UserManager.GetInstance().Corns < _price) {
            MessageWindow.GetInstance().PurchaseGoldCorns();
        }
        else {
            UserManager.GetInstance().UseCorns(_price);
            LifeManager.GetInstance().AddLife();
            LifeManager.GetInstance().AddLife();
            LifeManager.GetInstance().AddLife();
            LifeManager.GetInstance().AddLife();
            LifeManager.GetInstance().AddLife();
        }
    }
}
