// An event that EventManager routes by name.
public interface IEvent {
	
	string GetName();
}
