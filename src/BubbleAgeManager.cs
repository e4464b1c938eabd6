/*
 * Prepares the application manager at startup. Init attaches PersistentData and DeviceSupportInfo,
 * sets a default for the sound setting, caps the frame rate, then registers five manager
 * components under BubbleConsts ids and builds three models keyed by name. GetModel later hands
 * those models to callers such as GameHelpers. Init must run only once per manager, because models
 * go into the dictionary with Add, which throws on a repeated name.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubbleAgeManager : ApplicationManager {

  [HideInInspector]
  public PersistentData dataSaver;
  public BubbleApiConfig apiConfig;

  private DeviceSupportInfo _deviceInfo;
  /// <summary>
  /// Filled by initModels and read by GetModel. The key is each model's name, so lookups with
  /// BubbleConsts model names succeed only if each model keeps the name it was constructed with.
  /// </summary>
  private Dictionary<string, BaseModel> _models = new Dictionary<string, BaseModel>();

  protected override void Init() {
    // PersistentData is attached before the sound setting is read, so this step has to stay first.
    dataSaver = gameObject.AddComponent<PersistentData>();

    _deviceInfo = gameObject.AddComponent<DeviceSupportInfo>();
    // Registers two named entries, "Low" and "Med", on the device-support component; the numeric
    // arguments are passed through unchanged.
    _deviceInfo.AddResolution(1, 1, "Low", 0, 0);
    _deviceInfo.AddResolution(700, 400, "Med", 2048, 300);

    // GetProperty gives null when "sounds_status" was never saved, and that case is stored as
    // true. Any stored value is cast to bool, so a non-bool value would throw
    // InvalidCastException.
    var isSoundOn = dataSaver.GetProperty("sounds_status");
    dataSaver.SaveProperty("sounds_status", (isSoundOn == null) ? true : (bool)isSoundOn, true);

    Application.targetFrameRate = 30;

    if (Debug.isDebugBuild)
      Debug.Log("APP genuine: " + Application.genuine);

    // Runs before controllers and models are set up, so the throwaway allocation happens before
    // any of them exist.
    expandMemory();
    initControllers();
    initModels();
  }

  void OnApplicationFocus(bool hasFocus) {
    if (hasFocus) {
    }
  }

  #region Private methods

  private void initControllers() {

    // GetComponent returns null for any manager that is not already attached to this game object,
    // and the AddHeader calls below would then throw on a null remote manager.
    RemoteManager _remoteManager = gameObject.GetComponent<RemoteManager>();
    SceneManager _sceneManager = gameObject.GetComponent<SceneManager>();
    TaskManager _taskManager = gameObject.GetComponent<TaskManager>();
    PopupManager _popupManager = gameObject.GetComponent<PopupManager>();
    AtlasManager _atlasManager = gameObject.GetComponent<AtlasManager>();

    _controllers.Add(BubbleConsts.REMOTE_MANAGER, _remoteManager);
    _controllers.Add(BubbleConsts.SCENE_MANAGER, _sceneManager);
    _controllers.Add(BubbleConsts.TASK_MANAGER, _taskManager);
    _controllers.Add(BubbleConsts.POPUP_MANAGER, _popupManager);
    _controllers.Add(BubbleConsts.ATLAS_MANAGER, _atlasManager);

    _remoteManager.AddHeader("Content-Type", "application/x-amf");
    _remoteManager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
  }

  private void initModels() {
    // Each constructor takes a BubbleConsts model name, which later becomes the dictionary key.
    ConfigModel _configModel = new ConfigModel(BubbleConsts.CONFIG_MODEL);
    UserModel _userModel = new UserModel(BubbleConsts.USER_MODEL);
    GameModel _gameModel = new GameModel(BubbleConsts.GAME_MODEL);

    _models.Add(_configModel.name, _configModel);
    _models.Add(_userModel.name, _userModel);
    _models.Add(_gameModel.name, _gameModel);
  }

  private void expandMemory() {
    // Allocates 1024 byte arrays of 1024 bytes each, about 1 MiB in total. Clearing the only
    // reference leaves all of them unreachable, so nothing is kept.
    object[] fatArray = new object[1024];

    for (int i = 0; i < 1024; i++)
      fatArray[i] = new byte[1024];

    fatArray = null;
  }
  #endregion

  #region Public methods

  /// <summary>
  /// Returns null for a name that was never registered. A null name makes TryGetValue throw
  /// ArgumentNullException.
  /// </summary>
  public override BaseModel GetModel(string name) {
    BaseModel model = null;
    if (_models.TryGetValue(name, out model))
      return model;
    else
      return null;
  }
  #endregion
}
