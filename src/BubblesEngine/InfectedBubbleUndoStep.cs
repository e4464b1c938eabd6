/*
 * Snapshots an infected bubble's counter, disarmed flag and tracked grid coordinates when the step
 * is built, then writes them back into newBubble after the base undo runs.
 */
using UnityEngine;

namespace BubblesEngine
{
    /// <summary>
    /// Restores an infected bubble with its counter and the grid coordinates it tracks.
    /// </summary>
    public class InfectedBubbleUndoStep : BubbleUndoStep
    {
        public InfectedBubbleUndoStep(BubbleInfected bubble) : base(bubble)
        {
            // The state is read at construction, so undo restores the values as they stood when
            // this step was created.
            bubble.GetInternalState(out this.counter, out disarmed, out this.gridCoords);
        }
        public override void Execute()
        {
            base.Execute();
            // Only a BubbleInfected can take the saved state; any other type is logged and left
            // unchanged.
            BubbleInfected bubbleInfected = this.newBubble as BubbleInfected;
            if (bubbleInfected != null)
            {
                bubbleInfected.SetInternalState(this.counter, this.disarmed, this.gridCoords);
            }
            else
            {
                Debug.LogError("Internal error.");
            }
        }
        private GridCoord[] gridCoords;
        private int counter;
        private bool disarmed;
    }
}
