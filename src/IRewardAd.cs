/// <summary>
/// A rewarded ad: a readiness flag, one call that initializes and requests, and one that shows.
/// </summary>
public interface IRewardAd
{
    bool IsReady { get; }
    void InitializeAndRequest();
    void ShowRewardAd();
}
