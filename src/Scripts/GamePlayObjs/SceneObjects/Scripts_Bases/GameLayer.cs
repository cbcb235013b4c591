/*
 * Turns a LayerType into the index of the Unity layer named after the enum member, or -1 when no
 * such layer exists.
 */
using UnityEngine;

public static class GameLayer
{
    public static int GetLayer(LayerType type)
    {
        return LayerMask.NameToLayer(type.ToString());
    }
}
