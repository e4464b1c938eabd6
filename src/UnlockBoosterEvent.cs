/// <summary>
/// Event carrying a booster name, named PERNAMENR_BOOSTER_UNLOCK_EVENT.
/// </summary>
public class UnlockBoosterEvent : IEvent {

    public string boosterName;

    public UnlockBoosterEvent(string name) {
        boosterName = name;
    }

    public string GetName() {
        return BubbleConsts.PERNAMENR_BOOSTER_UNLOCK_EVENT;
    }
}
