/*
 * Counts consecutive drops to drive a groundhog frenzy mode. incrementDropCounter shows an idle
 * animation at two drops and starts frenzy at three, unless the level is complete, and
 * restartDropCounter resets the count. Each change also pushes a closure onto the UndoManager that
 * restores the earlier count and the matching animations. Increments are ignored while frenzy is
 * active. Each addOnionToUserBall call adds an onion bubble to the player's pool and replays the
 * throw animation until 3 or 4 calls have been made.
 */
using UnityEngine;

using BubbleLand;

public class FrenzyModeController : BaseBehaviour
{
	public GameObject idleAnimation;
	public GameObject throwAnimation;
	
	PlayerControler playerController;
	
	public int dropCount;
	
	int _addOnionValue;
	int _animationCount;

	public GameObject onionBubble;
	public GameObject chipmunkGlass;
	
	bool _activeFrenzyMode;
	
	protected SoundKeeper _soundKeeper;
	
	GamePlaySoundController _soundController;
	AudioSource _cameraAudioSource;
	
	AudioSource CameraAudioSource
	{
		get
		{
			if (_cameraAudioSource == null && Camera.main != null)
			{
				_cameraAudioSource = Camera.main.GetComponent<AudioSource>();
			}
			return _cameraAudioSource;
		}
	}
	
	void Start ()
	{
		playerController = GameObject.Find( "-Player_Prefab").GetComponent<PlayerControler>();
		
		_soundController = GamePlaySoundController.Instance;
		_soundKeeper = _mainObject.GetComponent<SoundKeeper>();	
		
		// Owning the groundhog booster raises the onion throws per frenzy from 3 to 4.
		_addOnionValue = GamePlayUserData.groundhog > 0 ? 4 : 3;
		_animationCount = 0;
		
		chipmunkGlass.SetActive (false);
	}
	
	/// <summary>
	/// Stops both animations and ends frenzy, which also restores the camera music the way
	/// endFrenzyMode does.
	/// </summary>
	void OnDestroy()
	{	
		stopFrenzyMode ();
		
		stopIdleAnimation ();
		
		endFrenzyMode ();
	}
	
	public void restartDropCounter()
	{
		// The count is captured before the reset so the undo closure can restore it; a saved count
		// of 2 also brings the idle animation back.
		int oldDropCount = dropCount;
		
		Singleton<BubblesEngine.UndoManager>.Instance.AddStep(new BubblesEngine.SimpleUndoStep(delegate
		{
			dropCount = oldDropCount;
			
			if(oldDropCount == 2)
			{
				startIdleAnimation();
			}
			else
			{
				stopIdleAnimation();
			}
			
			if(dropCount >= 3)
			{
				startFrenzyMode();
			}
		}));
		
		stopIdleAnimation ();
		
		dropCount = 0;
	}
	
	public void incrementDropCounter()
	{
		if( _activeFrenzyMode)
			return;
		
		// Because this is a post-increment, oldDropCount holds the value from before this drop,
		// for example 1 when dropCount becomes 2.
		int oldDropCount = dropCount++;
		
		if(dropCount == 2)
		{
			Singleton<BubblesEngine.UndoManager>.Instance.AddStep(new BubblesEngine.SimpleUndoStep(delegate
			{
				stopIdleAnimation();
				dropCount = oldDropCount;
			}));
			
			startIdleAnimation();
		}
		
		// startFrenzyMode sets dropCount back to 0 and sets the flag that makes later calls return
		// early.
		if((dropCount >= 3)&&(!GamePlayUserData.isLevelCompeed))
		{
			Singleton<BubblesEngine.UndoManager>.Instance.AddStep(new BubblesEngine.SimpleUndoStep(delegate
			{
				stopFrenzyMode();
				if(chipmunkGlass != null)
					chipmunkGlass.SetActive (false);
				endFrenzyMode();
				dropCount = oldDropCount;
			}));
			
			startFrenzyMode();
		}
	}
	
	void startIdleAnimation()
	{
		GameObject g_tutorial = GameObject.Find("-Tutorial");
		if(g_tutorial != null)
		{
			g_tutorial.SendMessage("CheckGebrilTutorial");
		}
		
		if (idleAnimation != null)
		{
			GamePlaySoundController.Instance.GroundhogSound ();
			
			idleAnimation.SetActive(true);
			idleAnimation.animation.Play();
		}
	}
	
	void stopIdleAnimation()
	{
		if (idleAnimation != null)
		{
			idleAnimation.animation.Stop();
			idleAnimation.SetActive(false);
		}
	}
	
	void startFrenzyMode ()
	{
		if (CameraAudioSource)
		{
			CameraAudioSource.Stop();
		}
		
		if(_soundController != null)
		{
			_soundController.PlayFrenzyMode();
		}
		
		if(chipmunkGlass != null)
			chipmunkGlass.SetActive (true);
		
		_activeFrenzyMode = true;
		
		_animationCount = 0;
		dropCount = 0;
		
		idleAnimation.SetActive (false);
		
		if (throwAnimation != null)
		{
			throwAnimation.SetActive(true);
			throwAnimation.animation.Play();
		}
	}
	
	public void endFrenzyMode()
	{
		if(_soundController != null)
		{
			_soundController.StopFrenzyMode();
		}
		
		if (_soundKeeper && _soundKeeper.MuteMusic && CameraAudioSource)
		{
			CameraAudioSource.Play();
		}
		
		_activeFrenzyMode = false;
		dropCount = 0;
	}
	
	void stopFrenzyMode()
	{
		if (throwAnimation != null)
		{
			throwAnimation.animation.Stop ();
			throwAnimation.SetActive (false);
		}
	}

	public void addOnionToUserBall ()
	{
		if (playerController != null)
		{
			playerController.addBubbleToPool(onionBubble, false);
		}

		// Because this is a pre-increment with _addOnionValue at 3, the first two calls replay the
		// throw animation and the third stops and hides it.
		if (++_animationCount < _addOnionValue)
		{
			if (throwAnimation != null)
			{
				throwAnimation.animation.Play();
			}
		}
		else
		{
			if (throwAnimation != null)
			{
				throwAnimation.animation.Stop ();
				throwAnimation.SetActive (false);
			}
		}
	}
}
