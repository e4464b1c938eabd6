/*
 * Plays the game's sound effects and music through AudioSource fields set on one scene object,
 * reached from other scripts through the static Instance property. Every play method first checks
 * the shared SoundsArray.isMute flag and does nothing while it is set. Most methods also skip a
 * source that is already playing, so repeated calls don't restart it. Pop and puff sounds are
 * instead limited to one start per frame by flags that LateUpdate resets. OnDestroy clears the
 * cached instance so a later lookup searches the scene again.
 */
using UnityEngine;
using System;
/// <summary>
/// Description: This class is responsible for managing all the sound used in the game.
/// </summary>
public class GamePlaySoundController : MonoBehaviour
{
	
	/// <summary>
	/// Cached result of the scene search in Instance; OnDestroy clears it when this object goes
	/// away.
	/// </summary>
	private static GamePlaySoundController instance;
	
	/// <summary>
	/// Each AudioSource below is assigned on the component and driven by its own play method; an
	/// unassigned one makes its method throw when called, except clickSound and frenzyModeSound in
	/// StopFrenzyMode.
	/// </summary>
	public AudioSource mainMusic;
	public AudioSource shootSound;
	public AudioSource popSound;
	
	public AudioSource puffSound;
	public AudioSource wallCollision;
	public AudioSource bubbleChanging;
	public AudioSource lavaSound;
	
	public AudioSource starGetSound;
	public AudioSource meteorSound;
	public AudioSource energySound;
	public AudioSource dino1Sound;
	public AudioSource dino2Sound;
	public AudioSource dino3Sound;
	public AudioSource groundSound;
	public AudioSource frenzyModeSound;
	public AudioSource spawnerSound;

		public AudioSource spawnBubbleSound;
		public AudioSource acidSound;
		public AudioSource rotateSound;
		public AudioSource crystalSound;
		public AudioSource infectionSound;
		public AudioSource spiderDeathSound;
		public AudioSource spiderSound;
		public AudioSource UnlockSound;
		public AudioSource UnfreezeSound;
		public AudioSource Snail, BeesAttack,BirdAttack,BigCageDrop,BigCageOpen;
		public AudioSource PorcupineTornado;
		public AudioSource MeteorBubble;
		public AudioSource PopBubble;
		public AudioSource buySound;
		public AudioSource bounceSound;
		public AudioSource buyButtonSound, cage02Sound, chirp01Sound, colorBubblePutSound, crystalBubbleBurstSound, groundhogSound, clickSound;
	
	/// <summary>
	/// Per-frame gates: set to false when a sound starts and back to true in LateUpdate, so at most
	/// one start per frame gets through.
	/// </summary>
	private bool firstPopSoundAtFrame = true;
	private bool firstPuffSoundAtFrame = true;
	private bool firstTurnIntoStoneAtFrame = true;
	
	
	/// <summary>
	/// Sets loop before Play, so the music keeps repeating until StopFrenzyMode is called; calling
	/// this again while it plays changes nothing.
	/// </summary>
	public void PlayFrenzyMode()
		{
				if(!frenzyModeSound.isPlaying)
					if(!SoundsArray.isMute){
				frenzyModeSound.loop = true;
				frenzyModeSound.Play ();
			}
		}
		
		/// <summary>
		/// Has no isPlaying check, so each call restarts the clip from the beginning.
		/// </summary>
		public void PlayBounceSound()
    	{	
				if(!SoundsArray.isMute){
			bounceSound.Play();
				}
    	}
		
		public void PlayButtonSound()
		{
			if(!buyButtonSound.isPlaying)
				if(!SoundsArray.isMute){
			buyButtonSound.Play();
				}
		}

		public void Cage02Sound()
		{			
				if(!cage02Sound.isPlaying)
					if(!SoundsArray.isMute){
				cage02Sound.Play();
			}
		}
		
		public void Chirp01Sound()
		{
				if(!chirp01Sound.isPlaying)
					if(!SoundsArray.isMute){
				chirp01Sound.Play();
			}
		}
		
		public void ColorBubbleSound()
		{
				if(!colorBubblePutSound.isPlaying)
					if(!SoundsArray.isMute){
				colorBubblePutSound.Play();
			}
		}
		
		public void CrystalBubbleSound()
		{
				if(!crystalBubbleBurstSound.isPlaying)
					if(!SoundsArray.isMute){
				crystalBubbleBurstSound.Play();
			}
		}
		
