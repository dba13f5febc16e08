/// <summary>
/// The five sound effects, from a touch through to a level unlock.
/// </summary>
public enum E_Sound
{
    Touch,
    GameOver,
    ScoreCount,
    PersonalBest,
    LevelUnlocked
}
