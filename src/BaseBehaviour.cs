/*
 * Base class for components that need the application manager. Awake finds the object tagged
 * GameController, throws if none exists, caches its ApplicationManager and then calls the subclass
 * hook Init. OnDestroy calls Clean before dropping both references.
 */
using UnityEngine;

public class BaseBehaviour : MonoBehaviour
{
    protected ApplicationManager _mainController;
    protected GameObject _mainObject;

    /// <summary>
    /// Unity message
    /// </summary>
    private void Awake()
    {
        _mainObject = GameObject.FindWithTag("GameController");
        useGUILayout = false;
        if (_mainObject == null)
        {
            throw new UnityException("Main Game object not exist");
        }
        _mainController = _mainObject.GetComponent<ApplicationManager>();
        Init();
    }

    /// <summary>
    /// Unity message
    /// </summary>
    private void OnDestroy()
    {
        Clean();
        _mainObject = null;
        _mainController = null;
    }

    protected virtual void Init()
    {

    }

    protected virtual void Clean()
    {

    }
}
