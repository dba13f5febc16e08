/// <summary>
/// Achievement identifiers; it declares no values, so no achievement can be named yet.
/// </summary>
public enum RCAchievement
{
}
