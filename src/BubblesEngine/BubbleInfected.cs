/*
 * Acts as a spreading infection source that turns nearby bubbles into BubbleInfectedChild
 * components. After each shot, unless disarmed, it may try one infection; with
 * GamePlayUserData.stoneOfFungus above zero it tries only every second shot, and each try goes
 * ahead with probability 0.7. Targets come from its own neighbours, from the neighbours of its
 * fully infected children, and from half infected children that can be upgraded. Children are
 * tracked by grid coordinate in childs, which the child's Parent setter, DestroyBubble and Heal
 * keep current. The same state is saved and restored for undo through GetInternalState and
 * SetInternalState.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BubblesEngine
{
    public class BubbleInfected : Bubble
    {
        public GameObject disarmedDecoration;

        private static readonly float INFECTION_PROBABILITY = 0.7f;

        private int counter;
        private bool registeredForNotifications;
        private bool disarmed;
        private bool registered;

        /// <summary>
        /// Grid coordinates of this source's children. Entries whose slot no longer holds an
        /// infected child are pruned during Infect.
        /// </summary>
        private readonly List<GridCoord> childs = new List<GridCoord>();

        /// <summary>
        /// Scratch list reused by Infect and cleared before and after each attempt.
        /// </summary>
        private readonly List<Bubble> infectionTargets = new List<Bubble>();

        public BubbleInfected()
        {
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
        /// Records the undo step before setting disarmed and shows the disarmed decoration.
        /// UpdateSubscriptions then stops after-shot notifications, while the level registration
        /// stays as long as the source is static.
        /// </summary>
        public override void Disarm()
        {
            RegisterUndoStep();
            disarmed = true;
            if (disarmedDecoration != null)
            {
                disarmedDecoration.SetActive(true);
            }
            UpdateSubscriptions();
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
        /// Left empty so that type-based destruction does not remove the source.
        /// </summary>
        public override void DestroyByType(Vector2 startPosition)
        {
        }

        /// <summary>
        /// With the stone, counter toggles 0, 1, 0 and the attempt happens when it returns to 0, so
        /// on every second shot. The undo step is recorded before the toggle, so undo restores the
        /// phase.
        /// </summary>
        public override void UpdateAfterShootEnd()
        {
            if (disarmed)
            {
                return;
            }

            if (GamePlayUserData.stoneOfFungus > 0)
            {
                RegisterUndoStep();
                counter = (counter + 1) % 2;
                if (counter == 0)
                {
                    Infect();
                }
            }
            else
            {
                Infect();
            }
        }

        /// <summary>
        /// Adds the child's coordinate unless an entry with the same line and column is already
        /// listed, so registering the same slot again adds no second entry.
        /// </summary>
        public void RegisterInfectedChild(BubbleInfectedChild bubble)
        {
            int line = bubble.line;
            int column = bubble.column;
            for (int i = 0, count = childs.Count; i < count; i++)
            {
                GridCoord gridCoord = childs[i];
                if (gridCoord.line == line && gridCoord.column == column)
                {
                    return;
                }
            }

            // register
            childs.Add(new GridCoord(bubble.line, bubble.column));
        }

        /// <summary>
        /// No duplicate check, since it is only called with the child just created by Infect; a half
        /// child that is picked again is upgraded in place and already listed.
        /// </summary>
        private void InternalRegisterInfectedChild(BubbleInfectedChild bubble)
        {
            // register
            childs.Add(new GridCoord(bubble.line, bubble.column));
        }

        /// <summary>
        /// Removes the first entry with the child's line and column; nothing happens if none
        /// matches.
        /// </summary>
        public void UnregisterInfectedChild(BubbleInfectedChild bubble)
        {
            for (var i = 0; i < childs.Count; i++)
            {
                var gridCoord = childs[i];
                if (gridCoord.line == bubble.line && gridCoord.column == bubble.column)
                {
                    childs.RemoveAt(i);
                    break;
                }
            }
        }

        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new InfectedBubbleUndoStep(this));
            }
        }

        /// <summary>
        /// Restores undo state by replacing the child list with the saved coordinates and
        /// re-linking each infected child found there to this source. Because the coordinate is
        /// added before Parent is set, the duplicate check in RegisterInfectedChild leaves a single
        /// entry. A null array leaves no children.
        /// </summary>
        public void SetInternalState(int counter, bool disarmed, GridCoord[] gridCoords)
        {
            if (disarmedDecoration != null)
            {
                disarmedDecoration.SetActive(disarmed);
            }

            this.counter = counter;
            this.disarmed = disarmed;
            childs.Clear();
            
            if (gridCoords != null)
            {
                for (int i = 0, count = gridCoords.Length; i < count; i++)
                {
                    GridCoord gridCoord = gridCoords[i];
                    childs.Add(gridCoord);

                    BubbleInfectedChild bubble = collisionManager.levelController.GetBubble(gridCoord.line, gridCoord.column) as BubbleInfectedChild;
                    if (bubble != null)
                    {
                        bubble.Parent = this;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null instead of an empty array when there are no children; SetInternalState
        /// accepts null.
        /// </summary>
        public void GetInternalState(out int counter, out bool disarmed, out GridCoord[] gridCoords)
        {
            counter = this.counter;
            disarmed = this.disarmed;

            if (childs.Count > 0)
            {
                gridCoords = childs.ToArray();
            }
            else
            {
                gridCoords = null;
            }
        }

        /// <summary>
        /// The float Random.Range can return both ends, so rolls above 0.7 skip the attempt, about
        /// 30 percent of the time.
        /// </summary>
        private void Infect()
        {
            if (Random.Range(0.0f, 1.0f) > INFECTION_PROBABILITY)
            {
                return;
            }

            // register undo step
            RegisterUndoStep();

            // fill in the stage
            infectionTargets.Clear();
            LevelControl levelControl = collisionManager.levelController;
            // An own neighbour qualifies only if it is not a child, its line index is not below
            // this source's, and canBeInfected is set.
            for (int i = 0; i < NEIGHBOURS_COUNT; i++)
            {
                Bubble neighbor = GetNeighbour(i);
                if (neighbor != null && !(neighbor is BubbleInfectedChild)
                    && neighbor.line >= line && neighbor.canBeInfected)
                {
                    infectionTargets.Add(neighbor);
                }
            }

            // The index advances only when an entry is kept. A stale coordinate is removed in
            // place, so the next entry slides into position j.
            int j = 0;
            while (j < childs.Count)
            {
                GridCoord childCoord = childs[j];
                BubbleInfectedChild child = levelControl.GetBubble(childCoord.line, childCoord.column) as BubbleInfectedChild;
                if (child != null)
                {
                    // A full child extends the infection to its own qualifying neighbours, still
                    // compared against the source's line. A half child is itself a target, so it
                    // can be upgraded. A bubble reachable from several children is added once per
                    // child, which raises its chance of being picked.
                    if (child.IsFullInfected)
                    {
                        for (int k = 0; k < NEIGHBOURS_COUNT; k++)
                        {
                            Bubble childNeighbor = child.GetNeighbour(k);
                            if (childNeighbor != this && childNeighbor != null && !(childNeighbor is BubbleInfectedChild)
                                && childNeighbor.line >= line && childNeighbor.canBeInfected)
                            {
                                infectionTargets.Add(childNeighbor);
                            }
                        }
                    }
                    else
                    {
                        infectionTargets.Add(child);
                    }
                    j++;
                }
                else
                {
                    childs.RemoveAt(j);
                }
            }

            // infection targets
            if (infectionTargets.Count > 0)
            {
                // The integer Random.Range excludes the count, so each list entry is equally
                // likely.
                Bubble target = infectionTargets[Random.Range(0, infectionTargets.Count)];
                BubbleInfectedChild bubble = BubbleInfectedChild.Infect(target, this, false);
                if (bubble != target)
                {
                    InternalRegisterInfectedChild(bubble);
                }
            }

            infectionTargets.Clear();
        }

        /// <summary>
        /// After-shot notifications need the source to be active, static and not disarmed. The
        /// level's infected registration depends only on being static.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isActive && isStatic && !disarmed)
            {
                RegisterForNotification();
            }
            else
            {
                UnregisterForNotification();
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

        private void RegisterForNotification()
        {
            if (!registeredForNotifications)
            {
                registeredForNotifications = true;
                collisionManager.levelController.RegisterBubbleForNotificationAfterShotEnd(this);
            }
        }

        private void UnregisterForNotification()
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
                collisionManager.levelController.RegisterInfected(this);
            }
        }

        private void Unregister()
        {
            if (registered)
            {
                registered = false;
                collisionManager.levelController.UnregisterInfected(this);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (disarmedDecoration == null)
            {
                Debug.LogError("Disarmed decoration was not set.");
            }

            // canBeInfected false excludes the source from the target filters in Infect and in
            // crystal spreading.
            canBeInfected = false;
        }
    }
}
