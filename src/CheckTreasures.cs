/*
 * Runs the map's treasure check on Execute, then raises complete from the following Update call
 * and removes this component.
 */
using UnityEngine;

public class CheckTreasures : MonoBehaviour, ITask 
{


    public event OnTaskDelegate complete;
    public event OnTaskDelegate fail;
    
    bool completed = false;

    public void Execute()
    {
        MapSetup.Instance.CheckTreasures();
        completed = true;
    }
	// Update is called once per frame
	public void Update () 
    {
        if (completed)
        {
            complete(this);
            Destroy(this);
        }    
	}
}
