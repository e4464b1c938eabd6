/*
 * Shows level-specific tutorial tooltips from the Tooltips array and fills each one's 1/text1
 * TextMesh with localized text passed through lineWrap. Start shows the tooltip for the current
 * level at once for levels 1, 2, 3, 5, 7, 9 and 10. The Check methods show the rest when the game
 * calls them, each guarded by a flag so it shows once. Every shown tooltip also enables Collid's
 * collider, and dusableTutorialToolTop hides them all again.
 */
using UnityEngine;

public class TitorialToolTips : BaseBehaviour {

    public GameObject Collid;
    public GameObject[] Tooltips;
    /// <summary>
    /// Once-only flags; they are public, so they can also be preset in the Inspector.
    /// </summary>
    public bool _acidShowed;
    public bool _girlShowed;
    public bool _starShowed;
    public bool _dropShowed;
    public bool _gebrilShowed;
    private GameModel _gameModel;
    private UserModel _userModel;
    /// <summary>
    /// Read once in Start; every Check method compares against it.
    /// </summary>
    private int currentlvl;

	// Use this for initialization
	void Start () {
        _userModel = (_mainController.GetModel("User") as UserModel);
		_gameModel = _mainController.GetModel("Game") as GameModel;
		
		currentlvl = _userModel.CurrentLevel;
		
		// The tooltip index is the level minus one; levels 4, 6 and 8 have no case because their
		// tooltips wait for a Check call, and other levels show nothing here.
		switch (currentlvl)
		{
		case 1:
			Tooltips[0].SetActive(true);
			Collid.collider.enabled = true;
			string str0 = _gameModel.GetText("arrow_tut_1");
			Tooltips[0].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str0.lineWrap(25 , true);
			break;
		case 2:
			Tooltips[1].SetActive(true);
			Collid.collider.enabled = true;
			string str1 = _gameModel.GetText("arrow_tut_3");
			// Level 2's text is wrapped with 20 instead of 25, as are the acid, girl and
			// first-star tooltips.
			Tooltips[1].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(20, true);
			break;
		case 3:
			Tooltips[2].SetActive(true);
			Collid.collider.enabled = true;
			string str2 = _gameModel.GetText("arrow_tut_5");
			Tooltips[2].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str2.lineWrap(25 , true);
			break;
		case 5:
			Tooltips[4].SetActive(true);
			Collid.collider.enabled = true;
			string str3 = _gameModel.GetText("arrow_tut_7");
			Tooltips[4].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str3.lineWrap(25 , true);
			break;			
		case 7:
			Tooltips[6].SetActive(true);
			Collid.collider.enabled = true;
			string str5 = _gameModel.GetText("arrow_tut_9");
			Tooltips[6].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str5.lineWrap(25 , true);
			break;	
		case 9:
			Tooltips[8].SetActive(true);
			Collid.collider.enabled = true;
			string str6 = _gameModel.GetText("arrow_tut_11");
			Tooltips[8].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str6.lineWrap(25 , true);
			break;
		case 10:
			Tooltips[9].SetActive(true);
			Collid.collider.enabled = true;
			string str7 = _gameModel.GetText("arrow_tut_12");
			Tooltips[9].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str7.lineWrap(25 , true);
			break;
			
			
		}
	}

    public void CheckDropTutorial()
    {
        // Shows only on level 4 and only on the first call; later calls do nothing.
        if (currentlvl == 4 && !_dropShowed)
        {
            _dropShowed = true;
            Tooltips[3].SetActive(true);
            Collid.collider.enabled = true;
            string str1 = _gameModel.GetText("arrow_tut_6");
            Tooltips[3].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(25, true);

        }
    }

    public void CheckGebrilTutorial()
    {
        if (currentlvl == 6 && !_gebrilShowed)
        {
            _gebrilShowed = true;
            Tooltips[5].SetActive(true);
            Collid.collider.enabled = true;
            string str1 = _gameModel.GetText("arrow_tut_8");
            Tooltips[5].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(25, true);

        }
    }

    public void CheckAcidTutorial()
    {
        if (currentlvl == 8 && !_acidShowed)
        {
            _acidShowed = true;
            Tooltips[7].SetActive(true);
            Collid.collider.enabled = true;
            string str1 = _gameModel.GetText("arrow_tut_10");
            Tooltips[7].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(20, true);
        }
    }

    public void CheckGirlTutorial()
    {
        // Levels 6 to 8 all qualify, but _girlShowed limits this to one showing per instance.
        if (currentlvl == 6 || currentlvl == 7 || currentlvl == 8)
        {
            if (!_girlShowed)
            {
                _girlShowed = true;
                // Uses tooltip slot 7, the slot CheckAcidTutorial fills, with the arrow_tut_8 text
                // that CheckGebrilTutorial also uses.
                Tooltips[7].SetActive(true);
                Collid.collider.enabled = true;
                string str1 = _gameModel.GetText("arrow_tut_8");
                Tooltips[7].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(20, true);
            }
        }
    }

    public void CheckFirstStarTutorial()
    {
        if (currentlvl == 1 && !_starShowed)
        {
            _starShowed = true;
            // Reuses slot 8, which Start fills for level 9, here with level 1's arrow_tut_2 text.
            Tooltips[8].SetActive(true);
            Collid.collider.enabled = true;
            string str1 = _gameModel.GetText("arrow_tut_2");
            Tooltips[8].transform.FindChild("1/text1").gameObject.GetComponent<TextMesh>().text = str1.lineWrap(20, true);
        }
    }
}
