/*
 * Saves the lock bubble's three flags, lets the base step rebuild the bubble from its prefab, and
 * writes the flags onto the new lock.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class LockBubbleUndoStep : BubbleUndoStep
    {
        public LockBubbleUndoStep(BubbleLock bubble) : base(bubble)
        {
            bubble.GetInternalState(out this.disarmed, out this.locked, out this.shouldUnlock);
        }
        public override void Execute()
        {
            base.Execute();
            // If the prefab did not produce a BubbleLock, the flags are not restored and an error
            // is logged.
            BubbleLock bubbleLock = this.newBubble as BubbleLock;
            if (bubbleLock != null)
            {
                bubbleLock.SetInternalState(this.disarmed, this.locked, this.shouldUnlock);
            }
            else
            {
                Debug.LogError("Internal error. Can't undo lock.");
            }
        }
        private bool disarmed;
        private bool locked;
        private bool shouldUnlock;
    }
}
