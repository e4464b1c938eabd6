/*
 * Spawns reward objects (cash, coins or a booster) at a decorated object's position, animates each
 * one up, across to a target point and out, and destroys it on arrival. The public Decorate
 * methods create the objects and start one animate coroutine per object. The cash and coin methods
 * also use Invoke, by method name, to schedule a zero-amount event. It fires transitionTime +
 * idleTime + flashTime after the call, the moment the flights end. iTween moves and fades the
 * objects and calls back addonEnd on this object to destroy each one.
 */
using UnityEngine;
using System.Collections;

public class AddonsDecorator : MonoBehaviour
{

    //prefabs for animation; should be attached in inpector
    public GameObject cashPrefab;
    public GameObject coinsPrefab;
    public Transform coinTargetPosition;
    public Transform cashTargetPosition;
    public Transform specialTargetPosition;
    public GameObject[] boostersPrefabs;

    //animation settings
    public float transitionTime = 0.75f;
    public float idleTime = 1f;
    public float flashTime = 0.5f;
    public float fadeOutDuration = 0.2f;
    public float fadeOutDelay = 0.8f;


    void OnDestrou()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Add 'cashAmount' of dollars coins to 'game to decorate'. Animates also.
    /// </summary>
    /// <param name="gameToDecorate">Object for decorate.</param>
    /// <param name="cashAmount">Number of cash to add.</param>
    public void DecorateWithCash(GameObject gameToDecorate, int cashAmount)
    {
        // One object is spawned per unit of cash, so cashAmount 5 gives five objects, each with
        // its own random rise.
        if (gameToDecorate != null && cashAmount > 0)
        {
            //make a visible appearance of some steps depending on cashAmount
            for (int i = 0; i < cashAmount; i++)
            {
                GameObject cashObject = Instantiate(cashPrefab) as GameObject;
                StartCoroutine(animate(cashObject, gameToDecorate.transform, cashTargetPosition));
            }

            // With the defaults this runs 2.25 s later, when the flights land; the string must
            // match the private method updateCash.
            Invoke("updateCash", transitionTime + idleTime + flashTime);
        }
    }

    /// <summary>
    /// Add 'coinsAmout' of coins to 'gameToDecorate'. Animates also.
    /// </summary>
    /// <param name="gameToDecorate">Object for decorate.</param>
    /// <param name="coinsAmout">Number of coins to add.</param>
    public void DecorateWithCoins(GameObject gameToDecorate, int coinsAmout)
    {
        if (gameToDecorate != null && coinsAmout > 0)
        {
            //dropping 25 coins at a time
            int stepsCount = Mathf.CeilToInt(coinsAmout / 25f);
            for (int i = 0; i < stepsCount; i++)
            {
                GameObject coinsObject = Instantiate(coinsPrefab) as GameObject;
                StartCoroutine(animate(coinsObject, gameToDecorate.transform, coinTargetPosition));
            }

            Invoke("updateCoins", transitionTime + idleTime + flashTime);
        }
    }

    public void DecorateWithBooster(GameObject gameToDecorate, string boosterName)
    {
        if (gameToDecorate != null && boosterName != string.Empty)
        {
            GameObject boosterObject = createBooster(boosterName);
            // createBooster returns null when no prefab matches, and then no animation starts.
            if (boosterObject)
            {
                StartCoroutine(animate(boosterObject, gameToDecorate.transform, specialTargetPosition));
            }
        }
    }

    private GameObject createBooster(string boosterName)
    {
        foreach (GameObject booster in boostersPrefabs)
        {
            // Prefabs are matched by name as Booster_ plus boosterName, so a name A finds the
            // prefab Booster_A; the first match in the array wins.
            if (booster.name == "Booster_" + boosterName)
            {
                return Instantiate(booster) as GameObject;
            }
        }
        return null;
    }

    private IEnumerator animate(GameObject animateObject, Transform toAttach, Transform targetPositionTransform)
    {
        // Random offset for the rise, applied relative to the current position by MoveBy: sideways
        // in -1..1, upward in 1..2 and in depth 0.5..1.5 units.
        float xRand = Random.Range(-1f, 1f);
        float yRand = Random.Range(1f, 2f);
        float zRand = Random.Range(0.5f, 1.5f);

        // The object becomes a child of this decorator and takes the decorated object's
        // localPosition value as its own local position.
        animateObject.transform.parent = this.gameObject.transform;
        animateObject.transform.localPosition = toAttach.localPosition;

        //flying up animating
        iTween.MoveBy(animateObject, iTween.Hash("x", xRand, "y", yRand, "z", zRand, "time", transitionTime, "easetype", "easeOutQuint"));
        // Waits for the rise plus the idle pause before reading positions for the second leg.
        yield return new WaitForSeconds(transitionTime + idleTime);

        //flying to the screen
        Vector3 startPosition = animateObject.transform.position;
        Vector3 endPosition = targetPositionTransform.position;
        // The bend point averages two points: one with the target's x, the start's y and a halfway
        // z, and the plain midpoint; for start (0,2,0) and end (4,6,2) these are (4,2,1) and
        // (2,4,1), so path[0] is (3,3,1).
        Vector3 middlePosition1 = new Vector3(endPosition.x, startPosition.y, (startPosition.z + endPosition.z) * 0.5f);
        Vector3 middlePosition2 = (startPosition + endPosition) * 0.5f;

        Vector3[] path = new Vector3[2];
        path[0] = middlePosition1 * 0.5f + middlePosition2 * 0.5f;
        path[1] = endPosition;
        // On arrival iTween calls addonEnd on this decorator with the flown object as the
        // argument, and that destroys it.
        iTween.MoveTo(animateObject, iTween.Hash("time", flashTime, "oncomplete", "addonEnd", "oncompleteparams", animateObject, "oncompletetarget", this.gameObject, "path", path, "easetype", iTween.EaseType.easeInCubic));

        //fading out
        iTween.FadeTo(animateObject, iTween.Hash("delay", fadeOutDelay, "time", fadeOutDuration, "alpha", 0));
    }

    public void addonEnd(GameObject addon)
    {
        // Public, so that iTween's oncomplete message can reach it by name.
        Destroy(addon);
    }


    private void updateCash()
    {
        // Dispatched through the EventManager singleton with an amount of 0 once the flights have
        // landed.
        Singleton<EventManager>.Instance.DispatchEvent<CashEvent>(new CashEvent(0));
    }

    private void updateCoins()
    {
        Singleton<EventManager>.Instance.DispatchEvent<CoinsEvent>( new CoinsEvent(0));
    }

}
