/*
 * Popup with two tabs: one shows the send-gift buttons, the other a list of received gifts shown
 * three rows at a time. Init wires the close, tab and arrow buttons, takes the received list from
 * the game model and opens on the send tab. The list tab binds the GiftMessageSlot rows to a
 * window of giftsList that starts at firstItemIndex. The arrows, the swipe collider and the rows'
 * refresh and remove callbacks move or shrink that window and rebind every row through
 * initMessageContent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class GiftPopup : BaseBehaviour
{
	private PopupManager _popupManager;
	
	private const bool TEST_GIFT_FLAG_USE_MOCKUP_DATA = false;
	/// <summary>
	/// Number of rows in the list; messageSlots must hold at least this many.
	/// </summary>
	private static int MAX_MESSAGE_VISIBLE = 3;
	public GameObject _currentButton;
	public GameObject arrowUp;
	public GameObject arrowDown;
	public Button[] sendGiftButton;
	
	public GameObject[] messageSlots;
	public List<GiftRecived> mockupGifts; //mockup
	GameModel _gameModel;
	EventManager _eventManager;
	
	private Button _giftButton;
	private Button _recivedButton;
	
	/// <summary>
	/// Count of giftsList, kept in step by Init and removeMessageSlot; the arrow and binding code
	/// read it instead of the list.
	/// </summary>
	public int giftLength;
	public List<GiftRecived> giftsList;
	/// <summary>
	/// Index in giftsList shown by the top row; when there are more gifts than rows it stays
	/// between 0 and giftLength minus MAX_MESSAGE_VISIBLE.
	/// </summary>
	public int firstItemIndex = 0;
	
	
	/// <summary>
	/// Collider used for swiping the list; setVisibleMessagePanel hides it and setArrowsVisible
	/// shows it again.
	/// </summary>
	public GameObject SwileBollider;
	
	#region Init & Clean
	protected override void Init()
    {
    	_popupManager = _mainObject.GetComponent<PopupManager>();
		_eventManager = _mainObject.GetComponent<EventManager>();
        _gameModel = _mainController.GetModel("Game") as GameModel;
        Button closeButton = base.gameObject.transform.FindChild("closeBtn").gameObject.GetComponent<Button>();
        closeButton.onTapEnd += new Action<GameObject>(close);
        _giftButton = base.gameObject.transform.FindChild("giftBtn").gameObject.GetComponent<Button>();
        _giftButton.onTapEnd += new Action<GameObject>(showGift);
        _recivedButton = base.gameObject.transform.FindChild("receivedBtn").gameObject.GetComponent<Button>();
        _recivedButton.onTapEnd += new Action<GameObject>(showMessage);
			
        // giftLength is 0 when the model has no list, which leaves every row hidden.
        giftsList = _gameModel.GiftsRecived;
        giftLength = (giftsList != null) ? giftsList.Count : 0;
        arrowUp.GetComponent<Button>().onTapEnd += new Action<GameObject>(onArrowUpTouch);
        arrowDown.GetComponent<Button>().onTapEnd += new Action<GameObject>(onArrowDownTouch);
		
		//Start popup
		setVisibleGiftPanel(true);
		// Opens on the send tab; the list is bound only when the received tab is chosen.
		setVisibleMessagePanel(false);
	}
	#endregion
	
	#region Init & Clean
	protected override void Clean()
    {
		_eventManager = null;
		_popupManager = null;
		_currentButton = null;
		_giftButton = null;
		_recivedButton  = null;
		
		_gameModel = null;
		_mainController = null;
        giftsList = null;
        arrowUp = null;
        arrowDown = null;
	}

	#endregion
	#region onTouch
	#region methodsShowButtons
    private void addMockupText()
    {
        mockupGifts = new List<GiftRecived>();
        GiftRecived gift1 = new GiftRecived();
        gift1.reciverName = "Anna Tester";
        gift1.reciverId = "100000000000001";

        gift1.senderName = "Tom Sample";
        gift1.senderId = "100000000000002";

        gift1.label = "life";

        gift1.resendGift = false;
        gift1.quantity = 1;
        mockupGifts.Add(gift1);

        GiftRecived gift2 = new GiftRecived();
        gift2.reciverName = "Anna Tester";
        gift2.reciverId = "100000000000001";

        gift2.senderName = "Tom Sample";
        gift2.senderId = "100000000000002";

        gift2.label = "life";

        gift2.quantity = 1;
        gift2.resendGift = false;
        mockupGifts.Add(gift2);

        GiftRecived gift3 = new GiftRecived();
        gift3.reciverName = "Anna Tester";
        gift3.reciverId = "100000000000001";

        gift3.senderName = "Tom Sample";
        gift3.senderId = "100000000000002";

        gift3.label = "paint";

        gift3.quantity = 1;
        gift3.resendGift = false;
        mockupGifts.Add(gift3);

        GiftRecived gift4 = new GiftRecived();
        gift4.reciverName = "Anna Tester";
        gift4.reciverId = "100000000000001";

        gift4.senderName = "Tom Sample";
        gift4.senderId = "100000000000002";

        gift4.label = "shock";

        gift4.quantity = 1;
        gift4.resendGift = false;
 
        mockupGifts.Add(gift4);

        GiftRecived gift5 = new GiftRecived();
        gift5.reciverName = "Anna Tester";
        gift5.reciverId = "100000000000001";

        gift5.senderName = "Tom Sample";
        gift5.senderId = "100000000000002";

        gift5.label = "shock";

        gift5.quantity = 1;
        gift5.resendGift = false;
        mockupGifts.Add(gift5);

        GiftRecived gift6 = new GiftRecived();
        gift6.reciverName = "Anna Tester";
        gift6.reciverId = "100000000000001";

        gift6.senderName = "Tom Sample";
        gift6.senderId = "100000000000002";

        gift6.label = "shock";

        gift6.quantity = 1;
        gift6.resendGift = false;
        mockupGifts.Add(gift6);
        giftLength = mockupGifts.Count;
    }
	
	#region show
    private void showGift(GameObject button)
    {				
		setVisibleGiftPanel(true);
		setVisibleMessagePanel(false);
	}
    /// <summary>
    /// The panel call activates all rows and both arrows first, then initMessageContent hides the
    /// unused rows and the arrows that can't scroll; reversing the order would undo that.
    /// </summary>
    private void showMessage(GameObject button)
    {
		setVisibleGiftPanel(false);
		setVisibleMessagePanel(true);
		initMessageContent(1);
    }
	#endregion
	
    private bool setCurrentButton(GameObject touchButton)
    {
        if (_currentButton == touchButton)
        {
            return false;
        }
        else
        {
            if (_currentButton)
            {
                _currentButton.GetComponent<ButtonSprite>().IgnotTouch = false;
            }
			
            touchButton.GetComponent<ButtonSprite>().IgnotTouch = true;
            _currentButton = touchButton;
            return true;
        }
    }
	
	#region on arrow touch
    public void onArrowUpTouch(GameObject arrowUp) {
        // Scrolls one row up until the top gift is shown.
        if (firstItemIndex > 0) {
            firstItemIndex--;            
            initMessageContent(1);
        }
    }
    public void onArrowDownTouch(GameObject arrowDown) {
        // Moves only while a gift is left below the window: with 5 gifts it goes from 1 to 2, and
        // then 2 + 3 < 5 is false.
        if (firstItemIndex + MAX_MESSAGE_VISIBLE < giftLength) {
            firstItemIndex++;            
            initMessageContent(1);
        }
    }
	#endregion
	
	#region set Arrow visibility
	
    /// <summary>
    /// The down arrow hides at the bottom of the list or when there are fewer gifts than rows. With
    /// 2 gifts, 0 is not equal to -1, but 2 &lt; 3 hides it.
    /// </summary>
    private void setArrowsVisible() {
        SwileBollider.SetActive(true);
        if (firstItemIndex == 0) {			
            arrowUp.SetActive(false);
        }
        else {			
            arrowUp.SetActive(true);
        }
        if (firstItemIndex == giftLength-MAX_MESSAGE_VISIBLE || giftLength < MAX_MESSAGE_VISIBLE) {
            arrowDown.SetActive(false);
        }
        else {
            arrowDown.SetActive(true);
        }
    }
	#endregion
	
	#region init Message content
	
	/// <summary>
	/// Init gift slot
	/// </summary>
	/// <param name="index">Index - feature no used</param>
    private void initMessageContent(int index = 1) {
        // Each row is cleaned first, which nulls its callbacks, so the additions below leave
        // exactly one handler of each kind per row.
        setArrowsVisible();
        // With fewer gifts than rows only giftLength rows are bound; with none, every row is
        // hidden.
        int loopMax = Mathf.Min(MAX_MESSAGE_VISIBLE, giftLength);
        int j = 0;
        for (int i = 0; i < loopMax; i++) {
            GameObject slot = messageSlots[i];
            GiftMessageSlot messageSlot = slot.GetComponent<GiftMessageSlot>();
            messageSlot.cleanSlot();
			
			messageSlot.OnRefreshSlot += new Action<int>(refreshMessageSlot);
			messageSlot.OnRemoveSlot += new Action<int>(removeMessageSlot);
			
            // The bind reads giftsList at i + firstItemIndex, so firstItemIndex + loopMax must not
            // exceed giftLength.
            messageSlot.CurrentGiftRecived = giftsList[i + firstItemIndex];
			messageSlot.index = i + firstItemIndex;
            j++;
        }

        // Rows past the list are deactivated here but not reactivated; setVisibleMessagePanel does
        // that when the tab is opened again.
        if (j < MAX_MESSAGE_VISIBLE) {
            for (int i = j; i < MAX_MESSAGE_VISIBLE; i++) {
                messageSlots[i].gameObject.SetActive(false);
            }
            
        }
    }
	#endregion
	
	#region refresh message slot
    /// <summary>
    /// The index is not used; the whole window is rebound, which picks up the accepted row's new
    /// state.
    /// </summary>
    private void refreshMessageSlot(int index){
			
        initMessageContent(index); 
	}
	#endregion
	
	#region remove request list
    /// <summary>
    /// Moving the window up by one when it isn't at the top keeps it inside the shorter list. For
    /// example, with 4 gifts and a window of 1..3, removing 3 gives a window of 0..2 over 3 gifts.
    /// </summary>
    private void removeMessageSlot(int index) {
			
       UnityEngine.Debug.Log("Remove message slot  - "+index);
			
			if(firstItemIndex > 0)
				firstItemIndex--;
			
       giftsList.RemoveAt(index);
			
       giftLength = giftsList.Count;
		
		   // GiftEvent carries the new count to its listeners.
		   _eventManager.DispatchEvent(new GiftEvent(giftLength));
		
       initMessageContent(1); 
    }
	#endregion
	
	#region refresh panel
    /// <summary>
    /// Showing the list sets the send tab's button to its unpress look, and hiding it does the
    /// reverse; the swipe collider is always disabled here.
    /// </summary>
    private void setVisibleMessagePanel(bool visible) {
        _giftButton.transform.FindChild("unpress").gameObject.SetActive(visible);
        _giftButton.transform.FindChild("press").gameObject.SetActive(!visible);
        SwileBollider.SetActive(false);

        for (int i = 0; i < MAX_MESSAGE_VISIBLE; i++) {
            messageSlots[i].gameObject.SetActive(visible);
        }
        arrowUp.gameObject.SetActive(visible);
        arrowDown.gameObject.SetActive(visible);
    }
    /// <summary>
    /// Loops over three send buttons, so sendGiftButton must have at least three entries; the three
    /// gift objects are looked up by name in the hierarchy.
    /// </summary>
    private void setVisibleGiftPanel(bool visible) {
        _recivedButton.transform.FindChild("unpress").gameObject.SetActive(visible);
        _recivedButton.transform.FindChild("press").gameObject.SetActive(!visible);
        for (int i = 0; i < 3; i++) {
            sendGiftButton[i].gameObject.SetActive(visible);
        }
        gameObject.FindGameObjectByNameInHierarchy("liveGift").SetActive(visible);
        gameObject.FindGameObjectByNameInHierarchy("paintBubbleGift").SetActive(visible);
        gameObject.FindGameObjectByNameInHierarchy("shockBubbleGift").SetActive(visible);
    }
	#endregion
	#endregion
	///Close popup
    private void close(GameObject button)
    {
        _popupManager.HideLastPopup();
    }
	#endregion
}
