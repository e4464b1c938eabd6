/// <summary>
/// Event carrying a chest number, named CHEST_UNLOCK_EVENT.
/// </summary>
public class UnlockChestEvent : IEvent {

    public int chestToUnclock;

    public UnlockChestEvent(int chest) {
        chestToUnclock = chest;
    }

    public string GetName() {
        return BubbleConsts.CHEST_UNLOCK_EVENT;
    }
}
