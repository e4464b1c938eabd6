/*
 * Delayed tooltip for a Button. A tap begin schedules showTooltip after tooltipDelayTime; tap end,
 * tap cancel or the pointer leaving fade the tooltip out and destroy it. showTooltip instantiates
 * the prefab as a child at an offset, fills an optional price block, and fills the title and
 * description. Which of those gets the text depends on whether the description has a header line,
 * on the loaded scene, on isTitle and on the lock state of a HUDBooster on the same object.
 * isDisable adds or removes the three button handlers.
 */
using UnityEngine;

public class HUDTooltip : MonoBehaviour {
	public GameObject toolTipPrefab;
	/// <summary>
	/// Text before the first newline becomes the header shown in the title.
	/// </summary>
	public string description = "description";
	public bool offsetInWorldCoords;
	public Vector3 offset = Vector3.zero;
	public int fontSize = 30;
	public float tooltipDelayTime = 0.2f;

	private bool _isDisable;
	private GameObject _tooltip;
	/// <summary>
	/// Falls back to this object's Button in Awake when left unset.
	/// </summary>
	public Button _button;
	public bool useBoosterTitle;
	/// <summary>
	/// Cleared on tap begin and set on tap end, cancel or exit; the delayed showTooltip checks it,
	/// so a tap shorter than tooltipDelayTime shows nothing.
	/// </summary>
	private bool _ignorTooltip;
	public bool isTitle;
	private TextMesh priceText;
	private int price = 0;
	private const int DESCRIPTION_CHAR_IN_LINE = 30;

	public int Price {
		get { return price; }
		set { price = value; }
	}
	
	private void Awake() {
		if (_button == null) {
			_button = gameObject.GetComponent<Button>();
		}
		// Going through the isDisable setter subscribes the three handlers, so _button must be
		// resolved just before this.
		isDisable = false;
	}

	private void OnDestroy() {
		_button = null;

		if(_tooltip) {
			StopAllCoroutines();
			Destroy(_tooltip);

			_tooltip = null;
		}
	}

	public void onTapBegin(GameObject button) {
		_ignorTooltip = false;
		// Invoke finds showTooltip by name, so renaming that method breaks this call without a
		// compile error.
		Invoke("showTooltip", tooltipDelayTime);
	}

	void OnMouseExit() {
		if (_tooltip != null && !_ignorTooltip) {
			_ignorTooltip = true;
			hide();
		}
	}

