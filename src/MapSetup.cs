/*
 * Builds the map scene around the user's progress. Start draws the path up to MaxLevel and
 * highlights that node. It then either unlocks the next level or shows the area padlock when that
 * level opens an unowned new area. Finally it centres on the current level, fills the player's and
 * friends' photo frames and shows the tutorial label on early levels. Tapping a padlock either
 * opens UnlockArea_popup or calls Unlock, which grants prizes, unlocks the next level and starts a
 * ClaimAreaRemote. A ChestUnlockEvent handler opens a chest and sends its rewards through remote
 * components, and the static Instance refers to the live component between Init and Clean.
 */
using UnityEngine;
using System.Collections;
using GarraVel;

public class MapSetup : BaseBehaviour {

	private static MapSetup _instance = null;
	/// <summary>
	/// Alpha values used to fade friend nodes that lie beyond the player's progress while keeping
	/// their photo frames fully visible.
	/// </summary>
	private static readonly float TRANSPARENT = 0.5f;
	private static readonly float OPAQUE = 1f;
	public static MapSetup Instance {
		get {
			return _instance;
		}
	}

	private UserModel _userModel;
	private GameModel _gameModel;
	private ConfigModel _configModel;

	private EventManager _eventManager;
	private PopupManager _popupManager;
	private PersistentData _deviceData;

	public MapLevelsPath path;
	public AddonsDecorator decorator;

	private int areaToUnlock;
	public GameObject unlockAreaPopup;
	public TextMesh _tutorial;
	public GameObject _tutorialObject;

	protected override void Init() {
		// The first component to run Init becomes Instance; later ones only log an error and keep
		// running.
		if (_instance == null) {
			_instance = this;
		} else {
			Debug.LogError("There are more than once MapSetup behaviour component.");		
		}
		_userModel = (_mainController as BubbleAgeManager).GetModel("User") as UserModel;
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		_configModel = (_mainController as BubbleAgeManager).GetModel("Config") as ConfigModel;

		_eventManager = _mainObject.GetComponent("EventManager") as EventManager;
		_popupManager = _mainObject.GetComponent("PopupManager") as PopupManager;
		_deviceData = _mainObject.GetComponent("PersistentData") as PersistentData;
		// Paired with RemoveHandler in Clean so a torn-down map stops receiving chest events.
		_eventManager.AddHandler("ChestUnlockEvent",unlockChests);
	}

	protected override void Clean() {
		// Clears the static reference only when this component owns it, so a duplicate being
		// cleaned cannot null the live one.
		if (_instance == this) {
			_instance = null;
		}
		if (_eventManager) {
			_eventManager.RemoveHandler("ChestUnlockEvent",unlockChests);
		}
		_userModel = null;
		_gameModel = null;
		_configModel = null;
		_eventManager = null;
		_popupManager = null;
		_deviceData = null;
	}

