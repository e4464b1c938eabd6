/*
 * Settings popup that toggles sound effects and background music, opens a feedback email composer
 * and closes itself through the popup manager. Init takes the models, SoundKeeper and
 * PersistentData from the main object and seeds the two toggle flags from SoundKeeper's stored
 * Mute and MuteMusic values. Start then finds the main camera's SoundsArray and AudioSource, wires
 * the four buttons and applies both flags to the audio and the button icons. Each toggle flips its
 * flag, reapplies it and writes it back to SoundKeeper, which persists it.
 */
using UnityEngine;

public class SettingsPopup : BaseBehaviour {
	private const string SOUND_TEXTURE_MUTE_OFF = "icon_MusicNoteOff";
	private const string SOUND_TEXTURE_MUTE_ON = "icon_MusicNote";
	public TextMesh soundsText;
	public TextMesh musicText;
	public TextMesh feedbackText;	
	protected PopupManager _popupManager;	
	protected GameModel _gameModel;
	protected UserModel _userModel;	
	protected SoundKeeper _soundKeeper;	
	protected PersistentData _deviceData;
	protected bool _soundsStatus;
	protected bool _musicStatus;	
	protected string _initLang;
	protected string _currentLang;	
	private SoundsArray soundArray;
	private AudioSource backGroundMusic;	
	protected bool ignoreClicks;
	
	protected override void Init() {		
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		_soundKeeper = _mainObject.GetComponent<SoundKeeper>();
		_deviceData = _mainObject.GetComponent<PersistentData>();
		// The stored value works as an "on" flag: true leads updateSounds to enable all sounds and
		// show the note icon. These flags must be set here, before Start applies them.
		_soundsStatus = _soundKeeper.Mute;
		_musicStatus = _soundKeeper.MuteMusic;
	}
	
	protected override void Clean() {		
		base.Clean();
		_popupManager = null;
		_gameModel = null;			
		_soundKeeper = null;
		_deviceData = null;
	}
	
	private void Start() {
		
		soundArray = Camera.main.gameObject.GetComponent<SoundsArray>();
		
		backGroundMusic = Camera.main.gameObject.GetComponent<AudioSource>();
		
		gameObject.transform.FindChild("descriptionText").GetComponent<TextMesh>().text = "ver. 1.1.0";
		gameObject.transform.FindChild("memoryText").GetComponent<TextMesh>().text = SystemInfo.graphicsMemorySize.ToString() + " MB";
		TextMesh idText = gameObject.transform.FindChild("idText").GetComponent<TextMesh>();
		idText.text = string.Empty;
		idText.gameObject.SetActive(false);
		
		Button closeBtn = gameObject.transform.FindChild("closeBtn").GetComponent<Button>();
		Button soundsBtn = gameObject.transform.FindChild("soundsBtn").GetComponent<Button>();
		Button musicBtn = gameObject.transform.FindChild("musicBtn").GetComponent<Button>();
		Button feedbackBtn = gameObject.transform.FindChild("feedbackBtn").GetComponent<Button>();
		
		soundsBtn.onTapEnd += turnSounds;
		musicBtn.onTapEnd += turnMusic;
		feedbackBtn.onTapEnd += showHelp;
		closeBtn.onTapEnd += close;

		// Subclass hook that runs after the buttons are wired and before the audio state is
		// applied. The base version does nothing.
		additionalInit();
		
		soundArray = Camera.main.GetComponent<SoundsArray>();
		backGroundMusic = Camera.main.GetComponent<AudioSource>();
		
		// Applying the current flags here syncs the camera audio and the icons to the persisted
		// settings without saving anything back.
		updateMusic(musicBtn.gameObject);
		updateSounds(soundsBtn.gameObject);
		
		soundsText.text = _gameModel.GetText("mobile_sounds");
		musicText.text = _gameModel.GetText("mobile_music");
		feedbackText.text = _gameModel.GetText("mobile_feedback");
	}
	
	protected virtual void additionalInit() {
		
	}
	
	private void turnSounds(GameObject button) {
		// The order is flip, then apply to the sound array and icon, then persist through
		// SoundKeeper.Mute. Starting from true, one tap disables all sounds, shows
		// icon_MusicNoteOff and stores false.
		_soundsStatus = !_soundsStatus;
		updateSounds(button);
		_soundKeeper.Mute = _soundsStatus;
	}
	
	private void updateSounds(GameObject button) {
		if (_soundsStatus)
		{
			soundArray.EnableAllSounds();
		} else {
			soundArray.DisableAllSounds();
		}
		// The sign child under idle takes SOUND_TEXTURE_MUTE_ON when the flag is true and
		// SOUND_TEXTURE_MUTE_OFF when it is false.
		button.transform.FindChild("idle/sign").gameObject.GetComponent<TPHelper>().OnTextureChange(_soundsStatus? SOUND_TEXTURE_MUTE_ON : SOUND_TEXTURE_MUTE_OFF);
	}
	
	private void turnMusic(GameObject button) {
		_musicStatus = !_musicStatus;
		updateMusic(button);
		_soundKeeper.MuteMusic = _musicStatus;
		
		// Play runs only when the toggle left the source enabled, that is, when music was just
		// turned on. When music is turned off, the source is simply disabled.
		if (backGroundMusic.enabled){
			backGroundMusic.Play();
		}
	}
	
	private void updateMusic(GameObject button) {
		// The music flag maps directly onto the enabled state of the camera's AudioSource.
		backGroundMusic.enabled = _musicStatus;
		button.transform.FindChild("idle/sign").gameObject.GetComponent<TPHelper>().OnTextureChange(_musicStatus? SOUND_TEXTURE_MUTE_ON : SOUND_TEXTURE_MUTE_OFF);
	}
	
	private void showHelp(GameObject button) {
		string subject = "Feedback - " + GameTextConsts.GAME_NAME + " - ";
		// The subject tail holds the login kind ("Facebook" when a facebook_id property is stored,
		// otherwise "Mobile"), the device model and the user id. The final subject reads "Feedback
		// - <game> - Android - Mobile - <model> - <id>".
		string locale = " - " + (_deviceData.GetProperty("facebook_id") == null? "Mobile" : "Facebook") + " - " + SystemInfo.deviceModel + " - " + _userModel.Id;
		
		Debug.Log("Show mail composer...");
		
		subject += "Android";
		
		subject += locale;
		
		EtceteraAndroid.showEmailComposer("feedback@support.example", subject, string.Empty, true);
	}
	
	private void close(GameObject button) {
		checkStatus();
		_popupManager.HideLastPopup();
	}
	
	protected void checkStatus() {
	}
	
	
}
