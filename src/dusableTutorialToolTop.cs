/*
 * On a click, switches off this object's collider and hides every tooltip of the linked
 * TitorialToolTips.
 */
using UnityEngine;

public class dusableTutorialToolTop : MonoBehaviour {

    public TitorialToolTips _tooltip;
    void OnMouseDown()
    {
        this.collider.enabled = false;
        foreach (GameObject obj in _tooltip.Tooltips)
            obj.SetActive(false);
    }
}
