/*
 * Holds session game state in public fields and looks up localised text, items, gifts and
 * per-level boosters in collections injected through write-only properties. Lookups on a list that
 * has not been set return null or an empty string, but GetText throws until Language is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class GameModel : BaseModel
{

    private Dictionary<string, string> _lang;
    private List<BaseData> _items;
    private List<BaseData> _gifts;

    public double timestamp;
    public double giftTime;
    public double lives;
    public int maxLives;
    public double freeLives;
    public int currentLevel;
    public bool levelComplete;
    public bool areaComplete;
    public string currentLang = string.Empty;
    private List<GiftRecived> _giftsRecived = new List<GiftRecived>();
    private List<RandomFriend> _randomFriends = new List<RandomFriend>();

    public GameModel(string name)
        : base(name)
    {

    }

    /*  Localization   */

    public string GetText(string name)
    {
        if (_lang == null) {
            throw new Exception("Lang not defined");
        }

        string translateString = null;

        if (_lang.TryGetValue(name, out translateString)) {
            return translateString;
        } else {
            // A missing key returns the name in brackets, e.g. "[play]", instead of throwing.
            return "["+name+"]";
        }
    }

    /* Set up Items */

    public ItemData getItem(int item)
    {
        // An out-of-range index returns null, and so does an element that is not an ItemData,
        // through the as cast.
        if (_items != null && item >= 0 && item < _items.Count) {
            return (_items [item] as ItemData);
        }
        return null;
    }

    public ItemData getItem(string itemName)
    {
        if (_items != null)
        {
            foreach(BaseData item in _items)
            {
                // The direct cast throws if any element checked before the match is not an
                // ItemData; the first name match wins.
                if (((ItemData)item).name == itemName){
                    return (item as ItemData);
                }
            }
        }
        
        return null;
    }

    /*Gifts*/

    public GiftData GetGift(string giftName)
    {
        if(_gifts != null)
        {
            foreach (BaseData gift in _gifts)
            {
                if(((GiftData)gift).label == giftName)
                {
                    return (gift as GiftData);
                }
            }
        }

        return null;
    }

    /* Current Level Info */
    public string BoosterForLevel(int level)
    {
        // Returns the name of the first item whose level matches, or an empty string.
        if (_items != null) {
            foreach (BaseData baseItem in _items) {
                ItemData item = (ItemData)baseItem;
                if (item.level == level) {
                    return item.name;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Adds (maxLives - lives) * timeGap to timestamp, subtracts it again and truncates. For
    /// example, maxLives 5, lives 2.5 and timeGap 1800 give 4500, and lives above maxLives give a
    /// negative result.
    /// </summary>
    public int TimeToFullRefill(int timeGap)
    {
        double time = timestamp;
        time += (maxLives - lives) * timeGap;
        return (int)(time - timestamp);
    }

    /*  Properties  */

    public Dictionary<string, string> Language
    {
        set{ _lang = value; }
    }

    public List<BaseData> Items
    {
        set{ _items = value; }
    }

    public List<BaseData> Gifts
    {
        set{ _gifts = value; }
    }

    public List<GiftRecived> GiftsRecived
    {
        get { return _giftsRecived; }
        set { _giftsRecived = value; }
    }

    public List<RandomFriend> RandomFriends
    {
        get { return _randomFriends; }
        set { _randomFriends = value; }
    }
}
