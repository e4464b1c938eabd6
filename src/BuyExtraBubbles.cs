/*
 * Button that sells extra bubbles during a level. Init fetches the event manager, models, popup
 * manager and remote cash command, and Start reads the price and quantity from the app config,
 * hooks the tap handler and fills the texts. A tap opens the cash popup when cash is short.
 * Otherwise it deducts the cash, reports the change through an event and the remote command, and
 * dispatches an extra-bubbles event.
 */
using UnityEngine;

using BubbleLand;

public class BuyExtraBubbles: BaseBehaviour
{
	public int extraBubblesPrice;
	public int extraBubblesQuantity;
	
	public TextMesh headText;
	public TextMesh priceText;
	public TextMesh costText;
	
	int bubblesNum;
	
	EventManager _eventManager;
	UserModel _userModel;
	UserCurrencyRemote _userRemote;
	PopupManager _popupManager;
	
	ConfigModel _configModel;
	AppConfigData _appConfigData;
	GameModel _gameModel;
	
	NeedMoreBubblesTransparentController needMoreBubblesController;
	
	protected override void Init()
	{
		_eventManager = _mainObject.GetComponent<EventManager>();
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		_userRemote = GetComponent<UserCurrencyRemote>();
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		_configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		_appConfigData = _configModel.appConfig;

		needMoreBubblesController = GetComponentInChildren<NeedMoreBubblesTransparentController>();
	}
	
	void Start()
	{
		// Config values replace whatever was set on these public fields in the inspector.
		extraBubblesPrice = _appConfigData.ExtraBubblesPriceInLevel;
		extraBubblesQuantity = _appConfigData.ExtraBubblesQuantityInLevel;
		
		gameObject.GetComponent<Button>().onTapEnd += buyExtraBubbles;
		
		headText.text = _gameModel.GetText("text_needMore");
		// The quantity and then the price fill the placeholders of the text_bubblesFor template,
		// in that order.
		string[] textValues = {extraBubblesQuantity.ToString(), extraBubblesPrice.ToString()};
		priceText.text = ConversionUtils.addValueToString(_gameModel.GetText("text_bubblesFor"), textValues);
		costText.text = extraBubblesPrice.ToString();
	}

	private void buyExtraBubbles (GameObject button)
	{
		// A player whose cash exactly equals the price can still buy; the popup opens only when
		// the price is higher.
		if(extraBubblesPrice > _userModel.Cash)
		{
			GameObject popup = _popupManager.CreatePopup("BuyCash_popup");
			_popupManager.ShowPopup(popup);
		}
		else
		{
			needMoreBubblesController.PlayMoveOutAnimation();
			
			_userModel.Cash -= extraBubblesPrice;
			
			_eventManager.DispatchEvent(new CashEvent(-extraBubblesPrice));
			// The remote command gets the negative amount, the same delta that the cash event
			// carries.
			_userRemote.cash = -extraBubblesPrice;
			_userRemote.Execute();

			_eventManager.DispatchEvent(new ExtraBubblesEvent(extraBubblesQuantity));
		}
	}	
	
	protected override void Clean()
	{
		_eventManager = null;
		_userModel = null;
		_userRemote = null;
		_popupManager = null;
		_gameModel = null;
	}
}