		public void GroundhogSound()
		{
				if(!groundhogSound.isPlaying)
					if(!SoundsArray.isMute){
				groundhogSound.Play();
			}
		}

		public void PlayMeteorBubble(){
			
				if(!MeteorBubble.isPlaying)
					if(!SoundsArray.isMute){
			MeteorBubble.Play();
			}
		}
		public void PlayTornadoSound(){
			
				if(!PorcupineTornado.isPlaying)
					if(!SoundsArray.isMute){
			PorcupineTornado.Play();
				}
		}
		public void PlayPopBubble(){
			
				if(!PopBubble.isPlaying)
					if(!SoundsArray.isMute){
			PopBubble.Play();
			}
		}
		/// <summary>
		/// The Unity object check keeps Stop from running when the source is unassigned or
		/// destroyed.
		/// </summary>
		public  void StopFrenzyMode()
		{
			if(frenzyModeSound)
				frenzyModeSound.Stop ();
		}
		public void PlayBirdAttack()
		{
				if(!BirdAttack.isPlaying)
					if(!SoundsArray.isMute){
				BirdAttack.Play();
			}
		}

		public void PlayBigCageDrop()
		{
				if(!BigCageDrop.isPlaying)
					if(!SoundsArray.isMute){
				BigCageDrop.Play();
			}
		}

		public void PlayBigCageOpen()
		{
				if(!BigCageOpen.isPlaying)
					if(!SoundsArray.isMute){
				BigCageOpen.Play();
			}
		}

	
		public void PlaySnail()
		{
				if(!Snail.isPlaying)
					if(!SoundsArray.isMute){
				Snail.Play();
			}
		}
		
		public void PlayBeezAttack()
		{
				if(!BeesAttack.isPlaying)
					if(!SoundsArray.isMute){
				BeesAttack.Play();
			}
		}
		
		public void PlayUnfreezeSound()
		{
				if(!UnfreezeSound.isPlaying)
					if(!SoundsArray.isMute){
				UnfreezeSound.Play();
			}
		}
		
		public void PlayUnlockSound()
		{
				if(!UnlockSound.isPlaying)
					if(!SoundsArray.isMute){
				UnlockSound.Play();
			}
		}
		
		public void PlayBuySound()
		{
				if(!buySound.isPlaying)
					if(!SoundsArray.isMute){
				buySound.Play();
			}
		}
		
		public void PlaySpawnBubbleSound()
		{
				if(!spawnBubbleSound.isPlaying)
					if(!SoundsArray.isMute){
				spawnBubbleSound.Play();
			}
		}

		public void PlaySpiderSound()
		{
				if(!spiderSound.isPlaying)
					if(!SoundsArray.isMute){
				spiderSound.Play();
			}
		}
	
	public void PlaySpiderDeathSound()
		{
				if(!spiderDeathSound.isPlaying)
					if(!SoundsArray.isMute){
				spiderDeathSound.Play();
			}
		}
		
		public void PlayInfectionSound()
		{
				if(!infectionSound.isPlaying)
					if(!SoundsArray.isMute){
				infectionSound.Play();
			}
		}
		
		public void PlayCrystalSound()
		{
				if(!crystalSound.isPlaying)
					if(!SoundsArray.isMute){
				crystalSound.Play();
			}
		}
		
		public void PlayRotateSound()
		{
				if(!rotateSound.isPlaying)
					if(!SoundsArray.isMute){
				rotateSound.Play();
			}
		}

		public void PlayAcidSound()
		{
				if(!acidSound.isPlaying)
					if(!SoundsArray.isMute){
				acidSound.Play();
			}
		}

		public void PlaySpawnerSound()
		{
				if(!spawnerSound.isPlaying)
					if(!SoundsArray.isMute){
				spawnerSound.Play();
			}		
	}
	
	
	
	
	/// <summary>
	/// This property ensures that if the audio manager is needed only if it exists in the scene
	/// </summary>
	public static GamePlaySoundController Instance
	{ 
		get{
			if(instance == null){
				// The search runs only while the cache is empty, so it happens once per controller
				// rather than on every access.
				instance = FindObjectOfType(typeof(GamePlaySoundController))as GamePlaySoundController;
				// The warning appears only in debug builds; in any build the getter still returns
				// null when no controller exists, so callers must expect that.
				if(instance == null && Debug.isDebugBuild)
					Debug.LogWarning("Can't find any Game Play Sound Controller instance.");
			}
			return instance;
			}
	         
	}
	void Awake()
	{
		   
		GC.Collect();
	}
	
