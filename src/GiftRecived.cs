/// <summary>
/// Holds one received gift request with its sender, receiver and two flags. It is not a BaseData,
/// so it is set through its public fields and the two flag setters.
/// </summary>
public class GiftRecived
{
    public string requestId;
    public int quantity;
    public string label;
    public string reciverName;
    public string reciverId;
    public string senderName;
    public string senderId;
    public bool resendGift;
    public bool resetCounter;
    public int timeStamp;

    public GiftRecived()
    {
    }

    public override string ToString()
    {
        return "Request id: " + requestId+ " ,from: " + senderName + " (" + senderId+ ")";
    }

    public void setSendMode(bool mode)
    {
        resendGift = mode;
    }

    public void ResetCounter(bool mode)
    {
        resetCounter = mode;
    }
}
