/*
 * Shared base for the store popups. Init gathers the managers and models, wires the buy and close
 * buttons, then calls initLangs, initOffers and setOffers in that order for subclasses to fill.
 * Selection state is the _currentSlot object plus _currentOfferId, its zero-based index, which
 * subclasses use in buy to pick the product. Payment results come back to transactionComplete or
 * transactionFail.
 */
using UnityEngine;

public class BuyPopup : BaseBehaviour
{
	//Components
	protected PopupManager _popupManager;
	protected EventManager _eventManager;
	protected GameModel _gameModel;
	protected UserModel _userModel;
	protected ConfigModel _configModel;
	protected StoreConfigData _storeConfig;
	protected GameObject _buyButton;
	protected GameObject _closeButton;
	protected SpinnerLoader _loader;
	
	//Vars
	public int offerNumber = 5;
	
	/// <summary>
	/// Must be set before Init to one of the slot objects named slot_N, since initOffers reads its
	/// name.
	/// </summary>
	public GameObject _currentSlot;
	protected int _currentOfferId;
	
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_eventManager = _mainObject.GetComponent<EventManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel( "Game" ) as GameModel;
		_userModel = (_mainController as BubbleAgeManager).GetModel( "User" ) as UserModel;
		_configModel = (_mainController as BubbleAgeManager).GetModel( "Config" ) as ConfigModel;
		_storeConfig = ((_mainController as BubbleAgeManager).GetModel( "Config" ) as ConfigModel).storeConfig;
		_loader = gameObject.GetComponent<SpinnerLoader>();
		_loader.loaderText = _gameModel.GetText( "info_purchasing" );
		
		_buyButton = gameObject.transform.FindChild( "buyBtn" ).gameObject;
		_closeButton = gameObject.transform.FindChild( "closeBtn" ).gameObject;
		_buyButton.GetComponent<Button>().onTapEnd += buy;
		_closeButton.GetComponent<Button>().onTapEnd += close;
		
		initLangs();
		initOffers();
		setOffers();
	}
	
	protected override void Clean()
	{
		_popupManager = null;
		_eventManager = null;
		_gameModel = null;
		_userModel = null;
		_configModel = null;
		_storeConfig = null;
		_loader = null;
	}
	
	protected virtual void initLangs(){}
	
	protected virtual void initOffers()
	{
		GameObject slot = null;
		
		for( int i = 0; i < offerNumber; ++i )
		{
			slot = gameObject.transform.FindChild( "slot_" + ( i + 1 ) ).gameObject;
			slot.GetComponent<Button>().onTapEnd += updateSlot;
			if( slot == _currentSlot )
			{
				slot.transform.Find( "greenCheckmark" ).gameObject.SetActive( true );
			}
			else
			{
				slot.transform.Find( "greenCheckmark" ).gameObject.SetActive( false );
			}
		}
		
		// The index comes from the slot name, e.g. "slot_3" splits to "3" and gives offer 2.
		_currentOfferId = int.Parse( _currentSlot.name.Split( '_' )[1] ) - 1;
	}
	
	protected virtual void setOffers(){}
	
	protected void close( GameObject button )
	{
		// The buttons' colliders are turned off so they take no more taps while the popup hides.
		DisableButtons();
		_popupManager.HideLastPopup();
		
		// The static flag shows NoBubbles_popup once after this popup closes and is then cleared.
		if (BubbleConsts.SHOW_NO_BUBBLES_POPUP)
		{
			GameObject noBubbles_popup = _popupManager.CreatePopup("NoBubbles_popup");
			_popupManager.ShowPopup(noBubbles_popup);
			BubbleConsts.SHOW_NO_BUBBLES_POPUP = false;
		}
	}
	
	protected virtual void buy( GameObject button ){}
		
	protected virtual void transactionComplete( string productId )
	{
		_loader.Hide();
	}
	
	protected virtual void transactionFail( string description )
	{
		_loader.Hide();
	}
	
	protected virtual void updateSlot( GameObject button )
	{
		// Tapping the selected slot again changes nothing. Otherwise the checkmark moves to the
		// tapped slot and the offer index is recomputed.
		if( _currentSlot == button )
		{
			return;
		}
		
		button.transform.Find( "greenCheckmark" ).gameObject.SetActive( true );
		_currentSlot.transform.Find( "greenCheckmark" ).gameObject.SetActive( false );
		
		_currentSlot = button;
		
		_currentOfferId = int.Parse( _currentSlot.name.Split( '_' )[1] ) - 1;
	}
	
	protected virtual void DisableButtons()
	{
		_buyButton.transform.SetCollidersEnabledInHierarchy(false);
		_closeButton.transform.SetCollidersEnabledInHierarchy(false);
	}
}
