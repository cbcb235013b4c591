/*
 * Equipment whose Equip and Unequip only run the Equipment base behaviour.
 */
using UnityEngine;

public class Crown : Equipment
{
    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);
    }

    public override void Unequip(PlayerObject wearer)
    {
        base.Unequip(wearer);
    }
}
