using UnityEngine;

public class CloseDailyShareButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Closes the daily share window with the click sound.
	/// </summary>
	void OnClick ()
	{
		MusicManager.GetInstance().PlayButtonClickSound();
		MessageWindow.GetInstance().CloseDailyShareWindow();
	}
	
}
