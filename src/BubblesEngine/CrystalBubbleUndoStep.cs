/*
 * Restores a crystal infection on whatever bubble sits at the saved cell, without rebuilding that
 * bubble. The constructor records the crystal's four flags, its counter and its cell. Execute
 * re-infects the bubble found at that cell and writes the recorded values back.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class CrystalBubbleUndoStep : IUndoStep
    {
        public CrystalBubbleUndoStep(BubbleCrystal bubble)
        {
            bubble.GetInternalState(out this.isInfected, out this.autoinfect, out this.isLeftChild, out this.shouldHeal, out this.counter);
            this.levelController = bubble.collisionManager.levelController;
            this.line = bubble.line;
            this.column = bubble.column;
        }
        public void Execute()
        {
            // The cell must still hold a bubble at undo time. If it is empty, nothing is restored
            // and an error is logged.
            Bubble bubble = this.levelController.GetBubble(this.line, this.column);
            if (bubble != null)
            {
                // InfectBubble receives isLeftChild and counter. SetInternalState then sets all
                // five saved values, including those two again.
                BubbleCrystal bubbleCrystal = BubbleCrystal.InfectBubble(bubble, this.isLeftChild, this.counter);
                if (bubbleCrystal != null)
                {
                    bubbleCrystal.SetInternalState(this.isInfected, this.autoinfect, this.isLeftChild, this.shouldHeal, this.counter);
                }
                else
                {
                    Debug.LogError("Internal error. Can't undo crystal");
                }
            }
            else
            {
                Debug.LogError("Internal error. Can't undo crystal.");
            }
        }
        private LevelControl levelController;
        private int line;
        private int column;
        private int counter;
        private bool isInfected;
        private bool autoinfect;
        private bool isLeftChild;
        private bool shouldHeal;
    }
}
