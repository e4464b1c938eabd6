/*
 * Base HUD that shows coins, cash, score and lives, wires the HUD buttons and the sound and music
 * toggles, and counts life refills over time. Init caches models and managers, subscribes the
 * update handlers, fills every label once by calling them with null, and hooks the buttons. Start
 * fetches the parent's sound array and audio source, so the toggle visuals are applied there.
 * Update advances the life countdown each frame and blocks the buttons while the level is
 * completed, and a resume after an application pause advances it by the time spent away.
 * Subclasses supply textsUpdate and showSettings.
 */
using UnityEngine;
using System;
using BubbleLand;

public class HUDSetup : BaseBehaviour {
	protected UserModel _userModel;
	protected GameModel _gameModel;
	protected ConfigModel _configModel;
	protected PopupManager _popupManager;
	protected EventManager _eventManager;
	protected bool _soundsStatus;
	protected bool _musicStatus;
	protected SoundKeeper _soundKeeper;
    private SoundsArray soundArray;
    private AudioSource backGroundMusic;

	public TextMesh coinsText;
	public TextMesh cashText;
	public TextMesh lifeText;
	public TextMesh lifeCounterText;
	public TextMesh scoreText;
	public Transform nextLifeNormalContainer;
	public Transform nextLifeInfiniteContainer;

    /// <summary>
    /// Refill steps left (time to full refill over refill time, rounded up) as of the previous
    /// updateLives call; a drop since then is granted as lives.
    /// </summary>
    private int _lastLeftlive;
    private double _freeLiveTimeLeft;
	/// <summary>
	/// Seconds to refill one life, read from the app config in Init; both lifeUpdate and
	/// updateLives divide by it.
	/// </summary>
	private int _refillTime;
    /// <summary>
    /// Seconds left until lives are full, seeded by lifeUpdate from the game model and lowered by
    /// updateLives while lives are below max.
    /// </summary>
    private float _toFullRefill;

    private Button musicBtn;
    private Button soundBtn;
    private GameObject _lifeBtnObject;
    private GameObject _unlimitedLifeObject;
	protected TextMesh _nextText;
    private Button coinsBtn;
    private Button cashBtn;
    private Button settingsBtn;
    private Button lifeBtn;

    /// <summary>
    /// UTC time of the last pause; DateTime.MinValue, its default, means no pause is pending.
    /// </summary>
    private DateTime pauseBegin;
    /// <summary>
    /// Positions captured in Init; updateLives moves the normal container to one or the other, so
    /// the normal position must be read before the first move.
    /// </summary>
    private Vector3 nextLifeContainerNormalPosition;
    private Vector3 nextLifeContainerInfinitePosition;

    protected override void Init() {
		nextLifeContainerNormalPosition = nextLifeNormalContainer.localPosition;
		nextLifeContainerInfinitePosition = nextLifeInfiniteContainer.localPosition;

        _userModel = (_mainController as BubbleAgeManager).GetModel("User") as UserModel;
        _gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
        _configModel = (_mainController as BubbleAgeManager).GetModel("Config") as ConfigModel;
        _popupManager = _mainObject.GetComponent<PopupManager>();
        _eventManager = _mainObject.GetComponent<EventManager>();

        _eventManager.AddHandler("CoinsUpdateEvent", coinsUpdate);
        _eventManager.AddHandler("CashUpdateEvent", cashUpdate);
        _eventManager.AddHandler("LangUpdateEvent", textsUpdate);
        _eventManager.AddHandler("ScoreUpdateEvent", scoreUpdate);
        _eventManager.AddHandler("LifeUpdateEvent", lifeUpdate);

		// Read before the lifeUpdate(null) call below, which divides by it.
		_refillTime = _configModel.appConfig.LifeRefillTime;

        _lifeBtnObject = gameObject.transform.FindChild("lifeBtn").gameObject;
        _unlimitedLifeObject = gameObject.transform.FindChild("unlimitedIcon").gameObject;

		_nextText = gameObject.transform.FindGameObjectByNameInHierarchy("nextText").GetComponent<TextMesh>();

        coinsBtn = gameObject.transform.FindChild("coinsBtn").GetComponent<Button>();
        cashBtn = gameObject.transform.FindChild("cashBtn").GetComponent<Button>();
        settingsBtn = gameObject.transform.FindChild("settingsBtn").GetComponent<Button>();
        lifeBtn = _lifeBtnObject.GetComponent<Button>();

        _soundKeeper = _mainObject.GetComponent<SoundKeeper>();
		// The keeper's values are used as they stand: updateSounds and updateMusic treat true as
		// on, and the toggles write the flipped value back.
		_soundsStatus = _soundKeeper.Mute;
		_musicStatus = _soundKeeper.MuteMusic;
		
		Transform soundGO = gameObject.transform.FindChild("soundBtn");
		// Both toggles are optional; Start and the handlers only touch a toggle whose child was
		// found.
		if (soundGO) {
			soundBtn = soundGO.gameObject.GetComponent<Button>();
			soundBtn.onTapEnd += turnSounds;
		}

		Transform musicGO = gameObject.transform.FindChild("musicBtn");
		if (musicGO) {
			musicBtn = musicGO.gameObject.GetComponent<Button>();
			musicBtn.onTapEnd += turnMusic;
		}

		// Update content.
		cashUpdate(null);
		coinsUpdate(null);
		scoreUpdate(null);
		textsUpdate(null);
        lifeUpdate(null);

		coinsBtn.onTapEnd += buyCoins;
		cashBtn.onTapEnd += buyCash;
		lifeBtn.onTapEnd += buyLife;
		settingsBtn.onTapEnd += showSettings;

		// One pass so the lives display is set before the first frame.
		updateLives(Time.deltaTime);
    }
	
