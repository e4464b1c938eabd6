/*
 * Lives store popup built on BuyPopup. It fills the slots from the store config's Lives list with
 * wrapped description texts and store prices, and greys out slots that can't be used. Slot_4 is
 * disabled while lives are full, and slot_3 once maxLives reaches the slot limit; this check runs
 * after setOffers and again on each LifeUpdateEvent. After a purchase, offers 0 and 1 close the
 * popup, while offers 2 and 3 disable slot_4 and move the selection to slot_1.
 */
using UnityEngine;

public class BuyLivesPopup : BuyPopup
{
	public Shader disableShader;
	
	private EventManager eventManager;
	
	protected override void Init()
	{
		base.Init();
		eventManager = Singleton<EventManager>.Instance;
		// The handler registered here is removed in Clean. base.Init has already run setOffers
		// before this subscription.
		eventManager.AddHandler( "LifeUpdateEvent", OnLifeUpdate );
	}
	
	protected override void Clean()
	{
		base.Clean();
		
		if( eventManager != null )
		{
			eventManager.RemoveHandler( "LifeUpdateEvent", OnLifeUpdate );
			eventManager = null;
		}
		
		// _translation is only built by setOffers, which base.Init calls.
		_translation.Clear();
		_translation = null;
	}
	
	private System.Collections.Generic.List<string> _translation;
	
	private void initTranslations()
	{
		// Texts are stored in offer order, so _translation[i] is the title of the Lives offer at
		// index i.
		_translation = new System.Collections.Generic.List<string>();
		_translation.Add( _gameModel.GetText( "info_livesForWeek" ) );
		_translation.Add( _gameModel.GetText( "info_livesForDay" ) );
		_translation.Add( _gameModel.GetText( "info_additionalSlot" ) );
		_translation.Add( _gameModel.GetText( "info_refill" ) );
	}
	
	protected override void setOffers()
	{
		initTranslations();
		
		GameObject disableSlot = null;
		GameObject slot = null;
		for( int i = 0; i < offerNumber; ++i )
		{
			if( i >= _storeConfig.Lives.Count )
			{
				// Unlike the cash and coins popups, slots past the end of the Lives list are left
				// as they are, not hidden.
				break;
			}
			else
			{
				string offer = _storeConfig.Lives[i];
				slot = gameObject.transform.FindChild( "slot_" + ( i + 1 ) ).gameObject;
				
                GoogleSkuInfo product = null;
                if( _configModel.mobileProducts.TryGetValue( "com.norsalin.bubbleland.life" + i, out product ) )
				{
					slot.transform.FindChild( "priceText" ).GetComponent<TextMesh>().text = product.price;
				}
				else
				{
					slot.SetActive( false );
				}
				slot.transform.FindChild( "titleText" ).GetComponent<TextMesh>().text = _translation[i].lineWrap( 19, true );
			}
		}
		
		CheckAndUpdateLifeButton();
	}
	
	protected override void buy( GameObject button )
	{
		_loader.Show();
		
        GoogleSkuInfo product = null;
        _configModel.mobileProducts.TryGetValue( "com.norsalin.bubbleland.life" + _currentOfferId, out product );
		ManagePayments managePayments = gameObject.AddComponent<ManagePayments>();
		managePayments.boughtComplete += transactionComplete;
		managePayments.boughtFail += transactionFail;
		managePayments.BuyProduct( product );
	}
	
	protected override void transactionComplete( string productId )
	{
		_loader.Hide();
		
		if( _currentOfferId == 0 || _currentOfferId == 1 )
		{
			_popupManager.HideLastPopup();
		}
		else if( _currentOfferId == 2 || _currentOfferId == 3 ) //add additional slot or refill
		{
			// Offers 2 and 3 keep the popup open. Slot_4 loses its tap handler and gets
			// disableShader, and selecting slot_1 sets _currentOfferId back to 0.
			GameObject disableSlot = gameObject.transform.FindChild( "slot_4" ).gameObject;
			disableSlot.GetComponent<Button>().onTapEnd -= updateSlot;
			disableSlot.renderer.material.shader = disableShader;
			
			updateSlot( gameObject.transform.FindChild( "slot_1" ).gameObject );
		}
	}
	
	private void addCurrentProduct()
	{
		_loader.Hide();
		
		_popupManager.HideLastPopup();
	}
	
	private void OnLifeUpdate( IEvent e )
	{
		CheckAndUpdateLifeButton();
	}
	
	private void CheckAndUpdateLifeButton()
	{
		GameObject disableSlot = null;
		GameObject slot = null;
		
		// A slot is disabled by removing its updateSlot handler and giving it, and each direct
		// child that has a material, the disableShader. Removing a handler that isn't attached
		// does nothing, so repeated checks don't fail.
		if( _gameModel.maxLives == (int)_gameModel.lives )
		{
			disableSlot = gameObject.transform.FindChild( "slot_4" ).gameObject;
			disableSlot.GetComponent<Button>().onTapEnd -= updateSlot;
			disableSlot.renderer.material.shader = disableShader;
			
			//Childs
			for( int i = 0; i < disableSlot.transform.childCount; ++i )
			{
				slot = disableSlot.transform.GetChild( i ).gameObject;
				if( slot.renderer && slot.renderer.material )
				{
					slot.renderer.material.shader = disableShader;
				}
			}
		}
		
		if( _gameModel.maxLives >= BubbleConsts.MAX_LIVES_SLOTS )
		{
			disableSlot = gameObject.transform.FindChild( "slot_3" ).gameObject;
			disableSlot.GetComponent<Button>().onTapEnd -= updateSlot;
			disableSlot.renderer.material.shader = disableShader;
			
			//Childs
			for( int i = 0; i < disableSlot.transform.childCount; ++i )
			{
				slot = disableSlot.transform.GetChild( i ).gameObject;
				if( slot.renderer && slot.renderer.material )
				{
					slot.renderer.material.shader = disableShader;
				}
			}
		}
	}
}
