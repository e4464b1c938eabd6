/*
 * Tracks the player's state in a bubble level (score, bubbles left, booster counts and helper
 * flags) and runs the win and lose flow. Init loads the level and models and registers two event
 * handlers, which Clean removes on destroy. Start resets the static booster counters, spends one
 * unit of each held one-shot booster and pushes the first values to the GUI. DecreasePlayerBubbles
 * counts shots down and schedules the no-bubbles popup, and a cage count of zero finishes the
 * level. Restart saves the result remotely, and showResult opens the result popup once both a
 * one-second timer and the server reply have happened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BubbleLand;

public class GamePlayUserData : BaseBehaviour {
	public LevelGridLoader _grid;

	/// <summary>
	/// The static counters and flags here are shared by every instance and keep their values
	/// between scenes until Init or Start resets them.
	/// </summary>
	public static int _baseGameplayMultiplier = 1;
	public static int _actualGameplayMultiplier = 1;

	public static bool _helper_LookUp = true;
	
	public static bool _helper_Undo = true;
	
	public LevelControl _LevelControl;
	
	public GameObject buyExtraBubbles;

	public TextMesh levelInfo;
	public TextMesh boostersLabel;
	public TextMesh helpersLabel;
	public TextMesh buyChestuntLabel;

	public int playerScore;
	public int playerScoreCurrentLevel;
	public int playerBubbles;
	public GamePlayEndMessageController endMessage;
	
	public static int DisasterHitLimit;
	/// <summary>
	/// Set to the bubbles left at the moment FinishLevelCoroutine runs.
	/// </summary>
	public static int endShoottingBubbles = -1;
	private int stars;

    public GamePlayPopUp _gameplayPopup;

    public GameObject endGameCollider;

	public int stoneOfDino;
	public int stoneOfDinoMastery;
	public static int stoneOfShielding;
	public int stoneOfChoice = 0;
	public int stoneOfHatcher;
	public int stoneOfIceDelay;
	public static int stoneOfRotate;
	public static int stoneOfFungus;
	public static int extraPrecision;
	public static int groundhog;
	public static int bubblePack;
	public static int acorn;
	public int extraBubbles;
	public int[] levelStars = new int[3];

	public static bool _helper_Unhatch = false;
	public static bool _helper_Immortal = false;
	public static bool _helper_Burst = false;
	public static bool _helper_Diffuse = false;
	public static bool _helper_Cure = false;
	public static bool _helper_Snail = false;

	public static GameObject beezAnimationContainer;
	
	public static int GOOD_POP;
	public static int GOOD_DROP;
	public static int GREAT_POP;
	public static int GREAT_DROP;
	
	/// <summary>
	/// Number of bubbles that the "bubbles" booster adds in Start.
	/// </summary>
	private int extraBubblesAmount = 7;

	private LevelData currentLevel;
	private ConfigModel _configModel;
	private UserModel _userModel;
	private EventManager _eventManager;
	private PopupManager _popupManager;
	private SaveUserRemote _saveUserRemote;
	private GameModel _gameModel;
	
	public GamePlayGUIControl _gui;
	
	public static bool isLevelCompeed;
	
	public PlayerControler _playerControler;
	
	public Collider TopCollider;
	public GameObject TopBubblecCollider;

	/// <summary>
	/// Holds a server reply that reached showResult before winPopupOver set winPopupTimeUp, so the
	/// reply can be replayed later.
	/// </summary>
	private Hashtable finalResultData;
	private bool winPopupTimeUp;

	public GameObject backendDelayPopup;
	/// <summary>
	/// UTC time at which ShowBackendPopup opened the popup; HideBackendPopup uses it to enforce the
	/// minimum show time.
	/// </summary>
	private DateTime backendDelayPopupShowBegin;

	private NeedMoreBubblesTransparentController needMoreBubblesController;
	
	private ItemData _minus3holesOnStart;
	
	public TextMesh _playerBubbles;
	
	/// <summary>
	/// Resets the helper flags and two booster statics, loads the level's bubble count and star
	/// thresholds, and registers the handlers that Clean later removes. The config, user and game
	/// models must exist, because their results are used without a null check.
	/// </summary>
	protected override void Init() {
		
		stoneOfRotate = 0;
		stoneOfShielding = 0;
		
		beezAnimationContainer = GameObject.Find("beezAnimation");
		// GameObject.Find only returns active objects, so the container must be active in the
		// scene when this runs; it is hidden right after it is found.
		beezAnimationContainer.SetActive(false);
		
		backendDelayPopup.SetActive(false);
		
		DisasterHitLimit = 0;
		
		_helper_LookUp = true;
		_helper_Unhatch = false;
		_helper_Immortal = false;
		_helper_Burst = false;
		_helper_Diffuse = false;
		_helper_Cure = false;
		_helper_Snail = false;
		
		_configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
        _gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
        _popupManager = _mainObject.GetComponent<PopupManager>();
		_eventManager = _mainObject.GetComponent<EventManager>();
		
		currentLevel = _configModel.GetLevel(_userModel.CurrentLevel);
		playerScore = 0;
		playerBubbles = currentLevel.bubblesNum;
		// getStarValue and Restart index entries 0 to 2, so the level must define at least three
		// thresholds.
		levelStars = currentLevel.stars.ToArray();
		
		GOOD_DROP = _configModel.gameConfig.GoodDrop;
		GOOD_POP = _configModel.gameConfig.GoodPop;
		GREAT_DROP = _configModel.gameConfig.GreatDrop;
		GREAT_POP = _configModel.gameConfig.GreatPop;
		
		_eventManager.AddHandler("ExtraBubblesEvent", bubblesUpdate);
		
		_eventManager.AddHandler("EndLevelEvent", finishLoseLevel);
		
		// A positive value selects the tutorial, which is passed to the popup through PopupData.
		int tutShow = _configModel.appConfig.chceckTutorialStatus(_userModel.CurrentLevel);
		if (tutShow > 0) {
			GameObject tutPopup = _popupManager.CreatePopup("Tutorial_popup");
			tutPopup.AddComponent<PopupData>().data = tutShow;
			_popupManager.ShowPopup(tutPopup);
		}
		
		needMoreBubblesController = buyExtraBubbles.GetComponentInChildren<NeedMoreBubblesTransparentController>();
	}

	private bool updateBubbles;
	/// <summary>
	/// bubblesUpdate only raises updateBubbles, so the player controller refresh and the GUI redraw
	/// happen once, on the next frame. AddPlayerBubbles(0) only redraws the count.
	/// </summary>
	private void Update(){
		if (updateBubbles) {
			_playerControler.UpdateBubbles();
			updateBubbles = false;
			AddPlayerBubbles(0);
		}
	}
	
	/// <summary>
	/// Unregisters exactly the two handlers that Init added and drops the model references.
	/// OnDestroy calls it.
	/// </summary>
	protected override void Clean(){
		_eventManager.RemoveHandler("EndLevelEvent", finishLoseLevel);
		_eventManager.RemoveHandler("ExtraBubblesEvent", bubblesUpdate);
		_configModel = null;
		_userModel = null;
		_gameModel = null;
		_popupManager = null;
		_eventManager = null;
		finalResultData = null;
	}
	
	/// <summary>
	/// Finishes the level the first time the cage count reaches zero. isLevelCompeed then blocks
	/// any further call to FinishLevel.
	/// </summary>
	public void UpdateCagesToWin(int cages)
	{
		if (isLevelCompeed) {
			return;
		}
		if (cages == 0)
		{
			FinishLevel();
		}
	}
	
	/// <summary>
	/// Resets the static booster counters for the new level, sets both score multipliers to 5 and
	/// reads the boosters from _gameModel, which Init must already have filled.
	/// </summary>
	void Start () {
		stoneOfShielding = 0;
		stoneOfFungus = 0;
		stoneOfRotate = 0;
		
		_baseGameplayMultiplier = 5;
		_actualGameplayMultiplier = 5;
		
		endGameCollider.SetActive(false);

		_saveUserRemote = this.gameObject.GetComponent<SaveUserRemote>();
		
		DisasterHitLimit = 0;
		stoneOfChoice = 0;
		
		_gui = this.gameObject.GetComponent<GamePlayGUIControl>();
		
		// Adding zero pushes the current score, coins and cash to the GUI, and dispatches coin and
		// cash events, without changing any value.
		AddPlayerScore(0);
		AddPlayerCoins(0);
		AddPlayerCash(0);
		
		// These items, apart from rotate, infect and snail, are dereferenced without a null check, so
		// they must exist in the game model.
		ItemData choice = _gameModel.getItem("choice");
		ItemData hatcher = _gameModel.getItem(23);
		ItemData iceDelay = _gameModel.getItem(26);
		ItemData disasterLimit = _gameModel.getItem(28);
        ItemData rotate = _gameModel.getItem(24);
        ItemData infect = _gameModel.getItem(27);
		ItemData snail = _gameModel.getItem("snail");
		// A missing snail item turns the snail helper off instead of throwing.
		_helper_Snail = snail != null ? snail.quantity > 0 : false;
		
		_helper_Unhatch = true;
		_helper_Diffuse = true;
		_helper_Immortal = true;
		_helper_Burst = true;
		_helper_Cure = true;

		stoneOfChoice = choice.quantity;
		stoneOfHatcher = hatcher.quantity;
		stoneOfIceDelay = iceDelay.quantity;
		DisasterHitLimit = disasterLimit.quantity;
        stoneOfRotate = rotate != null ? rotate.quantity : 0;
        stoneOfFungus = infect != null ? infect.quantity : 0;

		// Each one-shot booster is copied to its static counter before one unit is taken, so the
		// level sees the count held at start while the model ends up one lower. For example, 3
		// groundhogs give groundhog = 3 and leave the item at 2. A count of zero is left as it is.
		ItemData groundhogData = _gameModel.getItem("groundhog");
		groundhog = groundhogData.quantity;
		if (groundhogData.quantity > 0) {
			groundhogData.quantity--;
		}

		int xBubbles = 0;
		ItemData bubblePackData = _gameModel.getItem("pack");
		bubblePack = bubblePackData.quantity;
		if (bubblePackData.quantity > 0) {
			bubblePackData.quantity--;
		}

		ItemData precisionData = _gameModel.getItem("precision");
		extraPrecision = precisionData.quantity;
		if (precisionData.quantity > 0) {
			precisionData.quantity--;
		}

		ItemData acornData = _gameModel.getItem("acorn");
		acorn = acornData.quantity;
		if (acornData.quantity > 0) {
			acornData.quantity--;
		}

		// This booster spends one unit to add extraBubblesAmount bubbles. For example, a level
		// with 20 bubbles starts with 27, and the player controller is told about the extra 7.
		ItemData bubblesData = _gameModel.getItem("bubbles");
		if (bubblesData.quantity > 0) {
			bubblesData.quantity--;
			playerBubbles += extraBubblesAmount;
			xBubbles += extraBubblesAmount;
		}

		if (xBubbles > 0) {
			_playerControler.NotifyAdditionalBubbles( xBubbles, 1f);
		}

		isLevelCompeed = false;
		
		// Redraws the bubble count after any booster bonus.
		AddPlayerBubbles(0);
		
		levelInfo.text = _userModel.CurrentLevel.ToString();
		boostersLabel.text = _gameModel.GetText("label_Boosters");
		helpersLabel.text = _gameModel.GetText("label_Helpers");
		buyChestuntLabel.text = _gameModel.GetText("btn_buyAcorn");
	}
	
	/// <summary>
	/// Handler for ExtraBubblesEvent. It adds the event's bubbles to the count at once and leaves
	/// the controller refresh and the redraw to the next Update.
	/// </summary>
	protected virtual void bubblesUpdate(IEvent evt){
		int bubblesToAdd = (evt as ExtraBubblesEvent).bubblesToAdd;
		_playerControler.NotifyAdditionalBubbles(bubblesToAdd);
		playerBubbles = playerBubbles + bubblesToAdd;
		updateBubbles = true;
	}

	/// <summary>
	/// Redraws the bubble count one second after the coroutine starts.
	/// </summary>
	public IEnumerator UPdateTextField(){
		yield return new WaitForSeconds(1);
		AddPlayerBubbles(0);
	}
	
	public int GetPlayerScore() {
		return playerScore;
	}
	
	public void ShowBackendPopup() {
		// Cancels any pending hide, so a hide scheduled earlier cannot close the newly shown
		// popup. Stopping by name works because the hide coroutine is always started by name.
		base.StopCoroutine("HideBackendDelayPopup");
		backendDelayPopup.SetActive(true);
		backendDelayPopupShowBegin = DateTime.UtcNow;
	}
	
	/// <summary>
	/// Keeps the popup visible for at least BACKEND_DELAY_POPUP_MIN_SHOW_TIME seconds. If it has
	/// been up for less, a coroutine hides it after the remaining time; with a 1 s minimum, a popup
	/// shown for 0.4 s stays up 0.6 s more.
	/// </summary>
	public void HideBackendPopup() {
		float showTime = (float) (DateTime.UtcNow - backendDelayPopupShowBegin).TotalSeconds;
		
		if (showTime >= BubbleConsts.BACKEND_DELAY_POPUP_MIN_SHOW_TIME) {
			backendDelayPopup.SetActive(false);
		} else {
			base.StartCoroutine("HideBackendDelayPopup", BubbleConsts.BACKEND_DELAY_POPUP_MIN_SHOW_TIME - showTime);
		}
	}
	
	/// <summary>
	/// Shows the popup for a fixed BACKEND_POPUP_DELAY and replaces any pending hide.
	/// </summary>
	public void showBackendDelayPopup() {
		base.StopCoroutine("HideBackendDelayPopup");
		backendDelayPopup.SetActive(true);
		base.StartCoroutine("HideBackendDelayPopup", BubbleConsts.BACKEND_POPUP_DELAY);
	}
	
	IEnumerator HideBackendDelayPopup(float delay)
	{
		yield return new WaitForSeconds(delay);
		backendDelayPopup.SetActive(false);
	}
	
	/// <summary>
	/// Adds the value to both the total score and the current-level score; SetPlayerScore
	/// overwrites both.
	/// </summary>
	public void AddPlayerScore(int _value) {
		playerScore += _value;
		playerScoreCurrentLevel += _value;
		
		_gui.SetScore(playerScore);
	}
	
	public void SetPlayerScore(int value) {
		playerScore = value;
		playerScoreCurrentLevel = value;
		
		_gui.SetScore(playerScore);
	}
	
	/// <summary>
	/// Resets the static completion flag, so the next level does not start as already completed,
	/// then unregisters the handlers.
	/// </summary>
	void OnDestroy() {
		if(_popupManager) {
			_popupManager.RemoveAll();
		}
		isLevelCompeed = false;
		Clean();
	}

	public int GetCurrentPlayerScore() {
		return playerScoreCurrentLevel;
	}
	
	public int GetPlayerCoins() {
		return _userModel.Coins;
	}

	/// <summary>
	/// Changes the user model's coin total, and the dispatched event carries the change itself
	/// rather than the new total.
	/// </summary>
	public void AddPlayerCoins(int _value) {
		_userModel.Coins+=_value;
		
		_eventManager.DispatchEvent(new CoinsEvent(_value));
	}
	
	public int GetPlayerCash() {
		return _userModel.Cash;
	}
	
	public void AddPlayerCash(int _value) {
		_userModel.Cash+=_value;
	
		_eventManager.DispatchEvent(new CashEvent(_value));
	}

	/// <summary>
	/// Started when the bubbles run out. After one second it opens the no-bubbles popup unless the
	/// level has finished in the meantime. FinishLevelCoroutine, Restart and showResult stop it by
	/// name.
	/// </summary>
	IEnumerator DelayTest (){
		yield return new WaitForSeconds(1f);
		if(!isLevelCompeed){
			needMoreBubblesController.PlayMoveOutAnimation();
			BubbleConsts.SHOW_NO_BUBBLES_NO_BUBBLE = true;
			var popup = _popupManager.CreatePopup("NoBubbles_popup");
			_popupManager.ShowPopup(popup);
		}
	}
	
	/// <summary>
	/// Takes one bubble per shot and never goes below zero. Below 5 it slides the need-more-bubbles
	/// prompt in; at 0 it slides the prompt out and starts DelayTest. For example, going from 5 to
	/// 4 shows the prompt, and going from 1 to 0 hides it and schedules the popup.
	/// </summary>
	public void DecreasePlayerBubbles() {
		if(playerBubbles > 0){
			playerBubbles--;
			
			if ((playerBubbles < 5) && (!isLevelCompeed)) {
				needMoreBubblesController.PlayMoveInAnimation();
			}
			
			if(playerBubbles <= 0){
				needMoreBubblesController.PlayMoveOutAnimation();
				playerBubbles = 0;
				StartCoroutine("DelayTest");
			}
			_gui.SetPlayerBubbles(playerBubbles);
		}
	}
	
	public void AddPlayerBubbles(int _value) {
		playerBubbles += _value;
		
		_gui.SetPlayerBubbles(playerBubbles);
	}
	
	public int GetPlayerBubbles() {
		return playerBubbles;
	}
	
	public void SetPlayerBubbles(int _value) {
		playerBubbles = _value;
		
		_gui.SetPlayerBubbles(playerBubbles);
	}

	private void FinishLevel() {
		isLevelCompeed = true;
		StartCoroutine(FinishLevelCoroutine());
	}

	/// <summary>
	/// Records the bubbles left, drops all bubbles, and after 3.5 s tells the player object to stop
	/// shooting. Both targets are found by their exact scene object names.
	/// </summary>
	IEnumerator FinishLevelCoroutine() {
		StopCoroutine("DelayTest");
		endShoottingBubbles = playerBubbles;
		GameObject.Find("-MainComponents").SendMessage("EndDropAllBubbles");
		yield return new WaitForSeconds(3.5f);
		GameObject.Find("-Player_Prefab").SendMessage("EndShooting");
	}
	
	/// <summary>
	/// Maps a score to 0 to 3 stars against ascending thresholds. With thresholds 100, 200 and 300,
	/// a score of 99 gives 0, 150 gives 1, 250 gives 2, and 300 or more gives 3.
	/// </summary>
	private int getStarValue(int currentScore) {
		
		if (currentScore < levelStars[0]) {
			return 0;
		} 
		if (currentScore > levelStars[2]) {
			return 3;
		}
		if ((currentScore >= levelStars[0])  && (currentScore < levelStars[1])) {
			return 1;
		}
		if ((currentScore >= levelStars[1]) && (currentScore < levelStars[2])) {
			return 2;
		}
		if (currentScore >= levelStars[2]) {
			return 3;
		}

		return 0;
	}
	private bool restartLock = false;
	/// <summary>
	/// Runs only once per instance, because restartLock is never cleared. A total score below the
	/// first threshold shows the no-bubbles popup and returns without saving. Otherwise it opens
	/// the win popup, starts the one-second winPopupOver timer, fills in and runs the remote save,
	/// and updates the local score and stars.
	/// </summary>
	public void Restart() {
		if(!restartLock){
			restartLock = true;
			stars = getStarValue(playerScoreCurrentLevel);
			if(playerScore < levelStars[0]){
				needMoreBubblesController.PlayMoveOutAnimation();
				BubbleConsts.SHOW_NO_BUBBLES_NO_STAR = true;
				Debug.Log("END GAME NO STAR");
				var popup1 = _popupManager.CreatePopup("NoBubbles_popup");
				_popupManager.ShowPopup(popup1);
				return;
			}

			StopCoroutine("DelayTest");
			
			winPopupTimeUp = false;
			
			finalResultData = null;
			
			GameObject popup = _popupManager.CreatePopup("Win_popup");
			
			// finalLevel is true only when this level's number equals the number of configured
			// levels.
			popup.GetComponent<WinPopup>().finalLevel = (currentLevel.number == _configModel.Levels.Count) ? true : false;
			
			_popupManager.ShowPopup(popup);
			
			StartCoroutine("winPopupOver");
			
			_saveUserRemote.cashSpent = 0;
			_saveUserRemote.coinsSpent = 0;
			_saveUserRemote.level = currentLevel.number;
			_saveUserRemote.isCompleted = true;
			
			_saveUserRemote.score = playerScoreCurrentLevel;
			_saveUserRemote.stars = stars;
			
			// showResult receives the server reply, which may arrive before or after winPopupOver
			// fires.
			_saveUserRemote.onComplete += showResult;
			
			_userModel.UpdateLevelScore(playerScoreCurrentLevel, currentLevel.number);
			_userModel.UpdateLevelStar(stars, currentLevel.number);
			_saveUserRemote.Execute();
		}
	}

	/// <summary>
	/// Marks the win popup's minimum time as over and replays any reply that showResult has already
	/// stored.
	/// </summary>
	IEnumerator winPopupOver() {
		yield return new WaitForSeconds(1);
		winPopupTimeUp = true;
		if (finalResultData != null) {
			showResult(finalResultData);
		}
	}
	
	private bool showResultLock = false;
	/// <summary>
	/// Shows the result popup only after both the one-second timer and the server reply have
	/// happened, in either order, and only once because of showResultLock. The reply must hold an
	/// int under goldWon, since the value is unboxed with a cast.
	/// </summary>
	private void showResult(Hashtable responseData) {
		if (!winPopupTimeUp) {
			finalResultData = responseData;
			return;
		}
		if(!showResultLock){
			showResultLock = true;
			StopCoroutine("DelayTest");
			GameObject _popup = _popupManager.CreatePopup("Result_popup");

			ResultData data = new ResultData();
			data.stars = stars;
			data.result = true;
			data.goldWon = (int) responseData["goldWon"];
			data.currentLevelScore = playerScoreCurrentLevel;
			_userModel.inviteToShow = true;
			_popup.GetComponent<ResultPopup>().resultData = data;
			_popupManager.ShowPopup(_popup);
			_popupManager.HideLastPopup();
		}
	}

	#region Standard variables declaration
	private bool finishLoseLevelLock = false;
	#endregion
	
	
	#region Standard methods implementation
	/// <summary>
	/// Handler for EndLevelEvent. It shows a lost result once, using stars as last set by Restart,
	/// or 0 if Restart never ran.
	/// </summary>
	protected virtual void finishLoseLevel(IEvent evt){
		if(!finishLoseLevelLock){
			finishLoseLevelLock = true;
			GameObject _popup = _popupManager.CreatePopup("Result_popup");
			
			ResultData data = new ResultData();
			data.stars = stars;
			data.result = false;
			_popup.GetComponent<ResultPopup>().resultData = data;
			_popupManager.ShowPopup(_popup);
			_popupManager.HideLastPopup();
		}
	}
	#endregion
	
	
	#region Standard methods declaration
	private void ShowPopup(){
	}
	#endregion

	#region Getter instance

	/// <summary>
	/// Depends on currentLevel, which Init loads.
	/// </summary>
	public int CurrentLevelNumber{
		get{
			return currentLevel.number;
		}
	}
	#endregion


}
