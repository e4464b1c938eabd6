/// <summary>
/// Event carrying a message string, reported under CONNECTION_PROBLEM_EVENT.
/// </summary>
public class ConnectionProblemEvent : IEvent
{
    public string messageToSend;
    public ConnectionProblemEvent(string message)
    {
        messageToSend = message;
    }

    public string GetName()
    {
        return BubbleConsts.CONNECTION_PROBLEM_EVENT;
    }

}
