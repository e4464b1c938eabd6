/*
 * Swaps a button's main texture between idle, click and disabled images in step with its Button's
 * tap events. Start subscribes to the Button on the same object, loads the textures from Resources
 * and shows the idle image. It then applies the inspector value of _inactiveButton through
 * InactiveButton. currentStatus records the last state set. While ignorTouch is true, idle and
 * disabled changes are skipped, but click still applies.
 */
using UnityEngine;

public class ButtonSprite : MonoBehaviour {

  public string buttonRoot = "Graphics";
  public string buttonPath = "Popups";
  public string idleButtonName = "green_button_idle";
  public string clickButtonName = "green_button_click";
  public string disableButtonName = string.Empty;

  private Texture2D idleTexture;
  private Texture2D clickTexture;
  private Texture2D disableTexture;

  public bool _inactiveButton = false;
  public string currentStatus;
  public bool ignorTouch = false;

  private Button button;

  private void Start()
  {
    // Start needs a Button on the same object; without one, the first subscription throws.
    button = transform.gameObject.GetComponent<Button>();
    button.onTapBegin += setClickState;
    button.onTapEnd += setIdleState;
    button.onTapCancel += setIdleState;

    idleTexture = Resources.Load(createPath(idleButtonName), typeof(Texture2D)) as Texture2D;
    // An empty name skips loading and leaves that texture null. setClickState then keeps the
    // current image, while setDisableState throws.
    if(clickButtonName != string.Empty)
    {
      clickTexture = Resources.Load(createPath(clickButtonName), typeof(Texture2D)) as Texture2D;
    }
    if(disableButtonName != string.Empty){
      disableTexture = Resources.Load(createPath(disableButtonName), typeof(Texture2D)) as Texture2D;
    }
    setIdleState(gameObject);

    InactiveButton = _inactiveButton;
  }

  protected string createPath(string buttonName) 
  {
    string prefix=string.Empty;
    prefix = DeviceSupportInfo.GraphicPrefix;
    // The "High" prefix is replaced by "Med", so with prefix High the default idle image loads
    // from Graphics/Med/Popups/green_button_idle.
    if(prefix == "High") 
    {
      prefix = "Med";
    }
    
    return buttonRoot +"/"+ prefix +"/"+buttonPath+"/"+buttonName;
  }
        
    private void setIdleState(GameObject buttonSprite)
    {
        if (ignorTouch){

        }else{
            buttonSprite.transform.renderer.material.mainTexture = idleTexture;
            currentStatus = "idle";
        }
    }
        
    private void setClickState(GameObject buttonSprite) 
    {
        if (clickTexture) {
            buttonSprite.transform.renderer.material.mainTexture = clickTexture;    
        }
        currentStatus = "click";    
        
    }
    
    private void setDisableState(GameObject buttonSprite) 
    {
        if(ignorTouch){

        }else{

            if (disableTexture) {
                buttonSprite.transform.renderer.material.mainTexture = disableTexture; 
            } else {
                throw new UnityException("disable texture is null");    
            }
            currentStatus = "disable";
        }
    }

  public bool InactiveButton 
  {
      get {return _inactiveButton;}
      set 
      { 
        _inactiveButton = value;
        if (value)
        {
          setDisableState(gameObject);
        }
        else
        {
          setIdleState(gameObject);
        }
      }
  }

  /// <summary>
  /// Setting true shows the click image and freezes idle and disabled changes. Setting false stores
  /// the flag before setIdleState runs, so the idle image is applied.
  /// </summary>
  public bool IgnotTouch
  {
      set
      {
          this.ignorTouch = value;
          if (value){
              setClickState(gameObject);
          }
          if (!value)
          {
              setIdleState(gameObject);
          }
      }
  }

    private void OnDestroy()
    {
    button = null;
    idleTexture = null;
    clickTexture = null;
    disableTexture = null;
    }
}
