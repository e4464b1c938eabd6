/*
 * Models one bubble on a hexagonal grid of lines and columns. It converts between world positions
 * and grid slots and finds each of its six neighbours by index, angle or direction. A bubble joins
 * the board when IsStatic is set to true: this registers it with its CollisionsManager and links
 * it both ways with the bubbles in adjacent slots, and clearing IsStatic undoes both. A pop
 * spreads from StartDestroyByType through same-type neighbours. Each popped bubble records an undo
 * step while still static, then collects its score and flies to the score target, where it
 * destroys itself. Virtual hooks let special bubble types change matching, hit reactions and
 * per-shot updates.
 */
using UnityEngine;

namespace BubblesEngine
{
	public partial class Bubble : MonoBehaviour
	{
		/// <summary>
		/// Score of a popped bubble before Collect adds 15 for each pop counted by the level
		/// controller.
		/// </summary>
		public const int BASE_POP_SCORE = 5;

		/// <summary>
		/// Indices into neighbours and the offset tables below run clockwise from the left, and
		/// index + 3 (mod 6) is always the opposite side, which GetNeighbourReverseIndex relies on.
		/// </summary>
		public static readonly int NEIGHBOUR_INDEX_LEFT         = 0;
		public static readonly int NEIGHBOUR_INDEX_TOP_LEFT     = 1;
		public static readonly int NEIGHBOUR_INDEX_TOP_RIGHT    = 2;
		public static readonly int NEIGHBOUR_INDEX_RIGHT        = 3;
		public static readonly int NEIGHBOUR_INDEX_BOTTOM_RIGHT = 4;
		public static readonly int NEIGHBOUR_INDEX_BOTTOM_LEFT  = 5;
		
		public static readonly int NEIGHBOURS_COUNT      = 6;
		protected static readonly int NEIGHBOURS_HALF_COUNT = 3;

		/// <summary>
		/// Grid geometry used by the position conversions: lines are 0.45 apart vertically, less
		/// than the 0.5 slot width, and odd lines start half a slot further right than even lines,
		/// so rows interlock.
		/// </summary>
		public static readonly float BUBBLE_SLOT_DIAMETER = 0.5f;
		public static readonly float FIRST_LINE_Y_OFFSET  = BUBBLE_SLOT_DIAMETER / 2;
		public static readonly float EVEN_LINE_X_OFFSET   = BUBBLE_SLOT_DIAMETER / 2;
		public static readonly float ODD_LINE_X_OFFSET    = BUBBLE_SLOT_DIAMETER;
		public static readonly float LINE_HEIGHT          = 0.45f;
		public static readonly float COLUMN_WIDTH         = BUBBLE_SLOT_DIAMETER;

		/// <summary>
		/// Line change per neighbour index; line numbers grow downwards, so the top neighbours are
		/// at line - 1.
		/// </summary>
		public static readonly int[] NEIGHBOURS_LINE_OFFSET = { 0, -1, -1, 0, +1, +1 };
		
		public static readonly int[] NEIGHBOURS_EVEN_LINE_COLUMN_OFFSET = { -1, -1, 0, +1, 0, -1 };
		public static readonly int[] NEIGHBOURS_ODD_LINE_COLUMN_OFFSET  = { -1, 0, +1, +1, +1, 0 };

		private static readonly float POP_DELAY = 0.6f;
		/// <summary>
		/// Seconds of pop delay per world unit from the pop origin: 0.6 / 0.5 = 1.2, so a bubble
		/// one slot (0.5) away gets 0.6 s.
		/// </summary>
		private static readonly float BUBBLE_DISTANCE_TO_POP_DELAY = POP_DELAY / BUBBLE_SLOT_DIAMETER;

		[System.NonSerialized]
		public float			radius					= BubbleConsts.BUBBLE_RADIUS;
		public string			colorName				= string.Empty;
		public bool				canBeSnappedToGrid		= true;
		[System.NonSerialized]
		public Vector2			offset					= new Vector2(0.0f, 0.0f);
		/// <summary>
		/// Grid slot, -1 until placed; GetNeighbour and the registration helpers compute neighbour
		/// slots from line and column.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public int				line					= -1;
		[System.NonSerialized]
		[HideInInspector]
		public int				column					= -1;
		[System.NonSerialized]
		[HideInInspector]
		public int				inLevelLine				= -1;
		[System.NonSerialized]
		[HideInInspector]
		public int				inLevelColumn			= -1;

