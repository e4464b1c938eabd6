// Missing from the project, written from its callers: how a task reports that it ended.
public delegate void OnTaskDelegate(ITask task);
