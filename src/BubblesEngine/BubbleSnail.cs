/*
 * A snail bubble may infect one neighbour after each completed shot and turns its decoration
 * towards the neighbour it targets. It acts only when at least one neighbour slot is empty, and
 * then on every second shot. It advances to the next occupied slot in index order, plays a sound,
 * and wraps that neighbour in BubbleSnailInfected if the neighbour allows infection. If the target
 * slot changed, the decoration turns over MOVE_TIME. Shot-end notifications follow static and
 * active state, and snail registration follows static state alone. GetInternalState and
 * SetInternalState keep the counter and target slot for undo.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BubbleSnail : Bubble
    {
        /// <summary>
        /// Decoration prefab given to each bubble this snail infects.
        /// </summary>
        public GameObject slimeDecorationPrefab;

        public GameObject decoration;
        /// <summary>
        /// Degrees added to the neighbour angle whenever the decoration is rotated.
        /// </summary>
        public float decorationAngleOffset;

        private static float MOVE_TIME = 0.3f;

        /// <summary>
        /// Slot the decoration points at; Start moves it forward to the first occupied slot.
        /// </summary>
        private int nextNeighbour = Bubble.NEIGHBOUR_INDEX_BOTTOM_RIGHT;
        /// <summary>
        /// Degrees for the running turn; stopAngle also holds the resting angle between turns.
        /// </summary>
        private float startAngle;
        private float stopAngle;
        private float time;

        /// <summary>
        /// Guard flags that keep the two level controller registrations from being made or removed
        /// twice.
        /// </summary>
        private bool registeredForNotifications = false;
        private bool registered = false;

        private bool animate = false;

        /// <summary>
        /// Starts at 1, so the first shot end turns it to 0 and the snail acts at once.
        /// </summary>
        private int counter = 1;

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
        /// A snail that has already dropped ignores this; otherwise it stops notifications and
        /// destroys itself.
        /// </summary>
        public override void Disarm()
        {
            if (isDropped)
            {
                return;
            }

            UnregisterForNotifications();
            
            DestroyBubble();
        }

        public override void DestroyBubble()
        {
            base.DestroyBubble();
        }

        public override bool ReactWithHit(Bubble hittedBubble)
        {
            return false;
        }

        public override bool ReactWithNeighbours()
        {
            return false;
        }

        /// <summary>
        /// The undo step is requested first, even on shots where nothing changes.
        /// </summary>
        public override void UpdateAfterShootEnd()
        {
            RegisterUndoStep();
            
            // A snail with every neighbour slot filled neither moves nor counts the shot.
            if (!HasAllNeighbours())
            {
                counter = (counter + 1) % 2;

                if (counter == 0)
                {
                    int lastNeighbour = nextNeighbour;

                    GamePlaySoundController.Instance.PlaySnail();

                    // Advances with wraparound until an occupied slot is found or the start comes
                    // round again. With a start at slot 1 and only slot 4 occupied, it checks 2, 3
                    // and 4 and stops at 4. If no other slot is occupied, it ends on the start
                    // slot.
                    while (lastNeighbour != (nextNeighbour = (nextNeighbour + 1) % Bubble.NEIGHBOURS_COUNT))
                    {
                        nextNeighbour = nextNeighbour % Bubble.NEIGHBOURS_COUNT;
                        if (GetNeighbour(nextNeighbour) != null)
                        {
                            break;
                        }
                    }

                    Bubble bubbleToInfect = GetNeighbour(nextNeighbour);

                    // Re-infecting an already infected bubble cancels its pending heal.
                    if (bubbleToInfect != null && bubbleToInfect.canBeInfected)
                    {
                        bubbleToInfect.RegisterUndoStep();
                        BubbleSnailInfected.Infect(bubbleToInfect, slimeDecorationPrefab);
                    }

                    // The decoration turns only when the target slot changed.
                    if (lastNeighbour != nextNeighbour)
                    {
                        startAngle = stopAngle;
                        stopAngle = GetAngleForNeighbour(nextNeighbour);

                        // Keeps the turn going forward: from 300 to 60 degrees the stop becomes
                        // 420, a 120 degree turn.
                        if (stopAngle < startAngle)
                        {
                            stopAngle += 360.0f;
                        }

                        animate = true;
                        time = 0.0f;
                    }
                }
            }
        }

        public void GetInternalState(out int counter, out int nextNeighbour)
        {
            counter = this.counter;
            nextNeighbour = this.nextNeighbour;
        }

        /// <summary>
        /// Stops any running turn and snaps the decoration to the restored slot.
        /// </summary>
        public void SetInternalState(int counter, int nextNeighbour)
        {
            this.counter = counter;
            this.nextNeighbour = nextNeighbour;

            this.animate = false;

            FixDecorationRotatation();
        }

        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new SnailBubbleUndoStep(this));
            }
        }
        
        /// <summary>
        /// Shot-end notifications need active and static, while the snail registration needs static
        /// only.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isActive && isStatic)
            {
                RegisterForNotifications();
            }
            else
            {
                UnregisterForNotifications();
            }

            if (isStatic)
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

        private void Register()
        {
            if (!registered)
            {
                registered = true;
                collisionManager.levelController.RegisterSnail(this);
            }
        }

        private void Unregister()
        {
            if (registered)
            {
                registered = false;
                collisionManager.levelController.UnregisterSnail(this);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (decoration == null)
            {
                Debug.LogError("Decoration was not set.");
            }
        }

        /// <summary>
        /// Starting from the initial slot, picks the first occupied one; with no neighbours the
        /// slot ends where it began.
        /// </summary>
        private void Start()
        {
            int lastNeighbour = nextNeighbour;

            while (GetNeighbour(nextNeighbour) == null && lastNeighbour != (nextNeighbour = (nextNeighbour + 1) % Bubble.NEIGHBOURS_COUNT))
            {
                nextNeighbour = nextNeighbour % Bubble.NEIGHBOURS_COUNT;
            }

            FixDecorationRotatation();
        }

        private void Update()
        {
            if (animate)
            {
                // Time.smoothDeltaTime is a smoothed frame time, so the turn's speed follows the
                // average frame rate.
                time += Time.smoothDeltaTime;

                if (time < MOVE_TIME)
                {
                    float t = time / MOVE_TIME;
                    float angle = startAngle + (stopAngle - startAngle) * t;

                    decoration.transform.localRotation = Quaternion.Euler(0, 0, angle + decorationAngleOffset);
                }
                else // need to end animation
                {
                    animate = false;
                    // Wraps the stop angle back into 0 to 360, so 420 becomes 60 before the next
                    // turn starts from it.
                    stopAngle = Mathf.Repeat(stopAngle, 360.0f);

                    decoration.transform.localRotation = Quaternion.Euler(0, 0, stopAngle + decorationAngleOffset);
                }
            }
        }

        /// <summary>
        /// Only the shot-end registration is removed here, and only while the level controller
        /// still exists.
        /// </summary>
        private void OnDestroy()
        {
            if (collisionManager != null && collisionManager.levelController != null)
            {
                UnregisterForNotifications();
            }
        }

        /// <summary>
        /// Sets the resting angle for the current slot without animating.
        /// </summary>
        private void FixDecorationRotatation()
        {
            stopAngle = Mathf.Repeat(GetAngleForNeighbour(nextNeighbour), 360.0f);
            decoration.transform.localRotation = Quaternion.Euler(0, 0, stopAngle + decorationAngleOffset);
        }
    }
}
