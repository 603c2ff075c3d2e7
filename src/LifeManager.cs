/*
 * Keeps the player's lives in PlayerPrefs and reads them afresh on every access, so the count
 * persists across sessions. AddLife and UseLife keep the count between 0 and MAX_LIVES and save
 * after each change.
 */
using UnityEngine;

public class LifeManager {
	private const string LIVES_RECORD = "Lives";
	private const int MAX_LIVES = 5;

	private static LifeManager _instance;
	public static LifeManager GetInstance(){
		if(_instance == null){
			_instance = new LifeManager();
		}
		return _instance;
	}

	private LifeManager(){
	}

	public int MaxLives {
		get { return MAX_LIVES; }
	}

	// A new player starts with full lives.
	public int CurrentLives {
		get { return PlayerPrefs.GetInt(LIVES_RECORD, MAX_LIVES); }
	}

	public bool LifeFull {
		get { return CurrentLives >= MaxLives; }
	}

	public void AddLife(){
		if(!LifeFull){
			SaveLives(CurrentLives + 1);
		}
	}

	public void UseLife(){
		if(CurrentLives > 0){
			SaveLives(CurrentLives - 1);
		}
	}

	/// <summary>
	/// PlayerPrefs.Save writes each change to disk at once instead of waiting for the application
	/// to quit.
	/// </summary>
	private void SaveLives(int lives){
		PlayerPrefs.SetInt(LIVES_RECORD, lives);
		PlayerPrefs.Save();
	}
}
