using UnityEngine;
 
public class SingletonMonoBehaviour<T> : MonoBehaviour 
	where T : MonoBehaviour
{
	private static T instance;
	public static T Instance {
		get {
			if(instance == null) {
				// Finds an existing scene object on first access and never creates one; returns
				// null if none exists.
				instance = (T)FindObjectOfType(typeof(T));
			}	
			return instance;
		}
	}

	// Makes the instance from the prefab when none exists and keeps it across scene loads.
	public static T MakeInstance(T prefab)
	{
		if(Instance == null) {
			instance = Instantiate(prefab);
			DontDestroyOnLoad(instance.gameObject);
		}
		return instance;
	}

	protected virtual void OnDestroy()
	{
		// Clears the cache only when this object is the cached one, so a destroyed duplicate
		// leaves the live instance in place.
		if(instance == this)
			instance = (T)((System.Object)null);
	}
}
