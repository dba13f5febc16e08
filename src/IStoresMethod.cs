/// <summary>
/// Store connection contract: connection state, connecting, and restoring earlier purchases.
/// </summary>
public interface IStoresMethod
{
	bool p_IsConnected { get; }
	void RestorePurchases();
	void ConnectToStore();
}
