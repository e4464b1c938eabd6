/*
 * Makes one application root object that outlives scene loads. On first Awake it sets a static
 * flag, runs the subclass hook Init and calls DontDestroyOnLoad. Subclasses fill _controllers,
 * which GetController reads by integer key and returns null for unknown keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApplicationManager : MonoBehaviour
{
    private static bool _existance = false;
	protected Dictionary<int, MonoBehaviour> _controllers = new Dictionary<int, MonoBehaviour>();

    /// <summary>
    /// Unity message
    /// </summary>
    public void Awake()
    {
        // A second manager's Awake throws here instead of replacing the first.
        if (_existance)
        {
            throw new UnityException("Application manager already exist");
        }
        _existance = true;
        // BaseBehaviour finds this object with FindWithTag("GameController").
        tag = "GameController";
        Init();
		DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Unity message.
    /// </summary>
    public void OnApplicationQuit()
    {
        Debug.Log("Application quit.");
    }

	protected virtual void Init()
	{

	}

	protected virtual void Dispose()
	{

	}
	
	public MonoBehaviour GetController(int alias)
	{
		MonoBehaviour behavior = null;
		if(_controllers.TryGetValue(alias, out behavior))
		{
			return behavior;
		}
		return null;
	}

	public virtual BaseModel GetModel(string name) { return null; }

	public void Clear()
	{
		_controllers.Clear();
	}
}
