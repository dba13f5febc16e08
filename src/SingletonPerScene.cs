/*
 * Gives each subclass T its own static Instance, set in Awake from this object's T component; a
 * second Awake while one is set only logs an error.
 */
using UnityEngine;

public abstract class SingletonPerScene<T> : MonoBehaviour where T : MonoBehaviour
{
	#region public members

	public static T Instance
	{
		get { return _instance; }
	}

	#endregion
	
	#region unity methods
	
	public void Awake()
	{
		if (_instance != null)
		{
			Debug.LogError("Trying to create second instance of " + gameObject.name);
			return;
		}
		if (!(this is T))
		{
			Debug.LogError("Error type");
		}
		
		_instance = gameObject.GetComponent<T>();
	}
	
	#endregion
	
	#region private member
	
	private static T _instance;
	
	#endregion
}
