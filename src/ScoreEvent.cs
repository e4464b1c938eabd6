/// <summary>
/// Event built from a score, named SCORE_UPDATE_EVENT.
/// </summary>
public class ScoreEvent : IEvent
{
    private int newScore;

    public ScoreEvent(int score) {
        newScore = score;
    }

    public string GetName() {
        return BubbleConsts.SCORE_UPDATE_EVENT;
    }
}
