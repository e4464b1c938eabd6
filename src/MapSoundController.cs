/*
 * Plays named AudioSources on request: Awake indexes the sounds array by object name, and
 * PlaySound starts a match only when not already playing; unknown names do nothing, duplicate
 * names throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSoundController : MonoBehaviour
{
	public AudioSource[] sounds;

	private Dictionary<string,AudioSource> _soundsList = new Dictionary<string,AudioSource>();

	private void Awake() {

		foreach(AudioSource element in sounds) {
			_soundsList.Add(element.name,element);
		}
	}

	private void OnDestroy(){
		_soundsList.Clear();
		_soundsList = null;
		sounds=null;
	}

	public void PlaySound(string soundName) {
		AudioSource action;
		if(_soundsList.TryGetValue(soundName,out action)) {
			if (!action.isPlaying){
				action.Play();
			}

		}

	}
}
