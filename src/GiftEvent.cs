/// <summary>
/// Event carrying a gift number, named GIFT_UPDATE_EVENT.
/// </summary>
public class GiftEvent : IEvent {

    public int giftToAdd;

    public GiftEvent(int giftNumber) {
        giftToAdd = giftNumber;
    }

    public string GetName() {
        return BubbleConsts.GIFT_UPDATE_EVENT;
    }
}
