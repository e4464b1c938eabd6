/*
 * Instance finds the scene's T object on first use and caches it in a static field per T. It
 * throws if none is found.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static T Instance
    {
		get
        {
			if(instance == null)
            {
				instance = (T)FindObjectOfType(typeof(T));
				if(instance == null) {
					throw new UnityException("An instance of: " + typeof(T) + " not exist");
				}
			}
			return instance;
		}
    }
}
