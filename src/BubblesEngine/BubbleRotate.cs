/*
 * After player shots this bubble turns its ring of neighbours one step. Each neighbour moves from
 * slot i to the next slot, undo entries are recorded for occupied and empty slots alike, and the
 * move is animated with quartic easing over MOVE_TIME. It stays registered with the level
 * controller for after-shot notifications only while it is static, active and not disarmed. The
 * IsStatic and IsActive overrides, DestroyBubble, Disarm and SetInternalState all re-apply that
 * rule. While a rotate stone count is above zero it turns only on every second shot.
 */
using UnityEngine;

namespace BubblesEngine
{
    [RequireComponent(typeof(Animation))]
    public class BubbleRotate : Bubble
    {
        private static readonly float MOVE_TIME = 0.3f;

        /// <summary>
        /// Scratch arrays indexed by neighbour slot. Start and target positions are stored under
        /// the slot a bubble moves to, because Update looks them up by index in neighbours.
        /// </summary>
        private readonly Bubble[] oldNeighbours = new Bubble[NEIGHBOURS_COUNT];
        private readonly Vector3[] startPositions = new Vector3[NEIGHBOURS_COUNT];
        private readonly Vector3[] targetPositions = new Vector3[NEIGHBOURS_COUNT];

        /// <summary>
        /// Seconds since the current rotation animation began.
        /// </summary>
        private float time;

        private bool disarmed;
        private bool registeredForNotifications;

        private bool animate;

        /// <summary>
        /// Alternates between 0 and 1 on each shot.
        /// </summary>
        private int counter;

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

        public override bool ReactWithHit(Bubble hittedBubble)
        {
            return false;
        }

        public override bool ReactWithNeighbours()
        {
            return false;
        }

        public override void DestroyByType(Vector2 startPosition)
        {
            // do nothing
        }

        public override void UpdateAfterShoot()
        {
            bool isStoneActive = (GamePlayUserData.stoneOfRotate > 0);

            RegisterUndoStep();

            // The & 0x1 keeps the counter at 0 or 1. From 0 it becomes 1 and the bubble turns;
            // from 1 it becomes 0, and with the stone active that turn is skipped.
            counter = (counter + 1) & 0x1;

            if (!isStoneActive || counter == 1)
            {
                Rotate();
            }
        }

        /// <summary>
        /// Re-applies the registration rule to whatever state the base destroy leaves.
        /// </summary>
        public override void DestroyBubble()
        {
            base.DestroyBubble();
            UpdateSubscriptions();
        }

        /// <summary>
        /// Undo is requested before the flag changes, while the armed state can still be saved;
        /// disarming ends the after-shot registration.
        /// </summary>
        public override void Disarm()
        {
            if (disarmed)
            {
                return;
            }

            RegisterUndoStep();

            disarmed = true;
            UpdateSubscriptions();
        }

        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new RotateBubbleUndoStep(this));
            }
        }

        public void GetInternalState(out int counter, out bool disarmed)
        {
            counter = this.counter;
            disarmed = this.disarmed;
        }

        /// <summary>
        /// Restoring state also re-applies the registration rule.
        /// </summary>
        public void SetInternalState(int counter, bool disarmed)
        {
            this.counter = counter;
            this.disarmed = disarmed;
            UpdateSubscriptions();
        }

        /// <summary>
        /// Notifications are wanted only for a static, active, armed bubble. The registered flag
        /// keeps the level controller from getting repeated register or unregister calls.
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
        }

        private void RegisterForNotifications()
        {
            if (!registeredForNotifications)
            {
                registeredForNotifications = true;
                collisionManager.levelController.RegisterBubbleForNotificationAfterPlayerShoot(this);
            }
        }

        private void UnregisterForNotifications()
        {
            if (registeredForNotifications)
            {
                registeredForNotifications = false;
                collisionManager.levelController.UnregisterBubbleForNotificationAfterPlayerShoot(this);
            }
        }

        /// <summary>
        /// Works in three passes: record undo for every slot, take every neighbour out of the grid,
        /// then place each in the next slot. Taking all out first means no neighbour is made static
        /// while the old occupant of its new slot still is.
        /// </summary>
        private void Rotate()
        {
            UndoManager undoManager = Singleton<UndoManager>.Instance;
            GamePlaySoundController.Instance.PlayRotateSound();

            // remember old neighbours and add them to undostash
            for (int i = 0; i < NEIGHBOURS_COUNT; i++)
            {
                Bubble bubble = neighbours[i];
                oldNeighbours[i] = bubble;

                if (bubble != null)
                {
                    bubble.RegisterUndoStep();
                }
                else
                {
                    int line;
                    int column;
                    // An empty slot is recorded with its grid cell, so its emptiness is part of
                    // the undo step.
                    GetNeighbourGridPosition(i, out line, out column);
                    undoManager.AddStep(new UndoEmptySlot(collisionManager, line, column));
                }
            }

            // make all old neighbours dynamic bubbles
            for (int i = 0; i < NEIGHBOURS_COUNT; i++)
            {
                if (oldNeighbours[i] != null)
                {
                    oldNeighbours[i].IsStatic = false;
                }
            }

            // set new grid coordinations for old neighbours
            for (int i = 0; i < NEIGHBOURS_COUNT; i++)
            {
                Bubble bubble = oldNeighbours[i];

                if (bubble != null)
                {
                    // Slot i moves to slot i + 1, and the last slot wraps to slot 0.
                    int neighbourIndex = (i + 1) % NEIGHBOURS_COUNT;
                    int line;
                    int column;
                    GetNeighbourGridPosition(neighbourIndex, out line, out column);

                    bubble.line = line;
                    bubble.column = column;

                    // The start is the bubble's current local position and the target is the
                    // position for its new cell, both kept under the new slot.
                    startPositions[neighbourIndex] = bubble.transform.localPosition;
                    targetPositions[neighbourIndex] = bubble.GetWorldPosition();

                    bubble.IsStatic = true;

                    // A drop test is requested after each moved neighbour.
                    collisionManager.levelController.RequestTestAndDropBubbles();
                }
            }

            // Restarts the component's animation clip from the beginning.
            animation.Stop();
            animation.Play();

            animate = true;
            time = 0.0f;
        }

        /// <summary>
        /// The required Animation is stopped at start, so it plays only on a rotation.
        /// </summary>
        private void Start()
        {
            animation.Stop();
        }

        private void Update()
        {
            if (animate)
            {
                time += Time.deltaTime;

                // t runs from 0 to 1 over MOVE_TIME; at 0.15 s it is 0.5 before easing.
                if (time < MOVE_TIME)
                {
                    float t = time / MOVE_TIME;
                    t = Easing.Quartic.easeInOut(t);

                    for (int i = 0; i < NEIGHBOURS_COUNT; i++)
                    {
                        Bubble bubble = neighbours[i];

                        if (bubble != null)
                        {
                            Vector3 startPosition = startPositions[i];
                            Vector3 targetPosition = targetPositions[i];

                            bubble.transform.localPosition = startPosition + (targetPosition - startPosition) * t;
                        }
                    }
                }
                else // need to end animation
                {
                    // When the time is up, each neighbour snaps to its exact grid position.
                    animate = false;

                    for (int i = 0; i < NEIGHBOURS_COUNT; i++)
                    {
                        Bubble bubble = neighbours[i];

                        if (bubble != null)
                        {
                            neighbours[i].SetPositionToGrid();
                        }
                    }
                }
            }
        }
    }
}
