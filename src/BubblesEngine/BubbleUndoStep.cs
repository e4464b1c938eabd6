/*
 * Undoes a change by rebuilding a bubble at its grid cell. The constructor copies the prefab,
 * collision manager, cell and collect rewards from the old bubble, and Execute works only from
 * that copy. Execute destroys the old object and anything else in the cell, then instantiates a
 * fresh bubble. Subclasses call base.Execute first and then read newBubble to restore their own
 * state.
 */
using UnityEngine;

namespace BubblesEngine
{
    public class BubbleUndoStep : IUndoStep
    {
        public BubbleUndoStep(Bubble oldBubble)
        {
            this.oldBubble = oldBubble;
            this.prefab = oldBubble.prefab;
            this.collisionManager = oldBubble.collisionManager;
            this.line = oldBubble.line;
            this.column = oldBubble.column;
            this.manualCollectReward = oldBubble.manualCollectReward;
            this.autoCollectReward = oldBubble.autoCollectReward;
        }
        public virtual void Execute()
        {
            // Unity treats a destroyed object as equal to null, so an old bubble that has already
            // been removed is skipped.
            if (this.oldBubble != null)
            {
                this.oldBubble.IsStatic = false;
                UnityEngine.Object.Destroy(this.oldBubble.gameObject);
            }
            // Any bubble that now occupies the saved cell is also removed, so the rebuilt bubble
            // does not land on top of it.
            Bubble bubble = this.collisionManager.levelController.GetBubble(this.line, this.column);
            if (bubble != null)
            {
                bubble.IsStatic = false;
                UnityEngine.Object.Destroy(bubble.gameObject);
            }
            // The new object gets a copy of prefab, manager, cell and collect rewards so it can be
            // undone again later.
            this.newBubble = (UnityEngine.Object.Instantiate(this.prefab.gameObject) as GameObject).GetComponent<Bubble>();
            this.newBubble.prefab = this.prefab;
            this.newBubble.collisionManager = this.collisionManager;
            this.newBubble.transform.parent = this.collisionManager.transform;
            this.newBubble.line = this.line;
            this.newBubble.column = this.column;
            this.newBubble.manualCollectReward = this.manualCollectReward;
            this.newBubble.autoCollectReward = this.autoCollectReward;
            // SetPositionToGrid uses line and column, so the cell must be assigned before this
            // call.
            this.newBubble.SetPositionToGrid();
            this.newBubble.IsStatic = true;
        }
        protected Bubble oldBubble;
        protected Bubble prefab;
        protected CollisionsManager collisionManager;
        protected int line;
        protected int column;
        protected int manualCollectReward;
        protected int autoCollectReward;
        protected Bubble newBubble;
    }
}
