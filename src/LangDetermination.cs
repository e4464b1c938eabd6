/*
 * Task step that sets the game model's current language. A value saved under "current_lang" wins
 * if BubbleConsts.ALOWABLE_LANGUAGES contains it. With nothing saved, the system language is
 * looked up in a fixed table. Every other case falls back to "en".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LangDetermination : BaseBehaviour , ITask {
	
	private GameModel _gameModel;
	private PersistentData _deviceData;
	private Dictionary<SystemLanguage, string> _langMapper;
	
	public event OnTaskDelegate fail;
	public event OnTaskDelegate complete;
	
	public LangDetermination()
	{
		// Filled in the constructor, so the table exists before Init or Execute runs; system
		// languages not listed here fall back to "en".
		_langMapper = new Dictionary<SystemLanguage, string>(){
			{SystemLanguage.English , "en"},
			{SystemLanguage.German , "de"},
			{SystemLanguage.Spanish, "es"},
			{SystemLanguage.Italian, "it"},
			{SystemLanguage.French, "fr"},
			{SystemLanguage.Portuguese, "en"},
			{SystemLanguage.Turkish , "tr"}
		};
	}
	
	protected override void Init()
	{
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		_deviceData = _mainObject.GetComponent<PersistentData>();
		
	}
	
	protected override void Clean()
	{
		_gameModel = null;
		_deviceData = null;
	}
	
	
	public void Execute ()
	{
		Debug.Log("Lang: " + Application.systemLanguage);
		object langObj = _deviceData.GetProperty("current_lang");
		
		// Example: nothing saved and a German system language gives "de"; a saved "xx" that is not
		// allowable gives "en".
		if(langObj == null){
			if(_langMapper.ContainsKey(Application.systemLanguage)){
				_gameModel.currentLang = _langMapper[Application.systemLanguage];
			}else{
				
				_gameModel.currentLang = "en";
			}
		}else{
			string currentLang = langObj.ToString();
			if(BubbleConsts.ALOWABLE_LANGUAGES.Contains(currentLang)){
				_gameModel.currentLang = currentLang;
			}else{
				_gameModel.currentLang = "en";
			}
		}
		
		// complete is raised without a null check, so a subscriber such as the TaskManager must be
		// attached before Execute runs.
		complete(this);
		Destroy(this);
	}
	
}
