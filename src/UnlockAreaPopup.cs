/*
 * Popup for unlocking a map area that requires a social value. The missing value is split into
 * slots worth FriendValue each, and every unfilled slot shows an invite and a buy button. Start
 * loads the models and the area config (currentArea is 1-based; the config index is
 * currentArea-1), wires the exit and buy-all buttons, and calls CheckActualStatus to mark slots
 * and compute the price. Purchases go through BuyAreaRemote (all slots) or PurchaseValueRemote
 * (one slot); both show a loader kept up for a minimum time and charge cash locally on success.
 * The caller must set currentArea and _mapSetup before Start.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using BubbleLand;

public class UnlockAreaPopup : ABasePopup {
	
	public GameObject UnlockAreaPopupPrefab;
	public GameObject loaderPrefab;
	public TextMesh description;
	public TextMesh _title;
	public TextMesh _titleShadow;
	public TextMesh _priceText;
	public GameObject exitBtn;
	public GameObject buyAllBtn;
	public GameObject[] _invite_Slots;
	
	public Shader disabledButtonShader;
	
	#region HIDEINSPECTOR
	[HideInInspector]
	public GameModel _gameModel;
	[HideInInspector]
	public MapSetup _mapSetup;
	
	[HideInInspector]
	public int level;
	[HideInInspector]
	public int currentArea;
	
	[HideInInspector]
	public List<string> FriendsID_List = new List<string>();
	
	#endregion
	
	private UserModel _userModel;
	private ConfigModel _configModel;
	
	private AreaData _actualArea;
	
	private BuyAreaRemote _areaRemote;
	private PurchaseValueRemote _purchaseRemote;
	
	private bool isFacebook = true;
	
	private int unlockPrice;
	private int singleSlotPrice;
	
	private GameObject loader = null;
	private DateTime loaderShowTime;
	
	void Start()
	{
		_areaRemote = this.GetComponent<BuyAreaRemote>();
		_purchaseRemote = this.GetComponent<PurchaseValueRemote>();
		
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		_configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
		
		_actualArea = _configModel.GetArea(currentArea-1);
		
		level = this._userModel.CurrentLevel;
		
		exitBtn.GetComponent<Button>().onTapEnd += OnCloseButtonClick;	
		buyAllBtn.GetComponent<Button>().onTapEnd += OnBuyAllAndUnlock;	
		
		description.text = _gameModel.GetText("info_obstacle_" + (currentArea-1).ToString());
		
		_title.text = _gameModel.GetText("label_unlockArea");
		_titleShadow.text = _gameModel.GetText("label_unlockArea");
		
		_purchaseRemote.onComplete += OnPurchaseComplete;
		_purchaseRemote.onFail += OnPurchaseFail;
		
		// The cash price of one slot is FriendValue divided by CashValue using integer division,
		// so 100 / 30 gives 3. A CashValue of 0 throws DivideByZeroException.
		singleSlotPrice = _configModel.appConfig.FriendValue / _configModel.appConfig.CashValue;
		
		CheckIfFacebook();
		CheckActualStatus();
	}
	
	protected override void Clean()
	{
		base.Clean();
		
		if (_purchaseRemote != null)
		{
			_purchaseRemote.onComplete -= OnPurchaseComplete;
			_purchaseRemote.onFail -= OnPurchaseFail;		
		}
		
		if (loader) {
			Destroy(loader);
			loader = null;		
		}		
	}
	
	public bool IsFacebookConnection()
	{
		return isFacebook;
	}
	
	public void CheckIfFacebook() {
		
		isFacebook = GameHelpers.IsFacebookSessionValid();
		
		// Without a valid Facebook session, every invite button gets disabledButtonShader. With a
		// session, the ids of RandomFriends are collected instead.
		if (isFacebook) {
			CreateFriendsList();			
		} else {			
			foreach (GameObject slot in _invite_Slots)
			{
				GameObject btn = slot.FindGameObjectByNameInHierarchy("button invite");
				GarraVel.GameUtils.SetShaderForGameObject(btn, disabledButtonShader);
			}
		}
		
	}
	
	public void CheckActualStatus()
	{
		int toUnlock = _actualArea.value;
		int currentValue = _userModel.SocialValue;
		
		// If the user already has enough value, the popup closes and the area unlocks without
		// showing any slots.
		if ((toUnlock - currentValue) <= 0)
		{
			Close();
			_mapSetup.Unlock(currentArea);
			return;
		}
		
		// The missing value is rounded up to whole slots. For example, needing 250 with 100 held
		// and FriendValue 100 gives 150 / 100 = 1.5, rounded up to 2 slots.
		int slotsToUnlock = Mathf.CeilToInt((float)(toUnlock - currentValue) / _configModel.appConfig.FriendValue);
		
		if (slotsToUnlock < 0)
		{
			slotsToUnlock = 0;
		}
		
		if (Debug.isDebugBuild) Debug.Log("to unlock: " + toUnlock + " currentValue: " + currentValue + " slots to unlock: " + slotsToUnlock);
		
		// The last slotsToUnlock slots are the unfilled ones, and earlier slots show the enabled
		// mark. With 5 slots and 2 to unlock, last_index is 3: slots 0 to 2 are marked and slots 3
		// and 4 show invite and buy. If slotsToUnlock exceeds the slot count, last_index is
		// negative and every slot shows as unfilled.
		int last_index = _invite_Slots.Length - slotsToUnlock;
		
		for (int i = 0, cnt = _invite_Slots.Length; i < cnt; i++)
		{
			var _current_slot = _invite_Slots[i];
			bool enaled = i < last_index;
			
			_current_slot.FindGameObjectByNameInHierarchy("enabled mark").SetActive(enaled);
			_current_slot.FindGameObjectByNameInHierarchy("button invite").SetActive(!enaled);
			_current_slot.FindGameObjectByNameInHierarchy("button buy").SetActive(!enaled);
			
			_current_slot.VisitGameObjectByNameInHierarchy("buy_button_text", (go) => {
				TextMesh text = go.GetComponent<TextMesh>();
				text.text = singleSlotPrice.ToString();
			});
			
			_current_slot.VisitGameObjectByNameInHierarchy("_inviteText", (go) => {
				TextMesh text = go.GetComponent<TextMesh>();
				text.text = _gameModel.GetText("invite_friend");
			});
		}
		
		// For example, 2 slots at price 3 cost 6.
		unlockPrice = slotsToUnlock * singleSlotPrice;
		_priceText.text = unlockPrice.ToString();
	}
	
	private void CreateFriendsList() {		
		foreach (RandomFriend friend in _gameModel.RandomFriends)
		{
			FriendsID_List.Add(friend.id);
		}
	}
	
	private void OnBuyAllAndUnlock(GameObject button)
	{
		// The collider is disabled first so repeated taps do not start a second request.
		button.collider.enabled= false;
		// The status is recomputed just before buying so that unlockPrice reflects the current
		// SocialValue.
		CheckActualStatus();
		if (_userModel.Cash < unlockPrice)
		{			
			Close();			
			GameObject buyCash = popupManager.CreatePopup("BuyCash_popup");
			popupManager.ShowPopup(buyCash);
		}
		else
		{
			DisplayBusyView();
			
			if (_areaRemote == null)
			{
				_areaRemote = gameObject.AddComponent<BuyAreaRemote>();
			}
			
			_areaRemote.areaId = currentArea;
			// Handlers are attached for each request, and both completion paths detach them, so a
			// later request does not subscribe twice.
			_areaRemote.onComplete += OnUnlockAreaComplete;
			_areaRemote.onFail += OnUnlockAreaFail;
			_areaRemote.Execute();
		}
	}
	
	private void OnUnlockAreaComplete(bool success)
	{
		if (success)
		{
			_areaRemote.onComplete -= OnUnlockAreaComplete;
			_areaRemote.onFail -= OnUnlockAreaFail;
			HideBusyView();
			// Cash is deducted locally only after the remote reports success, and the area is then
			// unlocked on the map.
			_userModel.Cash -= unlockPrice;
			_mapSetup.Unlock(currentArea);
			Close();
		}
		else
		{
			OnUnlockAreaFail();
		}
	}
	
	private void OnUnlockAreaFail() {
		_areaRemote.onComplete -= OnUnlockAreaComplete;
		_areaRemote.onFail -= OnUnlockAreaFail;		
		HideBusyView();
	}
	
	public void BuySingleSlot()
	{
		if (_userModel.Cash < singleSlotPrice)
		{			
			Close();			
			GameObject buyCash = popupManager.CreatePopup("BuyCash_popup");
			popupManager.ShowPopup(buyCash);
		}
		else
		{
			DisplayBusyView();
			_purchaseRemote.Execute();
		}
	}
	
	void OnCloseButtonClick(GameObject button)
	{	
		// Any button other than exitBtn also restarts the game by adding ReInitGame to the main
		// object.
		if (button == exitBtn)
		{
			Close();	
		}
		else
		{
			Close();
			_mainObject.AddComponent<ReInitGame>().Launch();
		}
	}
	
	private void OnPurchaseComplete(bool status) {		
		if (status) {
			HideBusyView();
			// Buying one slot adds one FriendValue to SocialValue and charges the slot price. The
			// popup is then rebuilt so that CheckActualStatus runs against the new value and
			// unlocks the area if it now suffices.
			_userModel.SocialValue += _configModel.appConfig.FriendValue;
			_userModel.Cash -= singleSlotPrice;
			Close();
			CreateNewInstanceAndShow();
		} else {			
			OnPurchaseFail();
		}
	}
	
	private void OnPurchaseFail() {
		HideBusyView();		
	}
	
	public void CreateConnectToFacebookPopup()
	{
		Close();			
		GameObject facebookConnect = popupManager.CreatePopup("Facebook_Connection_popup");
		PopupData lightboxData = facebookConnect.AddComponent<PopupData>();
		lightboxData.data = false;
		popupManager.ShowPopup(facebookConnect);
		
	}
	
	private void DisplayBusyView() {
		if (loader == null) {
			loader = Instantiate(loaderPrefab) as GameObject;
			loader.transform.parent = gameObject.transform;
		}
		
		// Cancels any pending delayed hide, so a loader shown again is not hidden by an earlier
		// request's timer. The string form matches the string-based StartCoroutine call.
		StopCoroutine("HideBusyViewAfterDelay");
		
		loader.SetActive(true);
		
		loaderShowTime = DateTime.UtcNow;
	}
	
	private void HideBusyView() {
		
		// The loader hides immediately only once BACKEND_DELAY_POPUP_MIN_SHOW_TIME has passed.
		// Otherwise it waits for the remainder: with a minimum of M seconds and 0.3 s elapsed, it
		// waits M - 0.3.
		float showSeconds = (float)(DateTime.UtcNow - loaderShowTime).TotalSeconds;
		
		if (showSeconds >= BubbleConsts.BACKEND_DELAY_POPUP_MIN_SHOW_TIME) {			
			loader.SetActive(false);			
		} else {			
			StartCoroutine("HideBusyViewAfterDelay", BubbleConsts.BACKEND_DELAY_POPUP_MIN_SHOW_TIME - showSeconds);			
		}
	}
	
	private IEnumerator HideBusyViewAfterDelay(float delay) {
		
		yield return new WaitForSeconds(delay);
		
		loader.SetActive(false);		
	}
	
	private void CreateNewInstanceAndShow() {
		GameObject popup = popupManager.CreatePopup("UnlockArea_popup");
		UnlockAreaPopup popupCode = popup.GetComponent<UnlockAreaPopup>();
		// The new instance receives the same area and map setup, and its own Start reloads
		// everything else.
		popupCode.currentArea = currentArea;
		popupCode._mapSetup = _mapSetup;
		popupManager.ShowPopup(popup);
	}
}
