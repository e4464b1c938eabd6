/*
 * Fetches the game's start-up data from the server in one AMF call and spreads it over
 * ConfigModel, UserModel and GameModel. Execute sends InitService.initGame with an empty parameter
 * list and the current language. onRemoteResponse reads named fields of the reply and builds typed
 * data objects through BubbleDataFactory, using the helper parsers. Success reports complete and
 * then destroys the component; failure dispatches a ConnectionProblemEvent, reports fail and
 * destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Amf;

public class InitGameRemote : BaseBehaviour, ITask
{
	
    private RemoteManager	_remoteManager;
    private ConfigModel		_configModel;
    private UserModel		_userModel;
    private GameModel		_gameModel;

	
    public event OnTaskDelegate complete;
    public event OnTaskDelegate fail;
	
    protected override void Init()
    {
        _remoteManager = _mainController.GetController(BubbleConsts.REMOTE_MANAGER) as RemoteManager;
        _configModel = ((BubbleAgeManager)_mainController).GetModel("Config") as ConfigModel;
        _userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
        _gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
    }
    protected override void Clean()
    {
    	_remoteManager = null;
        _configModel = null;
        _userModel = null;
        _gameModel = null;
    }
	
    public void Execute()
    {
        Amf3Array body = new Amf3Array();
        body.DenseArray.Add(new Amf3Array().DenseArray); // call params [] - 1st
        body.DenseArray.Add(LanguageSettings.CURRENT_LANGUAGE); // 2nd
        
        AMFRequest request = new AMFRequest("InitService", "initGame", body);
        request.successHandler += onRemoteResponse;
        request.failHandler += onRemoteFail;

        _remoteManager.Call(request);
    }

    /// <summary>
    /// Builds one data object per element, keyed by its position: three AMF objects give keys 0, 1
    /// and 2. The concrete type comes from each object's AMF class name. An element that is not an
    /// Amf3Object throws InvalidCastException.
    /// </summary>
    private Dictionary<int, BaseData> parseCollectionToDict(IList<object> collection)
    {
        int collection_length=collection.Count;

        Dictionary<int, BaseData> collection_dict = new Dictionary<int, BaseData>();

        BaseData temp_item = null;
        Amf3Object temp_obj = null;

        for(int i=0; i<collection_length; i++)
        {
            temp_obj = (Amf3Object)collection[i];
            temp_item = BubbleDataFactory.CreateInstance(temp_obj.ClassDef.Name);
            temp_item.FillData(temp_obj);
            collection_dict.Add(i, temp_item);
        }

        return collection_dict;
    }

    /// <summary>
    /// Does the same conversion as parseCollectionToDict, but keeps the element order in a list
    /// instead of using index keys.
    /// </summary>
    private List<BaseData> parseCollectionToList(IList<object> collection)
    {
        int collection_length=collection.Count;

        List<BaseData> collection_list = new List<BaseData>();

        BaseData temp_item = null;
        Amf3Object temp_obj = null;

        for(int i=0; i<collection_length; i++)
        {
            temp_obj = (Amf3Object)collection[i];
            temp_item = BubbleDataFactory.CreateInstance(temp_obj.ClassDef.Name);
            temp_item.FillData(temp_obj);
            collection_list.Add(temp_item);
        }
        
        return collection_list;
    }

    private BaseData parseDataItem(Amf3Object item)
    {
        BaseData item_inst = BubbleDataFactory.CreateInstance(item.ClassDef.Name);
        item_inst.FillData(item);

        return item_inst;
    }
    /// <summary>
    /// This overload handles data sent as an array with no class name. The caller names the type,
    /// so one array can fill several config types.
    /// </summary>
    private BaseData parseDataItem(Amf3Array item, string type)
    {
        BaseData item_inst = BubbleDataFactory.CreateInstance(type);
        item_inst.FillData(item);

        return item_inst;    
    }


    // events
    private void onRemoteResponse(object data)
    {
        // The reply must carry lives, config, locale, levels, areas, items, gifts, userData and
        // timestamp, since only friends is checked for null below.
        object content = ((AMFResponse)data).body.Content;

        // game model
        Amf3Array lives = (Amf3Array)Resolver.Resolve(content, "lives");

        // config model
        Amf3Array configObj = (Amf3Array)Resolver.Resolve(content, "config");
        Amf3Array locales = (Amf3Array)Resolver.Resolve(content, "locale");
        Amf3Array levels = (Amf3Array)Resolver.Resolve(content, "levels");
        Amf3Array areas = (Amf3Array)Resolver.Resolve(content, "areas");

        // user model
        Amf3Array items = (Amf3Array)Resolver.Resolve(content, "items");
        Amf3Array gifts = (Amf3Array)Resolver.Resolve(content, "gifts");
        Amf3Array friends = (Amf3Array)Resolver.Resolve(content, "friends");
        Amf3Object userData = (Amf3Object)Resolver.Resolve(content, "userData");

        object userLives     = Resolver.Resolve(lives, "freeLives");

        // config model
        _configModel.Levels = parseCollectionToDict(levels.DenseArray);
        _configModel.Areas = parseCollectionToDict(areas.DenseArray);

        // user model
        _userModel.InitUser(userData);
        // friends may be absent; Friends then keeps whatever value it already had.
        if ( friends != null )
      	  _userModel.Friends = parseCollectionToDict(friends.DenseArray);

        Dictionary<string, string> asoc = new Dictionary<string, string>();
        foreach (KeyValuePair<string, object> pair in locales.AssociativeArray) 
        {
            // Null locale values become empty strings, so every key maps to a usable string.
            asoc.Add(pair.Key, pair.Value == null ? string.Empty : pair.Value.ToString());
        }
        _gameModel.Language = asoc;
        _gameModel.Items = parseCollectionToList(items.DenseArray);
        _gameModel.Gifts = parseCollectionToList(gifts.DenseArray);

        // timestamp must arrive boxed as a double, since unboxing needs the exact type. Example:
        // timestamp 1000 received when Time.time is 40 gives giftTime 960, so the server time
        // later is giftTime + Time.time.
        _gameModel.timestamp = (double)Resolver.Resolve(content, "timestamp");
        _gameModel.giftTime = _gameModel.timestamp - Time.time; // the server time at Time.time 0, for the gift cooldowns
        _gameModel.lives = (double)Resolver.Resolve(lives, "lives");
        _gameModel.maxLives = (int)Resolver.Resolve(lives, "lifeSlots");
        // The value can arrive boxed as either int or double. Unboxing must match the boxed type,
        // so the check picks the right cast, and an int is then widened to double.
        _gameModel.freeLives = userLives is int ? (int)userLives : (double)userLives;

        // Four config objects are built from the same config array, each with a different type
        // name.
        _configModel.gameConfig = (GameConfigData)parseDataItem(configObj, "com.lorvizo.bubbles.GameConfig");
        _configModel.appConfig = (AppConfigData)parseDataItem(configObj, "com.lorvizo.bubbles.AppCofing");
        _configModel.bubblesConfig = (BubblesConfigData)parseDataItem(configObj, "com.lorvizo.bubbles.BubblesConfig");
        _configModel.storeConfig = (StoreConfigData)parseDataItem(configObj, "com.lorvizo.bubbles.StoreConfig");

        // complete runs before Destroy, so listeners see the models already filled.
        complete(this);
        Destroy(this);
    }

    private void onRemoteFail(object data)
    {
        Debug.Log("DEBUG - init data error: " + data);
		// data is cast to string, so the failure payload must be a string or null.
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
        this.fail(this);
        Destroy(this);
    }

}
