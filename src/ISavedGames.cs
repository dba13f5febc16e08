/// <summary>
/// Cloud save contract; loading takes a resolver that turns two conflicting snapshot strings into
/// the one string it returns.
/// </summary>
public delegate string ConflictResolver(string snapBaseData, string snapSecondData);

public interface ISavedGames
{
    bool p_IsAuthenticated { get; }
    string p_loadedGamestate { get; set; }
    void StartLoadingSavedGames(ConflictResolver conflictResolveDelegate);
    void SaveGame(string data);
}
