/*
 * Coins store popup built on BuyPopup. It sets the coins title and fills up to offerNumber slots
 * from the store config's Coins list. It prices and buys offers by looking up a fixed product-ID
 * prefix followed by the offer index.
 */
using UnityEngine;

public class BuyCoinsPopup : BuyPopup
{
	protected override void initLangs()
	{
		TextMesh popupName = gameObject.transform.FindChild( "popupNameText" ).GetComponent<TextMesh>();
		TextMesh popupNameShadow = gameObject.transform.FindChild( "popupNameTextShadow" ).GetComponent<TextMesh>();
		
		popupName.text = _gameModel.GetText( "label_addCoins" );
		popupNameShadow.text = _gameModel.GetText( "label_addCoins" );
	}
	
	protected override void setOffers()
	{
		GameObject slot = null;
		for( int i = 0; i < offerNumber; ++i )
		{
			slot = gameObject.transform.FindChild( "slot_" + ( i + 1 ) ).gameObject;
			// Offer i goes into slot_(i+1), e.g. index 0 looks up the prefix plus "0" for slot_1.
			// Slots beyond the Coins list are hidden, and so is a slot whose product ID is not in
			// mobileProducts.
			if( i >= _storeConfig.Coins.Count )
			{
				slot.SetActive( false );
			}
			else
			{
				PaymentOffer offer = _storeConfig.Coins[i];
                GoogleSkuInfo product = null;
				if( _configModel.mobileProducts.TryGetValue( "com.norsalin.bubbleland.coins" + i, out product ) )
				{
					slot.transform.FindChild( "priceText" ).GetComponent<TextMesh>().text = product.price;
				}
				else
				{
					slot.SetActive( false );
				}
				slot.transform.FindChild( "cashText" ).GetComponent<TextMesh>().text = System.Convert.ToInt32( offer.value ).addSeparateCharToValue(",");
			}
		}
	}
	
	protected override void buy( GameObject button )
	{
		_loader.Show();
        // No store product for the offer (billing not ready) gives null: ManagePayments then fails the purchase.
        GoogleSkuInfo product = null;
        _configModel.mobileProducts.TryGetValue( "com.norsalin.bubbleland.coins" + _currentOfferId, out product );
		
		// Each buy adds another ManagePayments component to this popup.
		ManagePayments managePayments = gameObject.AddComponent<ManagePayments>();
		managePayments.boughtComplete += transactionComplete;
		managePayments.boughtFail += transactionFail;
		managePayments.BuyProduct( product );
	}
}
