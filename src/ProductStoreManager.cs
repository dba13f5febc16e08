/*
 * Maps product names to store ids and relays purchase, restore and connection traffic between
 * ProductManager and a store adapter component. Outgoing purchases are raised through
 * OnPurchaseEvent with the store id. The adapter's On... callbacks re-raise events and, on a
 * successful purchase, credit coins or products back into ProductManager. Connection attempts are
 * throttled to one per ten seconds.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
[RequireComponent(typeof(ProductManager))]
public class StoreItem {
	public string name;
	public string storeId;
	public int amount;
}

public class ProductStoreManager : MonoBehaviour {
	
	public StoreItem[] m_storeItems;
	public StoreItem[] m_storeCoins;
	
	public event Action<string> OnPurchaseEvent;
	public event Action OnRestoreTransactionsFinishedEvent;
	public event Action<string> OnRestoreTransactionsFailedEvent;
	public event Action<string> OnPurchaseCancelledEvent;
	public event Action<StoreTransactionInfo> OnPurchaseSuccessfulEvent;
	public event Action OnConnectedToStoreEvent;
	private IStoresMethod m_storeMethods;

	private float m_lastConnectionTime;

	#region UnityMethods

	void Awake()
	{
		// Reads ProductManager.instance, so that singleton must already be assigned when this
		// Awake runs.
		ProductModel.Item[] consumables = ProductManager.instance.m_consumable.Concat(ProductManager.instance.m_nonConsumable).ToArray();
		
		foreach (var item in m_storeItems) {
			if( !consumables.Any(v=>v.name.Equals(item.name)) ){
				Debug.LogError("The product name " + item.name + " does not exists in consumable or nonconsumable list in ProductManager.cs ");
			}
		}


		gameObject.AddComponent<IAPDummyAdapter>();
	}

	void Start()
	{
		// Looks up a component implementing IStoresMethod on this object; ConnectToStore,
		// PurchaseProduct and RestorePurchases all go through it.
		m_storeMethods = GetComponent(typeof(IStoresMethod)) as IStoresMethod;

		ConnectToStore();
	}

	#endregion

	public void PurchaseProduct(string _name)
	{
		if (!m_storeMethods.p_IsConnected)
		{
			// While disconnected the request is dropped, and a reconnect starts only if the last
			// attempt is more than 10 seconds old: with the last attempt at 5 s, a call at 12 s
			// does nothing and a call at 16 s reconnects.
			if(m_lastConnectionTime + 10 < Time.time){
				ConnectToStore();
			}
			return;
		}

		StoreItem storeCoins = m_storeCoins.FirstOrDefault (v => v.name.Equals (_name)); 
		StoreItem storeItem = m_storeItems.FirstOrDefault (v => v.name.Equals (_name)); 
		// Coin packs are checked first, so a name that appears in both lists sends the coin pack's
		// store id.
		if (storeCoins != null && OnPurchaseEvent != null) {
			OnPurchaseEvent (storeCoins.storeId);
		} else if (storeItem != null && OnPurchaseEvent != null) {
			OnPurchaseEvent (storeItem.storeId);
		}else{
			Debug.LogError("no listener registered for 'purchase' or no item named " + _name+ " in ProductStoreManager");
		}

	}

	public void ConnectToStore()
	{
		m_lastConnectionTime = Time.time;
        m_storeMethods.ConnectToStore();
	}

	public void RestorePurchases()
	{
		if (!m_storeMethods.p_IsConnected)
		{
			if(m_lastConnectionTime + 10 < Time.time){
				ConnectToStore();
			}
			
		}else{
			m_storeMethods.RestorePurchases();
		}
	}

	public void OnRestoreTransactionsFailed(string error)
	{
        if (OnRestoreTransactionsFailedEvent != null)
		{
			OnRestoreTransactionsFailedEvent(error);
		}
	}

	public void OnRestoreTransactionsFinished()
	{
		if (OnRestoreTransactionsFinishedEvent != null)
		{
			OnRestoreTransactionsFinishedEvent();
		}
    }

	public void OnPurchaseCancelled(string message)
	{
		if (OnPurchaseCancelledEvent != null)
		{
			OnPurchaseCancelledEvent(message);
		}
	}

	public void OnConnectedToStore()
	{
		if (OnConnectedToStoreEvent != null)
		{
			OnConnectedToStoreEvent();
		}
	}

	public void OnPurchaseSuccessful(StoreTransactionInfo transactionInfo)
	{
		bool success = false;
		// A store id found in both lists credits the coins and the product; the success event is
		// raised even when neither list matches.
		StoreItem item = m_storeCoins.FirstOrDefault(v=> v.storeId.Equals(transactionInfo.productIdentifier));
		if (item != null) {
			ProductManager.instance.Coins += item.amount;
			success = true;
		}

		StoreItem item2 = m_storeItems.FirstOrDefault(v=> v.storeId.Equals(transactionInfo.productIdentifier));
		if (item2 != null) {
			ProductManager.instance.PurchasedFromStore(item2.name,item2.amount);
			success = true;
		}

		if (OnPurchaseSuccessfulEvent != null)
		{
			OnPurchaseSuccessfulEvent(transactionInfo);
		}
	}
}
