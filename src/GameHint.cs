using UnityEngine;

public class GameHint : MonoBehaviour {
	private static GameHint _instance;

	public static GameHint GetInstance() {
		return _instance;
	}

	private void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Hides the tutorial's pointer.
	/// </summary>
	public void Hide() {
		gameObject.SetActive(false);
	}
}
