/*
 * A track stop: Start stores its starting local scale so highlight tweens can return to it, and
 * Gradient fades each listed graphic to alpha a over 0.25 s.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettlementHallItem : ItemRenderer
{
    public RectTransform rect;
    public List<MaskableGraphic> graphics;
    Vector3 originScale;
    void Start()
    {
        originScale = transform.localScale;
    }    

    public Vector3 GetOriginScale()
    {
        return originScale;
    }

    public void Gradient(float a)
    {
        foreach (var item in graphics)
        {
            item.DOColor(new Color(1, 1, 1, a), 0.25f);
        }
    }
}
