using UnityEngine;

/// <summary>
/// Types of the MultiRayCast aim guide.
/// </summary>
public static class MR
{
    public enum CollisionType
    {
        Wall,
        Bubble,
        Floor
    }

    /// <summary>
    /// One bounce of the guide. A value type: MultiRayCast reuses one local for every bounce and
    /// stores a copy of it each time.
    /// </summary>
    public struct CollisionInfo
    {
        public CollisionType type;
        public Vector3 point;
        public Vector3 direction;
        public GameObject hittedObject;
    }
}
