/*
 * Task step that calls LivesService.removeLife with no arguments and copies the returned lives
 * state into the game model. The reply holds a "timestamp" and a "lives" object with lives,
 * lifeSlots and freeLives. A failure raises a ConnectionProblemEvent and then fail. complete and
 * fail are raised without null checks, so a subscriber must be attached.
 */
using UnityEngine;
using Amf;

public class RemoveLifeRemote : BaseBehaviour, ITask
{
	private RemoteManager _remoteManager;
	private GameModel _gameModel;
	
	public event OnTaskDelegate complete;
	public event OnTaskDelegate fail;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
	}
	
	protected override void Clean()
	{
		_remoteManager = null;
		_gameModel = null;
	}
	
	public void Execute ()
	{
		Amf3Array remoteArgs = new Amf3Array();
		AMFRequest request = new AMFRequest("LivesService", "removeLife", remoteArgs);
		request.successHandler += onRemoteResponse;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);	
	}
	
	private void onRemoteResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		Amf3Array livesData = (Amf3Array)Resolver.Resolve(content, "lives");
		object freeLives = Resolver.Resolve(livesData, "freeLives");
		
		// Values are unboxed directly, so timestamp and lives must arrive as doubles and lifeSlots
		// as an int, or the cast throws.
		_gameModel.timestamp = (double)Resolver.Resolve(content , "timestamp");
		_gameModel.lives = (double)Resolver.Resolve(livesData, "lives");
		_gameModel.maxLives = (int)Resolver.Resolve(livesData, "lifeSlots");
		// freeLives may arrive as an int or a double, and unboxing needs the exact type, so the
		// type is checked first. Both branches end as a double; for example, a boxed int 3 becomes
		// 3.0.
		_gameModel.freeLives = freeLives is int ? (int)freeLives : (double)freeLives ;
		
		complete(this);
		Destroy(this);  // remove remote class
	}
	
	private void onRemoteFail(object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		fail(this);
		Destroy(this);  // remove remote class
	}
}
