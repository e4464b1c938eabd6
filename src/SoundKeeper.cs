/*
 * Holds the sound, music, language and sensitivity settings. Awake loads them from PersistentData
 * on the same GameObject, and each property setter saves its value back. Missing stored values
 * fall back to sound and music on, language "en" and profile 1. At load, the language and profile
 * are also pushed into LanguageSettings and GamePlayDeviceControll.
 */
using UnityEngine;

public class SoundKeeper : BaseBehaviour {
	
	private PersistentData _deviceData;
	private AudioListener _currentListener;
	
	private bool _soundStatus;
	private bool _musicStatus;
	public string _language;
	
	public int sensivityType;
	
	private void Awake() {
		_deviceData = gameObject.GetComponent<PersistentData>();

		object soundsStatus = _deviceData.GetProperty("sounds_status");
		// A stored value is unboxed as bool, so a non-bool entry under this key would throw
		// InvalidCastException.
		_soundStatus = soundsStatus == null? true : (bool) soundsStatus;
		
		object musicStatus = _deviceData.GetProperty("music_status");
		_musicStatus = musicStatus == null? true : (bool) musicStatus;
		
		object lang = _deviceData.GetProperty("language");
		LanguageSettings.CURRENT_LANGUAGE = _language = lang == null? "en" : (string) lang;
		
		object sensivity = _deviceData.GetProperty("sensivityType"); 
		GamePlayDeviceControll.currentProfile = sensivityType = sensivity == null? 1 : (int)sensivity;
	}
	
	private void OnDestroy()
	{
		_deviceData = null;
	}
	
	/// <summary>
	/// After every scene load, the new main camera's AudioListener is cached and the current sound
	/// flag is passed to turnSound.
	/// </summary>
	private void OnLevelWasLoaded() {
		if (Camera.main != null && Camera.main.gameObject != null) {
			_currentListener = Camera.main.gameObject.GetComponent<AudioListener>();
		}
		turnSound = _soundStatus; //setting current sound status

	}
	
	public bool Mute {
		get { return _soundStatus; }
		set { 
			_soundStatus = value; 
			turnSound = value;
			_deviceData.SaveProperty("sounds_status", value, true);
		}
	}
	
	public string SetLanguage {
		get { return _language; }
		set { 
			_language = value;
			_deviceData.SaveProperty("language", value, true);
		}
	}
	
	public int SetSensivity {
		get { return sensivityType; }
		set { 
			sensivityType = value;
			_deviceData.SaveProperty("sensivityType", value, true);
		}
	}
	
	
	public bool MuteMusic {
		get { return _musicStatus; }
		set { 
			// Unlike Mute, this setter only stores and saves the value. Applying it to audio is
			// left to callers, such as the settings popup toggling the camera AudioSource.
			_musicStatus = value; 
			_deviceData.SaveProperty("music_status", value, true);
		}
	}

	
	private bool turnSound {
		set {
		}
	}
}
