/*
 * Spider animation events freeze and unfreeze shooting through the static FREEZE flag and
 * SpiderAnchor. While shooting is frozen, SpiderAnchor points at this spider's spiderAnchor child.
 * Unfreezing also tells the player to update its switch plane, and destroying the spider clears
 * both statics.
 */
using UnityEngine;

public class SpiderAnimControl : MonoBehaviour 
{
	[HideInInspector, System.NonSerialized]
	public static bool FREEZE = false;

	[HideInInspector, System.NonSerialized]
	public static GameObject SpiderAnchor;
	
	[HideInInspector, System.NonSerialized]
	public GameObject localSpiderAnchor;
	
	private GamePlaySoundController _sound;
	private GamePlayUserData _userData;
	private PlayerControler _player;
	
	void Start () 
	{
		_userData = GameObject.Find( "-MainComponents").GetComponent<GamePlayUserData>();
		_sound = GameObject.Find( "-Sounds").GetComponent<GamePlaySoundController>();
		_player = GameObject.Find( "-Player_Prefab").GetComponent<PlayerControler>();

		localSpiderAnchor = gameObject.FindGameObjectByNameInHierarchy("spiderAnchor");
	}
	
	void OnDestroy()
	{
		FREEZE = false;
		SpiderAnchor = null;
	}
	
	public void FreezeShoot()
	{
		FREEZE = true;
		SpiderAnchor = localSpiderAnchor;
	}
	
	public void UnfreezeShoot()
	{
		FREEZE = false;
		
		SpiderAnchor = null;
		
		_player.UpdateSwitchPlane();
	}
	
	public void PlaySound()
	{
		_sound.PlaySpiderSound();
	}
}
