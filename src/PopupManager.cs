using System.Collections.Generic;
using UnityEngine;

// Shows the popups (prefabs named in the inspector) one at a time. The others wait in priority
// order, lowest first, or stay hidden for a while; all of them live under this persistent object,
// so they survive a level load.
public class PopupManager : MonoBehaviour {
	
	public List<NamePrefabPair> popups = new List<NamePrefabPair>();
	
	private GameObject _current;
	private List<KeyValuePair<int, GameObject>> _waiting = new List<KeyValuePair<int, GameObject>>();
	private List<GameObject> _hidden = new List<GameObject>();
	
	// The popup comes back inactive, so the caller can set it up before it shows and starts.
	public GameObject CreatePopup(string name)
	{
		NamePrefabPair pair = popups.Find(p => p.name == name);
		if(pair == null){
			Debug.LogError("No popup prefab named " + name);
			return null;
		}
		GameObject popup = Instantiate(pair.prefab) as GameObject;
		popup.SetActive(false);
		popup.transform.parent = transform;
		return popup;
	}
	
	// Shows the popup now, or after the visible one closes.
	public void ShowPopup(GameObject popup, int priority = 0)
	{
		if(_current == null){
			show(popup);
		}else{
			AddPopup(popup, priority);
		}
	}
	
	public void AddPopup(GameObject popup, int priority = 0)
	{
		int index = _waiting.FindLastIndex(p => p.Key <= priority) + 1;
		_waiting.Insert(index, new KeyValuePair<int, GameObject>(priority, popup));
	}
	
	public void StartPopups()
	{
		showNext();
	}
	
	public void HideLastPopup()
	{
		if(_current != null){
			ClosePopup(_current);
		}
	}
	
	// The visible popup comes back when the next one closes and none is waiting.
	public void TemporaryHideLastPopup()
	{
		if(_current != null){
			_current.SetActive(false);
			_hidden.Add(_current);
			_current = null;
		}
	}
	
	public void ClosePopup(GameObject popup)
	{
		PopupDelegate popupDelegate = popup.GetComponent<PopupDelegate>();
		if(popupDelegate != null && popupDelegate.onPopupFinishEnd != null){
			popupDelegate.onPopupFinishEnd();
		}
		bool wasVisible = popup == _current;
		remove(popup);
		if(wasVisible){
			_current = null;
			showNext();
		}
	}
	
	// Clears the visible and the hidden popups; the waiting ones stay for StartPopups.
	public void Reset()
	{
		remove(_current);
		_current = null;
		foreach(GameObject popup in _hidden.ToArray()){
			remove(popup);
		}
	}
	
	public void RemoveAll()
	{
		Reset();
		foreach(KeyValuePair<int, GameObject> pair in _waiting.ToArray()){
			remove(pair.Value);
		}
	}
	
	private void remove(GameObject popup)
	{
		_waiting.RemoveAll(p => p.Value == popup);
		_hidden.Remove(popup);
		if(popup != null){
			Destroy(popup);
		}
	}
	
	private void show(GameObject popup)
	{
		_current = popup;
		popup.SetActive(true);
	}
	
	// The next waiting popup, else the last one hidden for a while.
	private void showNext()
	{
		while(_current == null && (_waiting.Count > 0 || _hidden.Count > 0)){
			GameObject next;
			if(_waiting.Count > 0){
				next = _waiting[0].Value;
				_waiting.RemoveAt(0);
			}else{
				next = _hidden[_hidden.Count - 1];
				_hidden.RemoveAt(_hidden.Count - 1);
			}
			if(next != null){
				show(next);
			}
		}
	}
}
