/*
 * Shows a loading spinner by instantiating loaderPrefab as a child at the local origin, running
 * its Squirell_Animation clip at speed 1.5 and setting its caption from loaderText. Hide destroys
 * the instance. Calling Show while a spinner exists, or Hide when none exists, does nothing.
 */
using UnityEngine;

public class SpinnerLoader : MonoBehaviour {
	
	public string loaderText = string.Empty;
	public GameObject loaderPrefab;
	public float rotateSpeed = 60.0f;
	
	private bool _isShow;
	private GameObject _currentLoader;
	private GameObject objectAnimation;
	
	private void Awake()
	{
		// Fails at Awake when the prefab is missing, so Show never tries to instantiate null.
		if (loaderPrefab == null)
		{
			throw new UnityException("Loader object not defined");
		}
	}
	
	private void Update()
	{
		if (_isShow) {
		}
	}
	
	private void OnDestroy()
	{
		loaderPrefab = null;
		if (_currentLoader != null)
		{
			Destroy(_currentLoader);
		}
	}
	
	public void Show()
	{
		if (_currentLoader == null)
		{
			_currentLoader = Instantiate(loaderPrefab) as GameObject;
			_currentLoader.transform.parent = gameObject.transform;
			_currentLoader.transform.localPosition = Vector3.zero;
			objectAnimation = _currentLoader.transform.FindChild("Squirell_Animation").gameObject;
			objectAnimation.animation["Squirell_Animation"].speed = 1.5F;
			_currentLoader.SetActive(true);
			_isShow = true;
			_currentLoader.transform.FindChild("loaderText").GetComponent<TextMesh>().text = loaderText;
		}
	}
	
	public void Hide()
	{
		if (_currentLoader != null)
		{
			_currentLoader.SetActive(false);
			_isShow = false;
			Destroy(_currentLoader);
			_currentLoader = null;
		}
	}	
}
