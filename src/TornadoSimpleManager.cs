/*
 * Plays this object's tornado animation forward or backward. A forward run ends with a
 * showPorcupine call, which hides the object and calls tornadoFinish on mainContainer's
 * GamePlayAcidController. A backward run sets ignorEvent so that call is skipped, and
 * endBackwardTornadoAnimation hides the object instead.
 */
using UnityEngine;

public class TornadoSimpleManager : MonoBehaviour
{
    public GameObject mainContainer;
    public bool ignorEvent;

    public void showPorcupine()
    {
        if (ignorEvent)
            return;

        this.gameObject.animation.Stop();
        this.gameObject.SetActive(false);
        mainContainer.GetComponent<GamePlayAcidController>().tornadoFinish();
    }

    public void startTornato()
    {
        this.gameObject.SetActive(true);
        ignorEvent = false;
        GamePlaySoundController.Instance.PlayTornadoSound();
        // Resets to the start at normal speed, since a backward run leaves the speed at -1.
        this.gameObject.animation["TornadoAnim"].time = 0;
        this.gameObject.animation["TornadoAnim"].speed = 1;
        this.gameObject.animation.Play();
    }

    public void stopTornado()
    {
        this.gameObject.SetActive(false);
        this.gameObject.animation.Stop();
    }

    public void startBackwardTornado()
    {
        ignorEvent = true;
        GamePlaySoundController.Instance.PlayTornadoSound();
        this.gameObject.SetActive(true);
        this.gameObject.animation["TornadoAnim"].speed = -1;
        this.gameObject.animation["TornadoAnim"].time = 1.12f;
        this.gameObject.animation.Play("TornadoAnim");
    }

    public void endBackwardTornadoAnimation()
    {
        if(ignorEvent)
            this.gameObject.SetActive(false);
    }

}