	private void Start() {
        // The HUD's parent holds the SoundsArray and AudioSource; they are only fetched here, so
        // updateSounds and updateMusic need Start to have run.
        GameObject background = gameObject.transform.parent.gameObject;
		soundArray = background.GetComponent<SoundsArray>();
		backGroundMusic = background.GetComponent<AudioSource>();

		if (musicBtn) updateMusic(musicBtn.gameObject);
    	if (soundBtn) updateSounds(soundBtn.gameObject);
	}
    
	protected override void Clean() {
		// _eventManager is unset only if Init did not set it, in which case no handlers were added
		// and a debug build just logs a warning.
		if (_eventManager) {
			_eventManager.RemoveHandler("CoinsUpdateEvent", coinsUpdate);
			_eventManager.RemoveHandler("CashUpdateEvent", cashUpdate);
			_eventManager.RemoveHandler("LangUpdateEvent", textsUpdate);
			_eventManager.RemoveHandler("ScoreUpdateEvent", scoreUpdate);
			_eventManager.RemoveHandler("LifeUpdateEvent", lifeUpdate);
		} else if (Debug.isDebugBuild) {
			Debug.LogWarning("Internal warning - can't full clean object - probably was nit initialized.");
		}
		
		_userModel = null;
		_gameModel = null;
		_configModel = null;
		_eventManager = null;
		_popupManager = null;

        soundArray = null;
		_soundKeeper = null;
        backGroundMusic = null;

        musicBtn = null;
        soundBtn = null;
    }
    
    protected virtual void Update() {
		updateLives(Time.deltaTime);

		// While the level is completed, all four buttons stop taking taps; Update re-enables them
		// each frame once the flag clears.
		bool ableToAct = !GamePlayUserData.isLevelCompeed;
		settingsBtn.collider.enabled = ableToAct;
		coinsBtn.collider.enabled = ableToAct;
		cashBtn.collider.enabled = ableToAct;
		lifeBtn.collider.enabled = ableToAct;
    }

	/// <summary>
	/// Update HUD progress bar after pause
	/// </summary>
	protected void OnApplicationPause(bool pause) {
		if (pause) {
			pauseBegin = DateTime.UtcNow;
		} else if (pauseBegin != DateTime.MinValue) {
			// A resume with no pause recorded before it (the engine sends one at start-up) adds no time.
			DateTime pauseEnd = DateTime.UtcNow;
			// Example: a pause of 5 minutes 30 seconds gives 330, passed to updateLives as one
			// large step so several lives can be granted at once.
			float pauseTime = (float)(pauseEnd - pauseBegin).TotalSeconds;
			if (pauseTime < 0f) {
				if (Debug.isDebugBuild) Debug.LogWarning("Pause begin time (stored in past) is greater than current time!");
				pauseTime = -pauseTime; //If pause time is negative - just invert it for now.
			}
			
			if (Debug.isDebugBuild) Debug.Log("Updating lives after game resume.");
			// Cleared so a later resume without a new pause adds nothing.
			pauseBegin = DateTime.MinValue;
			updateLives(pauseTime);
		}
	}

	protected virtual void textsUpdate(IEvent evt) {}
	
	protected virtual void cashUpdate(IEvent evt) {
		// Zero for the null call from Init; CounterUpdate gets the model total and the amount
		// added.
		int cashToAdd = ((evt!=null) ? (evt as CashEvent).cashToAdd : 0);
		
		cashText.GetComponent<CounterUpdate>().counterUpdate(_userModel.Cash, cashToAdd);
	}
	
	protected virtual void coinsUpdate(IEvent evt) {
		int coinsToAdd = ((evt!=null) ? (evt as CoinsEvent).coinsToAdd : 0);
		
		coinsText.GetComponent<CounterUpdate>().counterUpdate(_userModel.Coins, coinsToAdd);
	}

    protected virtual void scoreUpdate(IEvent evt) {
        scoreText.text = ConversionUtils.addSeparateCharToValue(_userModel.Score, ",");
    }

