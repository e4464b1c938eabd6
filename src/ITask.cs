// A step that a TaskManager queue runs.
public interface ITask {
	
	event OnTaskDelegate complete;
	event OnTaskDelegate fail;
	
	void Execute();
}
