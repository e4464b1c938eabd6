/*
 * Holds the shared constants and static flags for the game. These include keys into
 * BubbleApiConfig, ids and names used by BubbleAgeManager to register controllers and models,
 * service and command names, the event names returned by the IEvent classes, store product ids for
 * each platform, and tuning values for bubbles and popups. Several members are public static but
 * neither const nor readonly, so any code can change them at runtime. Values matched by string
 * elsewhere, including misspelt ones, must stay exactly as written.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleConsts
{
    #region Application info
    public const string VERSION = "1.1.0";
    public const string ANDROID_KEY = "YOUR_ANDROID_LICENSE_KEY";
    public const string APP_DOMAIN = "com.norsalin.bubbleLand";
    public const string SEED = "YOUR_SEED";
    #endregion

    #region API config hash keys
    /// <summary>
    /// Unlike the other members of this region, this holds a complete address rather than a key
    /// into API_CONFIG_DEFAULTS.
    /// </summary>
    public const string FABRYKA_END_POINT = "https://www.game-config.example/bubbleTrouble/bubbleShooterMobi/public/conf.json";
    /// <summary>
    /// The five *_URL_KEY values are the keys BubbleApiConfig.GetConfigValue looks up, and each has
    /// a fallback entry in API_CONFIG_DEFAULTS.
    /// </summary>
    public const string FACEBOOK_APPREQUEST_URL_KEY = "FACEBOOK_APPREQUESTS_URL";
    public const string FACEBOOK_FRIENDS_URL_KEY = "FACEBOOK_FRIENDS_URL";
    public const string FACEBOOK_RANDOM_FRIENDS_URL_KEY = "FACEBOOK_RANDOM_FRIENDS_URL";
    public const string MOBILE_API_URL_KEY = "MOBILE_API_URL";
    public const string FACEBOOK_API_URL_KEY = "FACEBOOK_API_URL";
    /// <summary>
    /// Holds an address, not a lookup key.
    /// </summary>
    public const string FEEDBACK_EMAIL = "help@game-support.example";
    #endregion

    #region Controllers
    /// <summary>
    /// Ids under which BubbleAgeManager.initControllers registers the remote, scene, task, popup
    /// and atlas managers. Each manager gets its own distinct number from 1 to 5.
    /// </summary>
    public const int REMOTE_MANAGER = 1;
    public const int SCENE_MANAGER = 2;
    public const int TASK_MANAGER = 3;
    public const int POPUP_MANAGER = 4;
    public const int ATLAS_MANAGER = 5;
    #endregion

    #region Models
    /// <summary>
    /// Model names given to the model constructors and passed to GetModel. GameHelpers looks up
    /// CONFIG_MODEL and GAME_MODEL.
    /// </summary>
    public const string CONFIG_MODEL = "Config";
    public const string USER_MODEL = "User";
    public const string GAME_MODEL = "Game";
    #endregion

    #region Services
    public const string INIT_SERVICE = "InitService";
    public const string USER_SERVICE = "UserService";
    public const string MOBILE_SERVICE = "MobileService";
    public const string LIVE_SERVICE = "LivesService";
    public const string GIFTS_SERVICE = "GiftsService";
    public const string STORE_SERVICE = "StoreService";
    public const string LANGUAGE_SERVICE = "LocalService";
    #endregion

    #region Commands
    /// <summary>
    /// Command names. UPDATE_IN_LEVEL_POWERUPS and REMOVE_ITEMS hold the same string,
    /// "removeItems".
    /// </summary>
    public const string INIT_GAME = "initGame";
    public const string ADDITIONAL_SETUP = "setup";
    public const string SAVE_USER_DATA = "saveUserData";
    public const string SAVE_USER_CURRENCY = "saveUserCurrency";
    public const string CREATE_USER = "createUser";
    public const string CREATE_FB_USER = "createFbUser";
    public const string FB_MERGE = "fbMerge";
    public const string REMOVE_LIFE = "removeLife";
    public const string GET_LIVES = "getLives";
    public const string ADD_ITEM = "addItems";
    public const string PRE_LEVEL_POWER_UPS = "updatePreLevelPowerups";
    public const string PURCHASE_POWER_UP = "purchaseItems";
    public const string ACCEPT_GIFT = "acceptGift";
    public const string PURCHASE_VALUE = "purchaseValue";
    public const string BUY_AREA = "purchaseArea";
    public const string CLAIM_AREA = "claimArea";
    public const string IOS_PAYMENT = "verifyIosReceipt";
    public const string ANDROID_PAYMENT = "verifyAndroidReceipt";
    public const string UPDATE_IN_LEVEL_POWERUPS = "removeItems";
    public const string REMOVE_ITEMS = "removeItems";
    #endregion

    #region Event names
    /// <summary>
    /// Each IEvent class returns one of these from GetName; for example CashEvent returns
    /// CASH_UPDATE_EVENT. Listeners therefore match on these exact strings.
    /// </summary>
    public const string SENSITIVITY_CHANGE_EVENT = "SensitivityChange";
    public const string END_LEVEL_EVENT = "EndLevelEvent";
    public const string CASH_UPDATE_EVENT = "CashUpdateEvent";
    public const string COINS_UPDATE_EVENT = "CoinsUpdateEvent";
    public const string GIFT_UPDATE_EVENT = "GiftUpdateEvent";
    public const string SCORE_UPDATE_EVENT = "ScoreUpdateEvent";
    public const string EXTRA_BUBBLES_EVENT = "ExtraBubblesEvent";
    /// <summary>
    /// PernamentBoosterEvent uses this name and UnlockBoosterEvent uses the next one. Both keep
    /// their spelling as written, because names are compared as strings.
    /// </summary>
    public const string PERNAMENT_BOOSTER_BOUGHT_EVENT = "PernamenetBoosterBoughtEvent";
    public const string PERNAMENR_BOOSTER_UNLOCK_EVENT = "PernamenetBoosterUnlockEvent";
    public const string LANG_UPDATE_EVENT = "LangUpdateEvent";
    public const string CHEST_UNLOCK_EVENT = "ChestUnlockEvent";
    public const string LIFE_UPDATE_EVENT = "LifeUpdateEvent";
    public const string THROW_ANIMATION_COMPLETE_EVENT = "ThrowAnimationComplete";
    public const string CONNECTION_PROBLEM_EVENT = "ConnectionProblemEvent";
    #endregion

    #region Outcome
    public const string OUTCOME_LEVEL_COMPLETE = "levelComplete";
    public const string OUTCOME_AREA_COMPLETE = "areaComplete";
    #endregion

    #region Store product IDs
    /// <summary>
    /// The two prefixes differ only by the case of one letter, and each product list below uses its
    /// own platform's prefix.
    /// </summary>
    public const string IOS_PRODUCT_EXTENSION = "com.norsalin.bubbleLand";
    public const string ANDROID_PRODUCT_EXTENSION = "com.norsalin.bubbleland";

    /// <summary>
    /// The kinds that make up the product ids: coins, cash and life.
    /// </summary>
    public const string COINS_PRODUCT = "coins";
    public const string CASH_PRODUCT = "cash";
    public const string LIFE_PRODUCT = "life";

    /// <summary>
    /// Fallback values for GetConfigValue. This is a public static mutable Dictionary, so entries
    /// added or changed at runtime affect every later lookup. All entries already use https, so the
    /// https rewrite leaves them unchanged.
    /// </summary>
    public static Dictionary<string, string> API_CONFIG_DEFAULTS =
            new Dictionary<string, string>() {
				{ BubbleConsts.FACEBOOK_APPREQUEST_URL_KEY, "https://www.game-server.example/appreqi.php" },
				{ BubbleConsts.FACEBOOK_FRIENDS_URL_KEY, "https://www.game-server.example/return_fb_friends.php" },
				{ BubbleConsts.FACEBOOK_RANDOM_FRIENDS_URL_KEY, "https://www.game-server.example/return_friends.php" },
				{ BubbleConsts.MOBILE_API_URL_KEY, "https://game-server.example/bubbleAge/bubbleShooterMobi/public/gateway.php" },
				{ BubbleConsts.FACEBOOK_API_URL_KEY, "https://game-server.example/bubbleAge/bubbleShooter/public/gateway.php" }
            };

    public static readonly int MAX_LIVES_SLOTS = 8;

    /// <summary>
    /// Mutable static switches; all start false.
    /// </summary>
    public static bool SHOW_NO_BUBBLES_POPUP = false;
    public static bool SHOW_NO_BUBBLES_NO_BUBBLE = false;
    public static bool SHOW_NO_BUBBLES_NO_STAR = false;

    /// <summary>
    /// Backs LOSE_POPUP_HAWK. Each of the two paired setters below also writes the other flag.
    /// </summary>
    private static bool _LOSE_POPUP_HAWK = false;
    public static bool LOSE_POPUP_HAWK {
        // Setting HAWK forces BEEZE to the opposite value. For example, LOSE_POPUP_HAWK = true
        // leaves BEEZE false, and LOSE_POPUP_BEEZE = false leaves HAWK true. Both can read false
        // only before either property has been set.
        set { _LOSE_POPUP_HAWK = value; _LOSE_POPUP_BEEZE = !value; }
        get { return _LOSE_POPUP_HAWK; }
    }
    private static bool _LOSE_POPUP_BEEZE = false;
    public static bool LOSE_POPUP_BEEZE {
        set { _LOSE_POPUP_BEEZE = value; _LOSE_POPUP_HAWK = !value; }
        get { return _LOSE_POPUP_BEEZE; }
    }

    /// <summary>
    /// Fourteen ids built as prefix plus kind plus index: coins0 to coins4, cash0 to cash4, and
    /// life0 to life3.
    /// </summary>
    public static List<string> IOS_PRODUCTS_IDS = new List<string>() { "com.norsalin.bubbleLand.coins0",
                                                                        "com.norsalin.bubbleLand.coins1",
                                                                        "com.norsalin.bubbleLand.coins2",
                                                                        "com.norsalin.bubbleLand.coins3",
                                                                        "com.norsalin.bubbleLand.coins4",

                                                                        "com.norsalin.bubbleLand.cash0",
                                                                        "com.norsalin.bubbleLand.cash1",
                                                                        "com.norsalin.bubbleLand.cash2",
                                                                        "com.norsalin.bubbleLand.cash3",
                                                                        "com.norsalin.bubbleLand.cash4",

                                                                        "com.norsalin.bubbleLand.life0",
                                                                        "com.norsalin.bubbleLand.life1",
                                                                        "com.norsalin.bubbleLand.life2",
                                                                        "com.norsalin.bubbleLand.life3"
    };

    /// <summary>
    /// Same layout as the iOS list but with the lowercase prefix. The fourth cash entry carries an
    /// extra "new." segment, so one list cannot be derived from the other by changing case.
    /// </summary>
    public static List<string> ANDROID_PRODUCTS_IDS = new List<string>() { "com.norsalin.bubbleland.coins0",
                                                                           "com.norsalin.bubbleland.coins1",
                                                                           "com.norsalin.bubbleland.coins2",
                                                                           "com.norsalin.bubbleland.coins3",
                                                                           "com.norsalin.bubbleland.coins4",

                                                                           "com.norsalin.bubbleland.cash0",
                                                                           "com.norsalin.bubbleland.cash1",
                                                                           "com.norsalin.bubbleland.cash2",
                                                                           "com.norsalin.bubbleland.new.cash3",
                                                                           "com.norsalin.bubbleland.cash4",

                                                                           "com.norsalin.bubbleland.life0",
                                                                           "com.norsalin.bubbleland.life1",
                                                                           "com.norsalin.bubbleland.life2",
                                                                           "com.norsalin.bubbleland.life3"
    };

    /// <summary>
    /// Two-letter lowercase codes. List&lt;string&gt; lookups compare ordinally by default, so "EN"
    /// would not match "en".
    /// </summary>
    public static List<string> ALOWABLE_LANGUAGES = new List<string>() { "en", "de", "es", "fr", "en", "tr" }; 

    #endregion

    #region Local service consts

    public static readonly float BACKEND_DELAY_POPUP_MIN_SHOW_TIME = 0.5f;

    #endregion

    #region Game parameters consts

    public static readonly float LOOK_UP_DELAY = 1.5f;

    //bubble handle Z value consts
    public static readonly float BUBBLE_Z_FOR_STATIC = 0;
    /// <summary>
    /// Each bubble state gets its own depth: static 0, flying -1, spawning -2, falling -3 and aim
    /// ray -5. Score text below shares -3 with falling bubbles.
    /// </summary>
    public static readonly float BUBBLE_Z_FOR_FLYING = -1;
    public static readonly float BUBBLE_Z_FOR_SPAWNING = -2;
    public static readonly float BUBBLE_Z_FOR_FALLING = -3;
    public static readonly float BUBBLE_Z_FOR_AIM_RAY = -5;

    //other Z values
    public static readonly float GLOBAL_Z_FOR_SCORE_TEXT = -3;

    public static readonly float BUBBLE_NORMAL_SHOOT_SPEED = 9;
    /// <summary>
    /// At level end, ordinary bubbles use the range 3 to 6 and special bubbles use 5 to 7. Both
    /// ranges sit below the normal shot speed of 9.
    /// </summary>
    public static readonly float BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MIN = 3;
    public static readonly float BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MAX = 6;
    public static readonly float BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MIN_FOR_SPECIAL_BUBBLE = 5;
    public static readonly float BUBBLE_ON_LEVEL_END_SHOOT_SPEED_MAX_FOR_SPECIAL_BUBBLE = 7;

    /// <summary>
    /// Compared with scene object tags and names, so each must match exactly, including case.
    /// </summary>
    public static readonly string BUBBLE_TAG = "bubble";

    public static readonly string WALL_NAME = "wall_collider";
    public static readonly string FLOOR_NAME = "500_Points";

    /// <summary>
    /// A radius of 0.475 gives a diameter of 0.95 units. A much smaller radius of 0.1 is used while
    /// a bubble moves.
    /// </summary>
    public static readonly float BUBBLE_RADIUS = 0.475f;
    public static readonly float BUBBLE_RADIUS_DURING_MOVE = 0.1f;

    public static readonly int ACTIVE_LINES = 8;

    /// <summary>
    /// VISIBLE_LINES_WHEN_ALL_ACTIVE is fractional, 7.6, so part of a row can show.
    /// </summary>
    public static readonly float VISIBLE_LINES = 7f;
    public static readonly float VISIBLE_LINES_WHEN_ALL_ACTIVE = 7.6f;

    public static readonly int AVAILABLE_BUBBLES_COLORS = 6;

    /// <summary>
    /// Static readonly initialisers run in textual order. BUBBLES_IN_LONG_ROW must stay above this
    /// line, giving 21 and 20; if moved below, the short row would read 0 and become -1.
    /// </summary>
    public static readonly int BUBBLES_IN_LONG_ROW = 21;
    public static readonly int BUBBLES_IN_SHORT_ROW = BUBBLES_IN_LONG_ROW - 1;

    /// <summary>
    /// Works with the two row lengths above to say that the first row is the 21-bubble one.
    /// </summary>
    public static readonly bool FIRST_LINE_IS_LONG = true;

    #endregion

    #region Level Complete popup consts
    public static readonly float BACKEND_POPUP_DELAY = 2f;
    #endregion

    #region Rewards constt

    /// <summary>
    /// Reward ids for the special bubbles, compared as plain strings.
    /// </summary>
    public static readonly string REWARD_SPECIAL_CHESTNUT = "chestnut";
    public static readonly string REWARD_SPECIAL_PAINT = "paint";
    public static readonly string REWARD_SPECIAL_SHOCK = "shock";
    public static readonly string REWARD_SPECIAL_METEOR = "meteor";

    #endregion
}
