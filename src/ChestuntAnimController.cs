/*
 * Animation event handler that, unless ignorEvent is set, stops and hides this object, dispatches
 * a throw-complete event and runs the tornado backward.
 */
using UnityEngine;

public class ChestuntAnimController : MonoBehaviour 
{
	public GameObject tornadoObject;	
	public bool ignorEvent = true;
	
	public void throwAnimationComplete()
	{
		if(ignorEvent)
			return;
		animation.Stop();
		gameObject.SetActive(false);
		Singleton<EventManager>.Instance.DispatchEvent(new ThrowAnimationCompleteEvent(  ));
		tornadoObject.GetComponent<TornadoSimpleManager>().startBackwardTornado();
	}
}
