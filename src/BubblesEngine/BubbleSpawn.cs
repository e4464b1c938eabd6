/*
 * A spawner bubble creates a new bubble of its own type after each completed shot while it is
 * armed. The new bubble goes to a random empty cell next to a visible bubble: it starts at the
 * spawner's position and is handed to SpawningBubble. A hatcher stone count above zero limits
 * spawning to every second shot. A match by type records undo and sets shouldDisarm instead of
 * destroying the spawner. Update then puts a plain bubble of the same type in the spawner's cell
 * and destroys the spawner's game object. Level controller registrations follow the static, active
 * and disarmed state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BubblesEngine
{
    /// <summary>
    /// A grid cell given as line and column.
    /// </summary>
    public struct GridCoord
    {
        public GridCoord(int line, int column)
        {
            this.line = line;
            this.column = column;
        }
        
        public int line;
        public int column;
    }
    
    public class BubbleSpawn : Bubble
    {
        public GameObject customDecoration;

        private const int maxSearchTries = 50;

        private int counter;

        private bool disarmed;

        private bool registeredForNotification;
        private bool registered;

        private bool shouldDisarm;

        /// <summary>
        /// Reused buffer of candidate cells, cleared on each spawn.
        /// </summary>
        private List<GridCoord> startPoints = new List<GridCoord>(32);
		
		public override bool IsActive
		{
			get
			{
				return base.IsActive;
			}
			set
			{
				base.IsActive = value;
				UpdateSubscriptions();
			}
		}

        /// <summary>
        /// Only an actual change of static state updates the subscriptions.
        /// </summary>
        public override bool IsStatic
        {
            get
            {
                return base.IsStatic;
            }
            set
            {
				if (isStatic != value)
				{
                	base.IsStatic = value;
					UpdateSubscriptions();
				}
            }
        }
        
        /// <summary>
        /// Only a disarmed spawner starts a destroy by type.
        /// </summary>
        public override void StartDestroyByType()
        {
            if (disarmed)
            {
                base.StartDestroyByType();
            }
        }
        
        /// <summary>
        /// Hides the custom decoration before the base class changes the graphics.
        /// </summary>
        public override void changeBubbleGraphics()
        {
            if (customDecoration)
                customDecoration.SetActive(false);
            
            base.changeBubbleGraphics();
        }
        
        /// <summary>
        /// An armed spawner is marked for disarming instead of being destroyed. The undo step is
        /// requested before shouldDisarm is set, so it saves the armed state.
        /// </summary>
        public override void DestroyByType(Vector2 startPosition)
        {
            if (disarmed)
            {
                base.DestroyByType(startPosition);
            }
            else
            {
                RegisterUndoStep();
                shouldDisarm = true;
            }
        }
        
        public override void Collect()
        {
            if (customDecoration)
                customDecoration.SetActive(false);
            
            base.Collect();
        }

        /// <summary>
        /// The counter alternates 1, 0, 1 and so on. With a stone active, a spawn happens only when
        /// it becomes 1, that is on the first shot and every second one after it.
        /// </summary>
        public override void UpdateAfterShootEnd()
        {
            if (!disarmed && !shouldDisarm)
            {
                RegisterUndoStep();
                counter = (counter + 1) & 0x1;
                if (userData.stoneOfHatcher <= 0 || counter > 0)
                {
                    SpawnBubble();
                }
            }
            else
            {
                // A disarmed or disarming spawner acts as a plain bubble at shot end.
                base.UpdateAfterShootEnd();
            }

        }

        /// <summary>
        /// The spawner leaves the grid first, so its cell is free for the replacement bubble made
        /// from the prefab for its type.
        /// </summary>
        public override void Disarm()
        {
            shouldDisarm = false;

            if (!disarmed)
            {
                IsStatic = false;

                GameObject newBubbleGameObject = PrepareNewBubble();
                Bubble newBubble = newBubbleGameObject.GetComponent<Bubble>();

                newBubble.collisionManager = collisionManager;
                newBubble.transform.parent = collisionManager.transform;

                newBubble.line = line;
                newBubble.column = column;

                newBubble.SetPositionToGrid();
                newBubble.IsStatic = true;

                Destroy(gameObject);
            }
        }

        public void GetInternalState(out int counter, out bool disarmed)
        {
            counter = this.counter;
            // A pending disarm counts as disarmed.
            disarmed = this.disarmed || this.shouldDisarm;
        }

        public void SetInternalState(int counter, bool disarmed)
        {
            this.counter = counter;
            // A restored disarmed state only schedules the disarm, which Update carries out.
            this.shouldDisarm = disarmed;
        }

        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new SpawnBubbleUndoStep(this));
            }
        }
        
        /// <summary>
        /// Notifications need static, active and armed; spawner registration needs static and
        /// armed.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isStatic && isActive && !disarmed)
            {
                RegisterForNotifications();
            }
            else
            {
                UnregisterForNotifications();
            }

            if (isStatic && !disarmed)
            {
                Register();
            }
            else
            {
                Unregister();
            }
        }

        private void RegisterForNotifications()
        {
            if (!registeredForNotification)
            {
                registeredForNotification = true;
                collisionManager.levelController.RegisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void UnregisterForNotifications()
        {
            if (registeredForNotification)
            {
                registeredForNotification = false;
                collisionManager.levelController.UnregisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void Register()
        {
            if (!registered)
            {
                registered = true;
                collisionManager.levelController.RegisterSpawner(this);
            }
        }

        private void Unregister()
        {
            if (registered)
            {
                registered = false;
                collisionManager.levelController.UnregisterSpawner(this);
            }
        }

        /// <summary>
        /// Collects every empty, valid neighbour cell of each bubble in the visible lines, where
        /// the loop excludes the last visible line index. A cell next to several bubbles is added
        /// once per bubble, so it is more likely to be picked.
        /// </summary>
        private void SpawnBubble()
        {
            LevelControl levelController = collisionManager.levelController;

            int firstVisibleLine = levelController.GetFirstVisibleLineIndex();
            int lastVisibleLine = levelController.GetLastVisibleLineIndex();

            startPoints.Clear();

            for (int line = firstVisibleLine; line < lastVisibleLine; line++)
            {
                for (int column = 0, columnCount = BubbleConsts.BUBBLES_IN_LONG_ROW; column < columnCount; column++)
                {
                    Bubble bubble = levelController.GetBubble(line, column);

                    if (bubble == null)
                    {
                        continue;
                    }

                    for (int i = 0; i < NEIGHBOURS_COUNT; i++)
                    {
                        if (!bubble.IsNeighbourSlotUsedOrReserved(i) && bubble.IsNeighbourSlotValid(i))
                        {
                            int neighbourLine;
                            int neighbourColumn;
                            bubble.GetNeighbourGridPosition(i, out neighbourLine, out neighbourColumn);

                            startPoints.Add(new GridCoord(neighbourLine, neighbourColumn));
                        }
                    }
                }
            }

            if (startPoints.Count > 0)
            {
                GameObject newBubbleGameObject = PrepareNewBubble();

                Bubble newBubble = newBubbleGameObject.GetComponent<Bubble>();

                if ( newBubble ) {

                    // With ints, Random.Range excludes the upper bound, so the index is always
                    // inside the list.
                    int index = UnityEngine.Random.Range(0, startPoints.Count);

                    GridCoord cell = startPoints[index];
                    newBubble.transform.parent = transform.parent;
                    newBubble.collisionManager = collisionManager;
                    newBubble.line = cell.line;
                    newBubble.column = cell.column;
                    // The bubble gets its target cell but stays non-static, and starts at the
                    // spawner's local position before SpawningBubble.Fire is called.
                    newBubble.IsStatic = false;

                    newBubble.SetPosition(transform.localPosition);

                    // An undo entry is recorded for the created bubble.
                    Singleton<UndoManager>.Instance.AddStep(new UndoBubbleCreation(newBubble));

                    SpawningBubble.Fire(newBubble);

                    PlaySpawnSound();
                }
            }
            else
            {
                Debug.LogError("Internal error - can't find any point which new bubble can be spawned.");
            }
   
            
        }
        
        private void PlaySpawnSound()
        {
            var gamePlaySoundController = GamePlaySoundController.Instance;
            if (gamePlaySoundController != null)
            { 
                gamePlaySoundController.PlaySpawnerSound();
                gamePlaySoundController.PlaySpawnBubbleSound();
            }
        }
        
        /// <summary>
        /// Finds the prefab for this spawner's type, instantiates it and links the copy to its
        /// prefab; if there is no prefab it logs and returns null.
        /// </summary>
        private GameObject PrepareNewBubble()
        {
            Bubble prefab = collisionManager.levelController.GetBubblePrefabForType(type);

            if (prefab == null)
            {
                Debug.LogError("Can't get prefab for bubble type=" + type);
                return null;
            }

            GameObject go = Instantiate(prefab.gameObject) as GameObject;
            Bubble newBubble = go.GetComponent<Bubble>();
            newBubble.prefab = prefab;
            return go;
        }

        /// <summary>
        /// Disarming waits for Update, so DestroyByType never destroys the spawner during a match.
        /// </summary>
        private void Update()
        {
            if (shouldDisarm)
            {
                Disarm();
            }
        }
    }
}
