/*
 * Animates a TextMesh as loaderText plus a cycling count of dots. Every refreshTime seconds the
 * count rises by one and wraps to zero after dotNumber, so dotNumber 3 cycles through "Loading",
 * "Loading.", "Loading.." and "Loading...".
 */
using UnityEngine;

public class LoaderIndicator : MonoBehaviour {
	public string loaderText = "Loading";
	public int dotNumber = 3;
	public float refreshTime = 0.5f;
	private int _currentDot;
	private float _currentTime;
	private TextMesh _loader;

	private void Awake() {
		_loader = gameObject.GetComponent<TextMesh>();
	}

	private void OnDestroy() {
		_loader = null;
	}

	private void Update() {
		if (_loader != null) {
			_currentTime += Time.deltaTime;
			if(_currentTime > refreshTime) {
				_currentTime = 0f;
				_currentDot = (_currentDot >= dotNumber) ? 0 : _currentDot + 1;
				string temp = string.Empty;
				for (int i = 0; i < _currentDot; i++) {
					temp += ".";
				}
				_loader.text = loaderText + temp;
			}
		}
	}
}
