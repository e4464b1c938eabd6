/*
 * Downloads a JSON configuration over HTTP and stores it on the main controller, then reports the
 * outcome through the task events. Execute first puts a fresh BubbleApiConfig on the controller,
 * then starts the download coroutine. Until the request finishes, readers see that new object
 * without the downloaded data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class APIConfigRemote : BaseBehaviour, ITask
{
	public	event	OnTaskDelegate complete;
	public 	event 	OnTaskDelegate fail;

	public void Execute()
	{
		((BubbleAgeManager)_mainController).apiConfig = new BubbleApiConfig ();
		StartCoroutine(getConnfig());
	}

	private IEnumerator getConnfig()
	{
		WWW caller = new WWW ("https://www.game-config.example/public/conf.json");
		yield return caller;

		// On a request error, a ConnectionProblemEvent is broadcast and only fail is raised.
		// Either path ends by destroying this component.
		if (caller.error != null) 
		{
			Debug.Log("DEBUG - config url error: " + caller.error);
			Singleton<EventManager>.Instance.DispatchEvent( new ConnectionProblemEvent( caller.error ) );

			fail(this);
		}
		else
		{
			Debug.Log("APIConfigRemote:: config= " + caller.text);
			Hashtable config = caller.text.hashtableFromJson();
			((BubbleAgeManager)_mainController).apiConfig.Data = config;
			
			complete(this);
		}

		Destroy(this);
	}

}
