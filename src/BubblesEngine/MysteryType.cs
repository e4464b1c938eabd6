namespace BubblesEngine
{
    /// <summary>
    /// Reward kind of a mystery bubble, kept in prefab data (PrefabProbabilityPair.type).
    /// </summary>
    public enum MysteryType
    {
        MysterySpawnBubble,
        MysteryBonusShootRandomBubbles,
        MysteryBonusShoot
    }
}
