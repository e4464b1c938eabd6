/*
 * Cash store popup built on BuyPopup. It sets the cash title, fills up to offerNumber slots from
 * the store config's Cash list, and prices each slot from the mobile product whose ID ends in
 * cashN. It buys the selected offer through a new ManagePayments component.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyCashPopup : BuyPopup
{
	protected override void initLangs()
	{
		TextMesh popupName = gameObject.transform.FindChild( "popupNameText" ).GetComponent<TextMesh>();
		TextMesh popupNameShadow = gameObject.transform.FindChild( "popupNameTextShadow" ).GetComponent<TextMesh>();
		
		popupName.text = _gameModel.GetText( "label_addCash" );
		popupNameShadow.text = _gameModel.GetText( "label_addCash" );
	}
	
	protected override void setOffers()
	{
		GameObject slot = null;
		for( int i = 0; i < offerNumber; ++i )
		{
			slot = gameObject.transform.FindChild( "slot_" + ( i + 1 ) ).gameObject;
			// Offer i sits in slot_(i+1), and slots past the end of the Cash list are hidden.
			if( i >= _storeConfig.Cash.Count )
			{
				slot.SetActive( false );
			}
			else
			{
				PaymentOffer offer = _storeConfig.Cash[i];
				GoogleSkuInfo product = null;
		
				string currentProductName = "cash" + i;
		
				
		
				// Products are matched by the text after the last dot of their ID, e.g. an ID
				// ending in ".cash2" belongs to offer 2 in slot_3. A slot with no match is hidden.
				foreach( KeyValuePair<string, GoogleSkuInfo> item in _configModel.mobileProducts )
				{
			
					string itemName = GetItemNameFromProductID( item.Key );
			
					if( currentProductName.Equals( itemName ) )
					{
						product = item.Value as GoogleSkuInfo;
						break;
					}
					
				}
		
				if( product != null )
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
	
		GoogleSkuInfo product = null;
		
		// If no product ID ends in this name, product stays null and is still passed to
		// ManagePayments.
		string currentProductName = "cash" + _currentOfferId;
	
		foreach( KeyValuePair<string, GoogleSkuInfo> item in _configModel.mobileProducts )
		{
			
			string itemName = GetItemNameFromProductID( item.Key );
			
			if( currentProductName.Equals( itemName ) )
			{
				product = item.Value as GoogleSkuInfo;
				break;
			}
			
		}
	
		ManagePayments managePayments = gameObject.AddComponent<ManagePayments>();
		managePayments.boughtComplete += transactionComplete;
		managePayments.boughtFail += transactionFail;
		managePayments.BuyProduct( product );
	}
	
	private string GetItemNameFromProductID( string productID )
	{
		int dotPos = productID.LastIndexOf( '.' );
		return productID.Substring( dotPos + 1 );
	}
}
