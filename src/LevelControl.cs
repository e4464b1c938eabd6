/*
 * Keeps the bubble grid of a level and drives its scrolling, drop checks, end-of-shot bookkeeping
 * and a one-step undo. Static bubbles sit in GridRow slots indexed by line and column, with
 * parallel reservation slots, while special bubbles are kept in separate lists so callers can ask
 * whether any exist and disarm them together. Most mutators only raise dirty flags, and LateUpdate
 * consumes them once per frame in a fixed order: drop test, rescroll, visible-line refresh,
 * observer notification, shot-end work, then moving the layout toward its target. Awake must run
 * before Start, because Start's scrolling reads the wall positions Awake converts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BubblesEngine;

/// <summary>
/// Start fetches LevelGridLoader and GamePlayUserData from this same GameObject, so both components
/// must sit beside it.
/// </summary>
public class LevelControl : MonoBehaviour {

	// ________________________________________
	// __________________ PUBLIC API
	// ________________________________________

	public float downWallMaxPosition;
	public float topWallMinPosition;

	public Bubble[] AvailableUsualBubblePrefabs { get { return this.availableUsualBubblePrefabs; } }
	/// <summary>
	/// _levelGrid is assigned in Start, so calling this before Start dereferences null.
	/// </summary>
	public Bubble GetBubblePrefabForType(int type) {
		return this._levelGrid.GetBubblePrefabForType(type);
	}

	/// <summary>
	/// Observers get scroll begin and end, bubble-change and undo-state callbacks. The list accepts
	/// duplicates, so registering twice gives two callbacks per event, and each Unregister removes
	/// only one entry.
	/// </summary>
	public void RegisterLevelObserver(LevelObserver observer) {
		this.levelObservers.Add(observer);
	}

	public void UnregisterLevelObserver(LevelObserver observer) {
		this.levelObservers.Remove(observer);
	}

	/// <summary>
	/// Places a static bubble at its current line and column. A slot already holding the same
	/// bubble is accepted; any other occupant only logs an error and leaves the grid as it was.
	/// </summary>
	public void RegisterBubble(Bubble bubble) {

		int line = bubble.line;
		int column = bubble.column;

		if (column < 0 || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			Debug.LogError("Invalid column (" + column + "). Column must be in range <0," + BubbleConsts.BUBBLES_IN_LONG_ROW + ">");
			return;
		}

		if (line < 0) {
			Debug.LogError("Invalid line (" + line + "). Line must be greater or equal to 0.");
			return;
		}

		while (this.grid.Count <= line) {
			this.grid.Add(new GridRow());
		}

		GridRow row = this.grid[line];
		if (row.bubbles[column] == null || row.bubbles[column] == bubble) {
			row.bubbles[column] = bubble;
			row.usedBubbleSlots += 1;
			this.allStaticBubbles.Add(bubble);

			this.minHeightForStaticBubblesIsOutdated = true;
			this.targetLayoutOffsetIsOutdated = true;
			// Only a row that goes from empty to used, at or outside the cached bounds, can move
			// the first or last occupied line. A row strictly between them cannot, so the cache
			// stays valid then.
			if (row.usedBubbleSlots == 1 && (line <= this.firstLineIndex || line >= this.lastLineIndex)) {
				this.firstLastLineIndexIsOutdated = true;
			}

			// Bubbles above the first visible line start inactive. UpdateFirstLastVisibleLineIndex
			// later refreshes the flag for whole rows when the bounds move.
			bool active = line >= this.firstVisibleLineIndex;
			bubble.IsActive = active;
			// The registered slot is stored separately from line and column. This lets
			// UnregisterBubble and UpdateBubble find the old slot after the bubble's position
			// fields have changed.
			bubble.inLevelLine = line;
			bubble.inLevelColumn = column;

			this.bubblesWasChanged = true;
		} else {
			Debug.LogError("Can't register bubble at line=" + line + " column=" + column + " - slot is occupied by other bubble.");
		}
	}

	/// <summary>
	/// Acts only when the bubble's position differs from its registered slot. Unregistering first
	/// frees the old slot before the new one is checked.
	/// </summary>
	public void UpdateBubble(Bubble bubble) {
		if (bubble.line != bubble.inLevelLine || bubble.column != bubble.inLevelColumn) {
			this.UnregisterBubble(bubble);
			this.RegisterBubble(bubble);
		}
	}

	/// <summary>
	/// Uses the registered slot, not the current line and column.
	/// </summary>
	public void UnregisterBubble(Bubble bubble) {

		// Removal from the static set happens before validation, so the bubble leaves the drop
		// test even when its stored slot turns out invalid.
		this.allStaticBubbles.Remove(bubble);

		int line = bubble.inLevelLine;
		int column = bubble.inLevelColumn;

		if (column < 0 || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			Debug.LogError("Invalid column (" + column + "). Column must be in range <0," + (BubbleConsts.BUBBLES_IN_LONG_ROW - 1) + ">");
			return;
		}

		if (line < 0 || line >= this.grid.Count) {
			Debug.LogError("Invalid line (" + line + "). Line must be in range <0," + (this.grid.Count - 1) + ">");
			return;
		}

		GridRow row = this.grid[line];
		// The reference check keeps a stale bubble from clearing a slot that another bubble now
		// owns.
		if (row.bubbles[column] == bubble) {
			row.bubbles[column] = null;
			row.usedBubbleSlots -= 1;

			this.minHeightForStaticBubblesIsOutdated = true;
			this.targetLayoutOffsetIsOutdated = true;
			if (row.usedBubbleSlots == 0 && (line <= this.firstLineIndex || line >= this.lastLineIndex)) {
				this.firstLastLineIndexIsOutdated = true;
			}

			bubble.IsActive = false;

			this.bubblesWasChanged = true;
		} else {
			Debug.LogError("Can't unregister bubble at line=" + line + " column=" + column + " - reference is not equal.");
		}
	}

	/// <summary>
	/// Claims an empty slot for a bubble that is not registered yet. It fails if a bubble is
	/// registered there or a different bubble holds the reservation. It does not raise
	/// bubblesWasChanged or touch the line bounds, but IsSlotUsedOrReserved treats the slot as
	/// taken.
	/// </summary>
	public void Reserve(Bubble bubble) {

		int line = bubble.line;
		int column = bubble.column;

		if (column < 0 || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			Debug.LogError("Invalid column (" + column + "). Column must be in range <0," + (BubbleConsts.BUBBLES_IN_LONG_ROW - 1) + ">");
			return;
		}

		if (line < 0) {
			Debug.LogError("Invalid line (" + line + "). Line must be in range <0,+inf>");
			return;
		}

		while (this.grid.Count <= line) {
			this.grid.Add(new GridRow());
		}

		GridRow row = this.grid[line];
		if (row.bubbles[column] == null && (row.reserved[column] == null || row.reserved[column] == bubble)) {
			row.reserved[column] = bubble;
			row.usedReservedSlots += 1;
		} else {
			Debug.LogError("Can't reserve bubble slot at line=" + line + " column=" + column + " - slot is not empty or reference is not equal.");
		}
	}

	/// <summary>
	/// Reads the bubble's current line and column, unlike UnregisterBubble, so it must be called
	/// while they still match the reserved slot.
	/// </summary>
	public void CancelReservation(Bubble bubble) {

		int line = bubble.line;
		int column = bubble.column;

		if (column < 0 || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			Debug.LogError("Invalid column (" + column + "). Column must be in range <0," + (BubbleConsts.BUBBLES_IN_LONG_ROW - 1) + ">");
			return;
		}

		if (line < 0 || line >= this.grid.Count) {
			Debug.LogError("Invalid line (" + line + "). Line must be in range <0," + (this.grid.Count - 1) + ">");
			return;
		}

		GridRow row = this.grid[line];
		if (row.reserved[column] == bubble) {
			row.reserved[column] = null;
			row.usedReservedSlots -= 1;
		} else {
			Debug.LogError("Can't cancel reservation bubble slot at line=" + line + " column=" + column + " - slot is reserved by other bubble or any bubble was registered at this slot.");
		}
	}

	/// <summary>
	/// The number of flying bubbles decides whether NotifyPlayerShoot takes an undo snapshot. Their
	/// positions also extend the level height in CalculateMinLevelHeight.
	/// </summary>
	public void RegisterFlyingBubble(IFlyingBubble bubble) {
		this.flyingBubbles.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterFlyingBubble(IFlyingBubble bubble) {
		this.flyingBubbles.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	/// <summary>
	/// Falling and spawning bubbles are part of the undo snapshot. They must also be gone before
	/// LateUpdate restarts a completed level.
	/// </summary>
	public void RegisterFallingBubble(Bubble bubble) {
		this.fallingBubbles.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterFallingBubble(Bubble bubble) {
		this.fallingBubbles.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	/// <summary>
	/// Unlike the other registrations, spawning bubbles do not raise bubblesWasChanged, so
	/// observers are not told about them.
	/// </summary>
	public void RegisterSpawningBubble(Bubble bubble) {
		this.spawningBubbles.Add(bubble);
	}

	public void UnregisterSpawningBubble(Bubble bubble) {
		this.spawningBubbles.Remove(bubble);
	}

	public void RegisterSpawner(Bubble bubble) {
		this.livingSpawners.Add(bubble);
		this.bubblesWasChanged = true;
	}

	/// <summary>
	/// Fever mode lasts while the onion counter is positive; callers pair IncreaseOnionValue and
	/// DecreaseOnionValue.
	/// </summary>
	public bool IsFeverMode(){
		return this.onionValue>0;
	}

	public void IncreaseOnionValue(){
		this.onionValue++;
	}

	/// <summary>
	/// The end-of-fever work runs only on the decrement that reaches exactly zero. It hides the
	/// object named "glass" and ends frenzy mode.
	/// </summary>
	public void DecreaseOnionValue(){
		if (--this.onionValue==0)
		{
			// The object is found by name only once and then cached. Unity's GameObject.Find
			// returns only active objects, so a second lookup would fail once the object has been
			// deactivated.
			if (!this.glass){
				this.glass = GameObject.Find("glass");
			}
			if (this.glass){
				this.glass.SetActive(false);
			}
			
			if (this.frenzyModeController != null) {
				this.frenzyModeController.endFrenzyMode();
			}
		}
	}
	public void UnregisterSpawner(Bubble bubble) {
		this.livingSpawners.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	/// <summary>
	/// Each Exist/Disarm pair below reports on one tracked list and forwards that list to
	/// DisarmBubbles.
	/// </summary>
	public bool ExistAnySpawnerToDisarm() {
		return this.livingSpawners.Count > 0;
	}

	public void DisarmSpawners() {
		this.DisarmBubbles(this.livingSpawners);
	}

	public void RegisterBomb(Bubble bubble) {
		this.livingBombs.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterBomb(Bubble bubble) {
		this.livingBombs.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyBombToDisarm() {
		return this.livingBombs.Count > 0;
	}

	public void DisarmBombs() {
		this.DisarmBubbles(this.livingBombs);
	}

	public void RegisterDisaster(Bubble bubble) {
		this.livingDisasters.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterDisaster(Bubble bubble) {
		this.livingDisasters.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyDisasterToDisarm() {
		return this.livingDisasters.Count > 0;
	}

	public void DisarmDisasters() {
		this.DisarmBubbles(this.livingDisasters);
	}

	public void RegisterInfected(Bubble bubble) {
		this.livingInfectedBubbles.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterInfected(Bubble bubble) {
		this.livingInfectedBubbles.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyInfectedToDisarm() {
		return this.livingInfectedBubbles.Count > 0;
	}

	public void DisarmInfected() {
		this.DisarmBubbles(this.livingInfectedBubbles);
	}

	/// <summary>
	/// Infected children are counted, not stored, so every Register needs a matching Unregister to
	/// keep the count right.
	/// </summary>
	public void RegisterInfectedChild(Bubble bubble) {
		this.livingInfectedBubbleChilds += 1;
		this.bubblesWasChanged = true;
	}

	public void UnregisterInfectedChild(Bubble bubble) {
		this.livingInfectedBubbleChilds -= 1;
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyInfectedChildToDisarm() {
		return this.livingInfectedBubbleChilds > 0;
	}

	public void RegisterCrystal(Bubble bubble) {
		this.livingCrystals.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterCrystal(Bubble bubble) {
		this.livingCrystals.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyCrystal() {
		return this.livingCrystals.Count > 0;
	}

	public void DisarmCrystals() {
		this.DisarmBubbles(this.livingCrystals);
	}

	public void RegisterSnail(Bubble bubble) {
		this.livingSnails.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterSnail(Bubble bubble) {
		this.livingSnails.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnySnail() {
		return this.livingSnails.Count > 0;
	}

	public void DisarmSnails() {
		this.DisarmBubbles(this.livingSnails);
	}

	public void RegisterCage(Bubble bubble) {
		this.livingCages.Add(bubble);
		this.bubblesWasChanged = true;
	}

	public void UnregisterCage(Bubble bubble) {
		this.livingCages.Remove(bubble);
		this.bubblesWasChanged = true;
	}

	public bool ExistAnyCage() {
		return this.livingCages.Count > 0;
	}

	/// <summary>
	/// While any watched transform is registered, ScrollToDown follows the highest one instead of
	/// the bottom of the level.
	/// </summary>
	public void RegisterWatchedBubble(Transform bubble) {
		this.watchedBubbles.Add(bubble);
		this.targetLayoutOffsetIsOutdated = true;
	}

	public void UnregisterWatchedBubble(Transform bubble) {
		this.watchedBubbles.Remove(bubble);
		this.targetLayoutOffsetIsOutdated = true;
	}

	/// <summary>
	/// Shared by every Disarm method; it raises bubblesWasChanged once after the whole list has
	/// been handled.
	/// </summary>
	private void DisarmBubbles(List<Bubble> bubblesList) {

		// The loop runs over a copy. A Disarm call that removes its bubble from the list through
		// an Unregister method then cannot break the iteration.
		Bubble[] bubblesArray = bubblesList.ToArray();
		for (int i = 0; i < bubblesArray.Length; ++i) {
			Bubble bubble = bubblesArray[i];
			bubble.Disarm();
		}

		this.bubblesWasChanged = true;
	}

	/// <summary>
	/// These bubbles get UpdateAfterShootEnd in LateUpdate when a shot has ended, unless the level
	/// is already completed.
	/// </summary>
	public void RegisterBubbleForNotificationAfterShotEnd(Bubble bubble) {
		this.bubblesWantingNotificationAfterDropCheck.Add(bubble);
	}

	public void UnregisterBubbleForNotificationAfterShotEnd(Bubble bubble) {
		this.bubblesWantingNotificationAfterDropCheck.Remove(bubble);
	}

	/// <summary>
	/// While NotifyPlayerShoot is walking the main list, changes are queued, because changing a
	/// List during foreach throws. Registering cancels a pending removal or else queues an add. A
	/// bubble that unregisters and re-registers in the same pass ends with no pending change and
	/// stays in the list.
	/// </summary>
	public void RegisterBubbleForNotificationAfterPlayerShoot(Bubble bubble) {

		if (this.updateAfterShootInProgress) {
			if (this.bubblesWantingShootNotificationToRemove.Contains(bubble)) {
				this.bubblesWantingShootNotificationToRemove.Remove(bubble);
			} else {
				this.bubblesWantingShootNotificationToAdd.Add(bubble);
			}
		} else {
			this.bubblesWantingShootNotification.Add(bubble);
		}
	}

	/// <summary>
	/// Mirror of the registration: during the pass it cancels a pending add, or else queues a
	/// removal.
	/// </summary>
	public void UnregisterBubbleForNotificationAfterPlayerShoot(Bubble bubble) {

		if (this.updateAfterShootInProgress) {
			if (this.bubblesWantingShootNotificationToAdd.Contains(bubble)) {
				this.bubblesWantingShootNotificationToAdd.Remove(bubble);
			} else {
				this.bubblesWantingShootNotificationToRemove.Add(bubble);
			}
		} else {
			this.bubblesWantingShootNotification.Remove(bubble);
		}
	}

	/// <summary>
	/// All four flight-end notifications only raise a flag, so the shot-end work in LateUpdate runs
	/// once even if several fire in the same frame.
	/// </summary>
	public void NotifyFlyingBubbleHitFloor() {
		this.NotifyPlayerShootEnds();
	}

	public void NotifyFlyingBubbleTransformIntoStatic() {
		this.NotifyPlayerShootEnds();
	}

	/// <summary>
	/// The counter goes up by one after each shot that popped anything and drops to 0 after a shot
	/// that popped nothing. For example, three popping shots in a row give 3.
	/// </summary>
	public int getPopCount(){
		return this._popCounterValue;
	}

	public void NotifyFlyingBubbleReactWithStatic() {
		this.NotifyPlayerShootEnds();
	}

	public void NotifyFlyingEndsJurney() {
		this.NotifyPlayerShootEnds();
	}

	/// <summary>
	/// Pop counting runs in brackets: Begin resets popCounter, each Pop adds one, and End adds the
	/// total to the frame and shot counters. For example, Begin, three Pops and End add 3 to
	/// shootPopCounter.
	/// </summary>
	public void NotifyBubblePopBegin() {
		this.popCounter = 0;
	}

	public void NotifyBubblePop() {
		this.popCounter += 1;
	}

	public void NotifyBubblePopEnd() {
		this.framePopCounter += this.popCounter;
		this.shootPopCounter += this.popCounter;
	}

	/// <summary>
	/// A call made from inside a bubble's UpdateAfterShoot returns at once, so the notification
	/// pass never nests.
	/// </summary>
	public void NotifyPlayerShoot() {
		if (this.updateAfterShootInProgress) {
			return;
		}

		// The snapshot is taken only when nothing is in flight. A shot fired while another bubble
		// flies keeps the existing undo step.
		if (this.flyingBubbles.Count == 0) {
			this.PrepareFirstUndoStep();
		}

		this.updateAfterShootInProgress = true;
		foreach (Bubble bubble in this.bubblesWantingShootNotification) {
			bubble.UpdateAfterShoot();
		}
		this.updateAfterShootInProgress = false;

		// Queued adds are applied before queued removals, once the pass has finished.
		for (int i = 0, j = this.bubblesWantingShootNotificationToAdd.Count; i < j; ++i) {
			this.bubblesWantingShootNotification.Add(this.bubblesWantingShootNotificationToAdd[i]);
		}
		this.bubblesWantingShootNotificationToAdd.Clear();

		for (int i = 0, j = this.bubblesWantingShootNotificationToRemove.Count; i < j; ++i) {
			this.bubblesWantingShootNotification.Remove(this.bubblesWantingShootNotificationToRemove[i]);
		}
		this.bubblesWantingShootNotificationToRemove.Clear();
	}

	private void NotifyPlayerShootEnds() {
		this.shouldNotifiyPlayerShootEnds = true;
	}

	/// <summary>
	/// Positions off the grid and empty slots both return null.
	/// </summary>
	public Bubble GetBubble(int line, int column) {
		if (line < 0 || column < 0 || line >= this.grid.Count || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			return null;
		}
		return this.grid[line].bubbles[column];
	}

	/// <summary>
	/// The neighbour position comes from Bubble.GetNeighbourGridPosition; a position that falls off
	/// the grid yields null.
	/// </summary>
	public Bubble GetBubbleNeihgobur(int line, int column, int neighbourIndex) {
		int neighbourLine, neighbourColumn;
		Bubble.GetNeighbourGridPosition(line, column, neighbourIndex, out neighbourLine, out neighbourColumn);
		return this.GetBubble(neighbourLine, neighbourColumn);
	}
	/// <summary>
	/// Lines past the end of the grid count as free, which matches Register and Reserve growing the
	/// grid on demand.
	/// </summary>
	public bool IsSlotUsedOrReserved(int line, int column) {
		if (line < 0 || column < 0 || line >= this.grid.Count || column >= BubbleConsts.BUBBLES_IN_LONG_ROW) {
			return false;
		}
		GridRow row = this.grid[line];
		return row.bubbles[column] != null || row.reserved[column] != null;
	}

	/// <summary>
	/// Only raises a flag; the drop test runs in the next LateUpdate.
	/// </summary>
	public void RequestTestAndDropBubbles() {
		this.shouldTestAndDropBubbles = true;
	}

	// ________________________________________
	// __________________ SCROLLING
	// ________________________________________


	private float scrollSpeed = 3.0f;
	/// <summary>
	/// Local units per second. LateUpdate uses the fast speed when the target lies above the
	/// current position and scrollSpeed when it lies below.
	/// </summary>
	private float fastScrollSpeed = 6.0f;


	/// <summary>
	/// Starts true, so the first LateUpdate recomputes the scroll target.
	/// </summary>
	private bool targetLayoutOffsetIsOutdated = true;
	/// <summary>
	/// Local Y the layout moves toward. The direction of +1 or -1 picks the branch in LateUpdate.
	/// </summary>
	private float targetLayoutOffset;
	private float targetLayoutOffsetDirection;
	/// <summary>
	/// When set, LateUpdate jumps to the target every frame and never calls StopScroll, so
	/// scrollInProgress stays true while snapping.
	/// </summary>
	private bool snapInstantly;
	private bool scrollToDown;
	private bool lookUpInProgress;

	/// <summary>
	/// Starts true, so the first StartScroll does not send OnLevelScrollBegin.
	/// </summary>
	private bool scrollInProgress = true;

	private bool shouldTestAndDropBubbles;
	private bool shouldNotifiyPlayerShootEnds;

	private float localDownWallMaxPosition;
	private float localTopWallMinPosition;

	/// <summary>
	/// If no CollisionsManager exists, Awake returns early: the frenzy controller, wall conversion,
	/// static flags and initial scroll are all skipped.
	/// </summary>
	private void Awake() {

		// Scroll targets and the down wall are expressed relative to this manager's
		// topWallPosition.
		this.collisionManager = UnityEngine.Object.FindObjectOfType(typeof(CollisionsManager)) as CollisionsManager;
		if (this.collisionManager == null) {
			Debug.LogError("Can't find collision manger instance on scene.");
			return;
		}
		
		// Cached for DecreaseOnionValue; LateUpdate fetches the component again on each shot end.
		this.frenzyModeController = this.gebrilCharacter.GetComponent<FrenzyModeController>();
		
		// The right wall sits at the width of a long row, columns times column width.
		this.collisionManager.SetRightWallPosition(BubbleConsts.BUBBLES_IN_LONG_ROW * Bubble.COLUMN_WIDTH);

		// The wall limits are set in world space, but the layout moves in its parent's local
		// space. Converting them once here keeps every scroll target in one space.
		Matrix4x4 localMat = this._bulletsLayout.transform.parent.worldToLocalMatrix;
		this.localDownWallMaxPosition = localMat.MultiplyPoint(new Vector3(0, this.downWallMaxPosition, 0)).y;
		this.localTopWallMinPosition = localMat.MultiplyPoint(new Vector3(0, this.topWallMinPosition, 0)).y;

		// These static flags are reset on each scene load, so earlier levels cannot carry them
		// over.
		BubbleConsts.SHOW_NO_BUBBLES_NO_BUBBLE = false;
		BubbleConsts.SHOW_NO_BUBBLES_NO_STAR = false;
		BubbleConsts.SHOW_NO_BUBBLES_POPUP = false;

		// These static flags delay the opening scroll by a handshake in LateUpdate. The first
		// frame sets PLAY_LVL, and the second clears isGameLoading and calls ScrollToDown.
		isGameLoading = true;
		LevelControl.PLAY_LVL = false;

		this.ScrollInstantlyToTop();
	}

	/// <summary>
	/// Resets counters, clears and enables undo and tells observers before fetching the grid
	/// loader, user data and sound controller.
	/// </summary>
	private void Start() {

		framePopCounter = 0;
		frameDropCounter = 0;
		shootPopCounter = 0;
		shootDropCounter = 0;

		this.undoManager = Singleton<UndoManager>.Instance;
		this.undoManager.ClearHistory();
		this.undoManager.IsEnabled = true;
		this.NotifyUndoStateChange();
		
		this._levelGrid = this.gameObject.GetComponent<LevelGridLoader>();
		this._userData = this.gameObject.GetComponent<GamePlayUserData>();
		this._soundControler = GameObject.Find("-Sounds").GetComponent<GamePlaySoundController>();

		// Shooting stays frozen until a downward scroll stops or StopActualScroll is called.
		PlayerControler.freezeShootForLookup = true;
		
		// Sets up the top position and then a downward target, which LateUpdate animates.
		this.ScrollInstantlyToTop();
		this.ScrollToDown();
		
		this.availableUsualBubblePrefabs = this._levelGrid.GetMostPopularColorBubblePrefabs();

	}

	/// <summary>
	/// A static counter shared by all instances and separate from the per-shot counters.
	/// </summary>
	public static void IncreaseCounter(int count) {
		LevelControl.actualPopCounter += count;
	}

	public static void RestartCounter() {
		LevelControl.actualPopCounter = 0;
	}
	/// <summary>
	/// Only unfreezes shooting; the layout keeps moving toward its target.
	/// </summary>
	public void StopActualScroll()
	{
		PlayerControler.freezeShootForLookup = false;

	}
	
	/// <summary>
	/// The drop test waits 0.05 s in a coroutine, while the scroll target is recomputed at once.
	/// </summary>
	public void DestroyBubbles() {
		this.StartCoroutine(this.DropTestDelay());
		this.ScrollBubbles();
	}
	
	private void TestAndDropBubbles() {

		this.shouldTestAndDropBubbles = false;

		foreach (Bubble bubble in this.allStaticBubbles) {
			bubble.instable = true;
		}

		for (int column = 0, columns = BubbleConsts.BUBBLES_IN_LONG_ROW; column < columns; ++column) {
			Bubble bubble = this.GetBubble(0, column);
			if (bubble != null) {
				bubble.MarkAsStable();
			}
		}

		// Candidates are gathered before any DropSelf call, so allStaticBubbles is not being
		// enumerated if dropping a bubble changes it.
		this.bubblesToRemove.Clear();
		foreach (Bubble bubble in this.allStaticBubbles) {
			if (bubble.instable || bubble.forceInstable) {
				this.bubblesToRemove.Add(bubble);
			}
		}

		for (int i = 0, j = this.bubblesToRemove.Count; i < j; ++i) {
			this.bubblesToRemove[i].DropSelf();
		}
		
		// The dropped count feeds both the per-frame and per-shot counters; LateUpdate passes the
		// shot total to the acid bar.
		int dropCount = this.bubblesToRemove.Count;
		this.bubblesToRemove.Clear();

		this.frameDropCounter += dropCount;
		this.shootDropCounter += dropCount;
		
		// Picks a popup id from the drop thresholds, whichever order they have. For example, with
		// GOOD_DROP 5 and GREAT_DROP 10, 7 drops give id 2 and 12 drops give id 0; fewer than 5
		// show nothing.
		if (dropCount >= GamePlayUserData.GREAT_DROP || dropCount >= GamePlayUserData.GOOD_DROP) {
			int popId = -1;
			if (GamePlayUserData.GREAT_DROP > GamePlayUserData.GOOD_DROP) {
				popId = (dropCount >= GamePlayUserData.GREAT_DROP ? 0 : 2);
			} else {
				popId = (dropCount >= GamePlayUserData.GOOD_DROP ? 2 : 0);
			}
			popup.ShowPopup(popId);
		}

	}

	/// <summary>
	/// Drops every static bubble whatever its stability, collecting them first for the same reason
	/// as the drop test.
	/// </summary>
	private void EndDropAllBubbles() {

		this.bubblesToRemove.Clear();
		foreach (Bubble bubble in this.allStaticBubbles) {
			this.bubblesToRemove.Add(bubble);
		}

		for (int i = 0, j = this.bubblesToRemove.Count; i < j; ++i) {
			this.bubblesToRemove[i].DropSelf();
		}

		this.bubblesToRemove.Clear();
	}

	/// <summary>
	/// If ScrollToTop returns early because its target is current, the jump uses the existing
	/// targetLayoutOffset.
	/// </summary>
	private void ScrollInstantlyToTop() {
		this.ScrollToTop();
		this.ScrollInstantlyToTarget();}

	private void ScrollInstantlyToDown() {
		this.ScrollToDown();
		this.ScrollInstantlyToTarget();
	}

	/// <summary>
	/// Moves the layout straight to the target without touching scrollInProgress, so LateUpdate
	/// sees the target already reached.
	/// </summary>
	private void ScrollInstantlyToTarget() {
		Vector3 layoutPos = this._bulletsLayout.transform.localPosition;
		this._bulletsLayout.transform.localPosition = new Vector3(layoutPos.x, this.targetLayoutOffset, layoutPos.z);
	}

	/// <summary>
	/// The top target puts the top wall limit at the collision manager's top wall. The down wall is
	/// also moved to the current level height so collisions follow the level's extent.
	/// </summary>
	private void ScrollToTop(bool lookUpMode = false) {

		// Skipped when already aimed at the top with a current target, so repeated calls do not
		// restart the scroll.
		if (!this.scrollToDown && !this.targetLayoutOffsetIsOutdated) {
			return;
		}

		this.snapInstantly = false;
		this.scrollToDown = false;
		this.targetLayoutOffsetIsOutdated = false;

		// A look-up makes StopScroll schedule a return to the bottom.
		if (lookUpMode) {
			this.lookUpInProgress = true;
		}

		float minLevelHeight;
		this.CalculateMinLevelHeight(out minLevelHeight);

		this.targetLayoutOffset = this.localTopWallMinPosition - collisionManager.topWallPosition;
		// A target below the current position gives -1, so the slower scrollSpeed is used.
		this.targetLayoutOffsetDirection = this.targetLayoutOffset < this._bulletsLayout.transform.localPosition.y ? -1 : 1;

		this.collisionManager.SetDownWallPosition(-(minLevelHeight + collisionManager.topWallPosition));

		StartScroll();
	}

	/// <summary>
	/// Aims at the bottom of the level or, while watched transforms exist, at the highest of them.
	/// </summary>
	private void ScrollToDown() {

		if (this.scrollToDown && !this.targetLayoutOffsetIsOutdated) {
			return;
		}

		this.snapInstantly = false;
		this.scrollToDown = true;

		// In the watched branch, ScrollToWatchedBubble leaves targetLayoutOffsetIsOutdated true.
		// LateUpdate then recomputes the target every frame while watched transforms remain.
		if (this.watchedBubbles.Count <= 0) {

			this.targetLayoutOffsetIsOutdated = false;

			float minLevelHeight;
			this.CalculateMinLevelHeight(out minLevelHeight);

			// For example, with a local down limit of -5, a minimum level height of 12 and a top
			// wall of 4, the target is -5 + 12 - 4 = 3.
			this.targetLayoutOffset = this.localDownWallMaxPosition + minLevelHeight - collisionManager.topWallPosition;
			this.targetLayoutOffsetDirection = this.targetLayoutOffset < this._bulletsLayout.transform.localPosition.y ? -1 : 1;

			this.collisionManager.SetDownWallPosition(-(minLevelHeight + collisionManager.topWallPosition));

			StartScroll();
			
		} else {

			this.ScrollToWatchedBubble();
		}
	}

	/// <summary>
	/// Places the highest watched transform in the visible area. The target is clamped between the
	/// top and bottom scroll targets, and snapping is used.
	/// </summary>
	private void ScrollToWatchedBubble() {

		this.snapInstantly = true;
		this.targetLayoutOffsetIsOutdated = true;

		float minLevelHeight;
		this.CalculateMinLevelHeight(out minLevelHeight);

		float minPos = this.localTopWallMinPosition - collisionManager.topWallPosition;
		float maxPos = this.localDownWallMaxPosition + minLevelHeight - collisionManager.topWallPosition;

		// Only the largest local Y counts. The caller ensures at least one transform exists, so
		// the starting value is always replaced.
		float target = float.NegativeInfinity;
		for (int i = 0, j = this.watchedBubbles.Count; i < j; ++i) {
			Transform watchedTransform = this.watchedBubbles[i];
			Vector2 localPosition = watchedTransform.localPosition;
			if (localPosition.y > target) {
				target = localPosition.y;
			}
		}

		// For example, with the down limit at -5, the top at 5, a top wall of 0 and a highest Y of
		// -3: -5 + 3 = -2, plus 0.8 × 10 gives 6. That lies inside 5 and 7 when the minimum height
		// is 12. The minPos clamp runs last and wins if the bounds cross.
		target = this.localDownWallMaxPosition - target - collisionManager.topWallPosition;
		float levelHeight = Mathf.Abs(this.localDownWallMaxPosition - this.localTopWallMinPosition);
		target += levelHeight * 0.8f;

		if (target > maxPos) {
			target = maxPos;
		}

		if (target < minPos) {
			target = minPos;
		}

		this.targetLayoutOffset = target;

		StartScroll();
	}

	/// <summary>
	/// Brings the view back after a look-up, BubbleConsts.LOOK_UP_DELAY seconds after it stops.
	/// </summary>
	private void ScrollToDownAfterDelay() {
		this.StartCoroutine(this.ScrollToDownAfterDelayCoroutine());
	}

	private IEnumerator ScrollToDownAfterDelayCoroutine() {
		yield return new WaitForSeconds(BubbleConsts.LOOK_UP_DELAY);
		this.ScrollToDown();
	}

	/// <summary>
	/// OnLevelScrollBegin fires only when the scroll goes from stopped to moving. Upward scrolls
	/// freeze shooting.
	/// </summary>
	private void StartScroll() {

		bool wasNotInProgress = !this.scrollInProgress;
		this.scrollInProgress = true;

		if (!this.scrollToDown) {
			PlayerControler.freezeShootForLookup = true;
		}

		if (wasNotInProgress) {
			for (int i = 0, j = this.levelObservers.Count; i < j; ++i) {
				this.levelObservers[i].OnLevelScrollBegin();
			}
		}
	}

	/// <summary>
	/// A finished downward scroll ends any look-up and unfreezes shooting. When a look-up stops at
	/// the top, OnLevelScrollEnd is withheld and the return is scheduled. The return's StartScroll
	/// sends begin again, and its stop sends the end.
	/// </summary>
	private void StopScroll() {

		bool wasInProgress = this.scrollInProgress;
		this.scrollInProgress = false;
		if (this.scrollToDown) {
			this.lookUpInProgress = false;
			PlayerControler.freezeShootForLookup = false;
		}

		if (this.lookUpInProgress) {
			this.ScrollToDownAfterDelay();
		}

		if (!this.lookUpInProgress && wasInProgress) {
			for (int i = 0, j = this.levelObservers.Count; i < j; ++i) {
				this.levelObservers[i].OnLevelScrollEnd();
			}
		}
	}

	/// <summary>
	/// Recomputes the target in the current direction; LateUpdate calls it whenever the target is
	/// outdated.
	/// </summary>
	private void ScrollBubbles() {
		if (this.scrollToDown) {
			this.ScrollToDown();
		} else {
			this.ScrollToTop();
		}
	}
	
	public static Vector3[,] LEVEL_VIEW_GRID = new Vector3[4, 17];

	
	/// <summary>
	/// Order matters: the drop test runs before the scroll and line refresh, so any changes it
	/// flags are picked up later in the same frame.
	/// </summary>
	private void LateUpdate() {

		if (isGameLoading) {

			// The first loading frame only sets PLAY_LVL; the next ends loading and starts the
			// downward scroll.
			if (PLAY_LVL) {
				isGameLoading = false;
				ScrollToDown();				
			} else {
				PLAY_LVL = true;
			}

		} else if (GamePlayUserData.isLevelCompeed &&  this.allStaticBubbles.Count <= 0 && this.flyingBubbles.Count <= 0 && this.fallingBubbles.Count <= 0 && this.spawningBubbles.Count <= 0) {
			
			// A completed level restarts only when the static, flying, falling and spawning
			// collections are all empty, so falls and flights finish first.
			this._userData.Restart();
			
		}

		if (this.shouldTestAndDropBubbles) {
			this.TestAndDropBubbles();
		}

		if (this.targetLayoutOffsetIsOutdated) {
			this.ScrollBubbles();
		}

		if (this.firstLastLineIndexIsOutdated) {
			this.UpdateFirstLastVisibleLineIndex();
		}

		// Observers hear about bubble changes at most once per frame, however many registrations
		// happened.
		if (this.bubblesWasChanged) {
			this.bubblesWasChanged = false;
			for (int i = 0, j = this.levelObservers.Count; i < j; ++i) {
				this.levelObservers[i].OnBubblesOnLevelChange();
			}

			// The number of remaining cages goes to the user data on every change.
			this._userData.UpdateCagesToWin(this.livingCages.Count);

			// After completion undo is turned off, and observers are told.
			if (GamePlayUserData.isLevelCompeed) {
				this.undoManager.IsEnabled = false;
				this.NotifyUndoStateChange();
			}
		}


		// Shot-end work runs once per shot. It updates the acid bar with the shot's drops,
		// advances or resets the frenzy drop streak, shows a pop popup, updates the combo and
		// multiplier, and notifies drop-check listeners.
		if (this.shouldNotifiyPlayerShootEnds) {
			this.shouldNotifiyPlayerShootEnds = false;

			this.acid.UpdateAcidBaar(this.shootDropCounter);

			if (this.shootDropCounter != 0) {
				if(gebrilCharacter) gebrilCharacter.GetComponent<FrenzyModeController>().incrementDropCounter(); 
			} else {
				if(gebrilCharacter) gebrilCharacter.GetComponent<FrenzyModeController>().restartDropCounter();
			}

			// From GOOD_POP up to but not including GREAT_POP the shot shows popup 1; at GREAT_POP
			// or more it shows popup 3.
			if (this.shootPopCounter >= GamePlayUserData.GOOD_POP) {
				if (this.shootPopCounter < GamePlayUserData.GREAT_POP)
				{
					this.popup.ShowPopup(1);
				}
				else
				{
					this.popup.ShowPopup(3);

				}
			}

			if(this.shootPopCounter>0)
			{
				this._popCounterValue++;
			}else{
				this._popCounterValue = 0;
			}
			
			// At least three pops add the base multiplier to the running one, and fewer reset it.
			// With base 1, three such shots in a row take it from 1 to 4.
			if(this.shootPopCounter >= 3)
			{
				this._soundControler.PlayPopSound();
				GamePlayUserData._actualGameplayMultiplier+=GamePlayUserData._baseGameplayMultiplier;
			}else
			{
				GamePlayUserData._actualGameplayMultiplier = GamePlayUserData._baseGameplayMultiplier;
			}
			
			if (!GamePlayUserData.isLevelCompeed) {
				for ( int i=0, j = this.bubblesWantingNotificationAfterDropCheck.Count; i<j ; ++i)
				{
					this.bubblesWantingNotificationAfterDropCheck[i].UpdateAfterShootEnd();
				}
			}


			// Shot counters are cleared only here. The frame counters are cleared at the end of
			// every LateUpdate.
			this.shootPopCounter = 0;
			this.shootDropCounter = 0;
		}

		// For example, upward at 6 units per second with a frame time of 0.02 s, the layout moves
		// 0.12 per frame. It is clamped to the target on the frame it would pass it, and that
		// frame stops the scroll.
		if (this.scrollInProgress) {
			Vector3 layoutPos = this._bulletsLayout.transform.localPosition;
			float scrollOffset;
			if (this.snapInstantly) {
				scrollOffset = this.targetLayoutOffset;
			} else if (this.targetLayoutOffsetDirection > 0) {
				scrollOffset = layoutPos.y + this.fastScrollSpeed * Time.deltaTime;
				if (scrollOffset >= this.targetLayoutOffset) {
					scrollOffset = this.targetLayoutOffset;
					this.StopScroll();
				}
			} else {
				scrollOffset = layoutPos.y - this.scrollSpeed * Time.deltaTime;
				if (scrollOffset <= this.targetLayoutOffset) {
					scrollOffset = this.targetLayoutOffset;
					this.StopScroll();
				}
			}
			Vector3 layoutTargetPos = new Vector3(layoutPos.x, scrollOffset, layoutPos.z);
			this._bulletsLayout.transform.localPosition = layoutTargetPos;
		}

		this.framePopCounter = 0;
		this.frameDropCounter = 0;
	}

	/// <summary>
	/// Lets the frame settle briefly before checking which bubbles to drop.
	/// </summary>
	private IEnumerator DropTestDelay() {
		yield return new WaitForSeconds(0.05f);
		this.TestAndDropBubbles();
	}
	
	
	/// <summary>
	/// A look-up is allowed only while not scrolling and when the level is taller than the view.
	/// The check also updates lastAbsoluteMinHeight.
	/// </summary>
	public bool CanLookUp() {
		if (!this.scrollInProgress) {
			float minLevelHeight;
			return this.CalculateMinLevelHeight(out minLevelHeight);
		}
		return false;
	}

	public void LookUp() {
		if (this.CanLookUp()) {
			this.ScrollToTop(true);
		}
	}

	/// <summary>
	/// Returns true when the content is taller than the view, giving the content height. Otherwise
	/// it returns false with the view height. The static part is cached: the last line's Y plus the
	/// view height minus the height of the visible lines.
	/// </summary>
	private bool CalculateMinLevelHeight(out float minLevelHeight) {

		float levelHeight = this.localTopWallMinPosition - this.localDownWallMaxPosition;

		if (this.minHeightForStaticBubblesIsOutdated) {

			this.minHeightForStaticBubblesIsOutdated = false;

			this.minHeightForStaticBubbles = this.GetLastLineBubbleYPosition();

			float visibleLinesHeight = this.lastLineIndex >= BubbleConsts.ACTIVE_LINES ? BubbleConsts.VISIBLE_LINES * Bubble.LINE_HEIGHT : BubbleConsts.VISIBLE_LINES_WHEN_ALL_ACTIVE * Bubble.LINE_HEIGHT;
			this.minHeightForStaticBubbles += (levelHeight - visibleLinesHeight);
		}

		// A flying bubble reaches down to minus its local Y plus its radius; the deepest one
		// counts.
		float maxY = 0;
		foreach (IFlyingBubble bubble in this.flyingBubbles) {
			float minY = -bubble.gameObject.transform.localPosition.y + bubble.GetRadius();
			if (maxY < minY) {
				maxY = minY;
			}
		}

		// Flying bubbles cannot push the height past the previous result, so a shot cannot make
		// the level grow while it is in flight.
		if (maxY > this.lastAbsoluteMinHeight) {
			maxY = this.lastAbsoluteMinHeight;
		}

		// For example, with a view height of 10, a static part of 8 and no flying bubbles, the
		// height stays 10 and false is returned.
		float minLevelHeightContainer = maxY < this.minHeightForStaticBubbles ? this.minHeightForStaticBubbles : maxY;

		if (minLevelHeightContainer > levelHeight) {
			minLevelHeight = minLevelHeightContainer;
			this.lastAbsoluteMinHeight = minLevelHeight;

			return true;
		} else {
			minLevelHeight = levelHeight;
			this.lastAbsoluteMinHeight = minLevelHeight;

			return false;
		}
	}

	/// <summary>
	/// Lazy getters refresh the line cache before answering.
	/// </summary>
	public int GetFirstVisibleLineIndex() {
		if (this.firstLastLineIndexIsOutdated) {
			this.UpdateFirstLastVisibleLineIndex();
		}
		return this.firstVisibleLineIndex;
	}

	/// <summary>
	/// Returns the last occupied line, which is also the bottom of the visible range.
	/// </summary>
	public int GetLastVisibleLineIndex() {
		if (this.firstLastLineIndexIsOutdated) {
			this.UpdateFirstLastVisibleLineIndex();
		}
		return this.lastLineIndex;
	}

	/// <summary>
	/// Line Y is FIRST_LINE_Y_OFFSET plus LINE_HEIGHT for each line index.
	/// </summary>
	private float GetFirstLineBubbleYPosition() {
		if (this.firstLastLineIndexIsOutdated) {
			this.UpdateFirstLastVisibleLineIndex();
		}
		return Bubble.FIRST_LINE_Y_OFFSET + Bubble.LINE_HEIGHT * this.firstLineIndex;
	}

	private float GetLastLineBubbleYPosition() {
		if (this.firstLastLineIndexIsOutdated) {
			this.UpdateFirstLastVisibleLineIndex();
		}
		return Bubble.FIRST_LINE_Y_OFFSET + Bubble.LINE_HEIGHT * this.lastLineIndex;
	}

	/// <summary>
	/// Scans rows for the first and last occupied lines; an empty grid gives 0 for both. The
	/// visible range is the last ACTIVE_LINES lines, never starting above the first occupied line.
	/// </summary>
	private void UpdateFirstLastVisibleLineIndex() {

		int oldFirstVisibleLine = this.firstVisibleLineIndex;
		int oldLastLine = this.lastLineIndex;

		this.firstLastLineIndexIsOutdated = false;

		this.firstLineIndex = -1;
		this.lastLineIndex = 0;

		for (int line = 0, lines = this.grid.Count; line < lines; ++line) {
			GridRow row = this.grid[line];
			if (row.usedBubbleSlots > 0) {
				if (this.firstLineIndex == -1) {
					this.firstLineIndex = line;
				}
				this.lastLineIndex = line;
			}
		}

		if (this.firstLineIndex < 0) {
			this.firstLineIndex = 0;
		}

		this.firstVisibleLineIndex = this.lastLineIndex - BubbleConsts.ACTIVE_LINES + 1;
		if (this.firstVisibleLineIndex < this.firstLineIndex) {
			this.firstVisibleLineIndex = this.firstLineIndex;
		}

		// The update range spans both the old and new bounds, so lines that leave the active range
		// and lines that enter it both get their flag refreshed.
		if (oldFirstVisibleLine != this.firstLineIndex || oldLastLine != this.lastLineIndex) {

			int firstLineUpdate = (oldFirstVisibleLine < this.firstVisibleLineIndex ? oldFirstVisibleLine : this.firstVisibleLineIndex);
			int lastLineUpdate = (oldLastLine > this.lastLineIndex ? oldLastLine : this.lastLineIndex);

			for (int line = firstLineUpdate; line < lastLineUpdate; ++line) {

				bool active = line >= this.firstVisibleLineIndex;
				Bubble[] row = this.grid[line].bubbles;

				for (int i = 0, j = row.Length; i < j; ++i) {
					Bubble bubble = row[i];
					if (bubble != null) {
						bubble.IsActive = active;
					}
				}
			}
		}
	}

	// ________________________________________
	// __________________ UNDO
	// ________________________________________

	int onionValue = 0;

	/// <summary>
	/// History is cleared first, so only the state from before the latest shot can be restored. The
	/// score, bubbles left, combo and the falling and spawning lists are captured now.
	/// </summary>
	private void PrepareFirstUndoStep() {

		this.undoManager.ClearHistory();

		int playerScore = this._userData.playerScore;
		int playerBubblesLeft = this._userData.playerBubbles;
		int popCounterValue = this._popCounterValue;

		Bubble[] fallingBubblesToPreserve = this.fallingBubbles.ToArray();
		Bubble[] spawningBubblesToPreserve = this.spawningBubbles.ToArray();

		// The undo closure restores the score, bubbles left and combo from the snapshot. It destroys
		// flying bubbles and any falling or spawning bubbles that did not exist when the snapshot
		// was taken, compared by GameObject.
		this.undoManager.AddStep(new SimpleUndoStep(delegate() {
			// Copies the list before destroying, so any unregistering during destruction does not
			// disturb the loop.
			IFlyingBubble[] flyingBubblesArray = this.flyingBubbles.ToArray();
			for (int i = 0, j = flyingBubblesArray.Length; i < j; ++i) {
				Destroy(flyingBubblesArray[i].gameObject);
			}

			this.bubblesToRemove.Clear();

			for (int i = 0, j = this.fallingBubbles.Count; i < j; ++i) {
				Bubble bubble = this.fallingBubbles[i];
				if (bubble != null) {
					bool shouldDestroy = true;
					for (int t = 0, tt = fallingBubblesToPreserve.Length; t < tt; ++t) {
						Bubble fallingBubbleToPreserve = fallingBubblesToPreserve[t];
						if (fallingBubbleToPreserve != null && bubble.gameObject.Equals(fallingBubbleToPreserve.gameObject)) {
							shouldDestroy = false;
							break;
						}
					}
					if (shouldDestroy) {
						this.bubblesToRemove.Add(bubble);
					}
				}
			}

			for (int i = 0, j = this.spawningBubbles.Count; i < j; ++i) {
				Bubble bubble = this.spawningBubbles[i];
				if (bubble != null) {
					bool shouldDestroy = true;
					for (int t = 0, tt = spawningBubblesToPreserve.Length; t < tt; ++t) {
						Bubble spawningBubbleToPreserve = spawningBubblesToPreserve[t];
						if (spawningBubbleToPreserve != null && bubble.gameObject.Equals(spawningBubbleToPreserve.gameObject)) {
							shouldDestroy = false;
							break;
						}
					}
					if (shouldDestroy) {
						this.bubblesToRemove.Add(bubble);
					}
				}
			}

			for (int i = 0, j = this.bubblesToRemove.Count; i < j; ++i) {
				Bubble bubble = this.bubblesToRemove[i];
				if (bubble != null) {
					Destroy(bubble.gameObject);
				}
			}
			this.bubblesToRemove.Clear();

			this._userData.SetPlayerScore(playerScore);
			this._userData.SetPlayerBubbles(playerBubblesLeft);
			this._popCounterValue = popCounterValue;

			// After restoring, the view jumps straight to the bottom without animating.
			this.ScrollInstantlyToDown();
		}));

		this.NotifyUndoStateChange();
	}

	private void NotifyUndoStateChange() {
		for(int i = 0, j = this.levelObservers.Count; i < j; ++i) {
			LevelObserver observer = this.levelObservers[i];
			observer.OnUndoStateChange();
		}
	}

	// ________________________________________
	// __________________ MY ROW DEFINITION
	// ________________________________________

	private class GridRow {
		/// <summary>
		/// Counts occupied slots; a count above zero is what makes a line occupied for the first
		/// and last line scan.
		/// </summary>
		public int usedBubbleSlots;
		public int usedReservedSlots;
		/// <summary>
		/// Both arrays have the length of a long row, indexed by column.
		/// </summary>
		public Bubble[] bubbles = new Bubble[BubbleConsts.BUBBLES_IN_LONG_ROW];
		public Bubble[] reserved = new Bubble[BubbleConsts.BUBBLES_IN_LONG_ROW];
	}

	// ________________________________________
	// __________________ GRID NODES
	// ________________________________________

	public GamePlayPopUp popup;
	public HellpersController _helpControll;
	public Transform _textPointPleace;
	public GameObject bubbleSlotEffect;
	public static GameObject[] _allBubbles;
	public int _TopofBubblesCount;
	public List<GameObject> _TopBubbles = new List<GameObject>();
	public GameObject _bulletsLayout;
	/// <summary>
	/// Changed only by IncreaseCounter and RestartCounter.
	/// </summary>
	public static int actualPopCounter = 0;
	public static int _allbubblesCounter = 0;
	public static bool isGameLoading = true;
	public static bool PLAY_LVL = false;
	/// <summary>
	/// Combo of consecutive shots that popped anything; undo restores it.
	/// </summary>
	private int _popCounterValue = 0;

	public GameObject ScoreFx;
	public GamePlayAcidController acid;
	public GameObject gebrilCharacter;
	public GameObject FxSlot;
	private GamePlayUserData _userData;
	private GamePlaySoundController _soundControler;
	public PlayerControler _playerControler;
	public static List<List<Vector3>> INFFECT_LIST = new List<List<Vector3>>();

	/// <summary>
	/// Indexed by line. Rows are only ever appended, so the grid never shrinks while the level
	/// runs.
	/// </summary>
	private List<GridRow> grid = new List<GridRow>();
	/// <summary>
	/// A set, so adding a bubble twice keeps one entry.
	/// </summary>
	private HashSet<Bubble> allStaticBubbles = new HashSet<Bubble>();

	private bool _isDrop = false;
	/// <summary>
	/// Scratch list reused by the drop test, the full drop and the undo closure; each clears it
	/// before and after use.
	/// </summary>
	private List<Bubble> bubblesToRemove = new List<Bubble>();

	// ________________________________________
	// __________________ FEVER / GLASS
	// ________________________________________
	private UndoManager undoManager;
	private FrenzyModeController frenzyModeController;
	private GameObject glass;
	// ________________________________________
	// __________________ FLYING BUBBLES
	// ________________________________________

	private List<IFlyingBubble> flyingBubbles = new List<IFlyingBubble>();

	// ________________________________________
	// __________________ FALLING BUBBLES
	// ________________________________________

	private List<Bubble> fallingBubbles = new List<Bubble>();

	// ________________________________________
	// __________________ SPAWNING BUBBLES
	// ________________________________________

	private List<Bubble> spawningBubbles = new List<Bubble>();

	// ________________________________________
	// __________________ NOTIFICATIONS
	// ________________________________________

	private List<Bubble> bubblesWantingShootNotification = new List<Bubble>();
	/// <summary>
	/// Iterated by index in LateUpdate, with no deferred add or remove like the shoot list has.
	/// </summary>
	private List<Bubble> bubblesWantingNotificationAfterDropCheck = new List<Bubble>();

	// ________________________________________
	// __________________ SPAWNERS
	// ________________________________________

	private List<Bubble> livingSpawners = new List<Bubble>();

	// ________________________________________
	// __________________ Disasters bubbles
	// ________________________________________

	private List<Bubble> livingDisasters = new List<Bubble>();

	// ________________________________________
	// __________________ Bombs
	// ________________________________________

	private List<Bubble> livingBombs = new List<Bubble>();

	// ________________________________________
	// __________________ Infected bubbles
	// ________________________________________

	private List<Bubble> livingInfectedBubbles = new List<Bubble>();
	/// <summary>
	/// Counter behind ExistAnyInfectedChildToDisarm.
	/// </summary>
	private int livingInfectedBubbleChilds = 0;

	// ________________________________________
	// __________________ Crystals
	// ________________________________________

	private List<Bubble> livingCrystals = new List<Bubble>();

	// ________________________________________
	// __________________ Snails
	// ________________________________________

	private List<Bubble> livingSnails = new List<Bubble>();

	// ________________________________________
	// __________________ Cages
	// ________________________________________

	private List<Bubble> livingCages = new List<Bubble>();

	// ________________________________________
	// __________________ Counters
	// ________________________________________

	private int popCounter;
	/// <summary>
	/// Per-frame totals, reset at the end of each LateUpdate.
	/// </summary>
	private int framePopCounter;
	private int frameDropCounter;
	/// <summary>
	/// Per-shot totals, reset after the shot-end work.
	/// </summary>
	private int shootPopCounter;
	private int shootDropCounter;

	// ________________________________________
	// __________________ Other
	// ________________________________________

	private CollisionsManager collisionManager;

	/// <summary>
	/// True only during the NotifyPlayerShoot pass; it sends registration changes to the queues
	/// below.
	/// </summary>
	private bool updateAfterShootInProgress;
	private List<Bubble> bubblesWantingShootNotificationToAdd = new List<Bubble>();
	private List<Bubble> bubblesWantingShootNotificationToRemove = new List<Bubble>();

	private bool bubblesWasChanged;
	private List<LevelObserver> levelObservers = new List<LevelObserver>();

	// ________________________________________
	// __________________ LEVEL GRID
	// ________________________________________

	private LevelGridLoader _levelGrid;

	/// <summary>
	/// Result of the last height calculation, used to cap flying bubbles in the next one.
	/// </summary>
	private float lastAbsoluteMinHeight;
	private float minHeightForStaticBubbles;
	/// <summary>
	/// Starts false, so the static height stays 0 until a bubble registers or unregisters.
	/// </summary>
	private bool minHeightForStaticBubblesIsOutdated;
	// ________________________________________
	// __________________ LOOK UP
	// ________________________________________

	private int firstLineIndex;
	/// <summary>
	/// First line whose bubbles are active.
	/// </summary>
	private int firstVisibleLineIndex;
	private int lastLineIndex;
	private bool firstLastLineIndexIsOutdated = true;

	private Bubble[] availableUsualBubblePrefabs;

	/// <summary>
	/// The highest of these decides the target in ScrollToWatchedBubble.
	/// </summary>
	private List<Transform> watchedBubbles = new List<Transform>();
}
