/*
 * Starts Google Play billing, then loads the store's product details and the player's owned
 * purchases. Execute subscribes to the billing-supported result and reports complete at once,
 * without waiting for that result. androidBillingSupported swaps those handlers for the inventory
 * handlers and queries the product ids copied in Init. Results go to ConfigModel flags
 * (shopInitializationInProgress, isShopInitialized, lastShopError), to ConfigModel.mobileProducts
 * and to the static purchasedItems that ManagePayments reads. Each end state unsubscribes its
 * handlers and destroys the component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CheckPayments : BaseBehaviour, ITask
{
	public event OnTaskDelegate complete ;
	public event OnTaskDelegate fail ;
	
	private const int maxQueryInventoryFails = 5;
	
	[HideInInspector]
	public static List<GooglePurchase> purchasedItems ;
	
	private ConfigModel _configModel;
	private string[] _productIds;
	
	
	private int queryInventoryFailCount = 0 ;
	
	protected override void Init ()
	{
		_configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
		
		List<string> list = new List<string>();
		list = BubbleConsts.ANDROID_PRODUCTS_IDS;
			
		_productIds = new string[list.Count];
		list.CopyTo(_productIds, 0);
	}
	
	protected override void Clean ()
	{
		_configModel = null;	
		_productIds = null;
	}
	
	public void Execute()
	{
        _configModel.shopInitializationInProgress = true;
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        GoogleIABManager.billingSupportedEvent += androidBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += androidBillingNotSupported;
        complete(this);
	}
	
	private void androidBillingSupported()
	{
		Debug.Log ( "PAYMENTS - " + "Billing supported" ) ;
        _configModel.isBillingSupported = true;
        GoogleIAB.setAutoVerifySignatures(false);

		GoogleIABManager.billingSupportedEvent -= androidBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= androidBillingNotSupported;

		GoogleIABManager.queryInventorySucceededEvent += getInventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent += getInvetoryFail;
		
		QueryInventory();
    }
	
	private void androidBillingNotSupported(string error )
	{
		Debug.Log ( "PAYEMNTS - " + "Billing not supported: " + error);
		_configModel.isBillingSupported = false;
        _configModel.shopInitializationInProgress = false;
		_configModel.isShopInitialized = false;
		_configModel.lastShopError = error;
		
		GoogleIABManager.billingSupportedEvent -= androidBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= androidBillingNotSupported;
		
		Destroy(this);		
	}
	
	private void getInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		Debug.Log ( "PAYMENTS - " + "products: " + products.Count);
		Debug.Log ( "PAYMENTS - " + "purchases: " + purchases.Count);

		purchasedItems = purchases;

		GoogleIABManager.queryInventorySucceededEvent -= getInventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent -= getInvetoryFail;
		
		Dictionary<string, GoogleSkuInfo> dict = _configModel.mobileProducts;
		
		// copy mobile products
		foreach(GoogleSkuInfo item in products)
		{
			// Dictionary.Add throws on a productId already in mobileProducts, so this expects the
			// dictionary not to hold these products yet.
			dict.Add(item.productId, item);
		}

		_configModel.shopInitializationInProgress = false;
		_configModel.isShopInitialized = true;
		
		Destroy(this);
	}
	
	private void getInvetoryFail(string error)
	{
		// The post-increment compares the old count. Failures 1 to 5 retry after 1, 2, 3, 4 and 5
		// seconds (the new count), and the sixth failure gives up, so at most six queries run in
		// total.
		if ( queryInventoryFailCount++ < maxQueryInventoryFails )
		{
			Debug.LogWarning("PAYMENTS - inventory fails: " + error + ". We will try again after few seconds...");
			StartCoroutine(QueryInventoryAfterTime(queryInventoryFailCount));
		}
		else
		{
			Debug.LogError("PAYMENTS - inventory fails: " + error);
			GoogleIABManager.queryInventorySucceededEvent -= getInventorySuccess;
			GoogleIABManager.queryInventoryFailedEvent -= getInvetoryFail;
			
			_configModel.shopInitializationInProgress = false;
			_configModel.isShopInitialized = false;
			_configModel.lastShopError = error;
			
			Destroy(this);
		}
	}

	/// <summary>
	/// The delay is in seconds. The coroutine runs on this component, so destroying the component
	/// stops a pending retry.
	/// </summary>
	private IEnumerator QueryInventoryAfterTime( int delay )
	{
		yield return new WaitForSeconds(delay);
		QueryInventory();
	}
				
	private void QueryInventory()
	{
		GoogleIAB.queryInventory(_productIds);
	}
}
