/// <summary>
/// Kinds of scene object: bomb, plunger, pickable, three buffs, two gold sizes and missile.
/// </summary>
public enum ObjectType
{
    Bomb,
    Plunger,
    Pickable,
    PowerBuff,
    SkillBuff,
    SpeedBuff,
    GoldBig,
    GoldSmall,
    Missile,
}
