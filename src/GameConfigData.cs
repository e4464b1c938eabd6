/*
 * Gameplay tuning read from an Amf3Array's associative part: drop and pop settings, extra-bubble
 * prices and counts, multipliers, board dimensions, and paired auto and manual collect values. The
 * bubble-eating score, bomb time and pot scores are fixed in code rather than read, and the pot
 * scores are parsed from a built-in string. Until an Amf3Array fills it, every int stays 0 and
 * PotsScore stays null.
 */
using System;
using System.Collections.Generic;
using Amf;

public class GameConfigData: BaseData
{
    private int _acidBubbleDrop = 0;
    private int _freeBubbleDrop = 0;
    private int _freeBubbleBoosterDrop = 0;
    private int _goodDrop = 0;
    private int _greatDrop = 0;
    private int _aweasomeDrop = 0;
    private int _goodPop = 0;
    private int _greatPop = 0;
    private int _aweasomePop = 0;
    private int _bombTime = 0;
    private int _repairPrice = 0;
    private int _eatBubbleScore = 0;
    /// <summary>
    /// Holds one score per pot, taken from the part after '_' of each built-in pair.
    /// </summary>
    private List<int> _potsScore;
    private int _extraBubblePriceLevel = 0;
    private int _extraBubbleNumberLevel = 0;
    private int _extraBubblePriceEnd = 0;
    private int _extraBubbleNumberEnd = 0;
    private int _baseMultiplier = 0;
    private int _stepMultiplier = 0;
    private int _maxRows = 0;
    private int _maxColumns = 0;
    private int _maxVisibleRows = 0;
    private int _autoCollect = 0;
    private int _autoCollectLeftOvers = 0;
    private int _autoCollectBigCage = 0;
    private int _autoCollectSmallCage = 0;
    private int _autoCollectBomb = 0;
    private int _autoCollectAcorn = 0; 
    private int _manualCollect = 0;
    private int _manualCollectLeftOvers = 0;
    private int _manualCollectBigCage = 0;
    private int _manualCollectSmallCage = 0;
    private int _manualCollectBomb = 0;
    private int _manualCollectAcorn = 0;

    public GameConfigData()
    {
    }

    protected override void fillData(Amf3Array data)
    {
        // Every key must hold a boxed int, because unboxing any other stored type throws and
        // leaves only the fields before the failing key set.
        _acidBubbleDrop = (int)data.AssociativeArray["drops_for_acid_bubble"];
        _freeBubbleDrop = (int)data.AssociativeArray["drops_for_free_bubble"];
        _freeBubbleBoosterDrop = (int)data.AssociativeArray["drops_for_free_bubble_booster"];
        _goodDrop = (int)data.AssociativeArray["good_drop"];
        _greatDrop = (int)data.AssociativeArray["great_drop"];
        _aweasomeDrop = (int)data.AssociativeArray["awesome_drop"];
        _goodPop = (int)data.AssociativeArray["good_pop"];
        _greatPop = (int)data.AssociativeArray["great_pop"];
        _aweasomePop = (int)data.AssociativeArray["awesome_pop"];
        // These three values are constants, not payload values, so changing them means editing
        // this method.
        _eatBubbleScore = 500;
        _potsScore = stringToPotScore("195_200,380_500,570_200");
        _bombTime = 9;
        _repairPrice = (int)data.AssociativeArray["repair_price"];
        // These two keys are the same ones AppConfigData reads into its own extra-bubble fields.
        _extraBubblePriceLevel = (int)data.AssociativeArray["extra_bubbles_price_in_level"];
        _extraBubbleNumberLevel = (int)data.AssociativeArray["extra_bubbles_qty_in_level"];
        _extraBubblePriceEnd = (int)data.AssociativeArray["extra_bubbles_price_on_end"];
        _extraBubbleNumberEnd = (int)data.AssociativeArray["extra_bubbles_qty_on_end"];
        // Both multipliers are stored as read, and nothing here combines them.
        _baseMultiplier = (int)data.AssociativeArray["multiplier_base"];
        _stepMultiplier = (int)data.AssociativeArray["multiplier_step"];
        _maxRows = (int)data.AssociativeArray["max_rows"];
        _maxColumns = (int)data.AssociativeArray["max_columns"];
        _maxVisibleRows = (int)data.AssociativeArray["max_visible_rows"];

        // The auto and manual groups read parallel keys with the same six suffixes.
        _autoCollect = (int)data.AssociativeArray["auto_collect"];
        _autoCollectLeftOvers = (int)data.AssociativeArray["auto_collect_left_overs"];
        _autoCollectBigCage = (int)data.AssociativeArray["auto_collect_big_cage"];
        _autoCollectSmallCage = (int)data.AssociativeArray["auto_collect_small_cage"];
        _autoCollectBomb = (int)data.AssociativeArray["auto_collect_bomb"];
        _autoCollectAcorn = (int)data.AssociativeArray["auto_collect_acorn"];

        _manualCollect = (int)data.AssociativeArray["manual_collect"];
        _manualCollectLeftOvers = (int)data.AssociativeArray["manual_collect_left_overs"];
        _manualCollectBigCage = (int)data.AssociativeArray["manual_collect_big_cage"];
        _manualCollectSmallCage = (int)data.AssociativeArray["manual_collect_small_cage"];
        _manualCollectBomb = (int)data.AssociativeArray["manual_collect_bomb"];
        _manualCollectAcorn = (int)data.AssociativeArray["manual_collect_acorn"];
    }

