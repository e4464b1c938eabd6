using UnityEngine;

public class LanguagePopUp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
    /// <summary>
    /// Tapping the popup hides it.
    /// </summary>
    void OnMouseUp()
    {
        this.gameObject.SetActive(false);
    }
}
