using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ProductManager : MonoBehaviour {
	
	public static ProductManager instance;
	
	//This is the item arrays to configure within the editor
	public ProductModel.Item[] m_consumable;
	public ProductModel.Item[] m_nonConsumable;
	public ProductModel.ItemLeveled[] m_leveled;

	[HideInInspector]
	public ProductStoreManager m_productStoreManager;
	private ProductModel.ItemBase[] m_allProductsBase;	// Array that stores the union of arrays m_consumable, m_nonConsumable, m_leveled
	private ProductStatusObserver m_observerAdapter;

	public event Action<int,int> CoinsUpdated {
		add {
			_coinsUpdated += value;
			_coinsUpdated(Coins,Coins);// al menos para arrancar la UI con la moneda del juego
		}
		remove {
			_coinsUpdated -= value;
		}
	}
	private event Action<int,int> _coinsUpdated;
	
	public int Coins {
		get {
			return PlayerPrefs.GetInt("__Coins", 0);
		}
		set {
			int oldCoins = PlayerPrefs.GetInt("__Coins", 0);
			PlayerPrefs.SetInt("__Coins", value);
			PlayerPrefs.Save();
			if (_coinsUpdated != null) {
				_coinsUpdated(value,oldCoins);
			}
		}
	}

	[ContextMenu("Delete Prefs")]
	void DeletePrefs () {
		PlayerPrefs.DeleteAll();
	}

	#region UnityMethods

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		m_productStoreManager = GetComponent<ProductStoreManager>();
		m_observerAdapter = new ProductStatusObserver();
		m_allProductsBase = new ProductModel.ItemBase[m_consumable.Length + m_nonConsumable.Length + m_leveled.Length];
		ProductModel.ItemBase[] consumable;
		ProductModel.ItemBase[] nonConsumable;
		ProductModel.ItemBase[] leveled;
        consumable = m_consumable.OfType<ProductModel.ItemBase>().ToArray();
		consumable.CopyTo(m_allProductsBase, 0);
		nonConsumable = m_nonConsumable.OfType<ProductModel.ItemBase>().ToArray();
		nonConsumable.CopyTo(m_allProductsBase, m_consumable.Length);
		leveled = m_leveled.OfType<ProductModel.ItemBase>().ToArray();
		leveled.CopyTo(m_allProductsBase, m_consumable.Length+m_nonConsumable.Length);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	#endregion

	public void RequestRestore()
	{
		m_productStoreManager.RestorePurchases();
	}

	// Main method to be called from other scripts to purchase something called by name
	public void RequestPurchase(string name, E_Currency currency=E_Currency.Money, int amountByCoins = 0)
	{
		//Llamar y procesar productos que no existen aun. Son los de la store, que si o si tienen que ser consumibles y que solo pueden tener moneda=money
		if (!m_allProductsBase.Any(v=> v.name.Equals(name)) && currency == E_Currency.Money) { // if its a store product
			m_productStoreManager.PurchaseProduct(name); // pasa por store
			return;
		}

		//Return y dar error si los productos no son de la store y se intenta comprar con dinero, ya que solo se puede comprar con moneda del juego
		if (GetProductType(name) == E_ProductType.Leveled && currency == E_Currency.Money)
		{
			Debug.LogError("Cannot buy Leveled type for real money");
			return;
		}

		//Chequeos de parametros necesarios antes de comprar, dependiendo del tipo de producto y la moneda
		ProductInfo p_info = GetProductInfo(name);
		
		if(currency == E_Currency.Coins && Coins < p_info.cost){ // Si se quiere comprar con moneda del juego y no se tiene suficiente la compra FALLA
			m_observerAdapter.NotifyPurchaseFailed(GetProductInfo(name),E_FailReason.NoMoney);
		    return;
		}

		switch (p_info.type)
		{
			case E_ProductType.Consumable :
				//No hay comprobacion aqui ya que los productos consumibles pueden comprarse muchas veces
				break;
			case E_ProductType.NonConsumable :
				ProductModel.Item nonconsumable = m_nonConsumable.First(item => item.name.Equals(name));
				if (nonconsumable.Amount > 0) { // si ya tengo 1 de los no consumible salta el error de que ya se compro
					m_observerAdapter.NotifyPurchaseFailed(GetProductInfo(name),E_FailReason.NonConsumableAlreadyPurchased);
					return;
				}
				break;
			case E_ProductType.Leveled :
				ProductModel.ItemLeveled leveled = m_leveled.First(item => item.name.Equals(name));
				if (leveled.numberOfLevels == 0) {
					Debug.LogError("Error, no costs for levels for item with id: " + leveled.id);
				}
				if (leveled.Level + 1 >= leveled.numberOfLevels) { // si estoy en el maxlevel salta el error de que ya esta en el maximo nivel
					m_observerAdapter.NotifyPurchaseFailed(GetProductInfo(name),E_FailReason.LeveledMax);
					return;
				}
				break;
		}

		//Comienza la compra pasandola por todos los chequeos anteriores
		if (currency == E_Currency.Coins) { // buy with coins
			ProductPurchased(p_info, currency, amountByCoins);
		} else if (currency == E_Currency.Money) {
			m_productStoreManager.PurchaseProduct(name); // pasar por store
		}
	}

	// para hacer que los productos de la STORE (los definidos por scriptableobjects) se pongan a disposicion del sistema para poder usarlos
	public void PurchasedFromStore(string name, int amount)
	{
		ProductInfo p_Info = GetProductInfo(name);
		ProductPurchased(p_Info, E_Currency.Money, amount);
	}

	public void RequestUpdate(string name)
	{
		ProductInfo p_info = GetProductInfo(name);
		m_observerAdapter.NotifyProductUpdated(p_info, E_UpdateReason.Update);
		if (p_info.type == E_ProductType.Leveled)
		{
			if (p_info.numberOfLevels <= p_info.level + 1) { // si cuando actualizo alcanzo el maximo de nivel del producto se avisa
				m_observerAdapter.NotifyLeveledMaxLevelAchieved(p_info);
			}
		}
	}

	public ProductInfo GetProductInfo(string name)
	{
		return GetProductInfo(GetIdFromName(name));
	}

	public void AddObserver(IProductEvents observer, int id)
	{
		m_observerAdapter.AddObserver(observer, id);
	}
	
	public void RemoveObserver(IProductEvents observer, int id)
	{
		m_observerAdapter.RemoveObserver(observer, id);
	}

	public int[] GetLeveledCosts(string name)
	{
		if (GetProductType(name) != E_ProductType.Leveled)
		{
			Debug.LogError("Only leveled type allowed");
		}
		return m_leveled.First(item => item.name.Equals(name)).costs;
	}

	public void AddObserver(IProductEvents observer, string name)
	{
		AddObserver(observer, GetIdFromName(name));
	}

	public void RemoveObserver(IProductEvents observer, string name)
	{
		RemoveObserver(observer, GetIdFromName(name));
	}

	public int GetLeveledLevelsAvailable(string name)
	{
		return GetLeveledCosts(name).Length;
	}

	public E_ProductType GetProductType(string name)
	{
		if (Array.Exists(m_consumable, delegate(ProductModel.Item item) { return item.name.Equals(name); }))
		{
			return E_ProductType.Consumable;
		}
		if (Array.Exists(m_nonConsumable, delegate(ProductModel.Item item) { return item.name.Equals(name); }))
		{
			return E_ProductType.NonConsumable;
		}
		if (Array.Exists(m_leveled, delegate(ProductModel.ItemLeveled item) { return item.name.Equals(name); }))
		{
			return E_ProductType.Leveled;
		}
		Debug.LogError("Bad name " + name);
		return E_ProductType.NonConsumable;
	}

	private E_ProductType GetProductType(int id)
	{
		if (id < 0 && id >= m_consumable.Length+m_nonConsumable.Length+m_leveled.Length)
		{
			Debug.LogError("Bad id " + id);
		}
		if (id < m_consumable.Length)
		{
			return E_ProductType.Consumable;
		}
		if (id < m_consumable.Length + m_nonConsumable.Length && m_nonConsumable.Length > 0)
		{
			return E_ProductType.NonConsumable;
		}
		if (id < m_consumable.Length + m_nonConsumable.Length + m_leveled.Length && m_leveled.Length > 0)
		{
			return E_ProductType.Leveled;
		}
		Debug.LogError("Bad id " + id);
		return E_ProductType.Leveled;
	}

	private int GetIdFromName(string name)
	{
		if (!m_allProductsBase.Any(cl => name.Equals(cl.name)))
		{
			Debug.LogError("There is no product with name " + name);
            return 0;
		}
		return m_allProductsBase.First(cl => name.Equals(cl.name)).id;
	}
	
	private ProductInfo GetProductInfo(int id)
	{
		ProductInfo p_info;
		ProductModel.ItemBase p_itemBase = null;
		p_info = new ProductInfo();
		p_info.type = GetProductType(id);
		switch (p_info.type)
		{
			case E_ProductType.Consumable:
				p_itemBase = m_consumable.First(item => item.id == id);
				p_info.amount = ((ProductModel.Item)p_itemBase).Amount;
				p_info.cost = ((ProductModel.Item)p_itemBase).cost;
				break;
			case E_ProductType.NonConsumable:
				p_itemBase = m_nonConsumable.First(item => item.id == id);
				p_info.cost = ((ProductModel.Item)p_itemBase).cost;
				p_info.amount = ((ProductModel.Item)p_itemBase).Amount;
				break;
			case E_ProductType.Leveled:
				p_itemBase = m_leveled.First(item => item.id == id);
				ProductModel.ItemLeveled itemLeveled = (ProductModel.ItemLeveled) p_itemBase;
				
				p_info.level = itemLeveled.Level;
				if (itemLeveled.numberOfLevels == 0) {
					Debug.LogError("Error, no costs for levels for item with id: " + p_itemBase.id);
				}
				
				if (itemLeveled.numberOfLevels <= itemLeveled.Level + 1)
				{
					p_info.cost = -10; // si estas en el maximo nivel del leveld no puedes comprar mas, para que no salta error. antes en el system se hacia a mano.
				}
				else
				{
					p_info.cost = itemLeveled.costs[itemLeveled.Level + 1];
				}
				p_info.modifier = itemLeveled.modifiers[itemLeveled.Level];
				p_info.numberOfLevels = itemLeveled.numberOfLevels;
				break;
		}
		p_info.id = p_itemBase.id;
		p_info.name = p_itemBase.name;
		p_info.description = p_itemBase.description;
		return p_info;
	}

	private void ProductPurchased(ProductInfo p, E_Currency currency, int amount)
	{
		Debug.Log("Product purchased: " + p.name + " amount:" + amount + " currency " + currency.ToString() + " type " + p.type.ToString());
		if (currency == E_Currency.Coins)
		{
			Coins = Coins - p.cost;
		}
		if (p.type == E_ProductType.Leveled)
		{
			ProductModel.ItemLeveled itemLeveled = m_leveled.First(item => item.id.Equals(p.id));
			itemLeveled.Level = itemLeveled.Level + amount;
		}
		else
		{
			ProductModel.Item item = m_consumable.Concat(m_nonConsumable).First(item2 => item2.id.Equals(p.id));
			item.Amount = item.Amount + amount;
		}

		p = GetProductInfo(p.id);
		if (currency == E_Currency.Coins)
		{
			m_observerAdapter.NotifyProductUpdated(p, E_UpdateReason.BoughtCoins);
		}
		else
		{
			m_observerAdapter.NotifyProductUpdated(p, E_UpdateReason.BoughtMoney);
		}// todos los scripts escuchan en onproductpurchased mediante el mediator adapter

		if (p.type == E_ProductType.Leveled)
		{
			ProductModel.ItemLeveled itemLeveled = m_leveled.First(item => item.id.Equals(p.id));
			if (itemLeveled.numberOfLevels <= itemLeveled.Level + 1)
			{
				m_observerAdapter.NotifyLeveledMaxLevelAchieved(GetProductInfo(p.id));
			}
		}
	}
}
