/*
 * Holds application-wide settings unpacked from an Amf3Array's associative part. Integer settings
 * are unboxed directly, while three comma-separated strings are parsed into a tutorial map, an
 * invite set and a chest list. Until FillData runs with an Amf3Array, every int reads 0 and the
 * collections are null, so chceckTutorialStatus, GetChestInfo and ChestNumber throw; an Amf3Object
 * leaves these defaults in place.
 */
using System.Collections.Generic;
using Amf;

public class AppConfigData: BaseData
{
    private int _friendValue = 0;
    private int _cashValue = 0;
    private int _lifeRefillTime = 0;
    private int _dailyBonus = 0;
    private int _coinsPowerupBonus = 0;
    private int _coinsForDay = 0;
    private int _cashForDays = 0;
    private int _maxGifts = 0;
    private int _tipInterval = 0;
    private int _lifeGiftCooldown = 0;
    private int _paintGiftCooldown = 0;
    private int _shockGiftCooldawn = 0;
    private int _lifeGiftAmount = 0;
    private int _paintGiftAmount = 0;
    private int _shockGiftAmount = 0;
    private int _extraBubblesPriceInLevel = 0;
    private int _extraBubblesQuantityInLevel = 0;
    /// <summary>
    /// The first number of each pair is the key and the second the value; chceckTutorialStatus
    /// matches values against a level and returns the key.
    /// </summary>
    private Dictionary<int, int> _tutorials;
    /// <summary>
    /// Only the keys matter, since every listed number maps to 1.
    /// </summary>
    private Dictionary<int, int> _invites;
    private List<ChestInfo> _chests;

    public AppConfigData()
    {
    }

    protected override void fillData(Amf3Array data)
    {
        // Each entry must be a boxed int, because unboxing any other stored type throws and leaves
        // only the fields assigned so far filled.
        _friendValue = (int)data.AssociativeArray["friend_value"];
        _cashValue = (int)data.AssociativeArray["cash_value"];
        _lifeRefillTime = (int)data.AssociativeArray["free_life_time"];
        _dailyBonus = (int)data.AssociativeArray["daily_bonus"];
        _coinsPowerupBonus = (int)data.AssociativeArray["coins_powerup_bonus"];
        _coinsForDay = (int)data.AssociativeArray["coins_for_day"];
        _cashForDays = (int)data.AssociativeArray["cash_for_5_day"];
        _maxGifts = (int)data.AssociativeArray["max_gifts"];
        // Fixed at 60 whatever the payload holds.
        _tipInterval = 60;
        _lifeGiftCooldown = (int)data.AssociativeArray["gift_life_cooldown"];
        _paintGiftCooldown = (int)data.AssociativeArray["gift_paint_cooldown"];
        _shockGiftCooldawn = (int)data.AssociativeArray["gift_shock_cooldown"];
        _lifeGiftAmount = (int)data.AssociativeArray["gift_life_qty"];
        _paintGiftAmount = (int)data.AssociativeArray["gift_paint_qty"];
        _shockGiftAmount = (int)data.AssociativeArray["gift_shock_qty"];
        _extraBubblesPriceInLevel = (int)data.AssociativeArray["extra_bubbles_price_in_level"];
        _extraBubblesQuantityInLevel = (int)data.AssociativeArray["extra_bubbles_qty_in_level"];
        // The strings are parsed last, so a malformed one throws only after every integer field is
        // set.
        _tutorials = tutorialStringToDict((string)data.AssociativeArray["tutorials"]);
        _invites = inviteStringToDict((string)data.AssociativeArray["invite_display"]);
        _chests = chestStringToList((string)data.AssociativeArray["chests"]);
    }

    /// <summary>
    /// "1_5,2_9" gives {1: 5, 2: 9}. An empty string, a pair without '_' or a non-numeric part
    /// throws, and a repeated first number makes Add throw.
    /// </summary>
    private Dictionary<int, int> tutorialStringToDict(string tutorial)
    {
        Dictionary<int,int> tutorials = new Dictionary<int,int>();

        string[] pairs = tutorial.Split(',');
        foreach(string pair in pairs)
        {
            string[] tuto = pair.Split('_');
            tutorials.Add(int.Parse(tuto[0]), int.Parse(tuto[1]));
        }

        return tutorials;
    }

