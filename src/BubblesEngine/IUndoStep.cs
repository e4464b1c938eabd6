namespace BubblesEngine
{
    /// <summary>
    /// One recorded change that UndoManager replays, newest first, to take back the last shot.
    /// </summary>
    public interface IUndoStep
    {
        void Execute();
    }
}
