/*
 * Shows the end-of-level result. It labels the level, then switches between a success layout
 * (score, coins and stars) and a fail layout (a tip). It also builds the same ranked friend score
 * list and six friend slots as the pre-level popup. Everything runs from Start, which needs
 * resultData assigned beforehand, because it reads resultData.result to choose the layout. On
 * success the main button leaves through close to the promotion or map scene; on failure it
 * restarts the level when lives remain, or opens the buy-lives popup.
 */
using UnityEngine;
using System.Collections.Generic;
using GarraVel;


public class ResultPopup : BaseBehaviour
{
		public FriendSlot[] friendSlotArray;
	
		private PopupManager _popupManager;
		private UserModel _userModel;
		private GameModel _gameModel;
		private GamePlayUserData _userData;
		protected EventManager _eventManager;
	
		public GameObject failImage;
		public GameObject succesImage;
		public GameObject failBar;
		public GameObject inviteAll;
		public GameObject exitBtn;
		public GameObject mainBtn;
		public TextMesh headTxt;
		public TextMesh headTxtShadow;
		public TextMesh levelNumberTxt;
		public TextMesh levelNumberTxtShadow;
		public TextMesh topScoreTxt;
		
		private const int MAX_VISIBLE_SLOTS = 6;
		
		//Result popup variables			
		public int level = 0;
		public int hightSlotEmpty = 0;
		
		//Audio Collection
		public AudioClip _clip_succes;
		public AudioClip _clip_fail;
		/// <summary>
		/// Must be assigned before Start runs; it supplies the result flag, score, coins won and
		/// star count.
		/// </summary>
		public ResultData resultData = null;
	
		//HightScoreListElement
		public List<HightScoreListElement> currentHightScoreList = new List<HightScoreListElement>();
		//FriendsInLevel
		public int friendStlots = 1;
		
		
		private bool _isSucces = true;
		public int friendSlots = 1;
		
		private void Start ()
		{
			
				_popupManager = _mainObject.GetComponent<PopupManager>();
				_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
				_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
				_eventManager = _mainObject.GetComponent<EventManager> ();
				// The object is found by its exact scene name; close reads the level number from
				// its GamePlayUserData.
				_userData = GameObject.Find("-MainComponents").GetComponent<GamePlayUserData>();
			
				// Taken from the CurrentLevel that PreLevelPopup set before launching the game.
				level = _userModel.CurrentLevel;
				exitBtn.GetComponent<Button>().onTapEnd += close;
				inviteAll.GetComponent<InviteAllButton>().setGameModel(_gameModel);
			
				inviteAll.transform.FindChild("idle/headSlotText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_inviteAll");
				inviteAll.transform.FindChild("end/headSlotText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_inviteAll");
			
				//Initializing level number 
				headTxt.text = _gameModel.GetText("text_level") ;
				headTxtShadow.text = _gameModel.GetText("text_level") ;
				levelNumberTxt.text = _userModel.CurrentLevel.ToString() ;
				levelNumberTxtShadow.text =_userModel.CurrentLevel.ToString() ;
				topScoreTxt.text = _gameModel.GetText("text_top") ;
				//Level number initialized
			
				_isSucces = resultData.result;
				if(_isSucces){
						initWhenSucces();
				}else{
						initWhenFail();
				}
				// The list has to be built before initFriendsSlots, which copies its first six
				// entries into the slots.
				createHightScoreList();
				initFriendsSlots();
				
				//Playing audio
				if( _isSucces && ! SoundsArray.isMute){
						audio.clip = _clip_succes;
						audio.Play();
				}
		}
	