    /// <summary>
    /// Returns the key of the first entry found whose value equals currentLevel, or 0 if there is
    /// none. With {1: 5, 2: 9}, level 9 gives 2 and level 7 gives 0.
    /// </summary>
    public int chceckTutorialStatus(int currentLevel)
    {
        foreach(KeyValuePair<int,int> t in _tutorials)
        {
            if (t.Value == currentLevel)
            {
                return t.Key;
            }
        }

        return 0;
    }

    /// <summary>
    /// "3,7" gives {3: 1, 7: 1}; a repeated number makes Add throw.
    /// </summary>
    private Dictionary<int, int> inviteStringToDict(string invite)
    {
        Dictionary<int, int> invites = new Dictionary<int, int>();

        string[] days = invite.Split(',');
        foreach(string day in days)
        {
            invites.Add(int.Parse(day), 1);
        }

        return invites;
    }

    /// <summary>
    /// Each chest is "amount_coins_cash_booster", so "1_100_5_bomb" gives amount 1, coins 100, cash
    /// 5 and booster "bomb". Fewer than four parts throws, and extra parts are ignored. List
    /// position is the id used by GetChestInfo.
    /// </summary>
    private List<ChestInfo> chestStringToList(string chest)
    {
        List<ChestInfo> chests = new List<ChestInfo>();
        string[] chestsDescriptions = chest.Split(',');
        foreach(string description in chestsDescriptions)
        {
            string[] values = description.Split('_');
            // ChestInfo is a value type filled field by field, so the list stores its own copies.
            ChestInfo chestInfo;
            chestInfo.amount = int.Parse(values[0]);
            chestInfo.coins = int.Parse(values[1]);
            chestInfo.cash = int.Parse(values[2]);
            chestInfo.booster = values[3];

            chests.Add(chestInfo);
        }

        return chests;
    }

    /// <summary>
    /// An id at or past the end returns a default ChestInfo. A negative id passes the Count check,
    /// and the indexer then throws.
    /// </summary>
    public ChestInfo GetChestInfo(int chestId)
    {
        if (_chests.Count > chestId)
        {
            return _chests[chestId];
        }

        return new ChestInfo();
    }

    public int CashValue
    {
        get { return _cashValue; }
    }
    
    public int FriendValue
    {
        get { return _friendValue; }
    }
    
    public int LifeRefillTime
    {
        get { return _lifeRefillTime; }
    }

    public int CashForDays
    {
        get { return _cashForDays; }
    }

    public int CoinsForDay
    {
        get { return _coinsForDay; }
    }

    public int CoinsPowerupBonus
    {
        get { return _coinsPowerupBonus; }
    }

    public int DailyBonus
    {
        get { return _dailyBonus; }
    }
    
    public int MaxGifts
    {
        get { return _maxGifts; }
    }
    
    public int TipInterval
    {
        get { return _tipInterval; }
    }

    public int LifeGiftAmount
    {
        get { return _lifeGiftAmount; }
    }

    public int LifeGiftCooldown
    {
        get { return _lifeGiftCooldown; }
    }

    public int PaintGiftAmount
    {
        get { return _paintGiftAmount; }
    }

    public int PaintGiftCooldown
    {
        get { return _paintGiftCooldown; }
    }

    public int ShockGiftAmount
    {
        get { return _shockGiftAmount; }
    }

    public int ShockGiftCooldawn
    {
        get { return _shockGiftCooldawn; }
    }

    /// <summary>
    /// Tutorials and Invites return the stored dictionaries themselves, so changes made by a caller
    /// alter this configuration.
    /// </summary>
    public Dictionary<int, int> Tutorials
    {
        get { return _tutorials; }
    }

    public Dictionary<int, int> Invites
    {
        get { return _invites; }
    }

    /// <summary>
    /// Valid GetChestInfo ids run from 0 to one less than this count.
    /// </summary>
    public int ChestNumber
    {
        get { return _chests.Count; }
    }

    public int ExtraBubblesPriceInLevel
    {
        get { return _extraBubblesPriceInLevel; }
    }

    public int ExtraBubblesQuantityInLevel
    {
        get { return _extraBubblesQuantityInLevel; }
    }
    
}
