using UnityEngine;

namespace BubblesEngine
{
    /// <summary>
    /// Scene object holding the decorations and materials that bubbles create at run time.
    /// </summary>
    public class SharedPrefabs : Singleton<SharedPrefabs>
    {
        public GameObject CrystallBubbleDecorationPrefab;
        public GameObject HalfInfectedBubbleDecorationPrefab;
        public GameObject FullInfectedBubbleDecorationPrefab;
        public Material OnionExplosionMaterial;
    }
}
