/*
 * Shows one received gift in a popup row and lets the player accept it or send one back. Assigning
 * CurrentGiftRecived drives the setup. It copies the record, and the GiftName, SenderName and
 * SenderUid setters then set the icon, build the texts, derive the remaining cooldown from the
 * stored gift timestamp and start the avatar download. Update polls every frame, graying the
 * button and dropping its tap handler while the cooldown runs or a life gift can't be used, and
 * restoring both afterwards. A tap accepts or resends and reports to the owner through
 * OnRefreshSlot or OnRemoveSlot with index.
 */
using System;
using UnityEngine;
using System.Collections;
using GarraVel;
using System.Collections.Generic;


public class GiftMessageSlot : BaseBehaviour
{
    //Variables
    //Viewers
    public GameObject photoFrame;
    public GameObject giftFrame;
    public GameObject greenButton; // accept gift button

    /// <summary>
    /// Record bound to this slot; set it through CurrentGiftRecived, because writing the field
    /// directly skips the setup in initMessageSlot.
    /// </summary>
    public GiftRecived _currentGiftRecived;

    public TextMesh btnText;
    public string senderText;
    public string giftName;
    public string senderUid;
    public string senderName;
    public string reciverId;
    public string requestId;
    public int giftQuantity;
    /// <summary>
    /// Position of the bound record in the owner's gift list, not among the visible rows; it is the
    /// value passed to OnRefreshSlot and OnRemoveSlot.
    /// </summary>
    public int index;
    /// <summary>
    /// Seconds of cooldown left; Update counts it down by Time.deltaTime and keeps the button
    /// locked while it is above zero.
    /// </summary>
    private double timeToUnlock = 0;
	
	/// <summary>
	/// Cooldown length in seconds for the current gift type, read from the app config in
	/// giftDelayTime; a gift name it doesn't match leaves the previous value in place.
	/// </summary>
	public float giftCoolDown;
    public TextMesh messageText;
    public TextMesh messageHead;
    public TextMesh timeText;
    public Mesh singleTextureMesh;
	
	public double currentGiftTimestamp;
    public GiftData currentGift;

    //Shaders
    public Shader grayShader;
    public Shader normalShader;        



    //Math
    private double timestampDiv;
    private string[] userName;
    /// <summary>
    /// Values passed with the accept text, gift name first and then the sender's first name; kept
    /// so unlockGift can rebuild the same message.
    /// </summary>
    private string[] messageTextValue;

	///Cinfig models
    private GameModel _gameModel;
    private AppConfigData _appConfigData;
    private ConfigModel _configModel;

    //textures path      
    public string assetRoot = "Graphics";
    public string assetPaht = "Popups";
    public string lifeTexturePath = "popup_gift_icon_live";
    public string paintTexturePath = "popup_gift_icon_paintBubble";
    public string shockTexturePath = "popup_gift_icon_shockBubble";
    public Dictionary<string, string> giftPathDictionary;

    //bool
    private bool giftAvailable = true;
    /// <summary>
    /// When true the slot is in resend mode: Update does nothing, so the button never locks, and a
    /// tap sends the gift back to the sender instead of accepting it.
    /// </summary>
    public bool sendMode;
    /// <summary>
    /// Cached in Init; onAcceptButtonTouch is added to and removed from its onTapEnd to enable and
    /// disable taps on the button.
    /// </summary>
    Button greenButtonButton;
	
	//Events
	[HideInInspector]
	public Action<int> OnRefreshSlot = null;
	[HideInInspector]
	public Action<int> OnRemoveSlot = null;
    
	
	
	#region Init & Clean
	/// <summary>
	/// Caches normalShader from the idle child so a later lock can be undone, hides the timer and
	/// subscribes the tap handler; the Game and Config models must already be registered with
	/// _mainController.
	/// </summary>
	protected override void Init ()
	{
		createPowerUpPathDictionary();
        _gameModel = _mainController.GetModel("Game") as GameModel;
        _configModel = _mainController.GetModel("Config") as ConfigModel;
        _appConfigData = _configModel.appConfig;
		
        normalShader = greenButton.transform.FindChild("idle").renderer.material.shader;
        timeText.renderer.enabled = false;
        btnText.text = _gameModel.GetText(GameTextConsts.FACEBOOK_BUTTON_ACCEPT_GIFT);
        greenButtonButton = greenButton.GetComponent<Button>();
        greenButtonButton.onTapEnd += new Action<GameObject>(onAcceptButtonTouch);
		
	}
	#endregion
	
