/*
 * Task step that fetches random friends from a configured URL with the Facebook access token and
 * stores them on the game model. Execute raises complete straight away, so the chain does not wait
 * for the download. Without a valid session, the component just removes itself.
 */
using UnityEngine;
using System.Collections;
using Amf;
using System.Collections.Generic;
using System.Xml;

public class UpdateRandomFriends : BaseBehaviour, ITask {
	
	private GameModel _gameModel;
	public event OnTaskDelegate complete;
	public event OnTaskDelegate fail;
	
	protected override void Init()
	{
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
	}
	
	public void Execute ()
	{
		if(FacebookAndroid.isSessionValid()){
			StartCoroutine(getRandomFriends(FacebookAndroid.getAccessToken()));
		}else{
			Destroy(this);
		}
		// Reached on both branches; Unity defers Destroy to the end of the frame, so raising
		// complete afterwards still runs.
		complete(this);
	}

	private IEnumerator getRandomFriends (string accesToken)
	{
		WWW requestCall = new WWW((_mainController as BubbleAgeManager).apiConfig.GetConfigValue("FACEBOOK_RANDOM_FRIENDS_URL") + "?access_token=" + accesToken);
		yield return requestCall;
		
		// Whether parsing succeeds or throws, the finally block removes the component.
		try {
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(requestCall.text);
			XmlNode friendNode = xml.SelectSingleNode("friends");
			_gameModel.RandomFriends = parseFriends(friendNode.Attributes.GetNamedItem("friendString").InnerText);
		} finally {
			Destroy(this);
		}
	}
	
	private List<RandomFriend> parseFriends (string friendsData)
	{
		List<RandomFriend> users = new List<RandomFriend>();
		RandomFriend myFriend;
		// Entries are split on '#', and fields on '|' as name, photo, id. For example,
		// "a|p1|1#b|p2|2#" yields two friends, and the empty piece after the last '#' is skipped.
		// An entry with fewer than three fields throws IndexOutOfRangeException.
		string[] friends = friendsData.Split('#');
		foreach (string friend in friends) {
			if(friend.Length > 0){
				myFriend = new RandomFriend();
				string[] data = friend.Split('|');
				myFriend.name = data[0];
				myFriend.photo = data[1];
				myFriend.id = data[2];
				users.Add(myFriend);
			}
		}
		return users;
	}
}
