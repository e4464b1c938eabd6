/// <summary>
/// What GamePlayUserData hands to the Result popup at the end of a level.
/// </summary>
public class ResultData
{
	public int stars;
	public bool result;
	public int goldWon;
	public int currentLevelScore;
}
