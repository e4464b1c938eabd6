/// <summary>
/// Event carrying a coin amount, named COINS_UPDATE_EVENT.
/// </summary>
public class CoinsEvent : IEvent
{
    public int coinsToAdd;
    public CoinsEvent(int coins) {
        coinsToAdd = coins;
    }

    public string GetName() {
        return BubbleConsts.COINS_UPDATE_EVENT;
    }

}
