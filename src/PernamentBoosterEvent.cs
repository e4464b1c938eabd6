/// <summary>
/// Event carrying a booster name, named PERNAMENT_BOOSTER_BOUGHT_EVENT.
/// </summary>
public class PernamentBoosterEvent : IEvent {

    public string boosterName;

    public PernamentBoosterEvent(string name) {
        boosterName = name;
    }

    public string GetName() {
        return BubbleConsts.PERNAMENT_BOOSTER_BOUGHT_EVENT;
    }
}