    private void Update()
    {
        if (sendMode) 
        {
            return;
        }
        // Countdown branch: the time text is refreshed every frame, while lockGift runs only once
        // because it sets giftAvailable to false.
        if (timeToUnlock > 0)
        {            
            timeText.text = "Time: " + ConversionUtils.parseTime(timeToUnlock, true, false);
            messageText.text = _gameModel.GetText("text_cooldown");
            timeText.renderer.enabled = true;            
            timeToUnlock -= Time.deltaTime;
            if (giftAvailable)
            {
                lockGift(true);
            }
            
        }
        else if (giftName == "life" && _gameModel.maxLives == _gameModel.lives)
        {
            // A life gift while lives are full is locked without the timer; this branch doesn't
            // check giftAvailable, so lockGift runs on each such frame.
            lockGift(false);
            if (messageText != null)
            {
                messageText.text = _gameModel.GetText("text_maxLives");
            }
        }
        else if (!giftAvailable)
        {
            // Neither lock condition holds any more, for example the countdown passed zero or a
            // life was used, so the button is restored once.
            unlockGift();
        }
    }

	#region Setters & Getters
	
    /// <summary>
    /// Removing before adding leaves a single tap subscription when the slot is rebound. The
    /// setters must run in this order because SenderName builds the texts and the cooldown from
    /// giftName.
    /// </summary>
    private void initMessageSlot()
    {
        greenButtonButton.onTapEnd -= new Action<GameObject>(onAcceptButtonTouch);
        greenButtonButton.onTapEnd += new Action<GameObject>(onAcceptButtonTouch);
        sendMode = _currentGiftRecived.resendGift;
        GiftName = _currentGiftRecived.label;
        SenderName = _currentGiftRecived.senderName;
        SenderUid = _currentGiftRecived.senderId;
        reciverId = _currentGiftRecived.reciverId;
        requestId = _currentGiftRecived.requestId;
        giftQuantity = _currentGiftRecived.quantity;
		UpdateButtonText();
    }
	/// <summary>
	/// The label follows sendMode, so call this after each change of sendMode.
	/// </summary>
	private void UpdateButtonText()
	{
		if (sendMode) 
        {
            btnText.text = _gameModel.GetText(GameTextConsts.FACEBOOK_BUTTON_RESEND_GIFT);
        }
        else
        {
            btnText.text = _gameModel.GetText(GameTextConsts.FACEBOOK_BUTTON_ACCEPT_GIFT);
        }
	}
	#endregion
	
	#region Times actions
	/// <summary>
	/// Reverses lockGift; the handler is removed before it is added so it is never attached twice.
	/// </summary>
	private void unlockGift()
    {
        Transform buttonIdle = greenButton.transform.FindChild("idle");
        Transform buttonEnd = greenButton.transform.FindChild("end");
        buttonIdle.renderer.material.shader = normalShader;
        buttonEnd.renderer.material.shader = normalShader;
        greenButtonButton.onTapEnd -= new Action<GameObject>(onAcceptButtonTouch);
        greenButtonButton.onTapEnd += new Action<GameObject>(onAcceptButtonTouch);
        if (messageText != null)
        {
            messageText.text = ConversionUtils.addValueToString(_gameModel.GetText(GameTextConsts.FACEBOOK_ACCEPT_GIFT), messageTextValue);
        }
        
        giftAvailable = true;        
        timeText.renderer.enabled = false;       
    }
	
	
	/// <summary>
	/// Grays both button states and detaches the tap handler so a tap does nothing; showTime
	/// decides whether the countdown text stays visible.
	/// </summary>
	private void lockGift(bool showTime)
    {
        Transform buttonIdle = greenButton.transform.FindChild("idle");
        Transform buttonEnd = greenButton.transform.FindChild("end");
        Button greenButtonButton = greenButton.GetComponent<Button>();
        buttonIdle.renderer.material.shader = grayShader;
        buttonEnd.renderer.material.shader = grayShader;
        greenButtonButton.onTapEnd -= new Action<GameObject>(onAcceptButtonTouch);
        timeText.renderer.enabled = showTime;
        giftAvailable = false;
    }
	#endregion
    /// <summary>
    /// Accept path: add the item (lives are added after the request is deleted), start the cooldown
    /// of that gift type, tell the server, delete the social request, then turn the slot into a resend
    /// button. Resend path: send the same gift back to the sender and drop the row.
    /// </summary>
    private void onAcceptButtonTouch(GameObject button)
    {
        if (!sendMode)
        {
            bool giftAs_life = giftName.Equals("life");
            AcceptGiftRemote remote = greenButton.GetComponent<AcceptGiftRemote>();
            if (!giftAs_life)
            {
				   _gameModel.getItem(giftName).quantity++;
            }

            // The gift's timestamp becomes the server time of this accept (giftTime is the server
            // time at Time.time 0), from which giftDelayTime rebuilds the time left.
            currentGift.timestamp = _gameModel.giftTime + Time.time;
            remote.giftName = giftName;
            remote.Execute();
			
            // The delete request is a temporary component: it is sent and then passed to Destroy,
            // which Unity carries out at the end of the frame.
            FacebookDeleteRequest request = gameObject.AddComponent<FacebookDeleteRequest>();
            request.reciverId = reciverId;
            request.requestId = requestId;				
            request.Send();
			
			Destroy(request);
            // The record is updated as well, because the refresh below rebinds every visible slot
            // from its record.
            sendMode = true;
            CurrentGiftRecived.setSendMode(true);
            if (giftAs_life)
            {					
                    _gameModel.lives++;
                    Singleton<EventManager>.Instance.DispatchEvent(new LifeEvent());
                }
			
            UpdateButtonText();
			// Reaches GiftPopup.refreshMessageSlot, which rebinds every visible row, this one
			// included.
			OnRefreshSlot.Invoke(index);
            
        }
        else
        {
            // Resend path: the payload is {data: {gift: giftName, qty: 1}}, addressed only to the
            // original sender.
            FacebookSendRequest request = gameObject.AddComponent<FacebookSendRequest>();
            sendMode = false;
            giftAvailable = true;
            Hashtable data = new Hashtable();
            Hashtable innerData = new Hashtable();
            innerData["gift"] = giftName;
            innerData["qty"] = 1;
            data["data"] = innerData;
            request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
            request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
            List<string> list = new List<string>();
            list.Add(senderUid);
            request.to = list;
            request.data = data;
            request.Send();
            
			UpdateButtonText();
			// GiftPopup.removeMessageSlot drops the record at index and rebinds the rows, so this
			// slot then shows another gift or is hidden.
			OnRemoveSlot.Invoke(index);
        }
    }

