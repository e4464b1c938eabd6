/*
 * Toggle button for background music that stores its state in a SoundKeeper found on the main
 * object. Start applies the stored state to the main camera's AudioSource and to the button
 * texture, and it needs _soundKeeper to have been set by Init. Each click flips the static flag,
 * writes it back, restarts playback when enabled and swaps the texture.
 */
using UnityEngine;

public class BackGroundMusic : BaseBehaviour
{
	
	/// <summary>
	/// Static, so every instance shares one flag, and Start overwrites it with the stored MuteMusic
	/// value.
	/// </summary>
	public static bool isActivate = true;
	protected override void Init ()
	{
		_soundKeeper = _mainObject.GetComponent<SoundKeeper> ();		
	}


	protected SoundKeeper _soundKeeper;

    private SoundsArray soundArray;
	public TextMesh _text;
    private AudioSource backGroundMusic;
	// Use this for initialization
	void Start ()
	{
		isActivate = _soundKeeper.MuteMusic;
        soundArray = Camera.main.gameObject.GetComponent<SoundsArray>();
		backGroundMusic = Camera.main.gameObject.GetComponent<AudioSource>();
		if (isActivate)
			this.renderer.material.mainTexture = enabled_Idle;
		else {
			this.renderer.material.mainTexture = disabled_Idle;			               
			backGroundMusic.Stop ();	
		}
        if (_soundKeeper.Mute)
            soundArray.EnableAllSounds();
        else
            soundArray.DisableAllSounds();
		                
	}

	public Texture2D enabled_Idle;
	public Texture2D disabled_Idle;


	
	void OnMouseDown ()
	{
        // The assignment runs first, so SetActivity receives the already flipped value.
        SetActivity(isActivate = !isActivate);

        if (isActivate) {
			this.renderer.material.mainTexture = enabled_Idle;			
		} else {
			this.renderer.material.mainTexture = disabled_Idle;			
		}
	}


	void SetActivity (bool _value)
	{
        backGroundMusic.enabled = _value;
        _soundKeeper.MuteMusic = _value;
		
		backGroundMusic.enabled = _value;	
        // Play is called only when the source ends up enabled; disabling the component is what
        // silences it.
        if (backGroundMusic.enabled)
            backGroundMusic.Play();
	}
}
