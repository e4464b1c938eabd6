/*
 * Fetches the player's lives from LivesService.getLives, copies them into GameModel and then
 * completes. A failure raises a connection problem event and fail, and either way the component
 * removes itself.
 */
using UnityEngine;
using Amf;

public class GetLivesRemote : BaseBehaviour, ITask 
{
    private GameModel _gameModel;
    private RemoteManager _remoteManager;

    #region ITask

    public event OnTaskDelegate complete;

    public event OnTaskDelegate fail;

    #endregion ITask

    protected override void Init()
    {
	    _remoteManager = _mainObject.GetComponent<RemoteManager>();
        _gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
	}

	protected override void Clean()
	{
		_remoteManager = null;
		_gameModel = null;
	}

    public void Execute()
    {
        Amf3Array serviceParams = new Amf3Array();

        AMFRequest request = new AMFRequest("LivesService", "getLives", serviceParams);
        request.successHandler += new OnResponseDelegate(onRemoteResponse);
        request.failHandler += new OnResponseDelegate(onRemoteFail);
        _remoteManager.Call(request);
    }

    private void onRemoteResponse(object data) 
    {
        object response = ((AMFResponse)data).body.Content;

        object freeLives = Resolver.Resolve(response, "freeLives");

        // Unboxing must match the boxed type exactly, so lives must arrive as a double and
        // lifeSlots as an int, or the cast throws.
        _gameModel.lives = (double)Resolver.Resolve(response, "lives");
        _gameModel.maxLives = (int)Resolver.Resolve(response, "lifeSlots");
        // freeLives may arrive as either int or double, and checking first avoids a failed unbox.
        // An int 3 is widened to 3.0 because the conditional's type is double.
        _gameModel.freeLives = freeLives is int ? (int)freeLives : (double)freeLives;

		complete(this);
		Destroy(this);
	}

	private void onRemoteFail(object data) 
    {
        Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));

		fail(this);
		Destroy(this);
	}
}