	void OnDestroy()
	{
		// Clears the cache only if it points at this object, so destroying a different controller
		// leaves a valid cache in place.
		if(instance == this)
			instance = null;
	}
	// This function plays sound when snowman is sliding on ground
	
	public void PlayGroundSound()
	{
		// Like the shoot, wall, bubble-changing, star and dino methods, this restarts the clip on
		// every call rather than skipping while it plays.
		if(!SoundsArray.isMute)
		groundSound.Play();
	}
	
	// This function plays sound on bubble shoot.
	public void PlayShootSound()
	{
		if(!SoundsArray.isMute)
		shootSound.Play();
	}
	
	// This function plays wall collision sound when ball collides with wall
	public void PlayWallSound()
	{
		if(!SoundsArray.isMute)
		wallCollision.Play();
	}
	
	// This function plays sound on bubble pop, at most one pop sound per frame
	public void PlayPopSound()
	{
		// Example: three bubbles popping in the same Update frame call this three times; the first
		// call plays and clears the flag, the other two do nothing, and LateUpdate reopens the
		// gate for the next frame.
		if(firstPopSoundAtFrame && !SoundsArray.isMute)
		{
			firstPopSoundAtFrame = false;
			popSound.Play();
		}
	}
	
	// This function plays sound on bubbles inflating to big.
	public void PlayPuffSound()
	{
		// Follows the same one-per-frame rule as PlayPopSound, using its own flag, so a pop and a
		// puff can both start in the same frame.
		if(firstPuffSoundAtFrame && !SoundsArray.isMute)
		{
				firstPuffSoundAtFrame = false;
				puffSound.Play();
		}
	}
	
	
	
	// This function plays sound when a bubble changes.
	public void PlayBubbleChangingSound()
	{
		if(!SoundsArray.isMute)
		bubbleChanging.Play();
	}
	
	// This function plays sound when lava particle moves through the bubbles.
	public void PlayLavaSound()
	{
		// Combines both checks in one condition; a lava clip that is still sounding is left to
		// finish instead of restarting.
		if(!lavaSound.isPlaying && !SoundsArray.isMute)
		lavaSound.Play();
	}
	
	// This function plays sound when snowman gets star.
	public void PlayStarGetSound()
	{
		if(!SoundsArray.isMute)
		starGetSound.Play();
	}
	
	/// <summary>
	/// Skips while the meteor clip is still playing, unlike PlayMeteorBubble, which guards its own
	/// separate source.
	/// </summary>
	public void PlayMeteorSound()
	{
		if(!meteorSound.isPlaying)
			if(!SoundsArray.isMute)
		meteorSound.Play();
	}
	
	public void PlayEnergySound()
	{
		if(!energySound.isPlaying)
			if(!SoundsArray.isMute)
		energySound.Play();
	}
	
	/// <summary>
	/// The three dino methods differ only in which source they play.
	/// </summary>
	public void PlayDino_1_Sound()
	{
		if(!SoundsArray.isMute)
		dino1Sound.Play();
	}
	
	public void PlayDino_2_Sound()
	{
		if(!SoundsArray.isMute)
		dino2Sound.Play();
	}
	
	public void PlayDino_3_Sound()
	{
		if(!SoundsArray.isMute)
		dino3Sound.Play();
	}
	
	public void PlayTurningIntoStoneSound()
	{
		if(firstTurnIntoStoneAtFrame)
		{
				firstTurnIntoStoneAtFrame = false;
		}
	}
	
	public void PlayClickSound()
	{
		// Checks for an unassigned clickSound first, so a missing click clip is silently ignored.
		if(!SoundsArray.isMute && clickSound != null)
		{
			if(!clickSound.isPlaying)
			{
				clickSound.Play();
			}
		}
	}
	
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so reopening the gates here allows exactly
	/// one pop and one puff start per frame for calls made during Update.
	/// </summary>
	void LateUpdate()
	{
		firstPopSoundAtFrame = true;
		firstPuffSoundAtFrame = true;
		firstTurnIntoStoneAtFrame = true;
	}
	
	
}
