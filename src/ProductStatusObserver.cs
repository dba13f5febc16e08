/*
 * Keeps a list of observer and product-id pairs and forwards each product event only to the
 * observers whose registered id equals the id in the ProductInfo passed in. One observer can
 * listen to several products by registering once per id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductStatusObserver {
	
	private List<ObserverInfo> observers = new List<ObserverInfo>();

	private class ObserverInfo
	{
		public ObserverInfo(IProductEvents observer, int id)
		{
			Observer = observer;
			Id = id;
		}
		public IProductEvents Observer { get; set; }
		public int Id { get; set; }
	}

	public void AddObserver(IProductEvents observer, int id)
	{
		observers.Add(new ObserverInfo(observer, id));
	}

	public void RemoveObserver(IProductEvents observer, int id)
	{
		// Matches both the observer and the id and takes the first hit, so a pair registered twice
		// receives every event twice and needs two removals.
		ObserverInfo info = observers.Find(obj => observer == obj.Observer && id == obj.Id);
		if (info == null)
		{
			Debug.LogError("Observer doesnt exist on the list");
		}
		observers.Remove(info);
	}

	public void NotifyProductUpdated(ProductInfo prodInfo, E_UpdateReason reason)
	{
		foreach (var obs in observers)
		{
			if (obs.Id == prodInfo.id)
			{
				obs.Observer.OnProductUpdated(prodInfo, reason);
			}
		}
	}

	public void NotifyPurchaseFailed(ProductInfo prodInfo, E_FailReason reason)
	{
		foreach (var obs in observers)
		{
			if (obs.Id == prodInfo.id)
			{
				obs.Observer.OnPurchaseFailed(prodInfo, reason);
			}
		}
	}

	public void NotifyLeveledMaxLevelAchieved(ProductInfo prodInfo)
	{
		foreach (var obs in observers)
		{
			if (obs.Id == prodInfo.id)
			{
				obs.Observer.OnLeveledMaxLevelAchieved();
			}
		}
	}
}