	private void Start() {
		// Level numbers are 1-based; GetLevel(MaxLevel) reads config key MaxLevel-1.
		LevelData current = _configModel.GetLevel(_userModel.MaxLevel);
		LevelData next = null;
		AreaData area = null;
		FriendData friend = null;
		// Node the view centres on; re-read after an unlock because unlockLevel changes
		// CurrentLevel.
		var lastLevel = gameObject.transform.FindChild("Level " + _userModel.CurrentLevel) .gameObject;
		
		var faceId = _deviceData.GetProperty("facebook_id");
		// A null friends list counts as zero friends.
		var friendsCount = _userModel.Friends == null ? 0 : _userModel.Friends.Count;
		
		path.ShowPath(1, _userModel.MaxLevel);
		
		activeLevel(_userModel.MaxLevel);
		// Advances only when a later level exists and the current max level has at least one star.
		// Example: MaxLevel 12 with 2 stars out of 40 levels reads level 13; if it sits in area 3
		// while level 12 is in area 2 and area key 2 is not owned, padLock_3 appears instead of
		// unlocking.
		if (_userModel.MaxLevel < _configModel.LevelsNumber && _userModel.GetLevelStars(_userModel.MaxLevel) > 0) {
			next = _configModel.GetLevel(_userModel.MaxLevel + 1);
			area = _configModel.GetArea(next.area - 1);
			if(!area.owned && next.area - current.area > 0){
				addAreaUnlocker(next.area);
			}else{
				unlockLevel();
			}
			lastLevel = gameObject.transform.FindChild("Level " + _userModel.CurrentLevel).gameObject;
		}else if(_userModel.MaxLevel <= 3 && _userModel.GetLevelStars(_userModel.MaxLevel) == 0){
			showArrow();
		}
		// RequireReceiver makes Unity log an error if nothing under this object handles CenterTo.
		gameObject.BroadcastMessage("CenterTo", lastLevel.transform.position, SendMessageOptions.RequireReceiver);
		var myPhotoFrame = lastLevel.transform.Find("photoFrame").gameObject;
		var myPhotoFrameNick = myPhotoFrame.transform.Find("name").gameObject;
		(myPhotoFrame.transform.FindChild("getLive")).gameObject.SetActive (false);
		// A null facebook_id property leaves the frame shown with its photo hidden and no friends
		// placed.
		if (faceId != null) {

			addPhoto(myPhotoFrame, faceId.ToString());
			TextSetter textSetter = myPhotoFrameNick.GetComponent<TextSetter>();
			if( !string.IsNullOrEmpty(_userModel.Username) ) {
				myPhotoFrameNick.SetActive(true);
				textSetter.Text = _userModel.Username;
			}else{
				myPhotoFrameNick.SetActive(false);
			}

			// Each friend's photo goes on the node of their max level; a node whose frame is
			// already active, the player's own or an earlier friend's, is skipped, so each node
			// carries one photo.
			for (var i = 0; i < friendsCount; ++i) {
				friend = _userModel.Friends[i] as FriendData;
				bool hide = friend.maxLevel > _userModel.MaxLevel;
				var friendLevel = gameObject.transform.FindChild("Level " + friend.maxLevel);

				// Friends at a level with no map node are skipped, logged only in debug builds.
				if(friendLevel == null) {
					if(Debug.isDebugBuild) {
						Debug.LogError( "Can't find level object for " + friend.maxLevel );
					}
					continue;
				}

				lastLevel = friendLevel.gameObject;
				myPhotoFrame = lastLevel.transform.Find("photoFrame").gameObject;
				myPhotoFrameNick = myPhotoFrame.transform.Find("name").gameObject;
				if (myPhotoFrame.activeSelf) {
					continue;
				}
				// A friend ahead of the player gets their node shown faded with colliders off so
				// it cannot be tapped, stars hidden and its number label filled in.
				if(hide) {
					lastLevel.SetActive(true);
					SetGameObjectAlpha(lastLevel, TRANSPARENT);
					SetGameObjectAlpha(myPhotoFrame, OPAQUE);
					SetGameObjectCollidersEnabled(lastLevel, false);
					lastLevel.transform.Find("stars").gameObject.SetActive(false);
					(lastLevel.transform.Find("levelId").GetComponent("TextMesh") as TextMesh).text = friend.maxLevel.ToString();
				}
				textSetter = myPhotoFrameNick.GetComponent<TextSetter>();
				if( !string.IsNullOrEmpty(friend.username) ) {
					myPhotoFrameNick.SetActive(true);
					textSetter.Text = friend.username;
				}else{
					myPhotoFrameNick.SetActive(false);
				}
				addPhoto(myPhotoFrame, friend.userId);
				// Lets that node's getLive button send a life to this friend.
				lastLevel.GetComponent<MapLevelSetup>().friendFacebookId = friend.userId;
			}
		}else{
			myPhotoFrame.SetActive(true);
			(myPhotoFrame.transform.FindChild("photo")).gameObject.SetActive(false);
		}
		// The tutorial label appears only while MaxLevel is at most 9.
		if(_userModel.MaxLevel <=9){
			setLevelTutorial (transform.FindChild ("Level " + _userModel.MaxLevel).gameObject);
		}
	}

