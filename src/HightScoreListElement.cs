/// <summary>
/// One row of a level's friends leaderboard, filled by hand and sorted by score.
/// </summary>
public class HightScoreListElement
{
    public string name;
    public string photoPath;
    public string fbId;
    public double score;
}
