public class StoreTransactionInfo {
	public string productIdentifier;
	public string transactionIdentifier;
	public string base64EncodedTransactionReceipt;
}

public class StoreProductInfo {
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
	public string currencySymbol;
	public string currencyCode;
}

// Info needed to pass to the system when a product is updated or purchased
public class ProductInfo : ProductModel.ItemBase {
	public E_ProductType type;
	public int cost; // Cost to buy or next level
	// Leveled type info
	public int level; // Current level
	public float modifier; // Value of the modifier of the component (speed, jumps etc..)
	public int numberOfLevels; // Total number of levels
	// Nonconsumable type info
	public int amount; // Number of ammo, or k
}
