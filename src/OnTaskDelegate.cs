// How a task reports that it ended.
public delegate void OnTaskDelegate(ITask task);