		/// <summary>
		/// Cached links indexed by NEIGHBOUR_INDEX_*, written only by RegisterNeighbours and
		/// UnregisterNeighbours and kept symmetric: if A holds B at i, then B holds A at the
		/// reverse index.
		/// </summary>
		protected readonly Bubble[]	neighbours					= new Bubble[NEIGHBOURS_COUNT];

		public Bubble prefab;
		public int type;
		public bool canMatchByTypeWithOtherBubbles;
		public bool canBeInfected;
		public GameObject fruitObject;
		public ParticleSystem explosion;
		public int autoCollectReward;
		public int manualCollectReward;

		public TextMesh scoreText;
		public GameObject mainBubbleGraph;

		[System.NonSerialized]
		[HideInInspector]
		public CollisionsManager	collisionManager;

		/// <summary>
		/// Cleared by MarkAsStable; DestroyByType skips a bubble while it is still instable.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public bool	instable;
		[System.NonSerialized]
		[HideInInspector]
		public bool	forceInstable;	// such a bubble won't be destroyed by pop

		protected bool			isStatic;
		protected bool			isDropped;
		protected bool			isActive	= true;
		protected GamePlayUserData	userData;
		public GameObject bubbleAnimation;

		public virtual bool IsActive
		{
			get { return isActive; }

			set { isActive = value; }
		}

		public virtual void Disarm()
		{
		}
		
		public virtual bool IsStatic
		{
			get { return isStatic; }
			
			// Acts only on a real change, so collision registrations and neighbour links are never
			// doubled. Becoming static moves the bubble to the static Z depth, registers it and
			// links it to bubbles already in adjacent slots; leaving static undoes both.
			set
			{
				if (isStatic != value)
				{
					isStatic = value;
					
					if (isStatic)
					{
						Vector3 localPosition = transform.localPosition;
						transform.localPosition = new Vector3(localPosition.x, localPosition.y, BubbleConsts.BUBBLE_Z_FOR_STATIC);
						
						collisionManager.RegisterBubble(this);
						
						RegisterNeighbours();
					}
					else
					{
						collisionManager.UnregisterBubble(this);
						
						UnregisterNeighbours();
					}
				}
			}
		}

		public virtual void changeBubbleGraphics()
		{
			if (fruitObject != null && mainBubbleGraph != null)
			{
				fruitObject.SetActive(true);
				mainBubbleGraph.SetActive(false);
			}
		}

		public static void GetGridPosition(Vector2 position, out int line, out int column)
		{
			// Truncates, so any point inside a line's band maps to that line; line parity picks
			// the x offset for the column. Casting to int truncates toward zero, so slightly
			// negative results also give 0.
			line = (int)((-position.y - FIRST_LINE_Y_OFFSET) / LINE_HEIGHT);
			column = (int)((position.x - ((line & 1) == 0 ? EVEN_LINE_X_OFFSET : ODD_LINE_X_OFFSET)) / COLUMN_WIDTH);
		}

		public static void GetNearestGridPosition(Vector2 position, out int line, out int column)
		{
			// Rounds to the closest slot centre. Example: (1.0, -0.7) gives line (0.7 - 0.25) /
			// 0.45 = 1, which is odd, so column (1.0 - 0.5) / 0.5 = 1.
			line = Mathf.RoundToInt((-position.y - FIRST_LINE_Y_OFFSET) / LINE_HEIGHT);
			column = Mathf.RoundToInt((position.x - ((line & 1) == 0 ? EVEN_LINE_X_OFFSET : ODD_LINE_X_OFFSET)) / COLUMN_WIDTH);
		}