		private void createHightScoreList(){
			
				if(FacebookAndroid.isSessionValid()){
						HightScoreListElement currentHightScore;
						currentHightScore = new HightScoreListElement();
						PersistentData persistentData = _mainObject.GetComponent<PersistentData>();
						string facebookId = persistentData.GetProperty("facebook_id").ToString();
						currentHightScore.name = ConversionUtils.GetFirstName(_userModel.Username);
						currentHightScore.photoPath = GameUtils.GetFacebookAvatarURL(facebookId);
						currentHightScore.score = System.Convert.ToDouble(_userModel.GetLevelScore(level));
						currentHightScore.fbId = string.Empty;
						currentHightScoreList.Add(currentHightScore);
					
						//Add user friends with friend hight score
						if(_userModel.Friends != null){
								// Reset inside the Friends check, so with a session but no
								// friends, friendSlots keeps its field value.
								friendSlots = 1 ; 
								foreach( KeyValuePair<int,BaseData> kvp in _userModel.Friends ){
										FriendData item = kvp.Value as FriendData;
										// A friend needs at least level scores; level 5 reads
										// highScoresList[4].
										if(level > item.highScoresList.Count){
												continue;
										}
										
										HightScoreListElement currentFriendHightScore;
										currentFriendHightScore = new HightScoreListElement();
										currentFriendHightScore.name = ConversionUtils.GetFirstName(item.username);
										currentFriendHightScore.photoPath = item.photoPath;
										currentFriendHightScore.score = System.Convert.ToDouble(item.highScoresList[level-1]);
										currentFriendHightScore.fbId = item.userId;
										currentHightScoreList.Add(currentFriendHightScore);
										friendSlots ++;
								}
								//Sorting the hightScoreList
								currentHightScoreList.Sort(delegate(HightScoreListElement element_1, HightScoreListElement element_2) {
							  			// Highest score first; with equal scores the order is not
							  			// guaranteed, because List.Sort is not stable.
							  			return element_2.score.CompareTo(element_1.score);});
						}
				}else{
						friendSlotArray[0].Name = ConversionUtils.GetFirstName(_userModel.Username);
						friendSlotArray[0].position = "1";
						friendSlotArray[0].score = ConversionUtils.addSeparateCharToValue(_userModel.GetLevelScore(level), ",");
						friendSlotArray[0].addPhoto(_userModel.PhotoPath);

						friendSlots = 1 ; 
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
				// With a single entry, min(0, 5) = 0, so only slot 0 fills from the list.
				int minSlotRange = System.Math.Min(currentHightScoreList.Count - 1, MAX_VISIBLE_SLOTS - 1);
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
						// Invite slots use the remaining space up to six: with 4 list entries, at
						// most 2 random friends are shown.
						minSlotRange = System.Math.Min(randomFriendList.Count, MAX_VISIBLE_SLOTS - hightSlotEmpty); 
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
				// Hides the leftover slots through index 5; friendSlotArray needs at least six
				// elements.
				for( int i = 0 ; i < minSlotRange ; i++ ){
						friendSlotArray[hightSlotEmpty].gameObject.SetActive(false);
						hightSlotEmpty ++ ;
				}
		}
		
		//Private methodos
		private void initWhenSucces(){
				// The success layout hides the fail bar and fills the success bar from resultData;
				// the main button then leaves like the exit button.
				succesImage.SetActive(true);
				failImage.SetActive(false);
				gameObject.transform.FindChild("levelFailBar").gameObject.SetActive(false);
				mainBtn.transform.FindChild("idle").transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_repair");
				mainBtn.transform.FindChild("end").transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_repair");
			
		
				GameObject barResult = gameObject.transform.FindChild("levelSuccesBar").gameObject;
				barResult.transform.FindChild("levelResultText").GetComponent<TextMesh>().text = _gameModel.GetText("text_result");
				barResult.transform.FindChild("scoreText").GetComponent<TextMesh>().text = _gameModel.GetText("text_score");
				barResult.transform.FindChild("scoreValue").GetComponent<TextMesh>().text = ConversionUtils.addSeparateCharToValue(resultData.currentLevelScore,"," );
				barResult.transform.FindChild("coinsText").GetComponent<TextMesh>().text = _gameModel.GetText("text_coins");
				barResult.transform.FindChild("coinsValue").GetComponent<TextMesh>().text = resultData.goldWon.ToString();
				// The number of stars earned decides how many of the three star objects show.
				setVisibleStars(resultData.stars);
				mainBtn.GetComponent<Button>().onTapEnd += close;
		}
		
		/// <summary>
		/// The fail layout shows no stars and a wrapped tip, and wires the main button to
		/// restartGame instead of close.
		/// </summary>
		private void initWhenFail(){
				succesImage.SetActive(false);
				failImage.SetActive(true);
				failBar.SetActive(true);
				gameObject.transform.FindChild("levelSuccesBar").gameObject.SetActive(false);
				mainBtn.transform.FindChild("idle").transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
				mainBtn.transform.FindChild("end").transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
				setVisibleStars(0);
				
				GameObject barResult = gameObject.transform.FindChild("levelFailBar").gameObject;
				barResult.transform.FindChild("barFailText").GetComponent<TextMesh>().text = _gameModel.GetText("text_failCauseBubbles");
				barResult.transform.FindChild("failDescriptionText").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("text_tip"),29,true);
				mainBtn.GetComponent<Button>().onTapEnd += restartGame;
		}
	
		private void restartGame(GameObject button){
				// Either paid or free lives allow a direct restart of the same level, using the
				// CurrentLevel still stored in the user model.
				if((int)_gameModel.lives > 0 || (int)_gameModel.freeLives > 0){
						_popupManager.Reset();
						_mainObject.AddComponent<LevelToGame>().Launch();
				}else{
						// This popup is hidden only temporarily, so it can return beneath the
						// buy-lives popup.
						_popupManager.TemporaryHideLastPopup();
						GameObject popup = _popupManager.CreatePopup("BuyLives_popup");
						_popupManager.ShowPopup(popup);
				}
		}
	
		/// <summary>
		/// Shows star_1 to star_3 up to the given count; for example, 2 shows star_1 and star_2 and
		/// hides star_3, and 0 hides all three.
		/// </summary>
		private void setVisibleStars(int range){
				for(int i = 1;i<4;i++){
						if(i<= range){
								gameObject.transform.FindChild("star_"+i).gameObject.SetActive(true);
						}else{
								gameObject.transform.FindChild("star_"+i).gameObject.SetActive(false);
						}
				}
		}
		private void close(GameObject button){
				// After level 11, the promotion scene opens instead of the map when the promotion
				// setting asks to show it automatically.
				if(_userData.CurrentLevelNumber > 11 && PromotionLocalSettings.Instance.ShouldDisplayPromotionAutomaticly){
						_mainObject.AddComponent<GameToPromo>().Launch();
				}else{
						_mainObject.AddComponent<GameToMap>().Launch();
				}
				
				_popupManager.Reset();
		}
	
}
