// Missing from the project, written from its callers: a step that a TaskManager queue runs.
public interface ITask {
	
	event OnTaskDelegate complete;
	event OnTaskDelegate fail;
	
	void Execute();
}
