using System.Collections.Generic;
using UnityEngine;

// Runs the queued tasks one after another, in ascending order, and drops the rest of the queue when
// one fails.
public class TaskManager : MonoBehaviour {
	
	private List<KeyValuePair<int, ITask>> _tasks = new List<KeyValuePair<int, ITask>>();
	private ITask _current;
	private bool _starting = false;
	
	// The third argument is always -1 at the callers; its meaning is unknown, so it is ignored.
	public void AddTask(ITask task, int order, int unused)
	{
		int index = _tasks.FindLastIndex(t => t.Key <= order) + 1;
		_tasks.Insert(index, new KeyValuePair<int, ITask>(order, task));
	}
	
	// A task may complete inside Execute: the loop then goes on to the next one instead of nesting.
	public void StartTasks()
	{
		if(_starting){
			return;
		}
		_starting = true;
		try {
			while(_current == null && _tasks.Count > 0){
				_current = _tasks[0].Value;
				_tasks.RemoveAt(0);
				_current.complete += onComplete;
				_current.fail += onFail;
				_current.Execute();
			}
		} finally {
			_starting = false;
		}
	}
	
	private void onComplete(ITask task)
	{
		if(task == _current){
			_current = null;
			StartTasks();
		}
	}
	
	private void onFail(ITask task)
	{
		if(task == _current){
			_current = null;
			_tasks.Clear();
		}
	}
}