    protected virtual void lifeUpdate(IEvent evt) {
        // Runs from Init and on each LifeUpdateEvent, taking the time to full refill from the game
        // model for the configured refill time.
        _toFullRefill = _gameModel.TimeToFullRefill(_refillTime);
        // Reseeds the count of refill steps left, so lives set from outside are not granted
        // again. Example: 700 s left, 300 s refill gives 3 steps.
        _lastLeftlive = Mathf.CeilToInt(_toFullRefill/_refillTime);
    }

    /// <summary>
    /// Counts down unlimited lives, or else the time to full refill; a life is granted each time
    /// the count of refill steps left (rounded up) drops.
    /// </summary>
    private void updateLives(float deltaTime) {
        // Read before any grant in this call, so a newly granted life shows on the next call.
        int lives = (int)_gameModel.lives;
        // Example: 601 s left with a 300 s refill gives 3 steps.
        int currentLeftlive = Mathf.CeilToInt(_toFullRefill/_refillTime);

        // The cast truncates, so under one second of free lives counts as none and the normal
        // branch runs; while free lives last, _toFullRefill is not lowered.
        if ((int)_gameModel.freeLives > 0) {
            _lifeBtnObject.SetActive(false);
            _unlimitedLifeObject.SetActive(true);

			nextLifeNormalContainer.localPosition = nextLifeContainerInfinitePosition;

            lifeText.text = string.Empty;
			_nextText.text = _gameModel.GetText("text_unlimitedLives");

            lifeCounterText.text = ConversionUtils.parseTime(_gameModel.freeLives, false, false);

            // Free lives are held in seconds and count down by the elapsed time.
            _gameModel.freeLives -= deltaTime;
        } else {
            _lifeBtnObject.SetActive(true);
            _unlimitedLifeObject.SetActive(false);
			
			nextLifeNormalContainer.localPosition = nextLifeContainerNormalPosition;

            lifeText.text = lives.ToString();
			_nextText.text = _gameModel.GetText("text_nextLifeIn");

            // At max lives the counter shows "-" and neither _toFullRefill nor _lastLeftlive
            // changes, so the countdown resumes from where it stood.
            if (lives >= _gameModel.maxLives) {
                lifeCounterText.text = "-";
            } else {
                // Example: refill 300 s, last step 2, now 1 (301 s down to 300 s) gives one
                // life; a long pause can drop several steps and grant several, capped at maxLives.
                int dLeftLife = _lastLeftlive - currentLeftlive;
                if (dLeftLife > 0) {
                    _gameModel.lives += dLeftLife;
                    if (_gameModel.lives > _gameModel.maxLives) {
                        _gameModel.lives = _gameModel.maxLives;
                    }
                } else {
                    // Seconds left of the current refill step. Example: 700 s left, 300 s
                    // refill, 3 steps, shows 100 s.
                    int seconds = (int)(_toFullRefill-((currentLeftlive-1)*_refillTime));
				
                    lifeCounterText.text = ConversionUtils.parseTime(Convert.ToDouble(seconds), false, true);
                }
                // _lastLeftlive takes the step count from before this decrement, so a step crossed
                // now is granted on the next call.
                _toFullRefill -= deltaTime;
                _lastLeftlive = currentLeftlive;
            }
        }
    }
	
	private void buyCash(GameObject button) {
		GameHelpers.ShowBuyCashPopup();
	}
	
	private void buyCoins(GameObject button) {
		GameHelpers.ShowBuyCoinsPopup();
	}
	
	private void buyLife(GameObject button) {
		GameHelpers.ShowBuyLivesPopup();
	}	

    private void turnSounds(GameObject button) {
		// The flag is applied before it is stored in the keeper; turnMusic stores first, and both
		// end in the same state.
		_soundsStatus = !_soundsStatus;
        updateSounds(button);
		_soundKeeper.Mute = _soundsStatus;
    }
    
    private void updateSounds(GameObject button) {
        if (_soundsStatus) {
            soundArray.EnableAllSounds();
        } else {
            soundArray.DisableAllSounds();
        }

		// Children "idle" and "end" are the on and off looks of the toggle.
		button.transform.FindChild("idle").gameObject.SetActive(_soundsStatus);
        button.transform.FindChild("end").gameObject.SetActive(!_soundsStatus);
    }
    
    private void turnMusic(GameObject button) {
		_musicStatus = !_musicStatus;
		_soundKeeper.MuteMusic = _musicStatus;
		
		updateMusic(button);
    }
    
	private void updateMusic(GameObject button) {
	    // Enabling the source does not start it, so Play is called; turning music off stops it.
	    backGroundMusic.enabled = _musicStatus;
	    if (backGroundMusic.enabled) {
	        backGroundMusic.Play();
	    } else {
	        backGroundMusic.Stop();
	    }

		button.transform.FindChild("idle").gameObject.SetActive(_musicStatus);
        button.transform.FindChild("end").gameObject.SetActive(!_musicStatus);
	}

	protected virtual void showSettings(GameObject button) {}
} 
