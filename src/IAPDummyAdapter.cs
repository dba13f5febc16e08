/*
 * Implements the store interface without a store: always reports disconnected, and restore and
 * connect only write a log line.
 */
using UnityEngine;

public class IAPDummyAdapter : MonoBehaviour, IStoresMethod
{
	public bool p_IsConnected
	{
		get
		{
			return false;
		}
	}

	public void RestorePurchases()
	{
		Debug.Log("IAPDummyAdapter Dummy Restore purchase");
	}

	public void ConnectToStore()
	{
		Debug.Log("IAPDummyAdapter Dummy Connect");
	}
}
