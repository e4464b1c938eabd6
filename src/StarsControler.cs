/*
 * Moves a score bar and lights up to three stars as the player's score passes the level's three
 * thresholds from GamePlayUserData.levelStars. Start places the first two stars along the bar in
 * proportion to their thresholds and empties the bar. Update then calls StarsControl every frame;
 * it finds the score's band, lights the stars below it and grows the bar through setProgressBar.
 * activeStars limits each star's sound and effect to one play until the flags are cleared.
 */
using UnityEngine;

public class StarsControler : MonoBehaviour {

    public struct regions{
        public float Ax;
        public float Ay;        
        public float Bx;
        public float By;        
    };
    public TPHelper[] stars = new TPHelper[3];
    
    private int star_1;
    private int star_2;
    private int star_3;

    /// <summary>
    /// Lit flags, one per star; lightStar sets them, and RestoreStars clears them, as does any
    /// score at or below star_1.
    /// </summary>
    private bool[] activeStars = new bool[3];
    
    public Transform[] starsPoints;
    private int actualScore;


    /// <summary>
    /// Texture names passed to TPHelper.OnTextureChange for unlit and lit stars.
    /// </summary>
    private string darkStar = "ScoreBar_Star_Dark";
    private string goldStar = "ScoreBar_Star_Lit";

    public GameObject starEffect;
    
    private StarsControler.regions[] StarRegion = new StarsControler.regions[3];
    public GameObject progress;
    /// <summary>
    /// The highest score already drawn, so in the first three bands the bar never shrinks.
    /// </summary>
    private int saveScore = 0;

    private float min;
    private float max;




    private GamePlayUserData userData;



    /// <summary>
    /// Turns all three stars dark and clears their flags, so each can light again with its effect.
    /// </summary>
    public void RestoreStars(){
        stars[0].OnTextureChange(darkStar);                
        stars[1].OnTextureChange(darkStar);        
        stars[2].OnTextureChange(darkStar);           
        activeStars[0] = false;
        activeStars[1] = false;
        activeStars[2] = false;
    }

	void Start () {
        userData = GameObject.Find("-MainComponents").GetComponent<GamePlayUserData>();
        
        star_1 = userData.levelStars[0];
        star_2 = userData.levelStars[1];
        star_3 = userData.levelStars[2];

        // Bar range in the stars' local x; a threshold equal to star_3 would map to max.
        min = 0.33f;
        max = 2.4f;

        activeStars[0] = false;
        activeStars[1] = false;
        activeStars[2] = false;

        float R = max - min;
        // The float cast avoids integer division: star_1 1000 and star_3 4000 give r 0.25 and x =
        // 0.33 + 2.07 * 0.25, about 0.85.
        float r = (float)star_1 / star_3;
        float x = min + R * r;
        stars[0].transform.localPosition = new Vector3(x, stars[0].transform.localPosition.y, stars[0].transform.localPosition.z);
        r = (float)star_2 / star_3;
        x = min + R * r;
        stars[1].transform.localPosition = new Vector3(x, stars[1].transform.localPosition.y, stars[1].transform.localPosition.z);
        saveScore = 0;
        // An x scale of 0 leaves the bar empty at start.
        progress.transform.localScale = new Vector3(0, progress.transform.localScale.y, progress.transform.localScale.z);
	}



    public void StarsControl()
    {
        actualScore = userData.GetCurrentPlayerScore();

        // Bands: score up to star_1, then above star_1 up to star_2, then above star_2 up to
        // star_3, then above star_3.
        if (actualScore <= star_1)
        {
            float m = (StarRegion[0].By - StarRegion[0].Ay) / (StarRegion[0].Bx - StarRegion[0].Ax);
            float c = StarRegion[0].Ay - (m * StarRegion[0].Ax );

            if (actualScore > saveScore)
            {
                saveScore = actualScore;
                setProgressBar(saveScore, 0);
            }
            // With the flags cleared, a star would light again with its effect if the score later
            // crosses its threshold.
            activeStars[0] = false;
            activeStars[1] = false;
            activeStars[2] = false;
        }
        else if (actualScore > star_1 && actualScore <= star_2)
        {
            lightStar(0);

            float m = (StarRegion[1].By - StarRegion[1].Ay) / (StarRegion[1].Bx - StarRegion[1].Ax);
            float c = StarRegion[1].Ay - (m * StarRegion[1].Ax);

            if (actualScore > saveScore)
            {
                saveScore = actualScore;
                setProgressBar(saveScore, 1);
            }


            

        }
        else if (actualScore > star_2 && actualScore <= star_3)
        {

            lightStar(0);
            lightStar(1);


            float m = (StarRegion[2].By - StarRegion[2].Ay) / (StarRegion[2].Bx - StarRegion[2].Ax);
            float c = StarRegion[2].Ay - (m * StarRegion[2].Ax);

            if (actualScore > saveScore)
            {
                saveScore = actualScore;
                setProgressBar(saveScore, 2);
            }
        }
        else
        {
            // Above star_3 the bar is full, and a lower star not yet lit lights with its own effect.
            setProgressBar(actualScore, 2);
            lightStar(0);
            lightStar(1);
            lightStar(2);
        }
    }

    // A star not yet lit gets its sound, gold texture and effect once.
    private void lightStar(int index)
    {
        if (!activeStars[index])
        {
            GameObject.Find("-Sounds").SendMessage("PlayStarGetSound");
            stars[index].OnTextureChange(goldStar);
            Instantiate(starEffect, stars[index].transform.position + new Vector3(0.2f, 0, -0.2f), stars[index].transform.rotation);
            activeStars[index] = true;
        }
    }

    private void setProgressBar(int point, int star)
    {
        // The fill is the score over star_3, capped at 1: 2000 of 4000 gives half width and 5000
        // gives full width.
        float x = (float)point / star_3;
        if(x > 1)
            x= 1;
        progress.transform.localScale = new Vector3(x, progress.transform.localScale.y, progress.transform.localScale.z);


    }

	
	// Update is called once per frame
	void Update () {
        // This runs every frame, so the activeStars flags are what keep star effects from
        // repeating.
        StarsControl();
	}
	



}
