/*
 * Booster icon whose look follows two flags, re-applied whenever either one is set. It uses the
 * normal shader when bought or unlocked and the gray shader only when locked and not bought. The
 * child "button" is active only when the icon is neither locked nor bought.
 */
using UnityEngine;

public class HUDBooster : MonoBehaviour {
	public Shader normalShader;
	public Shader grayShader;
	
	private bool _isLock;
    /*в случае покупки бустера за коины / кеш*/
	private bool _isBought;
	
	public bool Lock {
		get {
			return _isLock;
		}
		set {
			_isLock = value;

			UpdateButton();
			UpdateShader();
		}
	}

	public bool Bought {
		get {
			return _isBought;
		}
		set {
			_isBought = value;

			UpdateButton();
			UpdateShader();
		}
	}

	private void UpdateShader() {
		if (_isBought || !_isLock) {
			gameObject.renderer.material.shader = normalShader;
		} else {
			gameObject.renderer.material.shader = grayShader;
		}
	}

	private void UpdateButton() {
		gameObject.transform.FindChild("button").gameObject.SetActive(!(_isLock || _isBought));
	}
}
