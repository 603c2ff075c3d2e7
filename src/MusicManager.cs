using UnityEngine;

public class MusicManager : MonoBehaviour {
	public AudioClip buttonClickClip;
	// Sound effects by id (PlaySE's first argument); ids without a clip are silent.
	public AudioClip[] seClips;

	// One source per channel 1..3 (a new sound on a channel replaces the one playing there);
	// source 0 plays the button clicks.
	private AudioSource[] _channels;

	private static MusicManager _instance;
	public static MusicManager GetInstance(){
		return _instance;
	}

	void Awake () {
		_instance = this;
		_channels = new AudioSource[4];
		for(int i = 0; i < _channels.Length; i++){
			_channels[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		}
	}

	public void PlaySE(int seId, int volume, int channel){
		if(seClips == null || seId < 0 || seId >= seClips.Length || seClips[seId] == null){
			return;
		}
		AudioSource source = _channels[Mathf.Clamp(channel, 1, 3)];
		source.clip = seClips[seId];
		source.volume = Mathf.Clamp(volume, 0, 100) / 100f;
		source.Play();
	}

	public void PlayButtonClickSound(){
		if(buttonClickClip != null){
			_channels[0].PlayOneShot(buttonClickClip);
		}
	}
}
