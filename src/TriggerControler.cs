/*
 * Catches bubbles that hit this object: each hit adds _Value points, plays a ground sound at most
 * about once per second, spawns an effect and destroys the bubble. When the level is complete and
 * the static count of end bubbles is 0, the level restarts 1.5 s later.
 */
using UnityEngine;
using System.Collections;

public class TriggerControler : MonoBehaviour {
    public GamePlayAcidController acid;
    public GamePlaySoundController _sounds;
    public GamePlayUserData _userData;
    public GameObject DestroyEffect;
    public int _Value = 200;
    private bool canPlaySound = true;
 

	void Start () {
        
	}

    void OnCollisionEnter(Collision other)
    {
        if(other.gameObject.tag == "bubbledroped" || other.gameObject.tag == "bubble")
        {
            if(canPlaySound)
            {


                _sounds.PlayGroundSound();
                canPlaySound = false;
                // canPlaySound stays false until SoundPause resets it a second later, so bubbles
                // landing together give one sound.
                StartCoroutine(SoundPause());

            }
            _userData.AddPlayerScore( _Value);
            if(GamePlayUserData.isLevelCompeed && GamePlayUserData.endShoottingBubbles == 0)
            {
                StartCoroutine(RestartLevel());
            }
            autoCollectBubble(other.gameObject);
        }
    }

    private void autoCollectBubble(GameObject bubble)
    {
        Instantiate(DestroyEffect, bubble.transform.position, transform.rotation);
        Destroy(bubble);
        // Destroy takes effect at the end of the frame, so the name can still be read; with one
        // end bubble left, OnCollisionEnter's check sees 1, this decrement makes it 0 and the
        // check below starts the restart.
        if (bubble.gameObject.name == "endBubble")
        {
            GamePlayUserData.endShoottingBubbles--;
        }


        if(GamePlayUserData.isLevelCompeed && GamePlayUserData.endShoottingBubbles == 0)
        {
            StartCoroutine(RestartLevel());
        }
    }



    IEnumerator RestartLevel()
    {
        yield return new WaitForSeconds(1.5f);
        _userData.Restart();
    }

    IEnumerator SoundPause()
    {
        yield return new WaitForSeconds(1.0f);
        canPlaySound = true;
    }   
}
