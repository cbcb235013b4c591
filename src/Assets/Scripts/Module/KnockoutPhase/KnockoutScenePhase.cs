/// <summary>
/// The two phases of a Knockout scene: Normal and Crazy.
/// </summary>
public enum KnockoutScenePhase
{
    Normal,
    Crazy,
}
