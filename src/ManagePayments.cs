/*
 * Runs Google Play purchases from the buy request to the reward. BuyProduct either starts a store
 * purchase or, when an unconsumed purchase of that product is still owned in
 * CheckPayments.purchasedItems, sends that purchase for verification again. Both paths reach
 * OnAndroidBillingPurchaseCompleteAvaitingVerification, which hands the receipt to a
 * VerifyProductRemote. A verified purchase is recorded in a persisted list of consumed-product
 * hashes, consumed in the store and granted through AddProduct. boughtComplete and boughtFail end
 * the purchase and, through statusSuccess and statusFail, destroy the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ManagePayments : BaseBehaviour
{
	/// <summary>
	/// PlayerPrefs key that holds the JSON array of consumed-product hashes.
	/// </summary>
	private static readonly String CONSUMED_PRODUCTS_KEY = "consumedProducts";
	
	private UserModel _userModel;
	private StoreConfigData _storeData;
	
	private VerifyProductRemote verifyRemote;
	
	public Action<string> boughtComplete;
	public Action<string> boughtFail;
	
	/// <summary>
	/// Hashes of purchases already granted whose consume is not confirmed yet. The list is static
	/// and shared by all instances; the first Init loads it, and OnConsumeSuccess removes entries
	/// one by one.
	/// </summary>
	private static List<string> consumedProductsCache;
	private List<string> _consumeList = new List<string>();

	protected override void Init(){
		
    	_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		_storeData =  ((ConfigModel)((BubbleAgeManager)_mainController).GetModel("Config")).storeConfig;
		
		boughtComplete += statusSuccess;
		boughtFail += statusFail;
		
		// Only the first instance loads the cache and subscribes the static OnConsumeSuccess, so
		// the handler is registered once.
		if(consumedProductsCache == null) {
			GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSuccess;
			// A missing key yields an empty JSON array. Content that is not a JSON array leaves
			// cachedEntries null and the cache empty.
			List<object> cachedEntries = TPMiniJSON.Json.Deserialize(PlayerPrefs.GetString(CONSUMED_PRODUCTS_KEY, "[]")) as List<object>;
			consumedProductsCache = new List<string>();
			if(cachedEntries != null) {
				foreach(object entry in cachedEntries) {
					if(entry != null) {
						consumedProductsCache.Add(entry.ToString());
					}
				}
			}
			if(CheckPayments.purchasedItems != null)
			{
				for(int i=0; i<CheckPayments.purchasedItems.Count; i++)
				{
					GooglePurchase purchase = CheckPayments.purchasedItems[i];
					string hash = GetHashFromGooglePurchase(purchase);	
					for(int j=0; j<consumedProductsCache.Count; j++) {
						if(hash.Equals(consumedProductsCache[j])) {
							if(Debug.isDebugBuild) {
								Debug.Log("Consuming olddated product: '" + purchase.productId + "', with signature: '" + purchase.signature + "'.");
							}
							GoogleIAB.consumeProduct(purchase.productId);
							// A cached hash means this purchase was granted before, so it is only
							// consumed, not granted again, and is dropped from the owned list. The
							// i-- with break makes the outer loop revisit the same index: removing
							// A from [A, B] moves B to index 0, and B is checked next.
							CheckPayments.purchasedItems.RemoveAt(i);
							i--;
							break;
						}
					}			
				}
			}
		}

		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnAndroidBillingPurchaseCompleteAvaitingVerification;
		GoogleIABManager.purchaseFailedEvent += buyAndroidFail;		
	}
	protected override void Clean(){
		boughtComplete -= statusSuccess;
		boughtFail -= statusFail;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnAndroidBillingPurchaseCompleteAvaitingVerification;
		GoogleIABManager.purchaseFailedEvent -= buyAndroidFail;
		
		// A pending verification is detached and destroyed, so its answer cannot call into this
		// cleaned component.
		if(verifyRemote != null)
		{
			verifyRemote.onResponseStatus = null;
			verifyRemote.onResponseFail = null;
			GameObject.Destroy(verifyRemote);
			verifyRemote = null;
		}

		_userModel = null;
		_storeData = null;
		_consumeList.Clear();
		_consumeList = null;

		boughtComplete = null;
		boughtFail = null;
    }
	
	public void AddProduct(string productId)
	{
	    // Ids end in a type word and a single-digit offer after the last dot: '...coins2' gives
	    // type 'coins' and offer 2, which indexes the store config. A last character that is not a
	    // digit makes int.Parse throw.
	    if(BubbleConsts.ANDROID_PRODUCTS_IDS.Contains(productId)) {
	        int pos = productId.LastIndexOf('.');
	        string tempProductId = productId.Substring(pos+1);
	        string type = tempProductId.Substring(0, tempProductId.Length - 1);
	        int offer = int.Parse(tempProductId.Substring(tempProductId.Length - 1, 1));

	        if("cash" == type) {
	            addCashProduct(offer, productId);
	        }
	        else if("coins" == type) {
	            addCoinsProduct(offer, productId);
	        }
	        else if("life" == type) {
	            addLivesProduct(offer, productId);
	        } else {
	            boughtFail ( "Product mismatch" );
	            return;
	        }
	    }
	    else {
	        boughtFail("Product mismatch");
	        return;
	    }
	}

	private string GooglePurchaseToReceiptData(GooglePurchase purchase)
	{
        // Purchased, Canceled and Refunded map to 0, 1 and 2; any other state keeps 0.
        int state = 0;
        switch (purchase.purchaseState) {
        case GooglePurchase.GooglePurchaseState.Purchased:
                state = 0;
            break;
        case GooglePurchase.GooglePurchaseState.Canceled:
                state = 1;
            break;
        case GooglePurchase.GooglePurchaseState.Refunded:
                state = 2;
            break;
        }
        
		// cheap way of getting the JSON response we need
		return "{\"orderId\":\"" + purchase.orderId + "\",\"packageName\":\"" + purchase.packageName + "\",\"productId\":\"" + purchase.productId + "\",\"purchaseTime\":" + purchase.purchaseTime + ",\"purchaseState\":" + state + ",\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";

	}

    public void BuyProduct(GoogleSkuInfo productInfo)
	{
		// No store product (billing not ready): the purchase fails at once.
		if(productInfo == null) { boughtFail("No product to buy."); return; }
		if(CheckPayments.purchasedItems != null)
		{
			foreach (GooglePurchase purchase in CheckPayments.purchasedItems)
			{
				// A purchase still owned for this product is verified again with its stored
				// signature instead of being bought twice. The rebuilt receipt carries the
				// productId, purchaseToken and orderId keys that the verify handler reads.
				if(purchase.productId.Equals(productInfo.productId)) {
					OnAndroidBillingPurchaseCompleteAvaitingVerification(GooglePurchaseToReceiptData(purchase), purchase.signature);
					return;
				}
			}
		}

        GoogleIAB.purchaseProduct(productInfo.productId);
	}
	
    private void buyAndroidFail(string description, int response)
    {
		Debug.Log("buyAndroidFail description='" + description + "'");
        boughtFail(description);
    }
	
    private void OnAndroidBillingPurchaseCompleteAvaitingVerification(string receiptData, string signature)
    {
		Debug.Log("OnAndroidBillingPurchaseCompleteAvaitingVerification signature='" + signature + "' receiptData='" + receiptData + "'");
		
		// Only one verification runs at a time. An earlier one loses its callbacks before it is
		// destroyed, so its late answer reaches nothing.
		if(verifyRemote != null)
		{
			verifyRemote.onResponseStatus = null;
			verifyRemote.onResponseFail = null;
			GameObject.Destroy(verifyRemote);
		}
		
		verifyRemote = _mainObject.AddComponent<VerifyProductRemote>();
		
		Dictionary<string, object> receiptDataDict = TPMiniJSON.Json.Deserialize(receiptData) as Dictionary<string, object>;
		string productId = receiptDataDict["productId"] as string;
		string purchaseToken = receiptDataDict["purchaseToken"] as string;
		string orderId = receiptDataDict["orderId"] as string;
		// Missing receipt fields are only logged; verification still goes ahead with null values.
		if(string.IsNullOrEmpty(productId)) { Debug.LogError("Can't get productID from receiptData!"); }
		if(string.IsNullOrEmpty(purchaseToken)) { Debug.LogError("Can't get productToken from receiptData!"); }
		if(string.IsNullOrEmpty(orderId)) { Debug.LogError("Can't get orderId from receiptData!"); }
		
		verifyRemote.produtId     = productId;
		verifyRemote.receiptData  = receiptData;
		verifyRemote.signature    = signature;
		verifyRemote.purchaseToken= purchaseToken;
		verifyRemote.orderId      = orderId;		
		verifyRemote.onResponseStatus += OnAndroidVerifyStatus;
		verifyRemote.onResponseFail += OnAndroidVerifyStatusFail;
		verifyRemote.Execute();
    }
	
	private void OnAndroidVerifyStatus(VerifyProductRemote remote, int status, string productId) 
    {
		Debug.Log ("OnAndroidVerifyStatus status=" + status + " productId='" + productId + "'.");
		
		verifyRemote = null;
		
		// A purchase the server did not verify is not consumed: it stays in the store's inventory and is verified again.
		if(status != 1) {
			Debug.LogError("Purchase verification for productId='" + productId + "' fail with status=" + status + ".");
			boughtFail("Verification fail.");
			return;
		}
		
		if(CheckPayments.purchasedItems != null)
		{
			int i = 0;
			// Removes only the first matching purchase. The break right after RemoveAt stops the
			// foreach before its enumerator moves on over the changed list.
			foreach (GooglePurchase purchase in CheckPayments.purchasedItems)
			{
				if(purchase.productId.Equals(productId)) {
					CheckPayments.purchasedItems.RemoveAt(i);
					break;
				}
				i++;
			}
		}
		
		// The hash is saved before consumeProduct. If the consume never reports success, the next
		// first Init finds the purchase in the cache and consumes it without granting it again.
		// Example: productId 'p', orderId 'o' and token 't' give 'p_o_t'.
		consumedProductsCache.Add(GenerateHash(remote.produtId, remote.orderId, remote.purchaseToken));
		SaveConsumedProductsCache();
		
        GoogleIAB.consumeProduct(productId);
		AddProduct(productId);
	}

	private void OnAndroidVerifyStatusFail(VerifyProductRemote remote)
	{
		verifyRemote = null;
		boughtFail("Internet connection problem.");
	}
	
	private static void OnConsumeSuccess(GooglePurchase purchase) {
		
		string hash = GetHashFromGooglePurchase(purchase);		
		// Removes at most one entry and stops, so the cached count is never used past the removal.
		for(int i=0, cachedProductsCount=consumedProductsCache.Count; i<cachedProductsCount; i++) {
			if(hash.Equals(consumedProductsCache[i])) {
				consumedProductsCache.RemoveAt(i);
				SaveConsumedProductsCache();
				break;
			}
		}
	}
	
	private static void SaveConsumedProductsCache() {
		if(consumedProductsCache != null) {
			string cacheString = TPMiniJSON.Json.Serialize(consumedProductsCache);
			PlayerPrefs.SetString(CONSUMED_PRODUCTS_KEY, cacheString);
		} else {
			// With no cache the key is deleted; Save writes PlayerPrefs to disk.
			PlayerPrefs.DeleteKey(CONSUMED_PRODUCTS_KEY);
		}
		PlayerPrefs.Save();
	}
	
	private static string GetHashFromGooglePurchase(GooglePurchase purchase) {
		return GenerateHash(purchase.productId, purchase.orderId, purchase.purchaseToken);
	}
	
	private static string GenerateHash(string productId, string orderId, string purchaseToken) {
		 return productId + "_" + orderId + "_" + purchaseToken;
	}

    private void verifyStatus(VerifyProductRemote remote, int status, string productId)
    {
        verifyRemote = null;
        if (status == 1) {
            AddProduct(productId);
        }
        else {
            boughtFail("Verification of product fails");
        }
    }
    private void verifyFail(VerifyProductRemote remote)
    {
        verifyRemote = null;
        boughtFail("Problem with server connection.");
    }
	
	private void addCashProduct(int offer, string productId)
	{
		// An offer outside the Cash list grants nothing but still reports boughtComplete. The
		// entry's value text is parsed as the amount, so '500' adds 500 cash.
		if(-1 < offer && offer < _storeData.Cash.Count)
		{
			int toCash = int.Parse( _storeData.Cash[offer].value );
			_userModel.Cash += toCash;
			Singleton<EventManager>.Instance.DispatchEvent(new CashEvent(toCash));
		}
		
		boughtComplete(productId);
	}
	
	private void addCoinsProduct(int offer, string productId)
	{
		// Uses the same range rule as cash, on the Coins list.
		if(-1 < offer && offer < _storeData.Coins.Count)
		{
			int toCoins = int.Parse( _storeData.Coins[offer].value );
			_userModel.Coins += toCoins;
			Singleton<EventManager>.Instance.DispatchEvent(new CoinsEvent(toCoins));
		}
		
		boughtComplete(productId);
	}
	
	private void addLivesProduct(int offer, string productId)
	{
		// Lives come from the server through GetLivesRemote, and offer is not used. Completion
		// waits for that remote's complete event.
		GetLivesRemote remote = _mainObject.AddComponent<GetLivesRemote>();
		remote.complete += delegate(ITask task) {
			Singleton<EventManager>.Instance.DispatchEvent(new LifeEvent());
			// boughtComplete can be null by this point if Clean has already run.
			if(boughtComplete != null)
			{
				boughtComplete(productId);
			}
		};
		remote.Execute();
	}

	private void statusSuccess(string productId)
	{
		Debug.Log ( "PAYMENTS - Manage complete: " + productId);
		
		// The component is destroyed once _consumeList holds no more product ids.
		if(_consumeList.Contains(productId))
			_consumeList.Remove(productId);

		if(_consumeList.Count == 0)
			Destroy(this);
	}
	
	private void statusFail(string description)
	{
		Debug.Log ( "PAYMENTS - Manage fail: " + description);
		Destroy(this);
	}
}
