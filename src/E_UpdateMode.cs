/// <summary>
/// The moment an update runs: once on Awake, or on each OnEnable.
/// </summary>
public enum E_UpdateMode
{
    Awake,
    OnEnable
}
