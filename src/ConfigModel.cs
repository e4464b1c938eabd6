/*
 * Config model holding level and area tables keyed by int, the parsed config objects, and shop and
 * billing state flags. GetLevel takes a 1-based level number and reads key level-1, so level 1
 * reads key 0, while GetArea passes its key through unchanged; both throw through getData when the
 * table or key is missing.
 */
using System.Collections.Generic;

public class ConfigModel : BaseModel {

private Dictionary<int, BaseData> _levels;
public Dictionary<int, BaseData> Levels { 
	get { return _levels; } 
	set { _levels = value; } 
}

private Dictionary<int, BaseData> _areas;
public Dictionary<int, BaseData> Areas { set { _areas = value; } }

public AppConfigData appConfig;
public GameConfigData gameConfig;
public BubblesConfigData bubblesConfig;
public StoreConfigData storeConfig;
public bool isShopInitialized = false;
public bool shopInitializationInProgress=false;
public string lastShopError=null;

public bool isBillingSupported=false;
public bool isProductToConsume =false;

public Dictionary<string,GoogleSkuInfo> mobileProducts = new Dictionary<string,GoogleSkuInfo>();

public ConfigModel(string name) : base(name) {}


/// <summary>
/// Throws a NullReferenceException if Levels was never assigned.
/// </summary>
public int LevelsNumber {
	get { return _levels.Count; }
}


public LevelData GetLevel(int level) {
		return getData(level - 1, _levels) as LevelData;
}

public AreaData GetArea(int area) {
		return getData(area, _areas) as AreaData;
}
}
