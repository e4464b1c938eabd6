/*
 * Opens the language pop-up when tapped and shows the current language's flag on its icon by
 * copying the texture of the matching entry in Flags. LanguageFlag changes CURRENT_LANGUAGE and
 * then calls UpdateIcon.
 */
using UnityEngine;

public class LanguageSettings : MonoBehaviour {

    /// <summary>
    /// Shared by all instances; LanguageFlag overwrites it with a flag object's name.
    /// </summary>
    public static string CURRENT_LANGUAGE = "en";

    /// <summary>
    /// UpdateIcon reads indices 0 through 10 by language code, so the array needs at least eleven
    /// entries with TPMeshTextureEx components, in the order of the switch cases.
    /// </summary>
    public GameObject[] Flags;
    public GameObject _icon;
    public ReInitGame _reInit;
    public GameObject PopUp;

    void OnMouseUp()
    {
        PopUp.SetActive(true);
    }

	// Use this for initialization
	void Start () 
    {
        UpdateIcon();
	}

    public void UpdateIcon()
    {
        // Each code selects a fixed index; for example, "fr" copies the texture of Flags[3] to the
        // icon's TPHelper.
        switch (CURRENT_LANGUAGE)
        {
            case "en":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[0].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "de":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[1].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "es":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[2].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "fr":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[3].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "it":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[4].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "tr":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[5].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "sv":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[6].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "el":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[7].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "nl":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[8].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "pt":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[9].GetComponent<TPMeshTextureEx>().texture);
                break;
            case "nb":
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[10].GetComponent<TPMeshTextureEx>().texture);
                break;
            // Unknown codes fall back to the same flag as "en".
            default:
                _icon.GetComponent<TPHelper>().OnTextureChange(Flags[0].GetComponent<TPMeshTextureEx>().texture);
                break;
        }
    }
}
