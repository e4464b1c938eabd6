/// <summary>
/// Event carrying an extra-bubble count, named EXTRA_BUBBLES_EVENT.
/// </summary>
public class ExtraBubblesEvent : IEvent
{
    public int bubblesToAdd;

    public ExtraBubblesEvent(int bubbles) {
        bubblesToAdd = bubbles;
    }

    public string GetName() {
        return BubbleConsts.EXTRA_BUBBLES_EVENT;
    }
}
