/*
 * Shows a fixed connection-error popup that closes the whole application. Init hides the popup and
 * subscribes to ConnectionProblemEvent. The first such event enables the button manager, reveals
 * the popup, fills its texts and wires both close buttons to Application.Quit.
 */
using UnityEngine;

public class ErrorTerminatePopup : BaseBehaviour {
	public TextMesh titleText;
	public TextMesh titleTextShadow;
	public TextMesh descriptionText;	
	
	private string title = "Connection Error";
	private string message = "Can not connect. Please check you internet connection.";
	private EventManager _eventManager = null;
	private ButtonManager _buttonManager;
	
	/// <summary>
	/// Guards connectionProblem so that repeated events neither re-show the popup nor attach the
	/// close handlers a second time.
	/// </summary>
	private bool _isShowed = false;
	
	// Use this for initialization
	protected override void Init () {
		gameObject.SetActive(false);
		_eventManager = _mainObject.GetComponent<EventManager>();
		_buttonManager = _mainObject.GetComponent<ButtonManager>();
	
		_eventManager.AddHandler("ConnectionProblemEvent", connectionProblem);
	}

	protected override void Clean () {
		// Unity's object truth test is false when Init never stored the manager, in which case
		// there is no handler to remove.
		if(_eventManager)
		{
			_eventManager.RemoveHandler("ConnectionProblemEvent", connectionProblem);
		}else{
			Debug.LogWarning("Internal warning - can't full clean object - probably was nit initialized.");
		}
		_buttonManager = null;
		_eventManager = null;
	}
	
	private void connectionProblem (IEvent evt) {
		if(!_isShowed)
		{
			_buttonManager.enabled = true;
	    	gameObject.SetActive(true);
			titleText.text = title;
			titleTextShadow.text = title;
			// Wrapped at 55 characters per line by ConversionUtils.lineWrap.
			descriptionText.text = ConversionUtils.lineWrap(message, 55, true);
			_isShowed = true;
	        gameObject.transform.FindChild("closeBtn").gameObject.GetComponent<Button>().onTapEnd += close;
		    gameObject.transform.FindChild("closeBtn2").gameObject.GetComponent<Button>().onTapEnd += close;
		}
	}
	
	private void close( GameObject button )
	{
		Application.Quit();
	}
}
