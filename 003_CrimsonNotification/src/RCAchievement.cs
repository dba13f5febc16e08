public enum RCAchievement
{
}
