/// <summary>
/// Event carrying a cash amount, named CASH_UPDATE_EVENT.
/// </summary>
public class CashEvent : IEvent
{
    public int cashToAdd;

    public CashEvent(int cash) {
        cashToAdd = cash;
    }

    public string GetName() {
        return BubbleConsts.CASH_UPDATE_EVENT;
    }
}