    private void createPowerUpPathDictionary()
    {
        giftPathDictionary = new Dictionary<string, string>();
        giftPathDictionary.Add("life", lifeTexturePath);
        giftPathDictionary.Add("paint", paintTexturePath);
        giftPathDictionary.Add("shock", shockTexturePath);
    }
    /// <summary>
    /// Matches case-insensitively; an unknown name logs an error and keeps the current icon.
    /// </summary>
    private void setGiftTexture(string giftName)
    {
        string path = string.Empty;
        switch (giftName.ToLower())
        {
            case "life":
                path = lifeTexturePath;
                break;
            case "paint":
                path = paintTexturePath;
                break;
            case "shock":
                path = shockTexturePath;
                break;
            default:
                UnityEngine.Debug.LogError("Invalid gift type");
                return;
        }

        TPMeshTexture spriteFrame = giftFrame.GetComponent<TPMeshTexture>();
        spriteFrame.texture = path;
		spriteFrame.UpdateView();
    }

    /// <summary>
    /// Only the part of the sender name before the first space is used, so "Ann Lee" gives "Ann"
    /// and a name without spaces is used whole. The accept text takes the gift name and then the
    /// first name; the header takes the reverse order.
    /// </summary>
    private void initMessageText()
    {
        userName = senderName.Split(' ');
        messageTextValue = new string[] {giftName, userName[0]};
        messageText.text = ConversionUtils.addValueToString(_gameModel.GetText("text_accept"), messageTextValue);
        string[] vauleHead = new string[] { userName[0], giftName };
        messageHead.text = ConversionUtils.addValueToString(_gameModel.GetText("text_giftRecieved"), vauleHead);
        if (getGiftTimestamp())
        {
            //compare value from profile with current value
            //from GameConfig
            giftDelayTime();
        }
    }

    /// <summary>
    /// Returns false when the stored timestamp is zero or less, which means no cooldown. Otherwise
    /// it stores giftTime minus the timestamp in timestampDiv for giftDelayTime.
    /// </summary>
    private bool getGiftTimestamp()
    {
        bool result = false;        
        currentGift = _gameModel.GetGift(giftName);
		currentGiftTimestamp = currentGift.timestamp;
		
        if (currentGiftTimestamp > 0)
        {
            timestampDiv = _gameModel.giftTime - currentGiftTimestamp;
			
            result = true;
        }
		
        return result;
    }


