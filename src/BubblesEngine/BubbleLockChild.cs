/*
 * A lock bubble adds this component to a neighbour, and it takes that neighbour's grid place while
 * locked. Lock copies the neighbour's line and column, makes the neighbour non-static and makes
 * itself static. Unlock copies the cell and the instability flags back and swaps the static state
 * again. While locked it ignores hits, neighbour reactions and destruction by type, so it cannot
 * be matched away. A drop or a special destruction records undo steps for the lock and the
 * neighbour, then passes the action on to the wrapped bubble.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BubbleLockChild : Bubble
    {
        private Bubble parent;
        private Bubble bubble;

        /// <summary>
        /// Reuses the component when the bubble already is a BubbleLockChild, so a bubble between
        /// two locks keeps one wrapper. Otherwise it adds one to the same game object, with the
        /// locked type and no matching by type.
        /// </summary>
        public static BubbleLockChild Lock(Bubble bubble, BubbleLock parent)
        {
            BubbleLockChild child = bubble as BubbleLockChild;
            if (child == null)
            {
                child = bubble.gameObject.AddComponent<BubbleLockChild>();
                child.collisionManager = bubble.collisionManager;
                child.bubble = bubble;
                child.canMatchByTypeWithOtherBubbles = false;
                child.type = LevelGridLoader.BUBBLE_TYPE_LOCKED;
            }

            child.Lock(parent);

            return child;
        }

        /// <summary>
        /// Only a non-static child takes over, so a second lock leaves parent pointing at the
        /// first.
        /// </summary>
        private void Lock(BubbleLock parent)
        {
            if (!isStatic)
            {
                this.parent = parent;
                line = bubble.line;
                column = bubble.column;
                bubble.IsStatic = false;
                IsStatic = true;
            }
        }

        public void Unlock()
        {
            if (isStatic)
            {
                bubble.line = line;
                bubble.column = column;
                bubble.forceInstable = forceInstable;
                bubble.instable = instable;

                // wasStatic is always true here, so the wrapped bubble becomes static once this
                // component is not.
                bool wasStatic = isStatic;
                IsStatic = false;
                bubble.IsStatic = wasStatic;
            }
        }

        public override void DropSelf()
        {
            if (isStatic)
            {
                RegisterUndoStep(true);
            }

            // Drops the wrapped bubble if either this wrapper or the bubble is still static.
            if (isStatic || bubble.IsStatic)
            {
                IsStatic = false;
                bubble.DropSelf();
            }
        }

        /// <summary>
        /// Forwards the request to the lock and to the wrapped bubble, passing the force flag
        /// along.
        /// </summary>
        public override void RegisterUndoStep(bool forceAddStep)
        {
            if (isStatic || forceAddStep)
            {
                parent.RegisterUndoStep(forceAddStep);
                bubble.RegisterUndoStep(forceAddStep);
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

        public override void DestroyWithSpecial()
        {
            if (isStatic)
            {
                RegisterUndoStep(true);
                IsStatic = false;
                bubble.DestroyWithSpecial();
            }
        }

        public override void StartDestroyByType()
        {
            // do nothing
        }
    }
}
