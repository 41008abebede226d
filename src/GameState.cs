/* GAMESTATE */
public enum GameState
{
    /// <summary>
    /// Title is the first member, so default(GameState) equals Title.
    /// </summary>
    Title,
    InGame,
    Pause,
    GameOver,
    PreContinue,
    LevelCompleted
}
