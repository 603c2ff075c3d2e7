/*
 * Each frame grows the splash by a twentieth of TargetMatrix tiles and fades it a twentieth, then
 * destroys it after SPLASH_FRAMES frames.
 */
using UnityEngine;

/// <summary>
/// The bomb's splash: it grows over TargetMatrix cells and fades, then goes.
/// </summary>
public class BombPowerScript : MonoBehaviour {
	private const int SPLASH_FRAMES = 20;

	private int _targetMatrix = 3;
	private int _frameIndex;
	private UISprite _sprite;

	public int TargetMatrix {
		set {
			_targetMatrix = value;
		}
	}

	void Start() {
		_sprite = GetComponent(typeof(UISprite)) as UISprite;
	}

	void Update() {
		_frameIndex++;
		// With tileWidth 80 and TargetMatrix 3, frame 10 gives 80 * 3 * 10 / 20 = 120, and frame
		// 20 gives the full 240.
		float size = GameEngine.GetInstance().tileWidth * _targetMatrix * _frameIndex / SPLASH_FRAMES;
		transform.localScale = new Vector3(size, size, 1);
		if(_sprite != null) {
			_sprite.alpha = 1f - (float)_frameIndex / SPLASH_FRAMES;
		}
		if(_frameIndex >= SPLASH_FRAMES) {
			Destroy(gameObject);
		}
	}
}
