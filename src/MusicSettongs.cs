/*
 * At start, reads the music and sound flags held by the SoundKeeper on the main object and uses
 * them to play or stop the background music source and to enable or disable all sounds in the
 * sound array.
 */
using UnityEngine;


public class MusicSettongs : BaseBehaviour {

	public SoundsArray soundArray;
	public AudioSource backGroundMusic;
	protected SoundKeeper _soundKeeper;

	public static bool isActivate = true;


	protected override void Init () {
		_soundKeeper = _mainObject.GetComponent <SoundKeeper>();
	}

	void Start()
	{
		audio.enabled = BackGroundMusic.isActivate;
		isActivate = _soundKeeper.MuteMusic;
		if (backGroundMusic) {
			if (isActivate) {
				backGroundMusic.Play();
			} else {
				backGroundMusic.Stop();
			}
		}
		if (soundArray) {
			if (_soundKeeper.Mute) {
				soundArray.EnableAllSounds();
			} else {
				soundArray.DisableAllSounds();
			}
		}
	}

}
