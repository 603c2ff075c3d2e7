using UnityEngine;

public class StageDescBlankClick : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Tapping the blank area closes the stage description.
	/// </summary>
	void OnClick ()
	{
		MainView.GetInstance().HideStageView();
	}
}