	void showTooltip() {
		string shortDescritption = string.Empty;
		string headerDescription = string.Empty;
		string titleObjectName = (useBoosterTitle) ? "titleBooster" : "title";

		// Only one tooltip at a time; a new tap begin while one exists does nothing.
		if (_tooltip == null && !_ignorTooltip) {
			int headerDescriptionIndex = description.IndexOf("\n");
			if(headerDescriptionIndex != -1) {
				headerDescription = description.Substring(0, headerDescriptionIndex);
				// Example: "Fire\nBurns" (10 chars, newline at 4) gives header "Fire" and
				// Substring(4, 6) = "\nBurns", with the newline kept.
				shortDescritption = description.Substring(headerDescriptionIndex, description.Length - headerDescription.Length);
			}

			_tooltip = Instantiate(toolTipPrefab) as GameObject;
			// Parented to this object so it follows it and is destroyed with it.
			_tooltip.transform.parent = gameObject.transform;

			// A world offset is added to the parent's world position; otherwise the offset is in
			// the parent's local space.
			if (offsetInWorldCoords) {
				_tooltip.transform.position = _tooltip.transform.parent.position + offset;
			} else {
				_tooltip.transform.localPosition = offset;
			}

			Transform priceContainer = _tooltip.transform.FindGameObjectByNameInHierarchy("priceContainer");
			if (priceContainer != null) {
				// A price of 0 hides the price block; any other price shows it with the number.
				if (price != 0) {
					priceText = priceContainer.FindGameObjectByNameInHierarchy("priceText").GetComponent<TextMesh>();
					if (priceText != null) {
						priceText.text = price.ToString();
						priceContainer.gameObject.SetActive(true);
					} else {
						priceContainer.gameObject.SetActive(false);
					}
				} else {
					priceContainer.gameObject.SetActive(false);
				}
			}

			// With a header, the title gets the header and the description gets the rest.
			if(headerDescriptionIndex != -1) {
	            _tooltip.transform.FindChild(titleObjectName).gameObject.renderer.enabled = true;
	            _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().fontSize = fontSize;
	            _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().text = ConversionUtils.lineWrap(headerDescription, DESCRIPTION_CHAR_IN_LINE, true);

	            _tooltip.transform.FindChild("description").GetComponent<TextMesh>().fontSize = fontSize;
	            _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(shortDescritption, DESCRIPTION_CHAR_IN_LINE, true);
			} else {
	            // Without a header, the "Loader" scene shows the whole text as a title moved down
	            // 0.35 units for a non-title tooltip or an unlocked booster, and as the
	            // description otherwise; other scenes hide the title.
	            if(Application.loadedLevelName == "Loader") {
	            	if(!isTitle) {
		                _tooltip.transform.FindChild(titleObjectName).gameObject.renderer.enabled = true;
		                _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().fontSize = fontSize;
		                _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().text = ConversionUtils.lineWrap(description, DESCRIPTION_CHAR_IN_LINE, true);
		                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = string.Empty;

		                _tooltip.transform.FindChild(titleObjectName).transform.localPosition -= new Vector3(0f, 0.35f, 0f);
		            } else {
                        HUDBooster booster;
                        if((booster = gameObject.GetComponent<HUDBooster>())) {
                            if(!booster.Lock) {
                                _tooltip.transform.FindChild(titleObjectName).gameObject.renderer.enabled = true;
                                _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().fontSize = fontSize;
                                _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().text = ConversionUtils.lineWrap(description, DESCRIPTION_CHAR_IN_LINE, true);
                                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = string.Empty;

                                _tooltip.transform.FindChild(titleObjectName).transform.localPosition -= new Vector3(0f, 0.35f, 0f);
                            }
                            else {
                                _tooltip.transform.FindChild("description").gameObject.renderer.enabled = true;
                                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().fontSize = fontSize;
                                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(description, DESCRIPTION_CHAR_IN_LINE, true);
                                
                                _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().text = string.Empty;
                            }
                        }
                        else {
                            _tooltip.transform.FindChild("description").gameObject.renderer.enabled = true;
                            _tooltip.transform.FindChild("description").GetComponent<TextMesh>().fontSize = fontSize;
                            _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(description, DESCRIPTION_CHAR_IN_LINE, true);
                            
                            _tooltip.transform.FindChild(titleObjectName).GetComponent<TextMesh>().text = string.Empty;
                        }					
		            }
	            } else {
	                _tooltip.transform.FindChild(titleObjectName).gameObject.renderer.enabled = false;
	                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().fontSize = fontSize;
	                _tooltip.transform.FindChild("description").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(description, DESCRIPTION_CHAR_IN_LINE, true);
	            }
            }

            // Fades in from alpha 0 over 0.05 seconds.
            iTween.FadeFrom(_tooltip, 0f, 0.05f);
		}
	}

	private void onTapEnd(GameObject button) {
		_ignorTooltip = true;
		hide();
	}

	public void onTapCancel(GameObject button) {
		_ignorTooltip = true;
		hide();
	}

	private void hide() {
		if(_tooltip) {
			// After a 0.25 second fade to alpha 0, iTween calls hideEnd by name on this object.
			iTween.FadeTo(_tooltip,iTween.Hash("time", 0.25f, "alpha", 0f, "oncomplete", "hideEnd", "oncompletetarget", gameObject));
        }
	}

	private void hideEnd() {
		// Clearing the reference lets the next tap create a new tooltip.
		Destroy(_tooltip);
		_tooltip = null;
	}

	public bool isDisable {
		get {
			return _isDisable;
		}
		
		set {
			_isDisable = value;
	
			// Removing first keeps each handler subscribed at most once however often the property
			// is set.
			_button.onTapBegin -= onTapBegin;
			_button.onTapEnd -= onTapEnd;
			_button.onTapCancel -= onTapCancel;
			
			if (!_isDisable) {
				_button.onTapBegin += onTapBegin;
				_button.onTapEnd += onTapEnd;
				_button.onTapCancel += onTapCancel;
			}
		}
	}
}
