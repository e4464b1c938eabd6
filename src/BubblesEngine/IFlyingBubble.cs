using UnityEngine;

namespace BubblesEngine
{
    /// <summary>
    /// A shot in flight as LevelControl tracks it (FlyingBubble, FlyingMeteorBubble).
    /// </summary>
    public interface IFlyingBubble
    {
        GameObject gameObject { get; }
        float GetRadius();
    }
}