    /// <summary>
    /// Splits on ',' and then on '_', keeping only the number after '_'. "195_200,380_500,570_200"
    /// gives [200, 500, 200]. An entry without '_' throws IndexOutOfRangeException, and a
    /// non-numeric second part throws FormatException.
    /// </summary>
    private List<int> stringToPotScore(string data)
    {
        string[] dataString = data.Split(',');
        List<int> scores = new List<int>();
        foreach(string lvl in dataString)
        {
            string[] lvlScore = lvl.Split ('_');
            scores.Add(int.Parse(lvlScore[1]));
        }

        return scores;
    }
    
    public int AcidBubbleDrop
    {
        get { return _acidBubbleDrop; }
    }

    public int FreeBubbleBoosterDrop
    {
        get { return _freeBubbleBoosterDrop; }
    }

    public int FreeBubbleDrop
    {
        get { return _freeBubbleDrop; }
    }

    /// <summary>
    /// 500 once filled, 0 before.
    /// </summary>
    public int EatBubbleScore
    {
        get { return _eatBubbleScore; }
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that modifies it changes the configuration for
    /// every other reader.
    /// </summary>
    public List<int> PotsScore
    {
        get { return _potsScore; }
    }

    public int RepairPrice
    {
        get { return _repairPrice; }
    }

    /// <summary>
    /// 9 once filled, 0 before.
    /// </summary>
    public int BombTime
    {
        get { return _bombTime; }
    }

    public int ExtraBubbleNumberEnd
    {
        get { return _extraBubbleNumberEnd; }
    }

    public int ExtraBubbleNumberLevel
    {
        get { return _extraBubbleNumberLevel; }
    }

    public int ExtraBubblePriceEnd
    {
        get { return _extraBubblePriceEnd; }
    }

    public int ExtraBubblePriceLevel
    {
        get { return _extraBubblePriceLevel; }
    }

    public int GoodDrop
    {
        get { return _goodDrop; }
    }

    public int GreatDrop
    {
        get { return _greatDrop; }
    }

    public int AweasomeDrop
    {
        get { return _aweasomeDrop; }
    }

    public int GoodPop
    {
        get { return _goodPop; }
    }

    public int GreatPop
    {
        get { return _greatPop; }
    }

    public int AweasomePop
    {
        get { return _aweasomePop; }
    }

    public int BaseMultiplier
    {
        get { return _baseMultiplier; }
    }

    public int StepMultiplier
    {
        get { return _stepMultiplier; }
    }

    public int MaxColumns
    {
        get { return _maxColumns; }
    }

    public int MaxRows
    {
        get { return _maxRows; }
    }

    public int MaxVisibleRows
    {
        get { return _maxVisibleRows; }
    }
    
    public int AutoCollect
    {
        get { return _autoCollect; }
    }

    public int AutoCollectLeftOvers
    {
        get { return _autoCollectLeftOvers; }
    }

    public int AutoCollectBigCage
    {
        get { return _autoCollectBigCage; }
    }

    public int AutoCollectSmallCage
    {
        get { return _autoCollectSmallCage; }
    }

    public int AutoCollectBomb
    {
        get { return _autoCollectBomb; }
    }

    public int AutoCollectAcorn
    {
        get { return _autoCollectAcorn; }
    }

    public int ManualCollect
    {
        get { return _manualCollect; }
    }

    public int ManualCollectLeftOvers
    {
        get { return _manualCollectLeftOvers; }
    }

    public int ManualCollectBigCage
    {
        get { return _manualCollectBigCage; }
    }

    public int ManualCollectSmallCage
    {
        get { return _manualCollectSmallCage; }
    }

    public int ManualCollectBomb
    {
        get { return _manualCollectBomb; }
    }

    public int ManualCollectAcorn
    {
        get { return _manualCollectAcorn; }
    }
}
