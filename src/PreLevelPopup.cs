/*
 * Drives the popup shown before a level starts. It labels the level, fills five power-up buttons
 * from game-model items 5 to 9, builds a ranked score list of the player and friends, and fills up
 * to six friend slots. Init fetches the models and hooks the exit and play buttons. Start then
 * runs initPowerUps, createHightScoreList and initFriendsSlots in that order, because the slot
 * filler reads the list built just before it. Picking a power-up takes the coins at once; closing
 * refunds them, while playing sends the recorded changes to remote components and launches the
 * level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Amf;

public class PreLevelPopup : BaseBehaviour
{		
		public GameObject _tutorialBooster;
		public GameObject _tutorialClickToPlay;
		public GameObject exitBtn;
		public GameObject playBtn;
		public GameObject inviteAll;
		public TextMesh levelTxt;
		public TextMesh levelTxtShadow;
		public TextMesh levelNumberTxt;
		public TextMesh levelNumberTxtShadow;
		public TextMesh topScoreTxt;
		
		private PopupManager _popupManager;
		private UserModel _userModel;
		private GameModel _gameModel;
		protected EventManager _eventManager;
		
		
		
		/// <summary>
		/// Level shown by this popup, read from PopupData in Start. It is 1-based, since friend
		/// scores are read at index level-1.
		/// </summary>
		private int level;
		
		//PowerUpPanel
		public PowerUp[] powerUpArray;
		public PowerUpSlot[] powerUpSlotArray;
		
		
		//FriendsPanel
		public List<RandomFriend> randomFriend = new List<RandomFriend>();
		public List<FriendData> friendList = new List<FriendData>();
		
		public FriendSlot[] friendSlotArray;
		public int friendSlots = 1;
		
		//PopupDescription Text
		public TextMesh popupDescription;
		
		
		//HightScore
		private const int MAX_VISIBLE_SLOTS = 6;
		
		/// <summary>
		/// Items 5 through 9 (end exclusive) feed powerUpArray entries 0 through 4, so that array
		/// needs at least five elements.
		/// </summary>
		private const int ITEM_INDEX_START = 5;
		private const int ITEM_INDEX_END = 10;
		
		//List for currentPowerUps
		private List<string> currentPowerUpsBuy = new List<string>();
		
		//Power Up to update in the remote 
		public Amf3Array powerupToSend = new Amf3Array();
		/// <summary>
		/// Name-keyed changes handed to the remote components in loadLevel: powerupToSend gets an
		/// entry for each bought power-up, powerupToRemove one for each owned power-up placed in a
		/// slot.
		/// </summary>
		public Amf3Array powerupToRemove = new Amf3Array();
		
		//Current Hight score list 	
		public List<HightScoreListElement> currentHightScoreList = new List<HightScoreListElement>();
		
		//Index for the first empty slot after being filled with HightScoreFriends
		public int hightSlotEmpty = 0;
		/// <summary>
		/// Coins spent here so far. activeSlot adds to it and updatePowerUpSlot subtracts from it;
		/// close refunds it, and loadLevel only sends purchases while it is above zero.
		/// </summary>
		private int _totalPrice = 0;
		
		/// <summary>
		/// Number of filled power-up slots; updatePowerUpSlot uses it as the end bound when
		/// shifting slots down.
		/// </summary>
		private int _slotValue = 0;
		
		public bool updatePowerUp = false;
		
		/// <summary>
		/// Start reads _gameModel, _userModel and the buttons hooked here, so this setup must have
		/// run before Start.
		/// </summary>
		protected override void Init()
		{
				_popupManager = _mainObject.GetComponent<PopupManager>();
				_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
				_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
				_eventManager = _mainObject.GetComponent<EventManager> ();
			
				exitBtn.GetComponent<Button>().onTapEnd += close;
				playBtn.GetComponent<Button>().onTapEnd += loadLevel;
		}
		
		
		protected override void Clean()
		{
				powerUpArray = null;
				powerUpSlotArray = null;
				powerupToSend = null;
				powerupToRemove = null;
				playBtn = null;
				exitBtn = null;
				levelTxt = null;
				levelTxtShadow = null;
				levelNumberTxt = null;
				popupDescription = null;
				topScoreTxt = null;
				_userModel = null;
				_gameModel = null;
				_eventManager = null;
				_tutorialBooster = null;
				_tutorialClickToPlay = null;
		}
		
		private void Start ()
		{
	
				// PopupData carries the level number; the cast requires it to hold a boxed int.
				level = (int)gameObject.GetComponent<PopupData>().data;
			
				levelNumberTxt.GetComponent<TextMesh>().text = level.ToString() ;
				levelNumberTxtShadow.GetComponent<TextMesh>().text = level.ToString() ;
			
				levelTxt.GetComponent<TextMesh>().text = _gameModel.GetText("text_level") ;
				levelTxtShadow.GetComponent<TextMesh>().text = _gameModel.GetText("text_level") ;
				topScoreTxt.GetComponent<TextMesh>().text = _gameModel.GetText("text_top") ;
			
				popupDescription.text = _gameModel.GetText("text_endTip_1") ;
			
				inviteAll.GetComponent<InviteAllButton>().setGameModel(_gameModel);
			
				initPowerUps();
				createHightScoreList();
				initFriendsSlots();
			
				playBtn.transform.FindChild("idle/buttonText").GetComponent<TextMesh>().text  = _gameModel.GetText("btn_play");
				playBtn.transform.FindChild("end/buttonText").GetComponent<TextMesh>().text  = _gameModel.GetText("btn_play");
				inviteAll.transform.FindChild("idle/headSlotText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_inviteAll");
				inviteAll.transform.FindChild("end/headSlotText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_inviteAll");
			
				
				String tutorialStr = string.Empty;
				// The booster tutorial appears only when level 7 is both the player's highest
				// level and the level being opened.
				if( _userModel.MaxLevel == 7 && level == 7 ){	
					tutorialStr = _gameModel.GetText("arrow_tut_13");
					_tutorialBooster.transform.FindChild("1/text").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(tutorialStr, 20, true) ;
					_tutorialBooster.SetActive(true);
				}
				
				// The click-to-play hint shows on any level while MaxLevel is 4 or lower.
				if( _userModel.MaxLevel <= 4 ){
					tutorialStr = _gameModel.GetText("arrow_tut_4");
					_tutorialClickToPlay.transform.FindChild("1/text").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(tutorialStr, 20, true) ;
					_tutorialClickToPlay.SetActive(true);	
				}
				
		}
		
		/// <summary>
		/// Fills currentHightScoreList when a Facebook session exists; otherwise it writes the
		/// friend slots directly, and initFriendsSlots then returns early.
		/// </summary>
		private void createHightScoreList(){
			
				//Verify if user is logged with facebook to add himself to the hightScoreList
				friendSlots = 1 ; 
				if(FacebookAndroid.isSessionValid()){
						HightScoreListElement currentHightScore;
						currentHightScore = new HightScoreListElement();
						PersistentData persistentData = _mainObject.GetComponent<PersistentData>();
						string facebookId = persistentData.GetProperty("facebook_id").ToString();
						currentHightScore.name = ConversionUtils.GetFirstName(_userModel.Username);
						currentHightScore.photoPath = GarraVel.GameUtils.GetFacebookAvatarURL(facebookId);
						// The player's own entry keeps an empty fbId, unlike friend entries.
						currentHightScore.score = Convert.ToDouble(_userModel.GetLevelScore(level));
						currentHightScore.fbId = string.Empty;
						currentHightScoreList.Add(currentHightScore);
					
						//Add user friends with friend hight score
						if(_userModel.Friends != null){
								foreach( KeyValuePair<int,BaseData> kvp in _userModel.Friends ){
										FriendData item = kvp.Value as FriendData;
										// Skips friends whose score list is shorter than the
										// level; for example, level 3 needs at least three entries
										// because the score is read at index 2.
										if(level > item.highScoresList.Count){
												continue;
										}
										HightScoreListElement currentFriendHightScore;
										currentFriendHightScore = new HightScoreListElement();
										currentFriendHightScore.name = ConversionUtils.GetFirstName(item.username);
										currentFriendHightScore.photoPath = item.photoPath;
										currentFriendHightScore.score = Convert.ToDouble(item.highScoresList[level-1]);
										currentFriendHightScore.fbId = item.userId;
										currentHightScoreList.Add(currentFriendHightScore);
										friendSlots ++;
								}
								//Sorting the hightScoreList
								currentHightScoreList.Sort(delegate(HightScoreListElement element_1, HightScoreListElement element_2) { 
							  			// Comparing element_2 to element_1 sorts by score from
							  			// highest to lowest. This only runs when Friends is not
							  			// null, so a lone player entry stays unsorted, which is
							  			// harmless.
							  			return element_2.score.CompareTo(element_1.score);});
						}
						
				}else{
						// Without a session, slot 0 shows the player, and every later slot shows
						// the connect text with positions 2, 3 and so on, counted up from
						// friendSlots = 1.
						friendSlotArray[0].Name = ConversionUtils.GetFirstName(_userModel.Username);
						friendSlotArray[0].position = "1";
						friendSlotArray[0].score = ConversionUtils.addSeparateCharToValue(_userModel.GetLevelScore(level), ",");
						friendSlotArray[0].addPhoto(_userModel.PhotoPath);

						for(int i = 1, length = friendSlotArray.Length ;i < length ; i++){
								friendSlotArray[i].setFacebookConnectionText();
								friendSlotArray[i].addPhoto(string.Empty);
								friendSlotArray[i].position = ( 1 + friendSlots ).ToString();
								friendSlots ++;
						}
				}
			
				
				
		
		}
		
		
		
		//FriendPanelFiller
		private void initFriendsSlots()
		{
				//Verify Facebook Session
				if(! FacebookAndroid.isSessionValid()){
						return;
				}
				// This is the last index to copy, inclusive. With 3 list entries it is min(2, 5) =
				// 2, so slots 0 to 2 fill; with 10 entries it caps at 5; an empty list gives -1
				// and copies nothing.
				int minSlotRange = Math.Min(currentHightScoreList.ToArray().Length - 1, MAX_VISIBLE_SLOTS - 1);
				hightSlotEmpty = 0;
				//For friends with Hight Score 
				for(int i =0 ; i <= minSlotRange ; i++ ){
						friendSlotArray[hightSlotEmpty].Name = currentHightScoreList[i].name;
						friendSlotArray[hightSlotEmpty].position = (hightSlotEmpty+1).ToString();
						friendSlotArray[hightSlotEmpty].addPhoto(currentHightScoreList[i].photoPath);
						friendSlotArray[hightSlotEmpty].score = ConversionUtils.addSeparateCharToValue((int)currentHightScoreList[i].score,",");
						friendSlotArray[hightSlotEmpty].senderFBId = currentHightScoreList[i].fbId;
						hightSlotEmpty ++;
				}
				
				//for random friends
				List<RandomFriend> randomFriendList = _gameModel.RandomFriends;
				if(randomFriendList != null){
						// Random friends take the slots left over. With 3 score slots used and 10
						// random friends, min(10, 3) = 3 invite slots fill slots 3 to 5.
						minSlotRange = Math.Min(randomFriendList.Count, MAX_VISIBLE_SLOTS - hightSlotEmpty); 
						for(int i =0 ; i < minSlotRange ; i++ ){
								  RandomFriend randomFriend = randomFriendList[i];
								  friendSlotArray[hightSlotEmpty].Name = _gameModel.GetText("text_invite");
								  friendSlotArray[hightSlotEmpty].score = ConversionUtils.GetFirstName(randomFriend.name); 
								  friendSlotArray[hightSlotEmpty].position = (hightSlotEmpty + 1).ToString(); 
								  friendSlotArray[hightSlotEmpty].addPhoto(randomFriend.photo);
								  friendSlotArray[hightSlotEmpty].FbId = randomFriend.id;
								  hightSlotEmpty ++ ;
						}
				}
				
				
				//Hiding unfilled slot
				minSlotRange = MAX_VISIBLE_SLOTS - hightSlotEmpty;
				// Hides every slot from hightSlotEmpty up to index 5, so friendSlotArray must hold
				// at least six slots.
				for( int i = 0 ; i < minSlotRange ; i++ ){
						friendSlotArray[hightSlotEmpty].gameObject.SetActive(false);
						hightSlotEmpty ++ ;
				}
		}
		
		
		/// <summary>
		/// Copies item data into each button and sets its state from the player's MaxLevel and the
		/// item's own level.
		/// </summary>
		private void initPowerUps()
		{
				//Initializing powerUps
				for(int i = ITEM_INDEX_START; i < ITEM_INDEX_END ; i++){
						ItemData currentItem = _gameModel.getItem(i);
						powerUpArray[i - ITEM_INDEX_START].name = currentItem.name;
						powerUpArray[i - ITEM_INDEX_START].setIdleState( powerUpArray[i - ITEM_INDEX_START].gameObject );
						powerUpArray[i - ITEM_INDEX_START].UserLevel = _userModel.MaxLevel;
						powerUpArray[i - ITEM_INDEX_START].Level = currentItem.level;
						powerUpArray[i - ITEM_INDEX_START].id = currentItem.id;
						powerUpArray[i - ITEM_INDEX_START].description = currentItem.description;
						powerUpArray[i - ITEM_INDEX_START].Price = currentItem.price;
						// isBuy is cleared only when the player already owns some of the item;
						// otherwise the button keeps its existing isBuy value.
						if(currentItem.quantity > 0){
								powerUpArray[i - ITEM_INDEX_START].isBuy = false;
						}
						powerUpArray[i - ITEM_INDEX_START].Quantity = currentItem.quantity;
				}
		}
		
		
		
		//Method that update the slots in the game level 
		private void activeSlot(PowerUp currentPowerUp){
				// Puts a chosen power-up into the first slot, in array order, that passes the lock
				// check and whose isEmpty flag is false. After placing it, the loop breaks, so one
				// call fills at most one slot.
				int lengthSlots = powerUpSlotArray.Length;
				int powerupId = currentPowerUp.id;
				int powerupPrice = currentPowerUp.price;
			
				for(int i = 0 ; i < lengthSlots ; i++ ){
						// A locked slot is usable only while the "aid" item's quantity is above
						// zero.
						if(powerUpSlotArray[i].isLock &&  _gameModel.getItem("aid").quantity <= 0){
								continue;
						}
						if(! powerUpSlotArray[i].isEmpty){
								// When the power-up is being bought, 3 is added to the local item
								// quantity, and its name is recorded with 2 for the server. When
								// it is already owned, the name is recorded with -1 in
								// powerupToRemove instead.
								if(currentPowerUp.isBuy){
										if(! SoundsArray.isMute){
												audio.Play();
										}
										ItemData currentItem = _gameModel.getItem(currentPowerUp.name);
										currentItem.quantity += 3 ;
										currentPowerUpsBuy.Add(currentPowerUp.name);
										powerupToSend.AssociativeArray.Add(currentPowerUp.name,2);
								}else{
										powerupToRemove.AssociativeArray.Add(currentPowerUp.name,-1);
								}
								powerUpSlotArray[i].addSlotGraph(currentPowerUp, i);
								_slotValue++;
								// Coins are deducted right away, and a negative CoinsEvent
								// announces the drop; close reverses this through _totalPrice.
								if(currentPowerUp.isBuy){
										_totalPrice+= powerupPrice;
										_userModel.Coins -= powerupPrice;
										_eventManager.DispatchEvent(new CoinsEvent(-powerupPrice));
								}
								break;
						}
				}
		}
	
		
		//Method that updates the values when a slots are cleaned
		private void updatePowerUpSlot(PowerUpSlot currentSlot){
				// Undoes a slot selection: it zeroes the item's local quantity, takes its price
				// back off _totalPrice and drops it from the purchase records.
				ItemData cItem = _gameModel.getItem(currentSlot.powerUpName);
				cItem.quantity = 0;
				_totalPrice-= currentSlot.currentPowerUp.price;
				currentPowerUpsBuy.Remove(currentSlot.powerUpName);
				powerupToSend.AssociativeArray.Remove(currentSlot.powerUpName);
				
				//Slot is empty
				if(_slotValue < 1){
						_slotValue --;
						return;
				}
				
				// Shifts later slots down by one. With _slotValue 3, removing index 0 gives slot 0
				// slot 1's power-up and slot 1 slot 2's; slot 2 is only cleaned, and _slotValue
				// becomes 2.
				for(int i = currentSlot.index ; i < _slotValue ; i++){
						powerUpSlotArray[i].cleanSlot();
						if(i < _slotValue-1){
								powerUpSlotArray[i].addSlotGraph(powerUpSlotArray[i+1].currentPowerUp, i);
						}
				}
				_slotValue --;
		}
		//Buttons 
		private void close(GameObject button){
				// Zeroes the bought items before the refund, so closing leaves neither the
				// power-ups nor the spent coins applied.
				unselectedPowerUp();
				_userModel.Coins += _totalPrice;
				// Positive amount, mirroring the negative events sent in activeSlot.
				_eventManager.DispatchEvent(new CoinsEvent(_totalPrice));
				_popupManager.HideLastPopup();
		}
		
		
		private void unselectedPowerUp(){
				// Sets each bought item's quantity to 0 rather than subtracting, so any earlier
				// local quantity of that item is cleared as well.
				foreach(string item in currentPowerUpsBuy){
						ItemData cItem = _gameModel.getItem(item);
						cItem.quantity = 0;
				}
		}
			
	
		/// <summary>
		/// Both remote components live on the play button; each receives its array before Execute
		/// runs.
		/// </summary>
		private void loadLevel (GameObject button) {
				//code for sending server changes 
				if(_totalPrice > 0){
						PreLevelPowerupsRemote powerupsRemote = playBtn.GetComponent<PreLevelPowerupsRemote>();
						powerupsRemote.powerupToSend = powerupToSend;
						powerupsRemote.Execute();
				}
				
				if(powerupToRemove.AssociativeArray.Count > 0){
						RemoveItemRemote removeItemRemote = playBtn.GetComponent<RemoveItemRemote>();
						removeItemRemote.powerupToRemove = powerupToRemove;
						removeItemRemote.Execute();
				}
				
				// CurrentLevel must be set before LevelToGame launches; ResultPopup later reads it
				// as the finished level.
				_userModel.CurrentLevel = level;
				_mainObject.AddComponent<LevelToGame>().Launch();
				_popupManager.Reset();	
		}
}
