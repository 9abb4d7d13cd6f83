/*
 * For reference types, builds one shared T with new T() on first Instance access and reuses it.
 */
using UnityEngine;

public class SingletonClass<T> where T : new()
{
	private static T instance;

	public static T Instance {
		get {
			if(instance == null) {
				instance = (default(T) == null) ? new T() : default(T);
				
				if(instance == null) {
					Debug.LogError(typeof(T) + "is nothing");
				}
			}
			return instance;
		}
	}
}
