using System;
using System.Collections.Generic;
using UnityEngine;

// Hands each dispatched event to the handlers added under its name.
public class EventManager : Singleton<EventManager>
{
	private Dictionary<string, List<Action<IEvent>>> _handlers = new Dictionary<string, List<Action<IEvent>>>();
	
	public void AddHandler(string eventName, Action<IEvent> handler)
	{
		List<Action<IEvent>> handlers;
		if(!_handlers.TryGetValue(eventName, out handlers)){
			handlers = new List<Action<IEvent>>();
			_handlers.Add(eventName, handlers);
		}
		handlers.Add(handler);
	}
	
	public void RemoveHandler(string eventName, Action<IEvent> handler)
	{
		List<Action<IEvent>> handlers;
		if(_handlers.TryGetValue(eventName, out handlers)){
			handlers.Remove(handler);
		}
	}
	
	// Handlers may add or remove handlers while the event runs, so a copy of the list is walked.
	public void DispatchEvent<T>(T evt) where T : IEvent
	{
		List<Action<IEvent>> handlers;
		if(_handlers.TryGetValue(evt.GetName(), out handlers)){
			foreach(Action<IEvent> handler in handlers.ToArray()){
				handler(evt);
			}
		}
	}
}
