/*
 * Runs the player's bubble launcher: it keeps up to three loaded bubbles (actualBall is fired,
 * nextBall follows, firstBall is a third slot shown only while the player has stoneOfChoice) plus
 * a hidden stack of displaced bubbles that refills the third slot. TestShootDevice, called every
 * frame from Update, classifies the first touch as a tap by duration and travel, raycasts it, and
 * either handles a HUD collider on layer 13 (acid button, swap plane) or fires actualBall into the
 * GamePlayArea after recording an undo step. A shot or a spider steal starts a two-phase reload:
 * PrepareFirstPhase shifts the bubbles forward and hands them to the switcher to animate, and
 * FinalizePrepare re-enables shooting 0.2 s later. The flags prepare, snapBall, rotateBubbles,
 * ready and the static freezeShoot fields gate input. Methods that change the pool first settle
 * any pending reload or swap through the Instantly methods. At level end EndShooting fires the
 * remaining bubbles one by one as fruit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BubblesEngine;

/// <summary>
/// Each bubble slot is held twice: as a scene object and as the prefab it came from. Every swap
/// moves both together, because firing and undo read the prefab fields.
/// </summary>
public class PlayerControler : BaseBehaviour {
	/// <summary>
	/// A touch must end less than 0.18 s after its Began phase to count as a tap, measured through
	/// tapTime.
	/// </summary>
	private const float maxTimeToTap = 0.18f;
	
	/// <summary>
	/// Duration in seconds of the lerp that carries a stolen bubble toward the spider anchor.
	/// WaitForSpider waits the same time before it destroys the bubble.
	/// </summary>
	private static readonly float STEAL_TOTAL_TIME = 0.15f;


	private Aim aimComponent;
	
	/// <summary>
	/// Refilled from the level grid on every UpdateBubbles call. GetRandomColorBubblePrefab picks
	/// from it uniformly, so it must hold at least one entry whenever a new bubble is generated.
	/// </summary>
	private Bubble[] availableBubbles;
	
	/// <summary>
	/// Optional popup showing "+N" when bubbles are granted. Start caches its Animation and
	/// TextMesh, and each is checked before use.
	/// </summary>
	public GameObject additionalBubblesNotification;
	private Animation additionalBubblesNotificationAnimation;
	private TextMesh additionalBubblesNotificationTextMesh;
	
	static public PlayerControler Instance 
	{
		get
		{
			// Looks the object up by name on every access and does not cache the result, so
			// repeated calls repeat the scene search.
			return (GameObject.Find("-Player_Prefab").GetComponent<PlayerControler>());
		}
	}
	
	/// <summary>
	/// Switcher that animates bubble moves. This class only fills in its three slot entries
	/// (buuble, goUp, targetPosition, middlePosition, onTheMove) and clears them again when a move
	/// ends.
	/// </summary>
	private GameplazBubbleSwitcher _SwitchController;
	
	public Animation _switchBubbleAnimation;
	
	public Transform swipeTarget;

	/// <summary>
	/// Tapping this collider swaps bubbles. UpdateSwitchPlane enables it only while more than one
	/// bubble remains.
	/// </summary>
	public Collider SwithPlane;
	public LevelControl _lvlControl;
	
	/// <summary>
	/// Set through AllowPlayerToPlay. While false, TestShootDevice ignores all touches.
	/// </summary>
	private bool _isInGame = true;
	public LayerMask _mask;
	//Bubbles
	public GameObject[] standardBalls;
	public GameObject[] specialBalls;
	
	
	public GameObject NestDestroyFX;
	
	public GameObject actualBall;
	public GameObject nextBall;
	public GameObject firstBall;
	
	
	
	//Animations
	public ParticleEmitter magicDustAnimation;
	
	/// <summary>
	/// Prefab counterparts of actualBall, nextBall and firstBall. FireActualBubble copies
	/// actualBallPrefab's Bubble onto the fired ball, and the undo step rebuilds all three slots
	/// from these fields.
	/// </summary>
	private GameObject actualBallPrefab = null;
	private GameObject nextBallPrefab = null;
	private GameObject firstBallPrefab = null;
	
	public Transform firstBallSlot;
	public Transform nextBallSlot;
	public Transform actualBallSlot;
	
	/// <summary>
	/// True from the end of PrepareFirstPhase until FinalizePrepare, which spans the 0.2 s reload
	/// animation. Shooting is blocked while it is set.
	/// </summary>
	private bool snapBall = false;
	
	/// <summary>
	/// prepare is true from StartPrepare until PrepareFirstPhase runs. ready is false from a shot
	/// until FinalizePrepare.
	/// </summary>
	private bool prepare = false;
	private bool ready = false;
	
	/// <summary>
	/// Any of these set to true blocks shooting. freezeShoot is driven only by the reload cycle
	/// here. Being static, the flags outlive this instance, so Start resets two of them.
	/// </summary>
	private static bool freezeShoot = false;
	public static bool freezeShootForLookup = false;
	public static bool freezeShootForBubblesLogic = false;
	
	public GamePlayUserData playerData;

	public LevelGridLoader _levelGrid;

	public LevelControl _levelControl;
	
	/// <summary>
	/// Stack of inactive bubbles pushed out of the third slot by addBubbleToPool. The last element
	/// is popped back into firstBall, so the most recently displaced bubble returns first. Both
	/// lists must stay the same length and order.
	/// </summary>
	private List<GameObject> ballsToRestore = new List<GameObject>();
	private List<GameObject> ballsToRestorePrefabs = new List<GameObject>();

	/// <summary>
	/// True during the 0.2 s swap animation. It blocks shooting and further swaps until StopRotate
	/// clears it.
	/// </summary>
	private bool rotateBubbles = false;
	
	public GameObject paintButton;
	public GameObject shockButton;
	public GameObject meteorButton;
	public GameObject lavaButton;
	public GameObject acidButton;

	public GamePlayUserData _userData;

	public GameModel _gameModel;

	//sounds

	private GamePlaySoundController _sounControler;
	
	//acidController
	public GamePlayAcidController acidController;
	public Transform emiter;
	
	public HellpersController _hellpers;

	private Camera _currentCamera;

	private bool isClicked = false;

	public static bool WAIT_FOR_DROPTEST = false;

	public Transform _emiter;
	
	private EventManager eventManager;
	private UndoManager undoManager;
	
	/// <summary>
	/// Total finger travel in pixels that a tap may have. Awake scales it to the screen density.
	/// </summary>
	private float maxTapDistanceForClick = 1;
	
	/// <summary>
	/// Spider-steal state. While _stealBubble is set, Update moves _stealBubbleObject from
	/// stealBubbleStartPosition toward the spider, and stealTime counts the elapsed part of
	/// STEAL_TOTAL_TIME.
	/// </summary>
	private bool _stealBubble = false;
	private GameObject _stealBubbleObject = null;
	public Transform[] _spiderPositions;
	/// <summary>
	/// 0 when the nest lies left of the aim, otherwise 1. It indexes _spiderPositions.
	/// </summary>
	private int _spiderSlot;
	private Vector3 stealBubbleStartPosition;
	private Vector3 stealBubbleTargetPosition;
	private float stealTime;
	
	/// <summary>
	/// Tap detection state. tapTime and tapDistance accumulate from the Began phase until Ended,
	/// and waitForTap keeps tapTime updating in between.
	/// </summary>
	private bool isTap = false;
	private float tapTime;
	private float tapDistance;
	private float startTime;
	private bool waitForTap = false;
	
	// Power Up Anim
	public  Collider[] powerups = new Collider[5];
	
	
	private void Awake()
	{
		// Cached here so that OnDestroy can unregister the event handler and clear the undo
		// history without looking the singletons up again.
		eventManager = Singleton<EventManager>.Instance;
		undoManager = Singleton<UndoManager>.Instance;
		
		aimComponent = GetComponent<Aim>();
		
		_sounControler = GameObject.Find("-Sounds").GetComponent<GamePlaySoundController>();
		
		_currentCamera = Camera.main;
		
		// Four special-bubble buttons route their tap to getSpecialBubble. acidButton is not
		// subscribed; the acid flow returns through the ThrowAnimationComplete event instead.
		paintButton.GetComponent<Button>().onTapEnd += getSpecialBubble;
		shockButton.GetComponent<Button>().onTapEnd += getSpecialBubble;
		meteorButton.GetComponent<Button>().onTapEnd += getSpecialBubble;
		lavaButton.GetComponent<Button>().onTapEnd += getSpecialBubble;
		
		_SwitchController = gameObject.GetComponent<GameplazBubbleSwitcher>(); 
		
		// When the acid throw animation finishes, chestuntBubbleReplace loads specialBalls[3] as
		// the actual bubble.
		eventManager.AddHandler("ThrowAnimationComplete", throwAcidAnimationCompleteHandler);

		//Powers
		powerups[0] = GameObject.Find("BuyColorBubble").collider;
		powerups[1] = GameObject.Find("BuyEnergyBubble").collider;
		powerups[2] = GameObject.Find("BuyLavaBubble").collider;
		powerups[3] = GameObject.Find("BuyMeteorBubble").collider;
		powerups[4] = GameObject.Find("buyAcidBtn").collider;
		
		// Sets the threshold to a tenth of an inch in pixels, with a floor of 5. For example, 160
		// dpi gives 16 px, and 40 dpi gives 4, which is raised to 5.
		maxTapDistanceForClick = Screen.dpi * 0.1f;
		if (maxTapDistanceForClick < 5) {
			maxTapDistanceForClick = 5;
		}
	}
	
	/// <summary>
	/// Unregisters the handler added in Awake and clears the undo history, since the recorded steps
	/// capture this instance's fields and scene objects.
	/// </summary>
	private void OnDestroy()
	{
		if(eventManager) {
			eventManager.RemoveHandler("ThrowAnimationComplete", throwAcidAnimationCompleteHandler);
		}
		if(undoManager) {
			undoManager.ClearHistory();
		}
		
		eventManager = null;
		undoManager = null;
	}
	
	/// <summary>
	/// Caches the notification components, sets the tooltip texts and resets the static freeze
	/// flags. UpdateBubbles then builds the initial slots from the current bubble count.
	/// </summary>
	private void Start()
	{
		if(additionalBubblesNotification) {
			additionalBubblesNotificationAnimation = additionalBubblesNotification.GetComponent<Animation>();
			additionalBubblesNotificationTextMesh = additionalBubblesNotification.GetComponent<TextMesh>();
		}
		
		_emiter = GameObject.Find("TargetShooter").transform;
		initTooltip();
		
		ready = true;
		freezeShoot = false;
		freezeShootForBubblesLogic = false;
		
		UpdateBubbles();
	}

	/// <summary>
	/// Reconciles the slots with the bubble counter. Slot k (actual = 0, next = 1, first = 2)
	/// survives only while the count exceeds k, and the hidden stack may keep count minus 3
	/// bubbles. Surviving objects are reused and any empty slot gets a random color from the grid.
	/// </summary>
	public void UpdateBubbles()
	{
		Quaternion rotation = new Quaternion(0, 180, 0, 0);
		int bubblesNumber = playerData.GetPlayerBubbles();
		
		// Re-read on every call, so newly generated bubbles use colors taken from the level grid.
		availableBubbles = _levelGrid.GetMostPopularColorBubblePrefabs();
		
		if (((actualBall != null) && (bubblesNumber <= 0)))
		{
			Object.Destroy(actualBall);
			actualBall = null;
			actualBallPrefab = null;
		}
		
		if ((nextBall != null) && bubblesNumber <= 1)
		{
			Object.Destroy(nextBall);
			nextBall = null;
			nextBallPrefab = null;
		}
		
		if ((firstBall != null) && bubblesNumber <= 2)
		{
			Object.Destroy(firstBall);
			firstBall = null;
			firstBallPrefab = null;
		}

		// The stack keeps the smaller of its size and count minus 3, clamped to 0, and destroys
		// the rest from the top. Example: count 4 with 3 stacked keeps 1 and removes 2; count 2
		// removes all.
		int ballsToKeepBack = ballsToRestore.Count < (bubblesNumber - 3) ? ballsToRestore.Count : (bubblesNumber - 3);
		if (ballsToKeepBack < 0) {
			ballsToKeepBack = 0;
		}
		int ballsToRemove = ballsToRestore.Count - ballsToKeepBack;
		if (ballsToRemove > 0) {
			for (int i = ballsToKeepBack; i < ballsToRestore.Count; i++) {
				Object.Destroy(ballsToRestore[i]);
			}
			ballsToRestore.RemoveRange(ballsToKeepBack, ballsToRemove);
			ballsToRestorePrefabs.RemoveRange(ballsToKeepBack, ballsToRemove);
		}

		// Fills empty slots in order: actual when count > 0, next when count > 1, first when count
		// > 2. Each new bubble gets the aim's collision manager.
		if ((bubblesNumber > 0) && (actualBall == null))
		{
			actualBallPrefab = GetRandomColorBubblePrefab();
			actualBall = Instantiate(actualBallPrefab, actualBallSlot.position, rotation) as GameObject;
			actualBall.GetComponent<Bubble>().collisionManager = aimComponent.collisionManager;
		}
		
		if ((bubblesNumber > 1) && (nextBall == null))
		{
			nextBallPrefab = GetRandomColorBubblePrefab();
			nextBall = Instantiate(nextBallPrefab, nextBallSlot.position, rotation) as GameObject;
			nextBall.GetComponent<Bubble>().collisionManager = aimComponent.collisionManager;
		}
		
		if ((bubblesNumber > 2) && (firstBall == null))
		{
			firstBallPrefab = GetRandomColorBubblePrefab();
			firstBall = Instantiate(firstBallPrefab, firstBallSlot.position, rotation) as GameObject;
			firstBall.GetComponent<Bubble>().collisionManager = aimComponent.collisionManager;
		}
		
		// Refreshed after the slots settle, because the aim color comes from actualBall.
		UpdateAimColor();

		UpdateBubblesPosition();
		UpdateBubblesVisibility();
		UpdateSwitchPlane();
	}
	
	void DisablePowerUps (){
		foreach (var item in powerups)
		{
			if(item) item.enabled =  false; 
		}
	}
	void EnablePowerUps (){
		foreach (var item in powerups)
		{
			if(item) item.enabled =  true; 
		}
	}
	
	/// <summary>
	/// Chooses the spider on the nest's side of the aim, then delays the steal check through
	/// SpiderCheckDelay.
	/// </summary>
	public void RunNestCorutine(Bubble spiderNest)
	{
		_spiderSlot = spiderNest.gameObject.transform.position.x < aimComponent.transform.position.x ? 0 : 1;
		

		
		StartCoroutine("SpiderCheckDelay", spiderNest.gameObject);
	}
	
	/// <summary>
	/// After 0.2 s the check gives up if the nest object is gone or a steal is already running.
	/// Otherwise it restarts WaitForSpider, so at most one steal sequence runs at a time.
	/// </summary>
	IEnumerator SpiderCheckDelay(GameObject _nestObject)
	{
		yield return new WaitForSeconds(0.2f);
		if(!_nestObject) {
			yield break;
		}
		if(!_stealBubble)
		{
			StopCoroutine("WaitForSpider");
			StartCoroutine("WaitForSpider");		
		}
	}
	
	/// <summary>
	/// Enables the four booster tooltips and fills each with a title and an info text from the game
	/// model, joined by a line break.
	/// </summary>
	void initTooltip()
	{
		lavaButton.GetComponent<HUDTooltip>().isDisable = false;
		lavaButton.GetComponent<HUDTooltip>().description = _hellpers.GetTextFromGameModel ("booster_chestnut") + "\n"+ _hellpers.GetTextFromGameModel ("info_chestnut");
		meteorButton.GetComponent<HUDTooltip>().isDisable = false;
		meteorButton.GetComponent<HUDTooltip>().description = _hellpers.GetTextFromGameModel ("booster_meteor") + "\n"+ _hellpers.GetTextFromGameModel ("info_meteor");
		paintButton.GetComponent<HUDTooltip>().isDisable = false;
		paintButton.GetComponent<HUDTooltip>().description = _hellpers.GetTextFromGameModel ("booster_paint") + "\n"+ _hellpers.GetTextFromGameModel ("info_paint");
		shockButton.GetComponent<HUDTooltip>().isDisable = false;
		shockButton.GetComponent<HUDTooltip>().description = _hellpers.GetTextFromGameModel ("booster_shock") + "\n"+ _hellpers.GetTextFromGameModel ("info_shock");
	}
	
	public void AllowPlayerToPlay(bool _value){
		_isInGame = _value;
	}
	
	/// <summary>
	/// Swapping is not available in fever mode.
	/// </summary>
	private void TryRotateBubbles()
	{
		if (!_levelControl.IsFeverMode()) {
			RotateBubblesPreapare();
		}
	}
	
	/// <summary>
	/// Swaps the loaded bubbles and animates the move. With the third slot visible and all three
	/// bubbles present, it rotates actual←next←first←actual. With two bubbles it exchanges actual
	/// and next, and with fewer it does nothing. rotateBubbles stays set for the 0.2 s until
	/// StopRotateAfterDelay ends the swap.
	/// </summary>
	private void RotateBubblesPreapare()
	{
		if(rotateBubbles) {
			return;
		}
		
		// Snaps the objects to their current slots before the fields are reassigned, so each
		// animated move starts from a resting position.
		UpdateBubblesPosition();
		
		if(IsThirdBubbleVisible && (actualBall != null) && (nextBall != null) && (firstBall != null)) { 
			GameObject tempBallObject = actualBall;
			actualBall = nextBall;
			nextBall = firstBall;
			firstBall = tempBallObject;
			
			GameObject tempBallPrefab = actualBallPrefab;
			actualBallPrefab = nextBallPrefab;
			nextBallPrefab = firstBallPrefab;
			firstBallPrefab = tempBallPrefab;
			
			_SwitchController._ActualBall.buuble = actualBall;
			_SwitchController._ActualBall.goUp = true;
			_SwitchController._ActualBall.targetPosition = actualBallSlot.position;
			_SwitchController._ActualBall.onTheMove = true;
			// Each arc passes a middle point midway between the two slots in x and 0.5 above the
			// target in y. For example, slots at x 0 and 2 with target y -5 give a middle point of
			// (1, -4.5).
			_SwitchController._ActualBall.middlePosition = new Vector3((_SwitchController._ActualBall.targetPosition.x + nextBallSlot.position.x) / 2, _SwitchController._ActualBall.targetPosition.y + 0.5f, _SwitchController._ActualBall.targetPosition.z);
			
			_SwitchController._NextBall.buuble = nextBall;
			_SwitchController._NextBall.goUp = true;
			_SwitchController._NextBall.targetPosition = nextBallSlot.position;
			_SwitchController._NextBall.onTheMove = true;
			_SwitchController._NextBall.middlePosition = new Vector3((firstBallSlot.position.x + nextBallSlot.position.x) / 2, _SwitchController._NextBall.targetPosition.y + 0.5f, _SwitchController._NextBall.targetPosition.z);
			
			_SwitchController._FirstBall.buuble = tempBallObject;
			_SwitchController._FirstBall.goUp = true;
			_SwitchController._FirstBall.targetPosition = firstBallSlot.position;
			_SwitchController._FirstBall.onTheMove = true;
			// The bubble moving back to the third slot arcs through fixed world coordinates
			// instead of a computed midpoint.
			_SwitchController._FirstBall.middlePosition = new Vector3(7.6f, -5.7f, _SwitchController._FirstBall.targetPosition.z);

		} else if((actualBall != null) && (nextBall != null)){
			
			GameObject tempBallObject = actualBall;
			actualBall = nextBall;
			nextBall = tempBallObject;
			
			GameObject tempBallPrefab = actualBallPrefab;
			actualBallPrefab = nextBallPrefab;
			nextBallPrefab = tempBallPrefab;
			
			_SwitchController._ActualBall.buuble = actualBall;
			_SwitchController._ActualBall.goUp = true;
			_SwitchController._ActualBall.targetPosition = actualBallSlot.position;
			_SwitchController._ActualBall.onTheMove = true;
			_SwitchController._ActualBall.middlePosition = new Vector3((_SwitchController._ActualBall.targetPosition.x + nextBallSlot.position.x) / 2, _SwitchController._ActualBall.targetPosition.y + 0.5f, _SwitchController._ActualBall.targetPosition.z);
			
			_SwitchController._NextBall.buuble = nextBall;
			_SwitchController._NextBall.goUp = true;
			_SwitchController._NextBall.targetPosition = nextBallSlot.position;
			_SwitchController._NextBall.onTheMove = true;
			_SwitchController._NextBall.middlePosition = new Vector3((actualBallSlot.position.x + nextBallSlot.position.x) / 2, _SwitchController._NextBall.targetPosition.y + 0.5f, _SwitchController._NextBall.targetPosition.z);
			
			// In a two-bubble swap the third entry is cleared, so the switcher does not keep
			// moving an object from an earlier animation.
			_SwitchController._FirstBall.buuble = null;
			_SwitchController._FirstBall.goUp = false;
			_SwitchController._FirstBall.onTheMove = false;

		} else {
			return;
		}
		
		rotateBubbles = true;
		
		_switchBubbleAnimation.Play("switchBubble");
		
		StartCoroutine("StopRotateAfterDelay");
	}
	
	
	/// <summary>
	/// Adds the button's special bubble only when its purchase manager approves the cost.
	/// specialBubbleIndex selects the entry in specialBalls.
	/// </summary>
	void getSpecialBubble(GameObject button)
	{
		if(button.GetComponent<SimplePurchasableManager>().checkUserMoney()){
			int bubbleIndex = button.GetComponent<SimplePurchasableManager>().specialBubbleIndex;
			GameObject currentBubble = specialBalls[bubbleIndex];
			addBubbleToPool(currentBubble);
		}
	}
	
	public void AddRandomNormalBubbleToPool()
	{
		addBubbleToPool(GetRandomColorBubblePrefab());
	}
	
	
	/// <summary>
	/// bubbleIndex counts from 1, so 1 loads standardBalls[0].
	/// </summary>
	public void addSpecialBubbles(int bubbleIndex)
	{
		bubbleIndex--;
		GameObject currentBubble = standardBalls[bubbleIndex];
		addBubbleToPool(currentBubble);
	}
	
	public void addBubbleToPool(GameObject currentBubble)
	{
		addBubbleToPool(currentBubble, true);
	}
	
	public void NotifyAdditionalBubbles(int count) {
		NotifyAdditionalBubbles(count, 0);
	}
	
	/// <summary>
	/// A delay of zero or less shows the notification at once. Otherwise a coroutine shows it after
	/// the delay.
	/// </summary>
	public void NotifyAdditionalBubbles(int count, float afterDelay) {
		if(afterDelay <= 0) {
		    NotifyAdditionalBubblesInstantly(count);
		} else {
			StartCoroutine(NotifyAdditionalBubblesAfterDelay(count, afterDelay));
		}
	}
	
	private IEnumerator NotifyAdditionalBubblesAfterDelay(int count, float delay) {
		yield return new WaitForSeconds(delay);
		NotifyAdditionalBubblesInstantly(count);
	}
	
	/// <summary>
	/// A count of 0 shows nothing, and 3 shows "+3". Rewind restarts the animation from its
	/// beginning even if it is still playing.
	/// </summary>
	private void NotifyAdditionalBubblesInstantly(int count) {
		if(count != 0) {
			if (additionalBubblesNotificationTextMesh) {
				additionalBubblesNotificationTextMesh.text = "+" + count;
			}
			
			if (additionalBubblesNotificationAnimation) {
				additionalBubblesNotificationAnimation.Rewind();
				additionalBubblesNotificationAnimation.Play();
			}
		}
	}
	
	/// <summary>
	/// Inserts a bubble at the front of the queue and raises the counter by one. Example: slots
	/// A,B,C with an empty stack become X,A,B with C hidden on the stack. When actualBall is null,
	/// only the actual slot is filled. The pending swap and reload are settled first, so the slot
	/// fields are not reassigned in the middle of an animation.
	/// </summary>
	public void addBubbleToPool(GameObject currentBubble, bool withMagicDust)
	{
		if(currentBubble == null) {
			Debug.LogError("Null reference argument.");
			return;
		}
		
		StopRotateInstantly();
		
		FinalizePrepareInstantly();
		
		if(actualBall!=null)
		{
			
			if(firstBall!=null)	{
				ballsToRestore.Add(firstBall);
				ballsToRestorePrefabs.Add(firstBallPrefab);
				firstBall.SetActive(false);
			}	
			
			firstBall = nextBall;
			nextBall = actualBall;
			
			firstBallPrefab = nextBallPrefab;
			nextBallPrefab = actualBallPrefab;
		}
		
		actualBallPrefab = currentBubble;
		actualBall = Instantiate(actualBallPrefab, actualBallSlot.transform.position, new Quaternion(0, 180, 0, 0)) as GameObject;
		actualBall.GetComponent<Bubble>().collisionManager = aimComponent.collisionManager;
		
		playerData.AddPlayerBubbles(1);
		
		UpdateAimColor();
		
		UpdateBubblesPosition();
		UpdateBubblesVisibility();
		UpdateSwitchPlane();
		
		if(magicDustAnimation && withMagicDust)
		{
			magicDustAnimation.Emit();
		}
	}
	
	/// <summary>
	/// During a steal, the bubble is lerped from its start toward the anchor over STEAL_TOTAL_TIME
	/// using smoothDeltaTime. Input is then polled.
	/// </summary>
	void Update()
	{
		if(_stealBubble && (_stealBubbleObject)) {
			stealTime += Time.smoothDeltaTime;
			if(stealTime < STEAL_TOTAL_TIME) {
				float normalized = stealTime / STEAL_TOTAL_TIME;
				_stealBubbleObject.transform.position = Vector3.Lerp(stealBubbleStartPosition, stealBubbleTargetPosition, normalized);
			}
		}
		TestShootDevice();
		// The same frame also slerps the stolen bubble toward the spider slot at a rate of 8 ×
		// deltaTime, starting from wherever the lerp left it.
		if(_stealBubble) _stealBubbleObject.transform.position = Vector3.Slerp(_stealBubbleObject.transform.position,_spiderPositions[_spiderSlot].position, Time.deltaTime * 8);
	}
	
	private void FixedUpdate()
	{
		if(_isInGame)
		{
		}
	}
	
	/// <summary>
	/// Shows the loaded bubbles now and snaps them to their slots 0.2 s later.
	/// </summary>
	private IEnumerator SetBubble()
	{
		UpdateBubblesVisibility();
		yield return new WaitForSeconds(0.2f);
		
		UpdateBubblesPosition();
	}
	
	/// <summary>
	/// Tests the six neighbouring cells of a hex layout around mainObject: ±0.5 horizontally, or
	/// ±0.25 horizontally with ±0.45 vertically. It returns the free cell nearest to hitPoint. A
	/// cell counts as occupied when a 0.01-radius sphere touches a collider. If every cell is
	/// occupied, or none is closer than 100, it returns Vector3.zero.
	/// </summary>
	private Vector3 CheckShortestDistance(Vector3 hitPoint, Vector3 mainObject)
	{
		Vector3 newPoint = Vector3.zero;
	
		float minDistance = 100f;
	
		Vector3[] possiblePoints = new Vector3[6];
		possiblePoints[0] = new Vector3(mainObject.x + .5f, mainObject.y, mainObject.z);
		possiblePoints[1] = new Vector3(mainObject.x - .5f, mainObject.y, mainObject.z);
		possiblePoints[2] = new Vector3(mainObject.x + .25f, mainObject.y + .45f, mainObject.z);
		possiblePoints[3] = new Vector3(mainObject.x + .25f, mainObject.y - .45f, mainObject.z);
		possiblePoints[4] = new Vector3(mainObject.x - .25f, mainObject.y + .45f, mainObject.z);
		possiblePoints[5] = new Vector3(mainObject.x - .25f, mainObject.y - .45f, mainObject.z);
	
		foreach (Vector3 possiblePoint in possiblePoints) {
			if (!Physics.CheckSphere(possiblePoint, .01f) && (Vector3.Distance(hitPoint, possiblePoint) < minDistance)) {
				minDistance = Vector3.Distance(hitPoint, possiblePoint);
				newPoint = possiblePoint;
			}
		}
	
		return newPoint;
	}
	
	/// <summary>
	/// Returns true without any check.
	/// </summary>
	bool checkUserMonay()
	{
		return true;
	}
	
	/// <summary>
	/// Polls the first touch each frame, and only when every gate passes: bubbles left, in game,
	/// ready, no spider freeze, no freeze flags, no reload or swap in progress, and level not
	/// completed.
	/// </summary>
	private void TestShootDevice()
	{
		
		// Updated every frame while waiting, so on the Ended frame tapTime holds the full press
		// duration.
		if (waitForTap)
			tapTime = Time.time - startTime;
		

		if (Input.touchCount > 0 && playerData.GetPlayerBubbles() > 0 && _isInGame && ready && SpiderAnimControl.FREEZE == false && freezeShoot == false  && freezeShootForLookup == false && freezeShootForBubblesLogic == false && prepare == false && 
            snapBall == false && rotateBubbles == false && GamePlayUserData.isLevelCompeed == false)
		{
			Touch touch = Input.touches[0];
			
			if(touch.phase == TouchPhase.Began) {
				startTime = Time.time;
				tapDistance = 0;
				waitForTap = true;
			    isClicked = true;
			}
			
			// Travel is the sum of each frame's delta magnitude, including the Ended frame. For
			// example, moves of 2, 3 and 1 px add up to 6 px.
			if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended){
				tapDistance += touch.deltaPosition.magnitude;
			}
			
			if(touch.phase == TouchPhase.Ended)
			{
				waitForTap = false;
				// Example with a 16 px threshold: 0.12 s and 6 px is a tap, while 0.25 s or 20 px
				// is not.
				if (tapTime < maxTimeToTap && tapDistance <= maxTapDistanceForClick)
				{
					isTap = true;
					isClicked = true;
				}
				else 
				{
					isTap = false;
					isClicked = false;
				}
			}

			if (isTap && ready && touch.phase == TouchPhase.Ended)
			{
				isTap = false;
				tapTime = 0;
				startTime = 0;
				Ray ray = _currentCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				
				// Casts at most 20 units and only against the layers in _mask.
				if(Physics.Raycast(ray, out hit,20, _mask))
				{
					// Layer 13 holds HUD colliders. Any hit on it ends the tap here, even when the
					// name matches neither case below.
					if(hit.collider.gameObject.layer == 13)
					{
						if(hit.collider.gameObject.name == "BuyAcidBubble")
						{

								acidController.startThrowState();
						}
						else if(hit.collider.gameObject.name == "SwitchBubblePlane" && _isInGame)
						{
										
							TryRotateBubbles();
						}
						return;
					}

					// A positive counter with an empty actual slot is treated as an inconsistency.
					// It is logged and the tap is dropped without firing.
					if(actualBall == null) {
						if (playerData.GetPlayerBubbles() <= 0){
							Debug.LogError("Internal error. Player has no more bubbles. Shooting should be locked and popup with more bubbles should be showed.");
						} else {
							Debug.LogError("Internal error. Player has bubbles (bubbles counter is greater than 0) but actual bubble is null.");
						}
						return;
					}
							
					if(Input.touchCount > 0 || isClicked)
					{
						// Bubbles fire only when the ray hits the object named GamePlayArea.
						if(hit.collider.gameObject.name.Equals("GamePlayArea"))
						{

							_lvlControl.NotifyPlayerShoot();
						
							if(actualBall.particleEmitter != null)
							{
								actualBall.particleEmitter.ClearParticles();
							}

							{
								// Captures the slot prefabs and the stack prefabs before the shot.
								// Undo destroys the fired ball and the current slot objects,
								// rebuilds the slots from these prefabs and rebuilds the stack,
								// all with the aim's collision manager.
								GameObject oldActual = actualBall;
								GameObject oldActualPrefab = actualBallPrefab;
								GameObject oldNextPrefab = nextBallPrefab;
								GameObject oldFirstPrefab = firstBallPrefab;
								// A copy, so later pushes and pops on the live list do not alter
								// the snapshot.
								GameObject[] oldBallsToRestorePrefabs = ballsToRestorePrefabs.ToArray(); // Creates a copy of the list.
								undoManager.AddStep(new SimpleUndoStep(() => {
									actualBallPrefab = oldActualPrefab;
									nextBallPrefab = oldNextPrefab;
									firstBallPrefab = oldFirstPrefab;
									if(oldActual) {
										Destroy(oldActual);
									}
									if(actualBall) {
										Destroy(actualBall);
									}
									if(nextBall) {
	    								Destroy(nextBall);
									}
									if(firstBall) {
										Destroy(firstBall);
									}
									Quaternion rotation = new Quaternion(0, 180, 0, 0);
									actualBall = actualBallPrefab ? Instantiate(actualBallPrefab, actualBallSlot.position, rotation) as GameObject : null;
									nextBall = nextBallPrefab ? Instantiate(nextBallPrefab, nextBallSlot.position, rotation) as GameObject : null;
						   			firstBall = firstBallPrefab ? Instantiate(firstBallPrefab, firstBallSlot.position, rotation) as GameObject : null;
									CollisionsManager collisionManager = aimComponent.collisionManager;
									Bubble ball;
									if(actualBall != null) {
						   				ball = actualBall.GetComponent<Bubble>();
										if(ball != null) {
	    									ball.collisionManager = collisionManager;
										}
									}
									if(nextBall != null) {
						   				ball = nextBall.GetComponent<Bubble>();
										if(ball != null) {
	    									ball.collisionManager = collisionManager;
										}
									}
									if(firstBall != null) {
						   				ball = firstBall.GetComponent<Bubble>();
										if(ball != null) {
	    									ball.collisionManager = collisionManager;
										}
									}

									for(int i = 0; i < ballsToRestore.Count; i++) {
										Destroy(ballsToRestore[i]);
									}
									ballsToRestore.Clear();
									ballsToRestorePrefabs.Clear();
									for(int i = 0; i < oldBallsToRestorePrefabs.Length; i++) {
										GameObject prefab = oldBallsToRestorePrefabs[i];
										// Rebuilt stack bubbles stay active but out of view at
										// (100,100,100). PrepareFirstPhase moves a bubble into the
										// slot when it is popped.
										GameObject ballToRestore = Instantiate(prefab, new Vector3(100, 100, 100), rotation) as GameObject; // Hide by moving far away.
										if(ballToRestore) {
											ballsToRestorePrefabs.Add(prefab);
											ballsToRestore.Add(ballToRestore);
											ball = ballToRestore.GetComponent<Bubble>();
											if(ball != null) {
	    										ball.collisionManager = collisionManager;
											}
										}
									}

									UpdateBubblesPosition();
									UpdateBubblesVisibility();
									UpdateAimColor();
								}));
							}
							
							// The order matters: FireActualBubble still reads actualBall, and the
							// counter is lowered before StartPrepare because PrepareFirstPhase
							// checks it to decide whether to create a new third bubble. The fired
							// ball leaves the slots when the reference is cleared.
							LevelControl.RestartCounter();
							ready = false;
							FireActualBubble();
							PlayerAnimationontroller.Instance.PushButtonForAWhile();
							playerData.DecreasePlayerBubbles();
							actualBall.layer = 12;
							actualBall = null;
							StartPrepare();
							return;
							// Bubble was shot. Bubble shooting will be finished when it will die in CollisionManager.cs with aimComponent.ShotBubbleFinished();.
						}
					}	
				}
			}
		}
	}

	/// <summary>
	/// Resets the acid drop count, loads specialBalls[3] without the dust effect and closes the
	/// acid controller 0.1 s later.
	/// </summary>
	void chestuntBubbleReplace(){
		acidController.currentDropCount = 0;
		addBubbleToPool(specialBalls[3],  false);
		StartCoroutine(ClickOnAcid());
	}
	
	void throwAcidAnimationCompleteHandler(IEvent e)
	{
		chestuntBubbleReplace();
	}

	/// <summary>
	/// Plays the spider animation and, after 0.35 s, takes the current actual bubble if there is
	/// one. The bubble counts as spent: the counter drops and StartPrepare moves the next bubble up
	/// while the stolen one flies off. It survives only in _stealBubbleObject until the effect
	/// spawns and it is destroyed after STEAL_TOTAL_TIME.
	/// </summary>
	private IEnumerator WaitForSpider()
	{
		_spiderPositions[_spiderSlot].gameObject.animation.Play();
		yield return new WaitForSeconds(0.35f);
		if(!actualBall) {
			yield break;
		}
		stealBubbleStartPosition = actualBall.transform.position;
		actualBall.transform.position = stealBubbleStartPosition;
		stealBubbleTargetPosition = _spiderPositions[_spiderSlot].GetComponent<SpiderAnimControl>().localSpiderAnchor.transform.position;
		_stealBubbleObject = actualBall;
		_stealBubble = true;
		stealTime = 0.0f;
		
		playerData.DecreasePlayerBubbles();
		StartPrepare();
		
		yield return new WaitForSeconds(STEAL_TOTAL_TIME);
		_stealBubble = false;
		Instantiate(NestDestroyFX, _stealBubbleObject.transform.position, _stealBubbleObject.transform.rotation);
		Destroy(_stealBubbleObject);
		_stealBubbleObject = null;
	}
	
	/// <summary>
	/// Starts a reload. A reload still in progress is completed first, so two shifts never overlap,
	/// and any swap is ended. The coroutine is started by name so that FinalizePrepareInstantly can
	/// stop it.
	/// </summary>
	private void StartPrepare()
	{
		if(prepare || snapBall) {
			FinalizePrepareInstantly();
		}
		
		if(rotateBubbles) {
			StopRotate();
		}
		
		_SwitchController._ActualBall.buuble = null;
		_SwitchController._ActualBall.onTheMove = false;
		
		_SwitchController._NextBall.buuble = null;
		_SwitchController._NextBall.onTheMove = false;
			
		_SwitchController._FirstBall.buuble = null;
		_SwitchController._FirstBall.onTheMove = false;
		
		freezeShoot = true;
		prepare = true;
		
		StartCoroutine("PreapareCoroutine");
	}
	
	/// <summary>
	/// Runs whatever reload phases remain. If prepare is set, PrepareFirstPhase runs and sets
	/// snapBall, so FinalizePrepare then runs as well. If only snapBall is set, only the final
	/// phase runs.
	/// </summary>
	private void FinalizePrepareInstantly()
	{
		StopCoroutine("PreapareCoroutine");
		
		if(prepare) {
			PrepareFirstPhase();
		}
		if(snapBall) {
			FinalizePrepare();
		}
	}
	
	private IEnumerator PreapareCoroutine()
	{
		PrepareFirstPhase();
		yield return new WaitForSeconds(0.2f);
			
		FinalizePrepare();
	}
	
	/// <summary>
	/// Shifts actual←next←first and refills the third slot from the stack top. With an empty stack
	/// it creates a random bubble when more than 2 remain, and otherwise leaves the slot empty.
	/// Example: after a shot leaves 3 bubbles and no stack, a new third bubble is created; with 2
	/// left it stays empty.
	/// </summary>
	private void PrepareFirstPhase()
	{
		DisablePowerUps();
		UpdateSwitchPlane();
		
		UpdateBubblesPosition();

		actualBall = nextBall;
		nextBall = firstBall;

		actualBallPrefab = nextBallPrefab;
		nextBallPrefab = firstBallPrefab;
	
		int ballsOnStackCount = ballsToRestore.Count - 1;
		if(ballsOnStackCount >= 0) {
			firstBallPrefab = ballsToRestorePrefabs[ballsOnStackCount];
			firstBall = ballsToRestore[ballsOnStackCount];
			ballsToRestorePrefabs.RemoveAt(ballsOnStackCount);
			ballsToRestore.RemoveAt(ballsOnStackCount);
		} else if(playerData.GetPlayerBubbles() > 2) {
			firstBallPrefab = GetRandomColorBubblePrefab();
			firstBall = Instantiate(firstBallPrefab, firstBallSlot.position, new Quaternion(0, 180, 0, 0)) as GameObject;
			firstBall.GetComponent<Bubble>().collisionManager = aimComponent.collisionManager;
		} else {
			firstBallPrefab = null;
			firstBall = null;
		}

		UpdateBubblesVisibility();

		// HINT: Spravny pozice a viditelnost je po pauze nastavena v Finalize Prepare.
		if (firstBall != null) {
			firstBall.transform.position = firstBallSlot.position;
			firstBall.SetActive(false);
		}

		_SwitchController._ActualBall.buuble = actualBall;
		// goUp and onTheMove are set only for slots that hold a bubble, so the switcher skips
		// empty ones.
		_SwitchController._ActualBall.goUp = (actualBall != null);
		_SwitchController._ActualBall.targetPosition = actualBallSlot.position;
		_SwitchController._ActualBall.onTheMove = (actualBall != null);
		_SwitchController._ActualBall.middlePosition = new Vector3((actualBallSlot.position.x + nextBallSlot.position.x) / 2, _SwitchController._ActualBall.targetPosition.y + 0.3f, _SwitchController._ActualBall.targetPosition.z);
		
		_SwitchController._NextBall.buuble = nextBall;
		_SwitchController._NextBall.goUp = (nextBall != null);
		_SwitchController._NextBall.targetPosition = nextBallSlot.position;
		_SwitchController._NextBall.onTheMove = (nextBall != null);
		_SwitchController._NextBall.middlePosition = new Vector3((firstBallSlot.position.x + nextBallSlot.position.x) / 2, _SwitchController._NextBall.targetPosition.y + 0.3f, _SwitchController._NextBall.targetPosition.z);
		
		_SwitchController._FirstBall.buuble = null;
		_SwitchController._FirstBall.goUp = false;
		_SwitchController._FirstBall.onTheMove = false;

		_switchBubbleAnimation.Play("switchBubble");

		GamePlaySoundController.Instance.PlayBubbleChangingSound();
		
		UpdateAimColor();

		// Marks phase one as done, so a later FinalizePrepareInstantly runs only FinalizePrepare.
		prepare = false;
		snapBall = true;
	}
	
	/// <summary>
	/// Ends the reload. It releases the switcher entries, re-applies visibility (the third slot
	/// shows only with stoneOfChoice) and slot positions, then re-enables shooting and the
	/// power-ups.
	/// </summary>
	private void FinalizePrepare()
	{

		snapBall = false;
		freezeShoot = false;
		
		_SwitchController._ActualBall.buuble = null;
		_SwitchController._ActualBall.onTheMove = false;
		
		_SwitchController._NextBall.buuble = null;
		_SwitchController._NextBall.onTheMove = false;
			
		_SwitchController._FirstBall.buuble = null;
		_SwitchController._FirstBall.onTheMove = false;

		UpdateBubblesVisibility();
		UpdateBubblesPosition();
		
		ready = true;
		EnablePowerUps();
	}
	
	/// <summary>
	/// Sampled in EndShooting so that EndShootDelay can collect acid once after its delay.
	/// </summary>
	private bool collectAcid = false;
	/// <summary>
	/// Fires the remaining bubbles one at a time. Each EndShootDelay fires one bubble, lowers the
	/// counter and calls this again. Example: with 3 left, three fruit shots follow 0.2 s apart,
	/// then the chain stops at 0.
	/// </summary>
	public void EndShooting()
	{
		collectAcid = GamePlayAcidController.isAcidOpen;
		
		if(playerData.GetPlayerBubbles() > 0)
		{
			StartCoroutine(EndShootDelay());
		}
	}
	
	private IEnumerator EndShootDelay()
	{
		yield return new WaitForSeconds(.2f);
		if(collectAcid){
			collectAcid = false;
			GameObject.Find("Plant").GetComponent<GamePlayAcidController>().collectAcid();
		}
		
		// The stack is popped last-in first-out, as in PrepareFirstPhase. A newly created third
		// bubble gets no collision manager here; FireActualBubbleAsFruit assigns one when it
		// fires.
		if(actualBall == null && nextBall != null) { // HINT: Ponechani puvodniho chovani, ve kterem se aktualni koule dopocitavala pokud nebyla vystrelena.
			actualBall = nextBall;
			actualBallPrefab = nextBallPrefab;
			nextBall = firstBall;
			nextBallPrefab = firstBallPrefab;
			int ballsOnStackCount = ballsToRestore.Count - 1;
			if(ballsOnStackCount >= 0) {
				firstBallPrefab = ballsToRestorePrefabs[ballsOnStackCount];
				firstBall = ballsToRestore[ballsOnStackCount];
				ballsToRestorePrefabs.RemoveAt(ballsOnStackCount);
				ballsToRestore.RemoveAt(ballsOnStackCount);
			} else if(playerData.GetPlayerBubbles() > 2) {
				firstBallPrefab = GetRandomColorBubblePrefab();
				firstBall = Instantiate(firstBallPrefab, firstBallSlot.position, new Quaternion(0, 180, 0, 0)) as GameObject;
			} else {
				firstBallPrefab = null;
				firstBall = null;
			}
		}
		
		UpdateBubblesPosition();
		UpdateBubblesVisibility();
		
		FireActualBubbleAsFruit();
		actualBall = null;
		playerData.DecreasePlayerBubbles();
		EndShooting();
	}
	
	private IEnumerator ClickOnAcid()
	{
		yield return new WaitForSeconds(0.1f);
		acidController.startCloseState();
	}
	
	/// <summary>
	/// Ends a swap 0.2 s after RotateBubblesPreapare started it.
	/// </summary>
	private IEnumerator StopRotateAfterDelay()
	{
		yield return new WaitForSeconds(0.2f);
		StopRotate();
	}
	
	/// <summary>
	/// Ends a running swap at once and cancels its delayed stop, so nothing finishes the swap a
	/// second time.
	/// </summary>
	private void StopRotateInstantly()
	{
		if(rotateBubbles) {
			StopCoroutine("StopRotateAfterDelay");
			StopRotate();
		}
	}
	
	/// <summary>
	/// Snaps the bubbles to their slots, plays the change sound, refreshes the aim color and clears
	/// rotateBubbles.
	/// </summary>
	private void StopRotate()
	{
		UpdateBubblesPosition();
		
		GamePlaySoundController.Instance.PlayBubbleChangingSound();
		
		Bubble ball = actualBall.GetComponent<Bubble>();
		
		UpdateAimColor();
		
		rotateBubbles = false;
	}
	
	/// <summary>
	/// Fires the bubble along the path the aim computed: start point, direction, bubble radius and
	/// predicted collisions, at the normal shot speed.
	/// </summary>
	private void FireActualBubble()
	{
		if(actualBall != null) {
			Bubble ball = actualBall.GetComponent<Bubble>();
			ball.collisionManager = aimComponent.collisionManager;
			ball.prefab = actualBallPrefab.GetComponent<Bubble>();
			ball.Fire(false, aimComponent.GetStartPoint(), aimComponent.GetStartDirection(), BubbleConsts.BUBBLE_NORMAL_SHOOT_SPEED, aimComponent.GetBubbleRadius(), aimComponent.GetPredictedCollisions());
			_sounControler.PlayShootSound();
		} else {
			Debug.LogError("Actual ball is null!");
		}
	}
	
	/// <summary>
	/// Fires without a radius or predicted collisions, at a random speed between the level-end
	/// bounds. Only bubbles of type 0 to 6 get a manual collect reward of 250.
	/// </summary>
	private void FireActualBubbleAsFruit()
	{
		if(actualBall != null) {
			Bubble ball = actualBall.GetComponent<Bubble>();
			if(ball) {
				ball.collisionManager = aimComponent.collisionManager;
				ball.prefab = actualBallPrefab.GetComponent<Bubble>();
				if((ball.type >= 0) && (ball.type <= 6)) {
					ball.manualCollectReward = 250;
				}
				ball.Fire(true, aimComponent.GetStartPoint(), aimComponent.GetStartDirection(), Random.Range(BubbleConsts.BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MIN, BubbleConsts.BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MAX), 0.0f, null);
			}
			_sounControler.PlayShootSound();
		} else {
			Debug.LogError("Actual ball is null!");
		}
	}
	
	private void UpdateBubblesPosition()
	{
		if(actualBall) {
			actualBall.transform.position = actualBallSlot.transform.position;
		}
		if(nextBall) {
			nextBall.transform.position = nextBallSlot.transform.position;
		}
		if(firstBall) {
			firstBall.transform.position = firstBallSlot.transform.position;
		}
	}

	/// <summary>
	/// The third slot is shown only while IsThirdBubbleVisible holds.
	/// </summary>
	private void UpdateBubblesVisibility()
	{
		if(actualBall) {
			actualBall.SetActive(true);
		}
		if(nextBall) {
			nextBall.SetActive(true);
		}
		if(firstBall) {
			firstBall.SetActive(IsThirdBubbleVisible);
		}
	}

	private void UpdateAimColor()
	{
		// Uses an empty color name when no bubble is loaded.
		aimComponent.SetAimColor((actualBall != null) ? actualBall.GetComponent<Bubble>().colorName : string.Empty);
	}

	public void UpdateSwitchPlane()
	{
		// Enabled only with more than one bubble and no spider freeze. It reads the playerBubbles
		// field directly, not GetPlayerBubbles.
		SwithPlane.enabled = (playerData.playerBubbles > 1) && (SpiderAnimControl.FREEZE == false);
	}
	
	private bool IsThirdBubbleVisible
	{
		// The third slot exists only while the player holds at least one stoneOfChoice.
		get { return playerData.stoneOfChoice > 0; }
	}
	
    private GameObject GetRandomColorBubblePrefab()
	{
		// The integer Random.Range excludes its upper bound, so each index from 0 to Length-1 is
		// equally likely.
		int index = Random.Range(0, availableBubbles.Length);
		return availableBubbles[index].gameObject;
	}
}