	/// <summary>
	/// Fills the arrow_tut_2 text with MaxLevel, wraps it with width 20 and places the label 0.5
	/// units above the given node.
	/// </summary>
	public void setLevelTutorial(GameObject currentLevel){
		var tutorial 	= _gameModel.GetText("arrow_tut_2");
		var values		= new string[] {_userModel.MaxLevel.ToString()};
		tutorial= ConversionUtils.addValueToString(tutorial, values);
		_tutorial.text			=	ConversionUtils.lineWrap(tutorial, 20, true);
		_tutorialObject.SetActive (true);
		_tutorialObject.transform.position =new Vector3 (currentLevel.transform.position.x,currentLevel.transform.position.y+0.5f,currentLevel.transform.position.z);
	}

	/// <summary>
	/// Shows the frame but hides the photo until loadImage finishes.
	/// </summary>
	private void addPhoto(GameObject photo, string fbId) {
		photo.SetActive(true);
		var image = (photo.transform.Find("photo")).gameObject;
		image.SetActive(false);
		StartCoroutine(loadImage(fbId, image));
	}

	/// <summary>
	/// Scans from the first unopened chest index, the Treasuers count, to ChestNumber. Each chest
	/// whose star amount is met and which is still closed gets a StarsReward popup carrying its
	/// rewards and 0-based index, so several popups can show in one call. Example: 25 stars,
	/// Treasuers 1, amounts 10, 20, 30 pops index 1 (treasure_2) only.
	/// </summary>
	public void CheckTreasures() {
		var levelsCompleted = _userModel.Stars;
		var chestNumber		= _configModel.appConfig.ChestNumber;
		var openedChests	= _userModel.Treasuers;
		
		//check if next chest is open
		ChestInfo chestData;
		TreasureSetup chest;
		var i = 0;
		for(i = openedChests ; i < chestNumber ; i++) {
			chestData = _configModel.appConfig.GetChestInfo(i);
			// Chest indexes are 0-based but objects are named from 1, so index 0 is treasure_1.
			chest = (transform.FindChild("treasure_" + (i + 1)).GetComponent("TreasureSetup") as TreasureSetup);
			
			if(!chest.open && chestData.amount <= levelsCompleted) {
				var starRewardsPopupObject = _popupManager.CreatePopup("StarsReward_popup");
				var starRewardsPopupComponent = 
					(starRewardsPopupObject.GetComponent("StarsRewardsPopup") as StarsRewardsPopup);
				starRewardsPopupComponent.cash = chestData.cash;
				starRewardsPopupComponent.coins = chestData.coins;
				starRewardsPopupComponent.booster = chestData.booster;
				starRewardsPopupComponent.chestToOpen = i;
				_popupManager.ShowPopup(starRewardsPopupObject);
			}
		}
	}

	/// <summary>
	/// Clears areaComplete, shows padLock_N with the claim text and hooks its tap; the _N suffix is
	/// parsed back into the area id on tap.
	/// </summary>
	private void addAreaUnlocker(int area) {
		_gameModel.areaComplete = false;
		var unlockArea = (gameObject.transform.FindChild("padLock_" + area)).gameObject;
		unlockArea.SetActive(true);
		(unlockArea.transform.FindChild("padText").GetComponent("TextMesh") as TextMesh).text = ConversionUtils.replaceNewLineSpecialString(_gameModel.GetText("btn_claim"));
		(unlockArea.GetComponent("Button") as Button).onTapEnd += (unlockArea_onTapEnd);
	}

