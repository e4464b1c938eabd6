/*
 * Activates the background whose index matches the current level's area and deactivates all the
 * others.
 */
using UnityEngine;

using BubblesEngine;

public class MapChangeController : BaseBehaviour
{
	private LevelData currentLevel;
	
	public GameObject[] backgrounds;

	private UserModel _userModel;
	private ConfigModel _configModel;

	protected override void Init(){
		_configModel = (ConfigModel)_mainController.GetModel("Config");
		_userModel = (UserModel)_mainController.GetModel("User");
		currentLevel = _configModel.GetLevel(_userModel.CurrentLevel);
	}

	// Use this for initialization
	void Start ()
	{
		// Area n selects index n - 1, with areas above 7 capped at 6, so area 3 selects
		// backgrounds[2] and areas 7 and 9 both select backgrounds[6].
		int index = currentLevel.area > 7 ? 6 : currentLevel.area - 1;
		for (int i = 0; i < backgrounds.Length; i++){
			backgrounds[i].SetActive(i == index ? true:false); 
		}
	}

	protected override void Clean(){
		_configModel = null;
		_userModel = null;

		backgrounds = null;
		currentLevel = null;
	}

}
