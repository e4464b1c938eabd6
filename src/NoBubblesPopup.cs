/*
 * Popup shown when a level fails for lack of bubbles or lack of a star. Init saves the original
 * positions of both buttons; Start reads the extra-bubble price and count from config, writes
 * labels on the idle and end states of each button, and wires both taps. Start then picks the text
 * and layout from static flags in BubbleConsts and clears the flag it used. Buying either spends
 * cash and grants bubbles through events and a remote call, or opens the cash shop when cash is
 * short. Finishing dispatches an end-level event.
 */
using UnityEngine;

public class NoBubblesPopup : BaseBehaviour
{
	public GameObject tryAgainBtn;
	public GameObject buyBubblesBtn;
	
	public TextMesh description;
	
	private int bubblesValue;
	private int bubblesPrice;
	
	private GameModel _gameModel;
	private ConfigModel _configModel;
	private GameConfigData _gameConfigData;
	private UserModel _userModel;
	private UserCurrencyRemote _userRemote;
	private EventManager _eventManager;
	private PopupManager _popupManager;
	
	private Vector3 orgTryAgainBtnPosition;
	private Vector3 orgBuyBubblesBtnPosition;
	
	protected override void Init()
	{
		base.Init();
		
		// Captured in Init, before Start moves tryAgainBtn, so the layouts below work from the
		// original positions.
		orgTryAgainBtnPosition = tryAgainBtn.transform.localPosition;
		orgBuyBubblesBtnPosition = buyBubblesBtn.transform.localPosition;
	}
	
	private void Start()
	{
		_configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		
		_gameConfigData = _configModel.gameConfig;
		_userRemote = buyBubblesBtn.GetComponent<UserCurrencyRemote>();
		
		_eventManager = _mainObject.GetComponent<EventManager>();
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		// For example, price 9 and count 5 put "9" on both price labels and pass "5" as the
		// argument of the reload text.
		bubblesPrice = _gameConfigData.ExtraBubblePriceEnd;
		bubblesValue = _gameConfigData.ExtraBubbleNumberEnd;
		
		string[] arguments = { bubblesValue.ToString() };

		GameObject idleButton = buyBubblesBtn.transform.FindChild("idle").gameObject;
		GameObject endButton = buyBubblesBtn.transform.FindChild("end").gameObject;

		idleButton.transform.FindChild("price").gameObject.GetComponent<TextMesh>().text = bubblesPrice.ToString();
		endButton.transform.FindChild("price").gameObject.GetComponent<TextMesh>().text = bubblesPrice.ToString();

		tryAgainBtn.transform.FindChild("idle").transform.FindChild("exitButtonText").gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
		tryAgainBtn.transform.FindChild("end").transform.FindChild("exitButtonText").gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
		
		idleButton.transform.FindChild("buyBubblesText").gameObject.GetComponent<TextMesh>().text = ConversionUtils.addValueToString(_gameModel.GetText("btn_reload"), arguments);
		endButton.transform.FindChild("buyBubblesText").gameObject.GetComponent<TextMesh>().text = ConversionUtils.addValueToString(_gameModel.GetText("btn_reload"), arguments);
		
		buyBubblesBtn.GetComponent<Button>().onTapEnd += buyExtraBubbles;
		tryAgainBtn.GetComponent<Button>().onTapEnd += finishGame;
		
		// The flags are checked in order: if both are set, the bubble case wins and only its flag
		// is cleared; if neither is set, the prefab's text and layout stay.
		if(BubbleConsts.SHOW_NO_BUBBLES_NO_BUBBLE) 
		{
			BubbleConsts.SHOW_NO_BUBBLES_NO_BUBBLE = false;
			
			description.text = _gameModel.GetText("text_failCauseBubbles");
			buyBubblesBtn.SetActive(true);
			tryAgainBtn.transform.localPosition = orgTryAgainBtnPosition; // RightPos
		}
		else if(BubbleConsts.SHOW_NO_BUBBLES_NO_STAR) 
		{
			BubbleConsts.SHOW_NO_BUBBLES_NO_STAR = false;
			
			description.text = _gameModel.GetText("text_failCauseStar");
			buyBubblesBtn.SetActive(false);
			// Midpoint of the two original positions, e.g. x = 2 and x = -2 give x = 0, so the
			// single button is centered.
			tryAgainBtn.transform.localPosition = (orgBuyBubblesBtnPosition + orgTryAgainBtnPosition)*0.5f; // LeftPos
		}
		
		if (!SoundsArray.isMute) 
		{
			audio.Play();
		}
	}
	
	private void finishGame(GameObject button) 
	{
		_eventManager.DispatchEvent(new EndLevelEvent(0, false));
		// Removed after dispatch, so further taps do nothing.
		tryAgainBtn.GetComponent<Button>().onTapEnd -= finishGame;
	}
	
	private void buyExtraBubbles(GameObject button) 
	{
		// A price equal to cash is affordable: price 10 with cash 10 leaves 0.
		if(bubblesPrice > _userModel.Cash)
		{
			closePopup();
			GameObject buyCash_popup = _popupManager.CreatePopup("BuyCash_popup");
			// Set before the shop opens; code outside this popup reads it.
			BubbleConsts.SHOW_NO_BUBBLES_POPUP = true;
			_popupManager.ShowPopup(buyCash_popup);
		}
		else
		{
			// The cash change is applied three times over: to the local model, to listeners as a
			// negative CashEvent, and to the remote as -price.
			_userModel.Cash -= bubblesPrice;
			_eventManager.DispatchEvent(new CashEvent(-bubblesPrice));
			
			_userRemote.cash = -bubblesPrice;
			_userRemote.Execute();
			
			_eventManager.DispatchEvent(new ExtraBubblesEvent(bubblesValue));
			
			closePopup();
		}

		// Removed in both branches, so the buy button acts once per popup.
		buyBubblesBtn.GetComponent<Button>().onTapEnd -= buyExtraBubbles;
	}
	
	private void closePopup()
	{
		_popupManager.HideLastPopup();
	}
	
	protected override void Clean()
	{
		_gameModel = null;
		_userModel = null;
		_userRemote = null;
		_configModel = null;
		_gameConfigData = null;
		
        _popupManager = null;
        _eventManager = null;
	}
}
