/*
 * Wraps another Bubble on the same GameObject as an infection spread from a BubbleInfected source,
 * in two stages. A half infected child takes the grid slot but still matches, reacts and drops
 * like the wrapped bubble. A fully infected child stops matching and ignores hits, type
 * destruction and neighbour reactions. Infect creates or upgrades the child, InfectSelf chooses
 * the stage, and Heal, reached through Disarm, returns the slot to the wrapped bubble. While
 * static and infected, the child is registered with the level controller as both infected and
 * infected child, and its source tracks it by grid coordinate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BubblesEngine
{
    public class BubbleInfectedChild : Bubble
    {
        /// <summary>
        /// Source of this infection. Assigning the field directly skips the list updates done by
        /// the Parent property.
        /// </summary>
        [NonSerialized, HideInInspector]
        public BubbleInfected parent;

        [NonSerialized, HideInInspector]
        public bool wasChecked;

        /// <summary>
        /// Chance that a first infection goes straight to the full stage. A second infection of a
        /// half child is always full.
        /// </summary>
        private static readonly float FULL_INFECTION_AT_ONCE_PROBABILITY = 0.3f;

        private GameObject decorationForHalfInfected;
        private GameObject decorationForFullInfected;
 
        /// <summary>
        /// The wrapped Bubble, set by Infect. Drops, destruction and undo are forwarded to it.
        /// </summary>
        private Bubble bubble;

        private bool isInfected;
        private bool isFullInfected;
        private bool registered;

        public BubbleInfectedChild()
        {
        }

        /// <summary>
        /// An existing child is upgraded in place and returned. Otherwise a new component is added,
        /// and it copies the wrapped bubble's collision manager, type, match flag and grid position
        /// before InfectSelf uses them. The parent field is set directly, so registering a new
        /// child with the source is left to the caller, as BubbleInfected.Infect does.
        /// </summary>
        public static BubbleInfectedChild Infect(Bubble bubble, BubbleInfected parent, bool forceFullInfect)
        {
            BubbleInfectedChild child = bubble as BubbleInfectedChild;
            if (child != null)
            {
                child.InfectSelf(forceFullInfect);
            }
            else
            {
                child = bubble.gameObject.AddComponent<BubbleInfectedChild>();

                child.collisionManager = bubble.collisionManager;
                child.parent = parent;
                child.bubble = bubble;
                child.type = bubble.type;
                child.canMatchByTypeWithOtherBubbles = bubble.canMatchByTypeWithOtherBubbles;
                child.line = bubble.line;
                child.column = bubble.column;
                child.InfectSelf(forceFullInfect);

                return child;
            }

            return child;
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

        /// <summary>
        /// Disarming heals the child instead of destroying it.
        /// </summary>
        public override void Disarm()
        {
            Heal();
        }

        /// <summary>
        /// A full child drops as itself. A half child gives up the slot and lets the wrapped bubble
        /// drop.
        /// </summary>
        public override void DropSelf()
        {
            if (isFullInfected)
            {
                base.DropSelf();
            }
            else
            {
                IsStatic = false;
                bubble.DropSelf();
            }
        }

        public override bool ReactWithHit(Bubble hittedBubble)
        {
            return isFullInfected ? false : base.ReactWithHit(hittedBubble);
        }

        public override bool ReactWithNeighbours()
        {
            return isFullInfected ? false : base.ReactWithNeighbours();
        }

        /// <summary>
        /// Full children ignore type-based destruction. Half ones release the slot and pass the
        /// destruction to the wrapped bubble.
        /// </summary>
        public override void DestroyByType(Vector2 startPosition)
        {
            if (isFullInfected)
            {
                return;
            }
            
            IsStatic = false;
            bubble.DestroyByType(startPosition);
        }

        public bool IsFullInfected
        {
            get
            {
                return isFullInfected;
            }
        }

        /// <summary>
        /// Destroys the wrapped bubble at either stage and removes this child from the source's
        /// list.
        /// </summary>
        public override void DestroyBubble()
        {
            IsStatic = false;
            bubble.DestroyBubble();
            if (parent != null)
            {
                parent.UnregisterInfectedChild(this);
            }
        }

        public BubbleInfected Parent
        {
            get
            {
                return parent;
            }
            // Moving to a new source unregisters from the old one first; assigning the same source
            // does nothing. RegisterInfectedChild ignores a coordinate that is already listed.
            set
            {
                if (parent != value)
                {
                    if (parent != null)
                    {
                        parent.UnregisterInfectedChild(this);
                    }
                    parent = value;
                    if (parent != null)
                    {
                        parent.RegisterInfectedChild(this);
                    }
                }
            }
        }

        /// <summary>
        /// Besides its own step, the wrapped bubble is given the child's current line and column
        /// and is forced to record a step, since it is not static while the child holds the slot.
        /// </summary>
        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                Singleton<UndoManager>.Instance.AddStep(new InfectedChildBubbleUndoStep(this));

                bubble.line = line;
                bubble.column = column;
                bubble.RegisterUndoStep(true);
            }
        }

        /// <summary>
        /// Undo is recorded before any change, and decorations are created once and reused across
        /// stages. Example: a fresh child rolling 0.2 goes full, one rolling 0.5 goes half, and a
        /// later call on that half child goes full because isInfected is already true.
        /// </summary>
        private void InfectSelf(bool forceFullInfect)
        {
            if (isFullInfected)
            {
                return;
            }

            RegisterUndoStep();

            if (decorationForHalfInfected == null)
            {
                decorationForHalfInfected = Instantiate(SharedPrefabs.Instance.HalfInfectedBubbleDecorationPrefab) as GameObject;
                if (decorationForHalfInfected != null)
                {
                    transform.ChangeParentWithoutChangingLocalTransformations(decorationForHalfInfected.transform);
                }
            }

            if (decorationForFullInfected == null)
            {
                decorationForFullInfected = Instantiate(SharedPrefabs.Instance.FullInfectedBubbleDecorationPrefab) as GameObject;
                if (decorationForFullInfected != null)
                {
                    transform.ChangeParentWithoutChangingLocalTransformations(decorationForFullInfected.transform);
                }
            }

            if (forceFullInfect || isInfected || UnityEngine.Random.Range(0.0f, 1.0f) <= FULL_INFECTION_AT_ONCE_PROBABILITY)
            {
                FullInfect();
            }
            else
            {
                HalfInfect();
            }
        }

        /// <summary>
        /// Disables type matching, swaps the decorations and, if the child is not static yet, moves
        /// the slot from the wrapped bubble to the child.
        /// </summary>
        private void FullInfect()
        {
            if (isFullInfected)
            {
                return;
            }
            
            canMatchByTypeWithOtherBubbles = false;
            isInfected = true;
            isFullInfected = true;

            if (decorationForFullInfected != null)
            {
                decorationForFullInfected.SetActive(true);
            }
            if (decorationForHalfInfected != null)
            {
                decorationForHalfInfected.SetActive(false);
            }

            if (!isStatic)
            {
                bubble.IsStatic = false;
                IsStatic = true;
            }
        }

        private void HalfInfect()
        {
            if (isInfected)
            {
                return;
            }

            // Parity is read from inLevelLine; the flag is true for odd values.
            // The rotation is meant to point the half decoration toward the parent; the same-line
            // and upper/lower cases pick their angles according to this flag.
            bool parentIsInOddLine = parent.inLevelLine % 2 == 1;
            float angle = 0.0f;
            if (parent.inLevelLine == bubble.inLevelLine)
            {
                // same line
                if (parent.inLevelColumn > bubble.inLevelColumn)
                {
                    angle = -45.0f;
                }
                else
                {
                    angle = 135.0f;
                }
            }
            else if (parent.inLevelLine < bubble.inLevelLine)
            {
                // upper line
                if (parentIsInOddLine)
                {
                    if (bubble.inLevelColumn > parent.inLevelColumn)
                    {
                        angle = 180.0f;
                    }
                    else
                    {
                        angle = 270.0f;
                    }
                }
                else
                {
                    if (bubble.inLevelColumn < parent.inLevelColumn)
                    {
                        angle = 270.0f;
                    }
                    else
                    {
                        angle = 180.0f;
                    }
                }
            }
            else
            {
                // bottom line
                if (parentIsInOddLine)
                {
                    if (bubble.inLevelColumn > parent.inLevelColumn)
                    {
                        angle = 0.0f;
                    }
                    else
                    {
                        angle = 90.0f;
                    }
                }
                else
                {
                    if (bubble.inLevelColumn < parent.inLevelColumn)
                    {
                        angle = 90.0f;
                    }
                    else
                    {
                        angle = 0.0f;
                    }
                }
            }
            // Rotate turns relative to the decoration's current rotation. Example: a parent on the
            // same line with a larger column gives -45 degrees. A parent on an odd line with a
            // smaller line index and a smaller column than the child gives 180.
            decorationForHalfInfected.transform.Rotate(0, 0, angle);

            // A half child keeps the wrapped bubble's matching, so it can still be matched by
            // type.
            canMatchByTypeWithOtherBubbles = bubble.canMatchByTypeWithOtherBubbles;
            isInfected = true;
            isFullInfected = false;

            if (decorationForFullInfected != null)
            {
                decorationForFullInfected.SetActive(false);
            }
            if (decorationForHalfInfected != null)
            {
                decorationForHalfInfected.SetActive(true);
            }

            if (!isStatic)
            {
                bubble.IsStatic = false;
                IsStatic = true;
            }
            // Needed because this class does not override IsStatic, so setting it above does not
            // update the registration.
            UpdateSubscriptions();
        }

        /// <summary>
        /// Reverses the infection. It restores the wrapped bubble's matching flag and, if the child
        /// held the slot, hands the grid position back to the wrapped bubble. The component stays
        /// on the object and can be infected again.
        /// </summary>
        private void Heal()
        {
            if (!isInfected)
            {
                return;
            }

            // register undo step
            RegisterUndoStep();

            // setup state
            canMatchByTypeWithOtherBubbles = bubble.canMatchByTypeWithOtherBubbles;
            isInfected = false;
            isFullInfected = false;
            if (isStatic)
            {
                IsStatic = false;
                bubble.line = line;
                bubble.column = column;
                bubble.IsStatic = true;
            }
            parent.UnregisterInfectedChild(this);
            if (decorationForFullInfected != null)
            {
                decorationForFullInfected.SetActive(false);
            }
            if (decorationForHalfInfected != null)
            {
                decorationForHalfInfected.SetActive(false);
            }
            UpdateSubscriptions();
        }

        /// <summary>
        /// The child is registered with the level while static and infected. Register and
        /// Unregister add or remove the infected and infected-child entries together.
        /// </summary>
        private void UpdateSubscriptions()
        {
            if (isStatic && isInfected)
            {
                Register();
            }
            else
            {
                Unregister();
            }
        }

        private void Register()
        {
            if (!registered)
            {
                registered = true;
                collisionManager.levelController.RegisterInfected(this);
                collisionManager.levelController.RegisterInfectedChild(this);
            }
        }

        private void Unregister()
        {
            if (registered)
            {
                registered = false;
                collisionManager.levelController.UnregisterInfected(this);
                collisionManager.levelController.UnregisterInfectedChild(this);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Keeps crystals from spreading into an infected child; BubbleInfected also filters
            // children out by type.
            canBeInfected = false;
        }

        /// <summary>
        /// Removes both level registrations unless the controller or transform is already gone.
        /// </summary>
        private void OnDestroy()
        {
            if (collisionManager != null &&
                collisionManager.levelController != null &&
                transform != null)
            {
                Unregister();
            }
        }
    }
}
