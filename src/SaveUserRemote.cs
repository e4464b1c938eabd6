/*
 * Saves a finished level attempt through UserService.saveUserData and applies the result. The
 * caller fills the public fields, then Execute sends them. On success, the outcome text sets the
 * level or area completion flag, won gold is added to the user's coins and announced, and
 * onComplete receives a table holding "goldWon". On failure, only a ConnectionProblemEvent is
 * raised and onComplete is not called.
 */
using UnityEngine;
using System;
using System.Collections;
using Amf;

public class SaveUserRemote : BaseBehaviour
{
	private RemoteManager _remoteManager;
	private GameModel _gameModel;
	private UserModel _userModel;

	[HideInInspector]
	public int level;
	[HideInInspector]
	public int score;
	[HideInInspector]
	public int stars;
	[HideInInspector]
	public bool isCompleted;
	[HideInInspector]
	public int coinsSpent;
	[HideInInspector]
	public int cashSpent;
	public Action<Hashtable> onComplete;

	protected override void Init()
	{
		// Unlike most steps here, the remote manager comes from the main controller by key rather
		// than from a component on the main object.
		_remoteManager = _mainController.GetController(BubbleConsts.REMOTE_MANAGER) as RemoteManager;
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		_userModel = (_mainController as BubbleAgeManager).GetModel("User") as UserModel;
	}
	
	protected override void Clean()
	{
		_gameModel = null;
		_userModel = null;
		_remoteManager = null;
		onComplete = null;
	}
	
	public void Execute ()
	{
	
		Amf3Array remoteArgs = new Amf3Array();
		// The arguments are positional, in the order level, score, stars, isCompleted, coinsSpent,
		// cashSpent.
		remoteArgs.DenseArray.Add(level);
		remoteArgs.DenseArray.Add(score);
		remoteArgs.DenseArray.Add(stars);
		remoteArgs.DenseArray.Add(isCompleted);
		remoteArgs.DenseArray.Add(coinsSpent);
		remoteArgs.DenseArray.Add(cashSpent);

		AMFRequest request = new AMFRequest("UserService", "saveUserData", remoteArgs);
		request.failHandler += onFail;
		request.successHandler += onSuccess;
		_remoteManager.Call(request);
		
	}
	
	private void onSuccess(object data)
	{
		Hashtable results = new Hashtable();
		object content = ((AMFResponse)data).body.Content;
		object outcome = Resolver.Resolve(content , "outcome");
		// goldWon must be a boxed int; any other type throws here, before any model update.
		int wonCoins = (int)Resolver.Resolve(content , "goldWon");
		
		
		// The outcome is trimmed before matching, so " levelComplete " still counts. Any other
		// text leaves both flags unchanged, and neither flag is reset here.
		if(outcome != null){
			string parsedOucome = (string)outcome;
			parsedOucome = parsedOucome.Trim();
			
			if(parsedOucome == "levelComplete"){
				_gameModel.levelComplete = true;
			}else if(parsedOucome == "areaComplete"){
				_gameModel.areaComplete = true;
			}
		}
		
		//save won coins
		
		_userModel.Coins += wonCoins;
		// Coins are added and the event is sent even when goldWon is 0. For example, goldWon 25
		// raises Coins by 25 and stores 25 under "goldWon".
		Singleton<EventManager>.Instance.DispatchEvent(new CoinsEvent(wonCoins));
		results["goldWon"] = wonCoins;
		
		if(onComplete != null){
			onComplete(results);
		}
		Destroy(this);
	}
	
	private void onFail(object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		Destroy(this);
	}

}
