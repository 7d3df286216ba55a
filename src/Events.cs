using System;
using System.Collections.Generic;

// The base of every event that goes through the bus.
public class GameEvent{
}

// The event bus: one shared instance. Raise calls each listener of the event's type at once, in
// the order they were added.
public class Events{
	public static Events instance = new Events();
	
	public delegate void EventDelegate<T>(T e) where T : GameEvent;
	
	private Dictionary<Type, EventDelegate<GameEvent>> delegates = new Dictionary<Type, EventDelegate<GameEvent>>();
	// The listener as it was added, for RemoveListener to find the wrapper that Raise calls.
	private Dictionary<Delegate, EventDelegate<GameEvent>> lookup = new Dictionary<Delegate, EventDelegate<GameEvent>>();
	
	public void AddListener<T>(EventDelegate<T> listener) where T : GameEvent{
		if(lookup.ContainsKey(listener)){
			return;
		}
		EventDelegate<GameEvent> call = e => listener((T)e);
		lookup[listener] = call;
		EventDelegate<GameEvent> current;
		delegates.TryGetValue(typeof(T), out current);
		delegates[typeof(T)] = current+call;
	}
	
	public void RemoveListener<T>(EventDelegate<T> listener) where T : GameEvent{
		EventDelegate<GameEvent> call;
		if(lookup.Remove(listener, out call)){
			delegates[typeof(T)] -= call;
		}
	}
	
	public void Raise(GameEvent e){
		EventDelegate<GameEvent> call;
		if(delegates.TryGetValue(e.GetType(), out call)&&(call!=null)){
			call(e);
		}
	}
}
