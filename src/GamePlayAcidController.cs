/*
 * Drives the acorn booster: a progress bar filled by drop counts, a buy button, and idle, throw
 * and closed visual states. Start opens the booster when the player owns an acorn and closes it
 * otherwise. UpdateAcidBaar adds to the count and opens the booster at 45. startIdleState starts a
 * tornado, tornadoFinish shows the collectable bubble, and collectAcid plays the end animation and
 * reverses the tornado. The public static isAcidOpen flag stops the bar from filling while the
 * booster is open.
 */
using UnityEngine;
using BubbleLand;

public class GamePlayAcidController : MonoBehaviour 
{
	public static bool isAcidOpen = false;
	private const int maxBarCouter = 45;
	
	public GameObject buyAcid ;
	public GameObject idleObject;
	public GameObject throwObject;
	public GameObject closeObject;
	
	public GameObject GetAcidBubble;
	
	public int currentDropCount;

	private Button buyAcidBtn;
	private bool addDelagete;
	
	
	public GameObject tornadoObject;
	
	public Animation progress;
	public GameObject endAnimationGameObject;
	
	void Start () 
	{	
		GameModel gameModel = GameHelpers.GetGameModel();
		buyAcidBtn = buyAcid.GetComponent<Button> ();
		buyAcid.GetComponent<SimplePurchasableManager>().acidBubble = true;
		addDelegate ();
		
		HUDTooltip hudTooltip = buyAcidBtn.GetComponent<HUDTooltip> ();
		
		hudTooltip.isDisable = false;
		hudTooltip.useBoosterTitle = true;
		hudTooltip.description = gameModel.GetText("booster_acornBubble") + "\n" + gameModel.GetText("info_acornBubble");
		
		
		throwObject.SetActive(false);
		idleObject.SetActive(false);
		if(GamePlayUserData.acorn > 0)
			startIdleState();
		else
			startCloseState();
		
		 MoveBar();
	}
	
	void Awake()
	{
		// The progress clip is frozen at time 0, so MoveBar places the bar by setting
		// normalizedTime instead of playing the clip.
		progress.animation["chestunt_progress_anim"].speed = 0;
		progress.animation["chestunt_progress_anim"].time = 0;
		
		endAnimationGameObject.SetActive(false);
	}
	
	void Update()
	{
		// Pressing Space opens the booster directly, without the purchase check.
		if(Input.GetKeyDown(KeyCode.Space))
		{
			startIdleState();
		}
	}
	
	void onBuyAcidButtonTouch (GameObject button)
	{
		bool _moneyResult = buyAcid.GetComponent<SimplePurchasableManager> ().checkUserMoney ();
		
		if (_moneyResult)
		{
			startIdleState();			
		}
	}
	
	public void startThrowState()
	{
		idleObject.SetActive(false);
		
		throwObject.SetActive(true);
		throwObject.animation.Play();
		
		GetAcidBubble.SetActive(false);
	}	
	
	private void addDelegate()
	{
		// The flag keeps the tap handler subscribed at most once, however often the states switch.
		if(addDelagete == true)
			return;
		
		addDelagete = true;
		
		buyAcidBtn.onTapEnd +=onBuyAcidButtonTouch;
		
		
	}
	
	private void removeDelagate()
	{
		if(addDelagete == false)
			return;
		
		addDelagete = false;
		
		buyAcidBtn.onTapEnd -=onBuyAcidButtonTouch;
	}
	
	public void startIdleState()
	{
		buyAcid.SetActive(false);
		closeObject.SetActive(false);
		
		currentDropCount = 0;
		isAcidOpen = true;
		
		// Unsubscribes the buy tap so the button cannot buy again while the booster is open.
		removeDelagate();
		MoveBar();
		tornadoObject.GetComponent<TornadoSimpleManager>().startTornato();
	}
	
	public void collectAcid()
	{
		isAcidOpen = false;
		
		endAnimationGameObject.SetActive(true);
		endAnimationGameObject.animation.Play();
		idleObject.SetActive(false);
		
		tornadoObject.GetComponent<TornadoSimpleManager>().startBackwardTornado();
	}
	
	private void stopIdleState()
	{
		idleObject.SetActive(false);
		GetAcidBubble.SetActive(false);
		closeObject.SetActive(true);
		isAcidOpen = false;
		addDelegate();
		
		tornadoObject.GetComponent<TornadoSimpleManager>().stopTornado();
	}
	
	public void tornadoFinish()
	{
		// Check for tutor
		GameObject.Find("-Tutorial").SendMessage("CheckAcidTutorial");
		
		// The collider is switched back on here because startCloseState disables it.
		GetAcidBubble.collider.enabled = true;
		GetAcidBubble.SetActive(true);
		idleObject.SetActive(true);
		idleObject.animation.Play();
	}
	
	
	public void startCloseState()
	{
		buyAcid.SetActive(true);
		
		idleObject.SetActive(false);
		
		closeObject.SetActive(true);
		
		currentDropCount = 0;
		
		isAcidOpen = false;
		
		GetAcidBubble.collider.enabled = false;
		GetAcidBubble.SetActive(false);
		
		addDelegate();
		
		return;
	}
	
	public void UpdateAcidBaar(int _value)
	{
		if(isAcidOpen == true)
			return;
		
		// The undo closure closes the booster again only if this call crossed the threshold, for
		// example an old count of 40 plus 7 reaches 45 from below.
		int oldDropCount = currentDropCount;
		
		Singleton<BubblesEngine.UndoManager>.Instance.AddStep(new BubblesEngine.SimpleUndoStep(delegate
		{
			if((oldDropCount + _value >= maxBarCouter)&&(oldDropCount < maxBarCouter))
			{
				stopIdleState();
			}
			
			currentDropCount = oldDropCount;
			MoveBar();
		}));
		
		currentDropCount += _value;
		
		MoveBar();
		
		if(currentDropCount >= maxBarCouter)
		{
			startIdleState();
		}
	}
	
	private void MoveBar()
	{
		float value = 0.0404F * currentDropCount;
		float value2 = 0.0808F * currentDropCount;
		// Fraction of the 45-drop threshold reached, for example 18 drops gives 0.4 of the clip.
		float anim = (float)(currentDropCount) / (float)maxBarCouter;
		
		progress.animation["chestunt_progress_anim"].normalizedTime = anim;
	}
}
