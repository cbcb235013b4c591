/// <summary>
/// A match's states, from Prepare through Start, Pause and Spectators to End.
/// </summary>
public enum GameState
{
    Prepare,
    Start,
    Pause,
    Spectators,
    End,
}
