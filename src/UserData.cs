/*
 * Player record filled from an Amf3Object. Null strings become empty, and both level fields are
 * kept at 1 or above.
 */
using Amf;

public class UserData: BaseData
{

    public string userId;
    public string username;	
    public string photoPath;
    public int currentLevel;
    public int maxLevel;
    public int overallScore;
    public int coins;
    public int cash;
    public string highScores;
    public int treasures;
    public int value;

    public UserData()
    {
    }
    
    protected override void fillData(Amf3Object data)
    {
        
        userId = (string)data["userId"];
        username = valid<string>((string)data["username"]);
        photoPath = valid<string>((string)data["photoPath"]);
        currentLevel = (int)data["currentLevel"];
        maxLevel = (int)data["maxLevel"];
        overallScore = (int)data["overallScore"];
        coins = (int)data["coins"];
        cash = (int)data["cash"];
        highScores = (string)data["highScores"];
        // Always reset to 0; the payload is not consulted.
        treasures = 0;

        if (userId == null) {
            userId = string.Empty;
        }

        if (username == null) {
            username = string.Empty;
        }

        if (photoPath == null) {
            photoPath = string.Empty;
        }

        if (highScores == null) {
            highScores = string.Empty;
        }

        // Levels below 1, such as 0 or -3, are raised to 1.
        if (currentLevel < 1) {
            currentLevel = 1;
        }

        if (maxLevel < 1) {
            maxLevel = 1;
        }
        
        // value is read last, so if this cast throws, every other field is already set.
        value = (int)data["value"];
     }
}
