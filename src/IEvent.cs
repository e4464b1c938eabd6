// Missing from the project, written from its callers: an event that EventManager routes by name.
public interface IEvent {
	
	string GetName();
}
