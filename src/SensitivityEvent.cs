/// <summary>
/// Event carrying a sensitivity value, exposed read-only through Sensitivity, and named
/// SENSITIVITY_CHANGE_EVENT.
/// </summary>
public class SensitivityEvent : IEvent
{
    private int _sensitivity;

    public SensitivityEvent(int sensitivity) {
        _sensitivity = sensitivity;
    }

    public string GetName() {
        return BubbleConsts.SENSITIVITY_CHANGE_EVENT;
    }

    public int Sensitivity {
        get { return _sensitivity; }
    }
}
