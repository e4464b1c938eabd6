/*
 * Wraps any delegate as an undo step. Execute calls the delegate and does nothing when it is null.
 */
namespace BubblesEngine
{
    public class SimpleUndoStep : IUndoStep
    {
        public SimpleUndoStep(SimpleDelegate action)
        {
            this.actionToDo = action;
        }
        public void Execute()
        {
            if (this.actionToDo != null)
            {
                this.actionToDo();
            }
        }
        public SimpleDelegate actionToDo;
    }
}
