using UnityEngine;

/// <summary>
/// Lazy scene singleton of T. Instance is the first T that woke or is found in the scene; when
/// none exists and IsCreateInstance is set, a new GameObject named after T is made to hold one.
/// Each T has its own instance and flag.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static bool IsCreateInstance = false;

	private static T instance;

	static SingletonBehaviour()
	{
		// Runs T's static constructor, where IsCreateInstance is set, before Instance is first read.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
	}

	public static T Instance {
		get {
			if (instance == null) {
				instance = Object.FindObjectOfType(typeof(T)) as T;
			}
			if (instance == null && IsCreateInstance) {
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance == null) {
			instance = this as T;
		}
	}
}