	/// <summary>
	/// Moves MaxLevel up by one, makes it the current level, moves the highlight, activates the
	/// node and animates its path segment over 0.75 s. An UnlockBoosterEvent is dispatched only
	/// when the new level names a booster, string.Empty meaning none.
	/// </summary>
	private void unlockLevel() {
		_gameModel.levelComplete = false;
		_userModel.MaxLevel++;
		_userModel.CurrentLevel = _userModel.MaxLevel;
		activeLevel(_userModel.MaxLevel);
		gameObject.transform.FindChild ("Level " + _userModel.MaxLevel).gameObject.SetActive (true);
		path.UnlockPath(_userModel.MaxLevel, 0.75f);
		var booster = _gameModel.BoosterForLevel(_userModel.MaxLevel);
		if (booster != string.Empty) {
			_eventManager.DispatchEvent(new UnlockBoosterEvent(booster));
		}
		BroadcastMessage("PlaySound", "locationUnlock", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Walks Level 1, Level 2, and so on until a name is missing, so a gap in numbering ends the
	/// walk early; only the node numbered number is highlighted.
	/// </summary>
	private void activeLevel(int number) {
		int level = 1;
		Transform myLevel;
		do {
			myLevel = gameObject.transform.FindChild ("Level " + level);
			if(myLevel) {
				myLevel.gameObject.GetComponent<MapLevelSetup>().activeState( level == number ? true : false);
			}
			level++;
		}while(myLevel);
	}

	private void showArrow() {
	

	}
	
	private void unlockArea_onTapEnd(GameObject button) {
		// The area id is the part after '_': padLock_3 gives 3, read from area key 2.
		int areaId 			=int.Parse(button.name.Split(new char[] {'_'})[1]);
		AreaData area 		=_configModel.GetArea(areaId - 1);
		int requiredValue 	=area.value;			
		int currentValue 	=_userModel.SocialValue;

		Debug.Log("FreeUnlock / requiredValue :"+requiredValue+"  currentValue :"+currentValue);
		// With a valid Facebook session and SocialValue below the area's value, the popup opens
		// holding the area id and this map so it can call Unlock later; otherwise the area unlocks
		// at once. Example: value 5 against 3 opens the popup; 5 against 5 unlocks.
		if(BubbleLand.GameHelpers.IsFacebookSessionValid()) {
			if (requiredValue-currentValue>0) {
				GameObject popup = _popupManager.CreatePopup("UnlockArea_popup");
				UnlockAreaPopup unlockAreaPopup = popup.GetComponent<UnlockAreaPopup>();
				unlockAreaPopup.currentArea = areaId;
				unlockAreaPopup._mapSetup = this;
				_popupManager.ShowPopup(popup);
			} else {
				Unlock(areaId);
			}
		} else{
			Unlock(areaId);
		}
	}

	/// <summary>
	/// Missing areaPart_N or padLock_N objects are skipped. The next level unlocks locally before
	/// the server claim runs, whatever the claim's outcome.
	/// </summary>
	public void Unlock (int areaId)
	{
		if(Debug.isDebugBuild) {
			Debug.Log( "UNLOCK : " + areaId );
		}

		AreaData area =_configModel.GetArea(areaId-1);
		var areaPart = gameObject.transform.FindChild ("areaPart_" + areaId);
		var padLock = gameObject.transform.FindChild ("padLock_" + areaId);
		
		if (areaPart != null) {
			// RequireReceiver makes Unity log an error if nothing in the area part handles
			// UnlockArea.
			areaPart.gameObject.BroadcastMessage ("UnlockArea", SendMessageOptions.RequireReceiver);
		}
		if (padLock != null) {
			GameObject unlockArea = padLock.gameObject;
			unlockArea.gameObject.SetActive (false);
			decorator.DecorateWithCash(unlockArea, area.cashPrize);
			decorator.DecorateWithCoins(unlockArea, area.coinPrize);
		}
		unlockLevel ();
		var claimAreaRemote =_mainObject.AddComponent("ClaimAreaRemote") as ClaimAreaRemote;
		claimAreaRemote.areaId=areaId;
		claimAreaRemote.onComplete +=(areaUnlockStatus);
		claimAreaRemote.Execute ();
	}
	
	private void areaUnlockStatus(bool status) {
		if (status) {
		
		}
	}

	/// <summary>
	/// Handles one chest: the loop runs once, for index startChest. It animates
	/// treasure_(startChest+1), totals that chest's cash, coins and booster count, and sends them
	/// through UserCurrencyRemote and AddItemRemote. It then stores startChest+1 as the
	/// opened-chest count.
	/// </summary>
	private void unlockChests(IEvent evt) {
		var startChest = (evt as UnlockChestEvent).chestToUnclock;
		var openChests = _userModel.Treasuers;

		StartCoroutine(showChests(startChest,1));
		var remote =_mainObject.AddComponent("AddItemRemote") as AddItemRemote;
		var remoteCurrency =_mainObject.AddComponent("UserCurrencyRemote") as UserCurrencyRemote;
		_userModel.UpdatePreviousStars ();

		ChestInfo chestData;
		var boostersToSend = new System.Collections.Generic.Dictionary<string, int>();
		var cash = 0;
		var coins = 0;

		for(var i = startChest ; i < startChest + 1; i++) {
			chestData = _configModel.appConfig.GetChestInfo(i);
			cash+= chestData.cash;
			coins += chestData.coins;
			// Boosters are counted by name, so a name seen again increments its quantity.
			if(boostersToSend.ContainsKey(chestData.booster)) {
				boostersToSend[chestData.booster]++;
			}else {
				boostersToSend.Add(chestData.booster, 1);
			}
		}
		remoteCurrency.cash		= cash;
		remoteCurrency.coins	= coins;
		remoteCurrency.lives		= startChest;
		remote.itemsDataToSend = boostersToSend;
		remote.onComplete += chestUnlockStatus;
		remoteCurrency.Execute ();
		remote.Execute();
		_userModel.Treasuers = startChest+1;
	}
	private void chestUnlockStatus(bool status) {
		if (status) {
		}

	}
	
	/// <summary>
	/// Chest indexes are 0-based and names 1-based, so startTreasure 0 opens treasure_1. Each chest
	/// is activated, told to OpenChest and smoothly centred, then the loop waits 1 s.
	/// </summary>
	private IEnumerator showChests(int startTreasure, int treasureNumber) {
		for(var i = startTreasure + 1 ; i <= startTreasure + treasureNumber; i++) {
			var chest = gameObject.transform.FindChild("treasure_" + i).gameObject;
			chest.SetActive(true);
			chest.BroadcastMessage("OpenChest", SendMessageOptions.RequireReceiver);
			gameObject.BroadcastMessage("SmoothCenterTo", chest.transform.position, SendMessageOptions.RequireReceiver);
			yield return new WaitForSeconds(1f);
		}

	}
	
	
	/// <summary>
	/// On a download error the blank placeholder shows; on success it hides and the texture is
	/// applied. The container is activated either way, and its parent must have a blank child.
	/// </summary>
	private IEnumerator loadImage(string imageId, GameObject container) {
		var photoLoader =new WWW(GarraVel.GameUtils.GetFacebookAvatarURL(imageId));
		yield return photoLoader;
		if (string.IsNullOrEmpty(photoLoader.error)) {
			(container.transform.parent.transform.FindChild("blank")).gameObject.SetActive(false);
			container.SetActive(true);
			container.renderer.material.mainTexture = photoLoader.texture;
		}else{
			(container.transform.parent.transform.FindChild("blank")).gameObject.SetActive(true);
			container.SetActive(true);
		}
	}
	/// <summary>
	/// Recurses through the whole subtree. Reading renderer.material gives each object its own
	/// material copy, so the alpha change stays on these objects.
	/// </summary>
	private static void SetGameObjectAlpha(GameObject go, float alpha) {
		var r = go.renderer;
		if (r && r.material) {
			var m = r.material;
			var c = m.color;
			c.a = alpha;
			m.color = c;
		}
		var t = go.transform;
		foreach (var child in t) {
			SetGameObjectAlpha((child as Transform).gameObject, alpha);
		}
	}
	
	/// <summary>
	/// Recursively toggles every collider in the subtree, so a faded friend node ignores taps.
	/// </summary>
	private static void SetGameObjectCollidersEnabled(GameObject go, bool enabled) {
		var c = go.collider;
		if (c) {
			c.enabled = enabled;
		}
		var t = go.transform;
		foreach (var child in t) {
			SetGameObjectCollidersEnabled((child as Transform).gameObject, enabled);
		}
	}
}
