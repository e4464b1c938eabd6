/*
 * Saves a bomb bubble's armed flag, counter and two other flags when the step is built. On Execute
 * the base step rebuilds the bubble from its prefab, and these values are then written back onto
 * the new instance.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BombBubbleUndoStep : BubbleUndoStep
    {
        public BombBubbleUndoStep(BubbleBomb bubble) : base(bubble)
        {
            bubble.GetInternalState(out this.armed, out this.counter, out this.counterIsArmed, out this.shouldFireDisaster);
        }
        public override void Execute()
        {
            base.Execute();
            // newBubble is created by base.Execute from the saved prefab. If that prefab has no
            // BubbleBomb, the bomb state cannot be restored and only an error is logged.
            BubbleBomb bubbleBomb = this.newBubble as BubbleBomb;
            if (bubbleBomb != null)
            {
                bubbleBomb.SetInternalState(this.armed, this.counter, this.counterIsArmed, this.shouldFireDisaster);
            }
            else
            {
                Debug.LogError("Internal error. New bubble is not bomb.");
            }
        }
        protected int counter;
        protected bool armed;
        protected bool counterIsArmed;
        protected bool shouldFireDisaster;
    }
}
