/// <summary>
/// Data-free event named THROW_ANIMATION_COMPLETE_EVENT.
/// </summary>
public class ThrowAnimationCompleteEvent : IEvent
{
    public ThrowAnimationCompleteEvent() {}

    public string GetName() {
        return BubbleConsts.THROW_ANIMATION_COMPLETE_EVENT;
    }
}
