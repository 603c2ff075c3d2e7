/*
 * Holds at most one pause window made from the prefab. Show replaces any window already open, and
 * Hide destroys it.
 */
using UnityEngine;

public class PauseWindow : MonoBehaviour {
	public GameObject pauseWindowPrefab;

	private GameObject _currentWindow;
	
	// Use this for initialization
	void Start () {
		_instance = this;
	}
	
	private static PauseWindow _instance;
	public static PauseWindow GetInstance(){
		return _instance;
	}
	
	/// <summary>
	/// Destroys any existing window first, so repeated calls never leave two open.
	/// </summary>
	public void Show(){
		if(_currentWindow != null){
			Destroy(_currentWindow);
			_currentWindow = null;
		}
		
		_currentWindow = Instantiate(pauseWindowPrefab) as GameObject;
	}
	
	public void Hide(){
		if(_currentWindow != null){
			Destroy(_currentWindow);
			_currentWindow = null ;
		}
	}
}
