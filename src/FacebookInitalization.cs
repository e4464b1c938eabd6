/*
 * Initializes the Facebook plugin, then immediately completes and removes itself.
 */
using UnityEngine;
using Prime31;

public class FacebookInitalization : MonoBehaviour, ITask {

	#region ITask

	public event OnTaskDelegate complete;

	public event OnTaskDelegate fail;

	#endregion ITask

    public void Execute()
    {
		FacebookAndroid.init(true);

		complete (this);
		Destroy(this);
    }
}