    /// <summary>
    /// Worked example with the accept code: a gift accepted at Time.time 100 is stored with
    /// timestamp giftTime + 100, so timestampDiv is -100. With a 3600 s cooldown at Time.time 400,
    /// timeToUnlock = 3600 + 100 - 400 = 3300.
    /// </summary>
    private void giftDelayTime()
    {
        if (giftName == "life")
        {
            giftCoolDown = _appConfigData.LifeGiftCooldown;
        }
        else if (giftName == "paint")
        {
            giftCoolDown = _appConfigData.PaintGiftCooldown;
        }
        else if (giftName == "shock")
        {
            giftCoolDown = _appConfigData.ShockGiftCooldawn;
        }
		
        timeToUnlock = giftCoolDown - timestampDiv - Time.time;
    }
	
	#region giftDeclaration
	/// <summary>
	/// Setting it resets giftAvailable, so Update works out the lock again from scratch, and it
	/// swaps the icon.
	/// </summary>
	public string GiftName
    {
        get
        {
            return giftName;
        }
        set
        {
            this.giftName = value;
            giftAvailable = true;
            setGiftTexture(value);
        }
    }
	#endregion
	
	#region SenderUid
    /// <summary>
    /// Each set starts a new avatar download for the given id.
    /// </summary>
    public string SenderUid
    {
        get
        {            
            return senderUid;
        }
        set
        {
            this.senderUid = value;
            addPhoto(value);
        }
    }
	#endregion
	
	#region sender name
    /// <summary>
    /// Setting it rebuilds the texts and the cooldown, so giftName must already be set.
    /// </summary>
    public string SenderName
    {
        get
        {
            return senderName;
        }
        set
        {
            this.senderName = value;
            initMessageText();
        }
    }
	#endregion
	
	
    private void addPhoto(string sUdid)
    {
        StartCoroutine(loadImage(sUdid));
    }
	
	#region imageLoader
    /// <summary>
    /// On success the atlas sprite components are removed and the mesh is replaced by
    /// singleTextureMesh before the downloaded texture is applied. After the first success those
    /// components are gone, which is why later loads check them for null. A failure only logs, in
    /// debug builds, and leaves the old picture.
    /// </summary>
    private IEnumerator loadImage(string sUdid)
    {
        string imageURL = GameUtils.GetFacebookAvatarURL(sUdid);
        WWW photoLoader = new WWW(imageURL);
        yield return photoLoader;
        // The slot was filled with another sender meanwhile: that sender's download shows its photo.
        if (sUdid != senderUid) yield break;
        if (string.IsNullOrEmpty(photoLoader.error))
        {			
            SingleSprite sprite = photoFrame.GetComponent<SingleSprite>();
			

			TPHelper spriteHelper = photoFrame.GetComponent<TPHelper>();
			TPMeshTexture spriteTexture = photoFrame.GetComponent<TPMeshTexture>();
			
			if(sprite != null)
				Destroy (sprite);
			if(spriteTexture != null)
				Destroy (spriteTexture);
			if(spriteHelper != null)
				Destroy (spriteHelper);
			
            MeshFilter mFilter = photoFrame.GetComponent<MeshFilter>();
			mFilter.sharedMesh = singleTextureMesh;
			
            photoFrame.renderer.material.mainTexture = photoLoader.texture;
        }
        else
        {
			if (UnityEngine.Debug.isDebugBuild)
        	{
            	UnityEngine.Debug.LogError("Can't get image using URL '" + imageURL + "'.");
			}
        }		
    }
	#endregion
	
    public GiftRecived CurrentGiftRecived
    {
        get
        {
            return _currentGiftRecived;
        }
        // Assigning a record runs the whole slot setup through initMessageSlot.
        set {
            _currentGiftRecived = value;
            initMessageSlot();
        }
    }
	
	/// <summary>
	/// Resets the row before GiftPopup rebinds it. Clearing both callbacks matters because
	/// initMessageContent adds its handlers on each rebind, and they would otherwise pile up and
	/// fire several times. giftAvailable is not reset here; the GiftName setter does that.
	/// </summary>
	public void cleanSlot()
	{
        greenButtonButton.onTapEnd -= new Action<GameObject>(onAcceptButtonTouch);
        greenButton.transform.FindChild("idle").renderer.material.shader = normalShader;
        greenButton.transform.FindChild("end").renderer.material.shader = normalShader;
        messageText.text = string.Empty;
        messageHead.text = string.Empty;
        timeToUnlock = 0;
        timeText.text = string.Empty;
        sendMode = false;
		
		OnRefreshSlot = null;
		OnRemoveSlot = null;


	}
	protected override void Clean()
	{
        photoFrame = null;
        giftFrame = null;
		greenButton = null;
	    messageText = null;
	    messageHead  = null;
		timeText = null;
	    giftPathDictionary = null;
		
	    timeToUnlock = 0;
		
		_gameModel = null;
		_appConfigData = null;
		_configModel = null;
		
		grayShader = null;
		normalShader = null;
	}
}
