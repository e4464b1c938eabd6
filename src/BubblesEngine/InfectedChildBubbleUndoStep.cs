/*
 * Re-infects the bubble at a saved cell as the child of an infected parent. The constructor
 * records the child's cell, the parent's cell and the full-infection flag. Execute rebuilds the
 * infection and the parent link from those cells.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class InfectedChildBubbleUndoStep : IUndoStep
    {
        public InfectedChildBubbleUndoStep(BubbleInfectedChild bubble)
        {
            // The child must have a parent here, because the parent's cell is read right away.
            BubbleInfected parent = bubble.Parent;
            this.levelController = bubble.collisionManager.levelController;
            this.line = bubble.line;
            this.column = bubble.column;
            this.parentLine = parent.line;
            this.parentColumn = parent.column;
            this.isFullInfected = bubble.IsFullInfected;
        }
        public void Execute()
        {
            // The parent is looked up by cell at undo time. If that cell no longer holds a
            // BubbleInfected, the as cast gives null; the child is still infected but is not
            // registered with any parent.
            BubbleInfected bubbleInfected = this.levelController.GetBubble(this.parentLine, this.parentColumn) as BubbleInfected;
            Bubble bubble = this.levelController.GetBubble(this.line, this.column);
            if (bubble != null)
            {
                // The returned child is registered with the parent so the link works in both
                // directions.
                BubbleInfectedChild item = BubbleInfectedChild.Infect(bubble, bubbleInfected, this.isFullInfected);
                if (bubbleInfected != null)
                {
                    bubbleInfected.RegisterInfectedChild(item);
                }
            }
            else
            {
                Debug.LogError("Internal error. Can't find bubble which should be infected.");
            }
        }
        private LevelControl levelController;
        private int line;
        private int column;
        private int parentLine;
        private int parentColumn;
        private bool isFullInfected;
    }
}
