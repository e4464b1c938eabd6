/*
 * Saves the frog bubble's counter and armed flag, lets the base step rebuild the bubble from its
 * prefab, and writes the two values onto the new frog.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class FrogBubbleUndoStep : BubbleUndoStep
    {
        public FrogBubbleUndoStep(BubbleFrog bubble) : base(bubble)
        {
            bubble.GetInternalState(out this.counter, out this.counterIsArmed);
        }
        public override void Execute()
        {
            base.Execute();
            // If the rebuilt object has no BubbleFrog, the saved state is dropped and an error is
            // logged.
            BubbleFrog bubbleFrog = this.newBubble as BubbleFrog;
            if (bubbleFrog != null)
            {
                bubbleFrog.SetInternalState(this.counter, this.counterIsArmed);
            }
            else
            {
                Debug.LogError("Internal error. Can't undo frog bubble.");
            }
        }
        private int counter;
        private bool counterIsArmed;
    }
}
