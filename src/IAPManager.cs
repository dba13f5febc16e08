/*
 * Starts the "Remove Ads" purchase when GameManager raises OnRemoveAds, and removes the remove-ads
 * button once the product is owned. On enable it registers as a product observer and as a
 * store-event listener, then asks ProductManager for the product's current state. When the store
 * connects, it asks for a restore. An owned product sets m_removeAdsTriggered. The buttons are
 * found again by tag on Awake and after each level load, and the flag lets the newly loaded
 * remove-ads button be removed again.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class IAPManager : MonoBehaviour, IProductEvents
{
	private GameObject m_removeAdsButton;
	private GameObject m_racerAdsButton;
	private bool m_buyButtonClicked;
	private bool m_removeAdsTriggered;

	private void Awake()
	{
		m_removeAdsButton = GameObject.FindWithTag("RemoveAdsButton");
		m_racerAdsButton = GameObject.FindWithTag("RacerAdButton");
	}

	private void OnLevelWasLoaded(int level)
	{
		m_removeAdsButton = GameObject.FindWithTag("RemoveAdsButton"); 
		m_racerAdsButton = GameObject.FindWithTag("RacerAdButton"); 
		// The flag survives scene loads, so every newly loaded scene has its remove-ads button
		// replaced once it is found.
		if (m_removeAdsTriggered && m_removeAdsButton != null)
		{
			RemoveAdsButton();
		}
	}

	private void OnEnable()
	{
		ProductManager.instance.AddObserver(this,"Remove Ads");
		GameManager.OnRemoveAds += OnRemoveAds;
		ProductManager.instance.m_productStoreManager.OnConnectedToStoreEvent += OnConnectedToStore;
		ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFinishedEvent += OnRestoreTransactionsFinished;
		ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFailedEvent += OnRestoreTransactionsFailed;
		ProductManager.instance.m_productStoreManager.OnPurchaseCancelledEvent += OnPurchaseCancelled;
		ProductManager.instance.RequestUpdate("Remove Ads");
	}

	private void OnDisable()
	{
		GameManager.OnRemoveAds -= OnRemoveAds;
		ProductManager.instance.m_productStoreManager.OnConnectedToStoreEvent -= OnConnectedToStore;
		ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFinishedEvent -= OnRestoreTransactionsFinished;
		ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFailedEvent -= OnRestoreTransactionsFailed;
		ProductManager.instance.m_productStoreManager.OnPurchaseCancelledEvent -= OnPurchaseCancelled;
	}

	private void OnConnectedToStore()
	{
		ProductManager.instance.RequestRestore();
	}
	
	private void OnRemoveAds()
	{
		RemoveAds();
	}
	
	private void RemoveAds()
	{
		ProductManager.instance.RequestPurchase("Remove Ads", E_Currency.Money, 0);
	}

	private void OnPurchaseCancelled(string reason)
	{
		m_buyButtonClicked = false;
	}

	private void OnRestoreTransactionsFailed(string reason)
	{
		Debug.Log("Restore transaction failed: " + reason);
		m_buyButtonClicked = false;
	}

	private void OnRestoreTransactionsFinished()
	{
	}

	public void OnProductUpdated(ProductInfo prodInfo, E_UpdateReason reason)
	{
		Debug.Log("OnProdUpdated: " + prodInfo.name + " : " + prodInfo.name.Equals("Remove Ads") + " : " + prodInfo.amount);
		// The name match is case-sensitive. Any amount above zero counts as owned. Sales cancelled
		// or failed only reset m_buyButtonClicked and never clear this flag.
		if (prodInfo.name.Equals("Remove Ads") && prodInfo.amount > 0)
		{
			m_removeAdsTriggered = true;
			if (m_removeAdsButton != null)
			{
				RemoveAdsButton();
			}
		}
	}

	public void OnPurchaseFailed(ProductInfo prodInfo, E_FailReason reason)
	{
		m_buyButtonClicked = false;
		Debug.Log("Purchase failed " + reason);
	}

	public void OnLeveledMaxLevelAchieved()
	{}

	private void RemoveAdsButton()
	{
		// fait remonter le bouton adracer pour remplacer le removeads
		m_racerAdsButton.GetComponent<GUIAdjuster>().m_Yviewport = m_removeAdsButton.GetComponent<GUIAdjuster>().m_Yviewport;
		Destroy(m_removeAdsButton);
		// Clearing the reference makes the null checks in OnLevelWasLoaded and OnProductUpdated
		// skip a second removal in the same scene.
		m_removeAdsButton = null;
	}
}
