/*
 * Saves the rotate bubble's counter and disarmed flag, lets the base step rebuild the bubble, and
 * writes both values onto the new instance.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class RotateBubbleUndoStep : BubbleUndoStep
    {
        public RotateBubbleUndoStep(BubbleRotate bubble) : base(bubble)
        {
            bubble.GetInternalState(out this.counter, out this.disarmed);
        }
        public override void Execute()
        {
            base.Execute();
            // If the rebuilt object has no BubbleRotate, the saved state is skipped and an error
            // is logged.
            BubbleRotate bubbleRotate = this.newBubble as BubbleRotate;
            if (bubbleRotate != null)
            {
                bubbleRotate.SetInternalState(this.counter, this.disarmed);
            }
            else
            {
                Debug.LogError("Internal error. Can't undo rotate bubble.");
            }
        }
        private int counter;
        private bool disarmed;
    }
}
