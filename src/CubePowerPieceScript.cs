/*
 * Moves a power-piece sprite in a straight line at SPEED units per second, stretches its body
 * horizontally, and cycles its animation frame. Each frame it reports the tile it is over to
 * GameEngine.DestroyCubeByPower, and destroys itself once it passes OUT_MARGIN beyond the board
 * edges. SetDirection picks the travel axis; without a call it moves as DIRECT_UP.
 */
using UnityEngine;


public class CubePowerPieceScript: MonoBehaviour {
    public const int DIRECT_UP = 1,
        DIRECT_DOWN = 2,
        DIRECT_LFET = 3,
        DIRECT_RIGHT = 4;

    const int SPEED = 1500;

    const float scaleStep = 3f;
    const float alphaStep = 0.008f;
    const int OUT_MARGIN = 500;

    const int FRAME_GAP = 4; //每几帧改变一次动画
    const float SCALE_STEP = 0.6f;

    private int direction = DIRECT_UP; //1. top 2. down 3. left 4. right
    
    private UISprite _sprite;
    private UISprite _animSprite;
    private int frameIndex;

    private Vector3 origBodyScale;

    void Start () {
        _sprite = (UISprite)transform.FindChild("CubePowerPiece").GetComponent(typeof(UISprite));
        _animSprite = (UISprite)transform.FindChild("powerPiece1").GetComponent(typeof(UISprite));
        origBodyScale = _sprite.transform.localScale;

        // Sets the animated overlay one depth above the body so it draws on top.
        _sprite.depth = 61;
        _animSprite.depth = 62;

        transform.localScale = new Vector3(1, 1, 1);
	}
	
	// Update is called once per frame
	void Update () {
        switch (direction) {
            case DIRECT_UP:
                // DIRECT_UP lowers local y and DIRECT_DOWN raises it. Any value outside 1 to 4
                // leaves the piece still.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - SPEED * Time.deltaTime, transform.localPosition.z);
                break;
            case DIRECT_DOWN:
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + SPEED * Time.deltaTime, transform.localPosition.z);
                break;
            case DIRECT_LFET:
                transform.localPosition = new Vector3(transform.localPosition.x - SPEED * Time.deltaTime, transform.localPosition.y, transform.localPosition.z);
                break;
            case DIRECT_RIGHT:
                transform.localPosition = new Vector3(transform.localPosition.x + SPEED * Time.deltaTime, transform.localPosition.y, transform.localPosition.z); 
                break;

        }
        // Width grows by a factor of (1 + 0.6 × deltaTime) each frame, so at 60 fps it is about
        // 1.01 per frame, compounding over time.
        _sprite.transform.localScale = new Vector3(_sprite.transform.localScale.x * (1 + SCALE_STEP * Time.deltaTime), _sprite.transform.localScale.y, _sprite.transform.localScale.z);

        frameIndex++;

        //动画展示，每四帧换一下图片
        if (frameIndex % FRAME_GAP == 0) {
            // Every FRAME_GAP frames the step advances. For example, frameIndex 4 gives step 1
            // (powerPiece1), 8 gives 3, 12 gives 1 again and 16 gives 2, which repeats every 16
            // frames.
            switch ((frameIndex/FRAME_GAP) % 4) {
                case 0:
                    _animSprite.spriteName = "powerPiece2";
                    break;
                case 1:
                    _animSprite.spriteName = "powerPiece1";
                    break;
                case 2:
                    _animSprite.spriteName = "powerPiece3";
                    break;
                case 3:
                    _animSprite.spriteName = "powerPiece1";
                    break;
            }
        }

        //当出界销毁
        if (transform.localPosition.x < - OUT_MARGIN) {
            Destroy(gameObject);
        }
        if (transform.localPosition.x > GameEngine.GetInstance().tileWidth * GameEngine.GetInstance().colum + OUT_MARGIN) {
            Destroy(gameObject);
        }
        // The lower bound follows CurrentWindowStartRow, so pieces below the visible window's
        // first row are removed, not those below row 0.
        if (transform.localPosition.y < GameEngine.GetInstance().tileHeight * GameEngine.GetInstance().CurrentWindowStartRow - OUT_MARGIN) {
            Destroy(gameObject);
        }
        if (transform.localPosition.y > GameEngine.GetInstance().tileHeight * GameEngine.GetInstance().row + OUT_MARGIN) {
            Destroy(gameObject);
        }

        // The int cast truncates toward zero. For example, y = 250 with tileHeight 100 gives row
        // 2, and any y between -tileHeight and 0 also gives row 0.
        GameEngine.GetInstance().DestroyCubeByPower((int)(transform.localPosition.y / GameEngine.GetInstance().tileHeight),
                                                    (int)(transform.localPosition.x / GameEngine.GetInstance().tileWidth));
	}



    public void SetDirection(int direct) {
        this.direction = direct;
    }
}
