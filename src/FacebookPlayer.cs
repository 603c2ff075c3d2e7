using UnityEngine;

/// <summary>
/// The player's Facebook first name and profile picture, shown on the player's widgets.
/// </summary>
public class FacebookPlayer : MonoBehaviour {
	public UILabel playerNameLabel;
	public UITexture playerTexture;

	private string _playerName = string.Empty;
	private Texture2D _texture;

	private static FacebookPlayer _instance;

	public static FacebookPlayer GetInstance(){
		return _instance;
	}

	void Start () {
		_instance = this;
	}

	public string PlayerName {
		get { return _playerName; }
	}

	public void SetPlayerName(string name){
		_playerName = name;
		playerNameLabel.text = name;
	}

	public bool HavePlayerTexture(){
		return _texture != null;
	}

	public void SetPlayerTexture(Texture2D tex){
		_texture = tex;
		playerTexture.mainTexture = tex;
	}
}