		public static void GetNearestValidGridPosition(Vector2 position, out int line, out int column)
		{
			GetNearestGridPosition(position, out line, out column);

			// Clamps into the grid: line to at least 0, column into the slot count for that line's
			// parity; there is no upper bound on line here.
			if (line < 0)
			{
				line = 0;
			}

			int slotCount = (line & 1) == 0 ? BubbleConsts.BUBBLES_IN_LONG_ROW : BubbleConsts.BUBBLES_IN_SHORT_ROW;
			
			if (column < 0)
			{
				column = 0;
			}
			else if (column >= slotCount)
			{
				column = slotCount - 1;
			}
		}

		public static void GetNeighbourGridPosition(int line, int column, int neighbourIndex, out int neighbourLine, out int neighbourColumn)
		{
			// The result may lie outside the grid; callers check it with IsSlotValid or
			// IsNeighbourSlotValid.
			neighbourLine = line + NEIGHBOURS_LINE_OFFSET[neighbourIndex];

			if ((line & 1) == 0)
            {
				neighbourColumn = column + NEIGHBOURS_EVEN_LINE_COLUMN_OFFSET[neighbourIndex];
			}
			else
			{
				neighbourColumn = column + NEIGHBOURS_ODD_LINE_COLUMN_OFFSET[neighbourIndex];
			}
		}

		public static void GetNeighbourWorldPosition(int line, int column, int neighbourIndex, out Vector2 position)
		{
			int neibourLine, neibourColumn;
			
			GetNeighbourGridPosition(line, column, neighbourIndex, out neibourLine, out neibourColumn);
			
			GetWorldPosition(neibourLine, neibourColumn, out position);
		}

		public void GetNeighbourGridPosition(int neighbourIndex, out int neighbourLine, out int neighbourColumn)
		{
			GetNeighbourGridPosition(line, column, neighbourIndex, out neighbourLine, out neighbourColumn);
		}

		public int GetNeighbourIndexWithVector(Vector2 direction)
		{
			float angle = AngleForVector(direction);
			
			return GetNeighbourIndexWithAngle(angle);
		}

		public int GetNearestValidIndexWithVector(Vector2 direction)
		{
			float angle = AngleForVector(direction);

			// Same sector formula as GetNeighbourIndexWithAngle.
			int neighbourIndex = Mathf.FloorToInt(Mathf.Repeat(angle + 210, 360) * NEIGHBOURS_COUNT / 360.0f) % NEIGHBOURS_COUNT;

			if (IsNeighbourSlotValid(neighbourIndex))
				return neighbourIndex;
			
			// If the direct slot is out of the grid, try the two adjacent indices and prefer the
			// one whose sector centre (start + 30) is nearer; the other is returned even if it is
			// also invalid.
			int neighbourIndex1 = (neighbourIndex + 1) % NEIGHBOURS_COUNT;
			int neighbourIndex2 = (neighbourIndex + NEIGHBOURS_COUNT - 1) % NEIGHBOURS_COUNT;
			
			// Angular distance from the input to each candidate's sector centre, wrapped into
			// 0..360 and then folded into 0..180 below.
			float angleDiff1 = Mathf.Repeat(GetAngleForNeighbour(neighbourIndex1) + 30 - angle + 360, 360);
			float angleDiff2 = Mathf.Repeat(GetAngleForNeighbour(neighbourIndex2) + 30 - angle + 360, 360);
			
			if (angleDiff1 > 180)
			{
				angleDiff1 = 360 - angleDiff1;
			}
			
			if (angleDiff2 > 180)
			{
				angleDiff2 = 360 - angleDiff2;
			}

			if (angleDiff1 <= angleDiff2)
			{
				return IsNeighbourSlotValid(neighbourIndex1) ? neighbourIndex1 : neighbourIndex2;
			}
			else
			{
				return IsNeighbourSlotValid(neighbourIndex2) ? neighbourIndex2 : neighbourIndex1;
			}
		}

		private float AngleForVector(Vector2 direction)
		{
			// y is negated, so 0 degrees is right, 180 is left and -90 is straight up.
			return Mathf.Atan2(-direction.y, direction.x) * Mathf.Rad2Deg;
		}

