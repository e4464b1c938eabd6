/*
 * Game-time settings popup that adds an exit route and a three-step sensitivity toggle to
 * SettingsPopup. Sensitivity is kept in PlayerPrefs under SENSITIVITY_KEY and defaults to 1. Every
 * change goes through the Sensitivity property, which saves it at once. The label is then
 * refreshed and a SensitivityEvent is sent through the EventManager singleton.
 */
using UnityEngine;


public class GameSettingsPopup : SettingsPopup
{
	public static readonly string SENSITIVITY_KEY = "sensitivity";

	public TextMesh exitText;
	public TextMesh _settings_text;
	public TextMesh _settings_text_shadow;
	public TextMesh sensitivityText;
	public TextMesh sensitivityTextShadow;

	private string sensitivityLow;
	private string sensitivityMedium;
	private string sensitivityHigh;
	
	private int _sensitivity;

	public GameSettingsPopup() {}

	protected override void additionalInit()
	{
		Button exitButton = gameObject.transform.FindChild("exitBtn").GetComponent<Button>();
		// Unity null checks skip the wiring when the found child has no Button component, or when
		// a label field is unassigned.
		if (exitButton)
		{
			exitButton.onTapEnd += exit;
		}

		if (exitText)
		{
			exitText.text = _gameModel.GetText("btn_exit");
		}

		Button sensitivityButton = gameObject.transform.FindChild("sensitivityBtn").GetComponent<Button>();
		if (sensitivityButton)
		{
			sensitivityButton.onTapEnd += OnSensitivityChange;
		}
		
		var captions = _gameModel.GetText("mobile_settings");

		if (_settings_text)
		{
			_settings_text.text = captions;
		}
		
		if (_settings_text_shadow)
		{
			_settings_text_shadow.text = captions;
		}

		sensitivityLow = _gameModel.GetText("sensitivity_low");
		sensitivityMedium = _gameModel.GetText("sensitivity_med");
		sensitivityHigh = _gameModel.GetText("sensitivity_high");

		_sensitivity = PlayerPrefs.GetInt(SENSITIVITY_KEY, 1);

		UpdateSensitivityButton();
	}

	/// <summary>
	/// Runs the base checkStatus, opens ExitLevel_popup, then hides the last popup.
	/// </summary>
	private void exit( GameObject button )
	{
		checkStatus();
		
		// exit popup
		GameObject popup = _popupManager.CreatePopup("ExitLevel_popup");
		_popupManager.ShowPopup(popup);
		
		_popupManager.HideLastPopup();
	}

	private void OnSensitivityChange(GameObject button)
	{
		// Cycles 0, 1, 2 and back to 0, and the setter persists each step.
		Sensitivity = (Sensitivity + 1) % 3;

		UpdateSensitivityButton();

		SensitivityEvent sensitivityEvent = new SensitivityEvent(Sensitivity);

		Singleton<EventManager>.Instance.DispatchEvent (sensitivityEvent);
	}

	private void UpdateSensitivityButton()
	{
		string text = string.Empty;
		switch ((SensitivityVariants) Sensitivity)
		{
			case SensitivityVariants.LOW:
				text = sensitivityLow;
				break;

			case SensitivityVariants.MID:
				text = sensitivityMedium;
				break;

			case SensitivityVariants.HIGHT:
				text = sensitivityHigh;
				break;
				
			// A stored value outside the three variants shows the low caption and overwrites the
			// saved value with LOW.
			default:
				text = sensitivityLow;
				Sensitivity = (int) SensitivityVariants.LOW;
				break;
		}
		
		if( sensitivityText )
		{
			sensitivityText.text = text;
		}
		
		if( sensitivityTextShadow )
		{
			sensitivityTextShadow.text = text;
		}
	}

	/// <summary>
	/// Each set writes and saves PlayerPrefs, including the reset made in UpdateSensitivityButton.
	/// </summary>
	private int Sensitivity
	{
		set
		{
			_sensitivity = value;

			PlayerPrefs.SetInt(SENSITIVITY_KEY, value);
			PlayerPrefs.Save();
		}
		get
		{
			return _sensitivity;
		}
	}
}
