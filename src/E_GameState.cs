/// <summary>
/// Twelve game states, from before gameplay through game over to the popup screens.
/// </summary>
public enum E_GameState
{
    BeforeGameplay,
    Gameplay,
    Pause,
    IntersistialTime,
    HasLost,
    BeforeGameOver,
    GameOver,
    Resurrect,
    Eula,
    About,
    RateMe,
    LikeMe
}
