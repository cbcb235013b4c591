/// <summary>
/// Unity layer names, one per member. GameLayer looks up each layer's index by this name.
/// </summary>
public enum LayerType
{
    Ground,
    SceneObject,
    MajorPlayer,
    SceneObjectDeathTrigger,
    Obstacle,
    DeathTrigger,
    KOTrigger,
    CameraMask,
    Equipment,
    Unit,
}
