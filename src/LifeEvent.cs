/// <summary>
/// Data-free event that reports only LIFE_UPDATE_EVENT as its name.
/// </summary>
public class LifeEvent : IEvent
{
    public LifeEvent()
    {
    }

    public string GetName()
    {
        return BubbleConsts.LIFE_UPDATE_EVENT;
    }
}
