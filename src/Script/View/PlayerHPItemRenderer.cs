/*
 * Item renderer holding health point renderers and a settable Ally value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHPItemRenderer : ItemRenderer
{
    public List<HelthPointItemRenderer> helthPointItemRenderers;

    public int Ally
    {
        get;set;
    }
}
