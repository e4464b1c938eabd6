/*
 * Friend record built from an Amf3Object. Null strings are replaced with empty ones, and the
 * comma-separated highScores text is parsed into highScoresList.
 */
using System;
using Amf;
using System.Collections.Generic;

public class FriendData: BaseData
{

    public string userId;
    public string username;	
    public string photoPath;
    public double overallScore;
    public string highScores;
    public int maxLevel;
    public bool isFriend;

    public List<int> highScoresList = new List<int>();
    
    public FriendData()
    {
    }
    
    protected override void fillData(Amf3Object data)
    {

        userId = (string)data["userId"];
        username = (string)data["username"];
        photoPath = (string)data["photoPath"];
        // Going through ToString lets the payload carry either an integer or a floating-point
        // value.
        overallScore = double.Parse(data["overallScore"].ToString());
        highScores = (string)data["highScores"];
        // A null maxLevel becomes 0.
        maxLevel = (data["maxLevel"] != null) ? int.Parse(data["maxLevel"].ToString()) : 0 ;
        isFriend = (bool)data["isFriend"];

        if (username == null) {
            username = string.Empty;
        }

        if (photoPath == null) {
            photoPath = string.Empty;
        }

        if (highScores == null) {
            highScores = string.Empty;
        }

        parseHighScores();
     }

    /// <summary>
    /// Keeps the number before '-' from each non-empty comma-separated entry, so "12-3400,15-200,"
    /// gives [12, 15]. The list is appended to without being cleared, so a second call adds the
    /// same entries again.
    /// </summary>
    public void parseHighScores()
    {
        if(highScores == null)
        {
            return;
        }

        string[] levelsWithScore = highScores.Split(',');
        foreach(string lvl in levelsWithScore)
        {
            if (lvl.Length > 0)
            {
                string[] scorePerLevel = lvl.Split('-');
                highScoresList.Add(int.Parse(scorePerLevel[0]));
            }
        }
    }

    public override string ToString()
    {
        return "Name: " + username + " , max level: " + maxLevel;
    }
}
