/*
 * Shows the hawk's Bird child and freezes shooting through the static
 * PlayerControler.freezeShootForBubblesLogic flag. On the lose step it hides the bird, unfreezes
 * shooting, resets this object's animation and opens the lose popup.
 */
using UnityEngine;

public class HawkController : BaseBehaviour {

    private PopupManager _popupManager;
    private GameObject bird;

	void Start () 
    {
        _popupManager = _mainObject.GetComponent<PopupManager>();
        bird = this.gameObject.FindGameObjectByNameInHierarchy("Bird");
        // The bird stays hidden until LockShoot runs.
        bird.SetActive(false);
	}

    public void LockShoot(){
        bird.SetActive(true);
        PlayerControler.freezeShootForBubblesLogic = true;
    }

    public void showLosePopup()
    {
        bird.SetActive(false);
        PlayerControler.freezeShootForBubblesLogic = false;
        // Rewind followed by Stop leaves the animation stopped at its start.
        this.gameObject.animation.Rewind();
        this.gameObject.animation.Stop();
        BubbleConsts.LOSE_POPUP_HAWK = true;
        GameObject losePopup = _popupManager.CreatePopup("Lose_popup");
        _popupManager.ShowPopup(losePopup);
    }

    #region Ixdano cicle functions
    protected override void Clean()
    {
        _popupManager = null;
    }
    #endregion
}
