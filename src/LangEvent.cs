/// <summary>
/// Event carrying a new language code, named LANG_UPDATE_EVENT.
/// </summary>
public class LangEvent : IEvent
{
    public string newLang;
    public LangEvent(string lang) {
        newLang = lang;
    }

    public string GetName() {
        return BubbleConsts.LANG_UPDATE_EVENT;
    }
}
