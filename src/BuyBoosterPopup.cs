/*
 * Detail popup for one booster. Start reads a Hashtable from PopupData with a bool "bought" and a
 * string "booster", looks up the item, and fills the icon, title, price, name and wrapped
 * description. The buy button is hidden once the booster is owned. Otherwise a tap starts a remote
 * purchase when the user has enough cash, or swaps to the add-cash info popup. A successful
 * purchase updates the local models and broadcasts events before the popup hides.
 */
using UnityEngine;
using System.Collections;

public class BuyBoosterPopup : BaseBehaviour
{
	//Components
	private PopupManager _popupManager;
	private EventManager _eventManager;
	private GameModel _gameModel;
	private UserModel _userModel;
	private SpinnerLoader _loader;
	
	//Vars
	private ItemData _boosterData;
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_eventManager = _mainObject.GetComponent<EventManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel( "Game" ) as GameModel;
		_userModel = (_mainController as BubbleAgeManager).GetModel( "User" ) as UserModel;
		_loader = gameObject.GetComponent<SpinnerLoader>();
	}
	
	protected override void Clean()
	{
		_popupManager = null;
		_eventManager = null;
		_gameModel = null;
		_userModel = null;
	}
	
	private void Start()
	{
		PopupData pd = gameObject.GetComponent<PopupData>();
		Hashtable data = pd.data as Hashtable;
		bool bought = (bool)data[ "bought" ];
		string booster = (string)data[ "booster" ];
		
		_boosterData = _gameModel.getItem( booster );

		
		//GameObjects
		GameObject buyBtn = gameObject.transform.FindChild( "buyBtn" ).gameObject;
		GameObject closeBtn = gameObject.transform.FindChild( "closeBtn" ).gameObject;
		
		GameObject buyTextIdle = buyBtn.transform.FindChild( "idle" ).gameObject.transform.FindChild( "buttonText" ).gameObject;
		GameObject buyTextEnd = buyBtn.transform.FindChild( "end" ).gameObject.transform.FindChild( "buttonText" ).gameObject;
		
		SingleSprite boosterImage = gameObject.transform.FindChild( "boosterIcon" ).GetComponent<SingleSprite>();
		
		//Components
		boosterImage.GetComponent<TPHelper>().OnTextureChange( "Powerup_" + booster + ".png" );
		
		//Role up
		gameObject.transform.FindChild( "popupNameText" ).GetComponent<TextMesh>().text = _gameModel.GetText( "label_permanent" );
		gameObject.transform.FindChild( "popupNameTextShadow" ).GetComponent<TextMesh>().text = _gameModel.GetText( "label_permanent" );
		
		//Info
		gameObject.transform.FindChild( "boosterPrizeText" ).GetComponent<TextMesh>().text = _boosterData.price.ToString();
		gameObject.transform.FindChild( "boosterNameText" ).GetComponent<TextMesh>().text = _gameModel.GetText( "booster_" + booster );
		gameObject.transform.FindChild( "boosterDescriptionText" ).GetComponent<TextMesh>().text = _gameModel.GetText( "info_" + booster ).lineWrap( 35, true );
		
		//Buy button
		buyTextIdle.GetComponent<TextMesh>().text = _gameModel.GetText( "btn_buyNow" );
		buyTextEnd.GetComponent<TextMesh>().text = _gameModel.GetText( "btn_buyNow" );
		// An owned booster gets no buy button and no tap handler, leaving only close.
		if( bought )
		{
			buyBtn.SetActive( false );
		}
		else
		{
			buyBtn.SetActive( true );
			buyBtn.GetComponent<Button>().onTapEnd += buyBooster;
		}
		
		//Close button
		closeBtn.GetComponent<Button>().onTapEnd += closePopup;
	}
	
	private void buyBooster( GameObject button )
	{
		// Cash is checked locally first, so a purchase the user can't afford never reaches the
		// remote call.
		if( _userModel.Cash >= _boosterData.price )
		{
			_loader.Show();
			// The purchase component is added to the main object, and its result comes back
			// through onComplete into transactionComplete.
			PurchasePowerUpRemote purchasePowerUp = _mainObject.AddComponent<PurchasePowerUpRemote>();
			purchasePowerUp.powerUpName = _boosterData.name;
			purchasePowerUp.onComplete += transactionComplete;
			purchasePowerUp.Execute();
		}
		else
		{
			GameObject addItemInfo_popup = _popupManager.CreatePopup( "AddItemInfo_popup" );
			// The data string "Cash" makes AddItemInfoPopup show the no-cash texts and open
			// BuyCash_popup from its show button.
			addItemInfo_popup.AddComponent<PopupData>().data = "Cash";
			_popupManager.AddPopup( addItemInfo_popup );
			
			_popupManager.HideLastPopup();
		}
	}
	
	private void transactionComplete( bool status )
	{
		_loader.Hide();
		// On failure only the spinner is hidden, and the popup stays open for another try.
		if( status )
		{
			audio.Play();
			_boosterData.quantity = 1;
			// The local balance is lowered by the price and the same amount goes out as a negative
			// CashEvent, e.g. 500 cash and a price of 200 leave 300 and dispatch -200.
			_userModel.Cash -= _boosterData.price;
			_eventManager.DispatchEvent( new CashEvent( -_boosterData.price ));
			_eventManager.DispatchEvent( new PernamentBoosterEvent( _boosterData.name ) );
			_popupManager.HideLastPopup();
		}
	}
	
	private void closePopup( GameObject button )
	{
		_popupManager.HideLastPopup();
	}
}
