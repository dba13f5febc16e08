/*
 * Keeps the first Awake-ed component of type T in a static field and keeps its GameObject across
 * scene loads.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static private T _instance;

	protected Singleton()
	{
	}

    public static T Instance
	{
		get
		{
			// Null until the first Awake has run.
			return _instance;
		}
	}

	 public void Awake()
	{
		if(_instance != null)
		{
			Debug.LogError( "Trying to create second instance of " + gameObject.name );
			// Later copies only log an error and stay in the scene.
			return;
		}

		DontDestroyOnLoad(gameObject);
		
		if(!(this is T))
		{
			Debug.LogError( "Error type" );
		}
		
		_instance = gameObject.GetComponent<T>();
	}
}
