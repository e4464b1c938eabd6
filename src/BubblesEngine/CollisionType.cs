namespace BubblesEngine
{
    /// <summary>
    /// What a sweep test hit; walls 0-1 are Wall, wall 2 the Ceiling, wall 3 the Floor.
    /// </summary>
    public enum CollisionType
    {
        Wall,
        Ceiling,
        Floor,
        Bubble
    }
}