		public int GetNeighbourIndexWithAngle(float angle)
		{
			// Adding 210 makes index 0's 60-degree sector start at 0. Example: left is 180; 180 +
			// 210 = 390, wrapped to 30; 30 * 6 / 360 = 0.5, floor 0 = NEIGHBOUR_INDEX_LEFT.
			return Mathf.FloorToInt(Mathf.Repeat(angle + 210, 360) * NEIGHBOURS_COUNT / 360.0f) % NEIGHBOURS_COUNT;
		}

		public float GetAngleForNeighbour(int neighbourIndex)
		{
			// Start angle of an index's sector, the inverse of GetNeighbourIndexWithAngle; the
			// centre is 30 degrees later. For example, index 0 starts at -210 (150) and centres on
			// 180.
			return neighbourIndex * 360f / NEIGHBOURS_COUNT - 210;
		}

		public void GetNeighbourGridPositionWithAngle(float angle, out int oline, out int ocolumn)
		{
			GetNeighbourGridPosition(GetNeighbourIndexWithAngle(angle), out oline, out ocolumn);
		}

		public void GetNeighbourWorldPositionWithAngle(float angle, out Vector2 position)
		{
			int neibourLine, neibourColumn;
			
			GetNeighbourGridPositionWithAngle(angle, out neibourLine, out neibourColumn);
			
			GetWorldPosition(neibourLine, neibourColumn, out position);
		}

		public void GetNeighbourGridPositionWithVector(Vector2 direction, out int oline, out int ocolumn)
		{
			float angle = Mathf.Atan2(-direction.y, direction.x) * Mathf.Rad2Deg;
			
			GetNeighbourGridPositionWithAngle(angle, out oline, out ocolumn);
		}
		
		public void GetNeighbourWorldPositionWithVector(Vector2 direction, out Vector2 position)
		{
			int neibourLine, neibourColumn;
			
			GetNeighbourGridPositionWithVector(direction, out neibourLine, out neibourColumn);
			
			GetWorldPosition(neibourLine, neibourColumn, out position);
		}

		protected int GetNeighbourReverseIndex(int index)
		{
			// Opposite side: 0 and 3, 1 and 4, 2 and 5.
			return (index + NEIGHBOURS_HALF_COUNT) % NEIGHBOURS_COUNT;
		}

		public Bubble GetNeighbour(int neighbourIndex)
		{
			// Static bubbles read the cached links; others look the slot up on the level
			// controller, so this also works for a bubble not yet on the board.
			if	(isStatic)
			{
				return neighbours [neighbourIndex];
			}

			int neibourLine, neibourColumn;

			GetNeighbourGridPosition(neighbourIndex, out neibourLine, out neibourColumn);			
			
			return collisionManager.levelController.GetBubble(neibourLine, neibourColumn);
		}

		public Bubble GetNearestNeighbour()
		{
			Vector2 position = transform.position;

			Bubble	result			= null;
			float	resultDistance	= float.PositiveInfinity;

			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				Bubble bubble = GetNeighbour(i);

				if (bubble != null)
				{
					Vector2 bubblePosition = bubble.transform.position;
					
					// Squared distances are enough to pick the minimum.
					float distance = (bubblePosition - position).sqrMagnitude;

					if (result == null || resultDistance > distance)
					{
						result = bubble;
						resultDistance = distance;
					}
				}
			}

			return result;
		}

		public bool IsNeighbourSlotUsedOrReserved(int neighbourIndex)
		{
			int neibourLine, neibourColumn;
			
			GetNeighbourGridPosition(neighbourIndex, out neibourLine, out neibourColumn);			
			
			return collisionManager.levelController.IsSlotUsedOrReserved(neibourLine, neibourColumn);
		}

		public bool IsNeighbourSlotValid(int neighbourIndex)
		{
			int neibourLine, neibourColumn;

			GetNeighbourGridPosition(neighbourIndex, out neibourLine, out neibourColumn);			
			
			// Even lines hold BUBBLES_IN_LONG_ROW slots, odd lines BUBBLES_IN_SHORT_ROW.
			int slotCount = (neibourLine & 1) == 0 ? BubbleConsts.BUBBLES_IN_LONG_ROW : BubbleConsts.BUBBLES_IN_SHORT_ROW;
			
			return neibourLine >= 0 && neibourColumn >= 0 && neibourColumn < slotCount;
		}

