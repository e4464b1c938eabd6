using System;
using UnityEngine;

/// <summary>
/// When the cross-promotion screen may open by itself: once a day, the day of the last showing
/// kept in PlayerPrefs.
/// </summary>
public class PromotionLocalSettings
{
    private static readonly string DISPLAYED_DAY_KEY = "promotion_displayed_day";
    private static PromotionLocalSettings _instance;

    public static PromotionLocalSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionLocalSettings();
            }
            return _instance;
        }
    }

    public bool ShouldDisplayPromotionAutomaticly
    {
        get { return PlayerPrefs.GetInt(DISPLAYED_DAY_KEY, -1) != Today(); }
    }

    public void MarkPromotionAsDisplayed()
    {
        PlayerPrefs.SetInt(DISPLAYED_DAY_KEY, Today());
        PlayerPrefs.Save();
    }

    private static int Today()
    {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalDays;
    }
}
