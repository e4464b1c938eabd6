/*
 * A flag button whose object name is its language code. A tap plays the optional click sound,
 * makes that code the shared current language, refreshes the settings icon, runs the
 * reinitialisation and passes the code to SoundKeeper.
 */
using UnityEngine;

public class LanguageFlag : BaseBehaviour {

    public LanguageSettings _languageSettings;
    protected SoundKeeper _soundKeeper;
    public AudioSource onClickSound;

    private string languageName = string.Empty;

	// Use this for initialization
	void Start () 
    {
        languageName = this.gameObject.name;
        _soundKeeper = _mainObject.GetComponent<SoundKeeper>();
	}
	
    void OnMouseUp()
    {
        if (onClickSound != null)
        {
            onClickSound.Play();
        }
        
        LanguageSettings.CURRENT_LANGUAGE = languageName;
        _languageSettings.UpdateIcon();
        _languageSettings._reInit.Launch();
        _soundKeeper.SetLanguage = LanguageSettings.CURRENT_LANGUAGE;
    }
}