		public static bool IsSlotValid(int line, int column)
		{
			int slotCount = (line & 1) == 0 ? BubbleConsts.BUBBLES_IN_LONG_ROW : BubbleConsts.BUBBLES_IN_SHORT_ROW;
			
			return line >= 0 && column >= 0 && column < slotCount;
		}

		public static bool IsNeighbourSlotValid(int line, int column, int neighbourIndex)
		{
			// A neighbour slot counts as valid only if the starting slot is valid too.
			if (IsSlotValid(line, column))
			{
				int neibourLine, neibourColumn;
				
				GetNeighbourGridPosition(line, column, neighbourIndex, out neibourLine, out neibourColumn);			
				
				return IsSlotValid(neibourLine, neibourColumn);
			}
			return false;
		}

		protected void RegisterNeighbours()
		{
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				int neibourLine, neibourColumn;
				
				GetNeighbourGridPosition(i, out neibourLine, out neibourColumn);

				Bubble neighbour = collisionManager.levelController.GetBubble(neibourLine, neibourColumn);

				// Only occupied slots are linked, and empty slots keep whatever the array held,
				// which is why UpdateNeighbours clears first.
				if (neighbour != null)
				{
					neighbours[i] = neighbour;
					neighbour.neighbours[GetNeighbourReverseIndex(i)] = this;
				}
			}
		}

		protected void UpdateNeighbours()
		{
			UnregisterNeighbours();
			RegisterNeighbours();
		}

		protected void UnregisterNeighbours()
		{
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				Bubble neighbour = neighbours[i];

				if (neighbour != null)
				{
					neighbours[i] = null;
					neighbour.neighbours[GetNeighbourReverseIndex(i)] = null;
				}
			}
		}

		public virtual Vector2 GetWorldPosition()
		{
			Vector2 worldPosition;
			
			GetWorldPosition(line, column, out worldPosition);

			return worldPosition;
		}

		public virtual void SetPositionToGrid()
		{
			// Snaps to the slot centre. A static bubble then updates the collision manager and
			// relinks, since its grid neighbours may have changed; SetPosition below does not
			// relink.
			transform.localPosition = GetWorldPosition();

			if (isStatic)
			{
				collisionManager.UpdateBubble(this);
				
				UpdateNeighbours();
			}
		}

		public virtual void SetPosition(Vector2 position)
		{
			transform.localPosition = position;

			if (isStatic)
			{
				collisionManager.UpdateBubble(this);
			}
		}

		public virtual void Fire(bool falling, Vector2 startPosition, Vector2 startDirection, float moveSpeed, float bubbleRadius, CollisionInfo[] collisionsFromAim)
		{			
			// Chooses falling or flying motion; bubbleRadius and collisionsFromAim only reach the
			// flying case.
			if (falling)
			{
				FallingBubble.Fire(this, startPosition, startDirection, moveSpeed, false);
			}
			else
			{
				FlyingBubble.Fire(this, startPosition, startDirection, moveSpeed, bubbleRadius, collisionsFromAim);
			}
		}

		public virtual void DropSelf()
		{
			if (isDropped)
			{
                return;
			}
			
			// Must come before IsStatic is cleared, because RegisterUndoStep only adds a step
			// while the bubble is static.
			RegisterUndoStep();

			isDropped = true;
			
			IsStatic = false;
			
			FireDropAnimation();
		}

		public virtual void StartDestroyByType()
		{
			// Begin and End bracket the whole recursive pop, so the level controller sees the
			// chain's start and end.
			collisionManager.levelController.NotifyBubblePopBegin();

			DestroyByType(transform.localPosition);

			collisionManager.levelController.NotifyBubblePopEnd();
		}

		public virtual void DestroyByType(Vector2 startPosition)
		{
			if (isDropped || instable || forceInstable)
			{
				return;
			}
			
			RegisterUndoStep();
			
			// isDropped is set before neighbours are visited, so the recursive flood stops at any
			// bubble already popped, including this one.
			isDropped = true;
			
			IsStatic = false;
			
			// The origin bubble gets delay 0, so it is collected and destroyed at once; every
			// other bubble only runs Collect, whose tween destroys it at the end.
			float delay = (startPosition - (Vector2)transform.localPosition).magnitude * BUBBLE_DISTANCE_TO_POP_DELAY;
			
			FireDestroyAnimation(delay);
			
			collisionManager.levelController.NotifyBubblePop();

			// Neighbours are found by grid lookup, since IsStatic = false has already dropped the
			// cached links. A neighbour pops when it has this type and allows type matching; any
			// other neighbour is told which of its sides lost a bubble.
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				Bubble neigbour = GetNeighbour(i);
				
				if (neigbour != null)
				{					
					if (neigbour.type == type && neigbour.canMatchByTypeWithOtherBubbles)
					{
						neigbour.DestroyByType(startPosition);
					}
					else
					{
						neigbour.OnNeighbourDestroy(GetNeighbourReverseIndex(i));
					}
				}
			}

			GamePlaySoundController.Instance.PlayPopSound();
		}

		public virtual void DestroyWithSpecial()
		{
			if (isDropped)
			{
				return;
			}
			
			RegisterUndoStep();
			
			isDropped = true;
			
			IsStatic = false;
			
			// A delay of 1 takes the Collect-only path, so the bubble is removed when its score
			// tween completes.
			FireDestroyAnimation(1);
			
			// Unlike DestroyByType, no neighbour pops; each is only notified.
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				Bubble neigbour = GetNeighbour(i);
				
				if (neigbour != null)
				{
					neigbour.OnNeighbourDestroy(GetNeighbourReverseIndex(i));
				}
			}
		}

		public virtual void OnNeighbourDestroy(int neighbourIndex)
		{
		}

		public virtual void Collect()
		{
			if(gameObject.particleEmitter)
			{
				gameObject.particleEmitter.emit = true;
			}

			GamePlaySoundController.Instance.PlayPopBubble();

			// Later pops score more: with 2 pops counted, 5 + 2 * 15 = 35.
			int currentScore = BASE_POP_SCORE + collisionManager.levelController.getPopCount() * 15;
			
			moveScoreToProgressBar(currentScore);
		}

		public virtual void moveScoreToProgressBar(int currentScore)
		{
			// Hides every graphic so only the score text stays visible during the flight.
			if (bubbleAnimation)
			{
				bubbleAnimation.SetActive(false);
				bubbleAnimation.animation.Stop();
			}

			if (mainBubbleGraph)
			{
				mainBubbleGraph.SetActive(false);
			}
			
			if (fruitObject)
			{
				fruitObject.SetActive(false);
			}
			
			if (scoreText)
			{
				scoreText.text = currentScore.ToString();

				Transform scoreTransform = scoreText.transform;
				Vector3 position = scoreTransform.position;
				position.z = BubbleConsts.GLOBAL_Z_FOR_SCORE_TEXT;
				scoreTransform.position = position;
			}
			
			userData.AddPlayerScore(currentScore);
			
			Vector3 ownPosition = gameObject.transform.position;
			
			Vector3 targetPosition = collisionManager.scoreTargetPosition.position;
			
			// After 0.6 s the object moves to the score target over 1.5 s at its own z, then
			// iTween calls DestroyBubble on it.
			iTween.MoveTo(gameObject, iTween.Hash(
				"x", targetPosition.x,
				"y", targetPosition.y,
				"z", ownPosition.z,
				"time", 1.5f,
				"delay", 0.6f,
				"oncomplete", "DestroyBubble")
			              );
		}

		public virtual bool ReactWithHit(Bubble hittedBubble)
		{
			return false;
		}

		public virtual bool ReactWithHitLate(Bubble hittedBubble)
		{
			return false;
		}

		public virtual bool ReactWithNeighbours()
		{
			if (!canMatchByTypeWithOtherBubbles)
			{
				return false;
			}
			
			// Pops and returns true when this bubble is part of a chain of at least three. That
			// means two matching direct neighbours, or one matching neighbour that has another
			// match besides this bubble (j != reverse index). Example: with A, B, C in a row and
			// this called on A, B matches and B's neighbour C matches, so A starts the pop.
			bool firstTimeEncountered = false;
			
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				Bubble neighbour = GetNeighbour(i);
				
				if (neighbour 
					&&  neighbour.type == type
						&& !neighbour.forceInstable
						&& neighbour.canMatchByTypeWithOtherBubbles)
				{
					if (firstTimeEncountered)
					{
						StartDestroyByType();
						return true;
					}
					
					firstTimeEncountered = true;
					
					int neighbourReverseIndex = GetNeighbourReverseIndex(i);
					
					for (int j = 0; j < NEIGHBOURS_COUNT; j++)
					{
						Bubble neighbourNeighbour = neighbour.GetNeighbour(j);
						
						if (j != neighbourReverseIndex
							&& neighbourNeighbour != null 
								&& neighbourNeighbour.type == type
								&& neighbourNeighbour.canMatchByTypeWithOtherBubbles
								&& !neighbourNeighbour.forceInstable)
						{
							StartDestroyByType();
							return true;
						}
					}
				}
			}

			return false;
		}

		public virtual void UpdateAfterShoot()
		{
		}
		
		public virtual void UpdateAfterShootEnd()
		{
		}
		
		public void MarkAsStable()
		{
			// Floods over the cached links. Each instable neighbour is cleared before the
			// recursive call, which stops revisits. A forceInstable neighbour is cleared by its
			// caller, but its own call does nothing, so the flood does not pass through it.
			if (!forceInstable)
			{
				instable = false;
				
				for (int i = 0; i < NEIGHBOURS_COUNT; i++)
				{
					Bubble neighbour = neighbours[i];
					
					if (neighbour != null && neighbour.instable)
					{
						neighbour.instable = false;
						
						neighbour.MarkAsStable();
					}
				}
			}
		}

		public virtual void DestroyBubble()
		{
			// Dropped bubbles recorded their step when dropped, so only a direct destroy records
			// one here; IsStatic = false unlinks the neighbours before the object goes.
			if (!isDropped)
			{
				RegisterUndoStep();
			}

			IsStatic = false;

			Destroy(gameObject);
		}

		public virtual void RegisterUndoStep(bool forceAddStep)
		{
			// Only static bubbles are recorded unless forceAddStep is set.
			if (isStatic || forceAddStep)
			{
				Singleton<UndoManager>.Instance.AddStep(new BubbleUndoStep(this));
			}
		}

		public void RegisterUndoStep()
		{
			RegisterUndoStep(false);
		}

		internal void FireDropAnimation()
		{	
			FallingBubble.Fire(this, false);
		}

		protected void FireDestroyAnimation(float delay)
		{
			if (explosion != null)
			{
				explosion.Play();
			}
			
			if (delay > 0)
			{
				Collect();
			}
			else
			{
				Collect();
				DestroyBubble();
			}
		}

		protected bool HasAllNeighbours()
		{
			for (int i = 0; i < NEIGHBOURS_COUNT; i++)
			{
				// Slots outside the grid count as filled; only an empty in-grid slot returns
				// false.
				if (GetNeighbour(i) == null && IsNeighbourSlotValid(i))
				{
					return false;
				}
			}

			return true;
		}

		protected virtual void Awake()
		{
			// userData receives the score in moveScoreToProgressBar.
			userData = GameObject.Find("-MainComponents").GetComponent<GamePlayUserData>();

			if (userData == null)
			{
				Debug.LogError("Can't find user data.");
			}
			
			if(scoreText)
			{
				scoreText.text = string.Empty;
			}
		}

		private void OnDestroy()
		{
			// Clears IsStatic so the bubble leaves the collision manager and its neighbours'
			// links, but only while the manager, level controller and transform still exist.
			if (collisionManager != null 
				&& collisionManager.levelController != null
			    && transform != null)
			{
				IsStatic = false;
			}
		}
	}
}
