/*
 * Counts down on a bubble that has at least one empty neighbour and, when the count runs out,
 * fills the empty slots of the line below with random ordinary bubbles. The frog listens for the
 * end of each shot only while it is static and active. UpdateAfterShootEnd arms the counter when a
 * neighbour is missing, lowers it on later shots, and calls FireDisaster when it reaches zero. A
 * fully surrounded frog disarms and hides its label. Counter state is saved through undo steps and
 * restored with SetInternalState.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BubblesEngine
{
    public class BubbleFrog : Bubble
    {
        /// <summary>
        /// After the counter is armed, the label shows 5. Each further shot with a missing
        /// neighbour lowers it to 4, 3, 2, 1, and reaching 0 calls FireDisaster, so it fires five
        /// shots after arming.
        /// </summary>
        private static readonly int COUNTER_STARTING_VALUE = 5;

        public TextMesh counterLabel;

        /// <summary>
        /// Hidden in Start and shown for one second after each spawn by FireDisaster.
        /// </summary>
        public GameObject decoration;

        private bool counterIsArmed;
        private int counter = COUNTER_STARTING_VALUE;

        private bool registeredForNotifications;

        public BubbleFrog()
        {
        }

        /// <summary>
        /// This setter and the IsStatic setter both re-evaluate the after-shot subscription, which
        /// requires the frog to be static and active.
        /// </summary>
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

        public override bool IsStatic
        {
            get
            {
                return base.IsStatic;
            }

            set
            {
                base.IsStatic = value;
                UpdateSubscriptions();
            }
        }

        /// <summary>
        /// The undo step is recorded before the counter changes. A missing neighbour arms an
        /// unarmed counter without lowering it, so that shot only shows the current count. When all
        /// neighbours are present the counter is disarmed but keeps its value, so it resumes from
        /// where it stopped when a gap reopens.
        /// </summary>
        public override void UpdateAfterShootEnd()
        {
            RegisterUndoStep();

            if (!HasAllNeighbours())
            {
                if (counterIsArmed)
                {
                    if ((counter -= 1) <= 0)
                    {
                        FireDisaster();
                    }
                    else
                    {
                        UpdateCounter();
                    }
                }
                else
                {
                    counterIsArmed = true;
                    UpdateCounter();
                }
            }
            else
            {
                counterIsArmed = false;
                HideCounter();
            }
        }

        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new FrogBubbleUndoStep(this));
            }
        }

        public void GetInternalState(out int counter, out bool counterIsArmed)
        {
            counter = this.counter;
            counterIsArmed = this.counterIsArmed;
        }

        /// <summary>
        /// Restores undo state and refreshes the label to match the restored arming.
        /// </summary>
        public void SetInternalState(int counter, bool counterIsArmed)
        {
            this.counter = counter;
            this.counterIsArmed = counterIsArmed;

            if (counterIsArmed)
            {
                UpdateCounter();
            }
            else
            {
                HideCounter();
            }
        }

        private void FireDisaster()
        {
            // disaster
            counterIsArmed = !HasAllNeighbours(); //if bubble doesn't have all neighbours then the counter is armed
            counter = COUNTER_STARTING_VALUE;
            if (counterIsArmed)
            {
                UpdateCounter();
            }
            else
            {
                HideCounter();
            }

            int nextLineIndex = line + 1;
            int bubblesInLineCount = ((nextLineIndex % 2) == 0
                    ? BubbleConsts.BUBBLES_IN_LONG_ROW
                    : BubbleConsts.BUBBLES_IN_SHORT_ROW);

            UndoManager undoManager = Singleton<UndoManager>.Instance;
            int spawnedBubblesCount = 0;
            LevelControl levelControl = collisionManager.levelController;
            for (int i = 0; i < bubblesInLineCount; i++)
            {
                if (levelControl.GetBubble(nextLineIndex, i) == null)
                {
                    Bubble bubbleToSpawn = GenerateBubbleToSpawn();
                    if (bubbleToSpawn == null)
                    {
                        continue;
                    }

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Spawning bubble.");
                    }

                    // Each new bubble shares the frog's parent, is assigned the grid slot below,
                    // starts at the frog's local position, and is not yet static. Its creation is
                    // recorded as an undo step.
                    bubbleToSpawn.transform.parent = transform.parent;
                    bubbleToSpawn.collisionManager = collisionManager;
                    bubbleToSpawn.line = nextLineIndex;
                    bubbleToSpawn.column = i;
                    bubbleToSpawn.IsStatic = false;
                    bubbleToSpawn.SetPosition(transform.localPosition);
                    undoManager.AddStep(new UndoBubbleCreation(bubbleToSpawn));

                    // fire bubble spawning anim
                    SpawningBubble.Fire(bubbleToSpawn);
                    spawnedBubblesCount++;
                }
            }

            // Stopping the coroutine by name cancels any earlier timer, so the decoration stays
            // visible for a full second after the latest spawn. The strings must match the
            // coroutine method's name.
            if (spawnedBubblesCount > 0)
            {
                if (decoration)
                {
                    StopCoroutine("DeactivateDecoration");
                    decoration.SetActive(true);
                    StartCoroutine("DeactivateDecoration");
                }

                PlaySpawnSound();
            }
        }

        private IEnumerator DeactivateDecoration()
        {
            yield return new WaitForSeconds(1.0f);
            decoration.SetActive(false);
        }

        private void PlaySpawnSound()
        {
            GamePlaySoundController sc = GamePlaySoundController.Instance;
            if (sc != null)
            {
                sc.PlaySpawnerSound();
                sc.PlaySpawnBubbleSound();
            }
        }

        private void UpdateCounter()
        {
            if (counterLabel != null)
            {
                counterLabel.text = counter.ToString();
            }
        }

        private void HideCounter()
        {
            if (counterLabel != null)
            {
                counterLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Registration is tracked by registeredForNotifications, so repeated calls do not
        /// subscribe twice.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isStatic && isActive)
            {
                RegisterForNotifications();
            }
            else
            {
                UnregisterForNotifications();
            }
        }

        private void RegisterForNotifications()
        {
            if (!registeredForNotifications)
            {
                registeredForNotifications = true;
                collisionManager.levelController.RegisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void UnregisterForNotifications()
        {
            if (registeredForNotifications)
            {
                registeredForNotifications = false;
                collisionManager.levelController.UnregisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        /// <summary>
        /// Picks a prefab uniformly from the level's usual bubble prefabs, since the integer
        /// Random.Range excludes its upper bound, and instantiates it. It returns null with an
        /// error log if instantiation or the Bubble lookup fails, and FireDisaster then skips that
        /// column. The spawned bubble's prefab field points back to the source prefab.
        /// </summary>
        private Bubble GenerateBubbleToSpawn()
        {
            Bubble[] bubbles = collisionManager.levelController.AvailableUsualBubblePrefabs;
            int index = Random.Range(0, bubbles.Length);
            Bubble prefab = bubbles[index];
            GameObject spawnedBubble = Instantiate(prefab.gameObject) as GameObject;
            if (spawnedBubble == null)
            {
                Debug.LogError("Can't create instance from prefab at index=" + index);
                return null;
            }

            Bubble bubble = spawnedBubble.GetComponent<Bubble>();
            if (bubble == null)
            {
                Debug.LogError("Invalid prefab on 'Bubbles To Spawn Prefabs' list at index=" + index + " - missing Bubble component.");
                return null;
            }

            bubble.prefab = prefab.GetComponent<Bubble>();
            return bubble;
        }

        protected override void Awake()
        {
            base.Awake();

            if (counterLabel == null)
            {
                Debug.LogError("BubbleFrog::Awake: Counter label was not set.");
            }
        }

        /// <summary>
        /// Arms the counter at load if a neighbour is already missing, so the first shot lowers it
        /// to 4 instead of only arming it.
        /// </summary>
        private void Start()
        {
            if (counterLabel == null)
            {
                Debug.LogError("BubbleFrog::Start: Counter label was not set.");
            }

            counterIsArmed = !HasAllNeighbours(); //if bubble doesn't have all neighbours then the counter is armed
            if (counterIsArmed)
            {
                UpdateCounter();
            }
            else
            {
                HideCounter();
            }

            if (decoration)
            {
                decoration.SetActive(false);
            }
        }

        /// <summary>
        /// Unregisters from after-shot notifications unless the controller or transform is already
        /// gone.
        /// </summary>
        private void OnDestroy()
        {
            if (collisionManager != null &&
                collisionManager.levelController != null &&
                transform != null)
            {
                UnregisterForNotifications();
            }
        }
    }
} // namespace BubblesEngine
