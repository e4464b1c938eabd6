/*
 * Reward popup for a treasure. The caller fills coins, cash, booster and chestToOpen before Start,
 * which shows the amounts, the localized button and description texts, and an icon for the
 * booster. A PopupDelegate added in Init calls onPopupEnd when the popup finishes, and onPopupEnd
 * dispatches an UnlockChestEvent for chestToOpen. Clean clears that callback.
 */
using UnityEngine;
using BubbleLand;

public class StarsRewardsPopup : BaseBehaviour {
	
	private PopupManager _popupManager;
	private GameModel _gameModel;
	
	#region HIDEINSPECTOR
	[HideInInspector]
	public int coins;
	[HideInInspector]
	public int cash;
	[HideInInspector]
	public string booster;
	[HideInInspector]
	public int chestToOpen;
	
	private PopupDelegate _delegator;
	#endregion
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		// The delegate is created in Init so that it exists before Start subscribes to
		// onPopupFinishEnd.
		_delegator = gameObject.AddComponent<PopupDelegate>();
		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
	}
	
	protected override void Clean()
	{
		_popupManager = null;
		_delegator.onPopupFinishEnd = null;
		_delegator = null;		
		_gameModel = null;		
	}
	
	private void Start()
	{
		string collectLangText = _gameModel.GetText("btn_collectBonus");
		
		GameObject closeButton = gameObject.transform.FindChild("closeBtn").gameObject;
		closeButton.GetComponent<Button>().onTapEnd += close;
		
		closeButton.transform.FindChild("idle/collectText").GetComponent<TextMesh>().text = collectLangText;
		closeButton.transform.FindChild("end/collectText").GetComponent<TextMesh>().text = collectLangText;
		
		gameObject.transform.FindChild("cashText").GetComponent<TextMesh>().text = cash.ToString();
		gameObject.transform.FindChild("coinsText").GetComponent<TextMesh>().text = coins.ToString();
		
		// The name is lowercased before it is compared with the BubbleConsts reward names. A null
		// booster throws here, so callers must set it.
		booster = booster.ToLower();
		
		Debug.Log("TREASURE BOOSTER: '"+booster+"'");
		
		string texture = string.Empty;
		
		// Each known reward selects one bubble texture. Any other name logs an error and leaves
		// texture empty.
		if (booster == BubbleConsts.REWARD_SPECIAL_PAINT)
		{
			texture  = "Bubble Rainbow.png";
		}
		else if (booster == BubbleConsts.REWARD_SPECIAL_METEOR)
		{
			texture = "Bubble Sticky Bomb.png";
		}
		else if (booster == BubbleConsts.REWARD_SPECIAL_SHOCK)
		{
			texture = "Bubble Shock0001.png";
		}
		else if (booster == BubbleConsts.REWARD_SPECIAL_CHESTNUT)
		{
			texture = "Bubble Lava.png";
		}
		else
		{
			Debug.LogError("Invalid booster name: '"+booster+"'");
		}
		
		GameObject boosterText = gameObject.transform.FindChild("bubbleText").gameObject;
		GameObject boosterIcon = gameObject.transform.FindChild("bubble_icon").gameObject;
		GameObject backGround = gameObject.transform.FindChild("background_bubble").gameObject;
		// With a texture, the count is shown as 1 and the icon sprite is refreshed. Without one,
		// the text, icon and background are all hidden.
		if (!string.IsNullOrEmpty(texture))
		{
			boosterText.GetComponent<TextMesh>().text = "1";
			TPMeshTexture sprite = boosterIcon.GetComponent<TPMeshTexture>();
			sprite.texture = texture;
			sprite.UpdateView();
		}
		else
		{
			boosterText.SetActive(false);
			boosterIcon.SetActive(false);
			backGround.SetActive(false);
		}
		
		transform.FindChild("description").gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("info_treasure");
		
		_delegator.onPopupFinishEnd += onPopupEnd;
	}
		
	private void onPopupEnd()
	{
		Singleton<EventManager>.Instance.DispatchEvent(new UnlockChestEvent(chestToOpen));
	}
	
	/// <summary>
	/// Closing only hides the popup. The chest event comes from the delegate's finish callback, not
	/// from this method.
	/// </summary>
	private void close(GameObject button) {
		_popupManager.HideLastPopup();
	}
}
