/// <summary>
/// The seven values a game mode takes, from None through Tutorial.
/// </summary>
public enum GameMode
{
    None,
    Normal,
    PointRace,
    ArenaCompetition,
    Marathon,
    Knockout,
    Tutorial,
}
