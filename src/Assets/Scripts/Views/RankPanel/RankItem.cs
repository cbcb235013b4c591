/*
 * Holds references to the UI parts of one ranking row, which RankingView and RealTimeRankingView
 * fill in after instantiating it. The health-point renderer list starts empty and is emptied when
 * the row is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankItem : ItemRenderer
{
    public int ally;
    public Image bg;
    public Image icon;
    public Text nickNameTxt;
    public Text scoreTxt;
    public Image rankIcon;
    public Image majorImg;
    public List<HelthPointItemRenderer> HelthPointItemRenderers { get; set; } = new List<HelthPointItemRenderer>();
    public HelthPointItemRenderer hpItem;

    public Transform hpItemParent;
    
    public Text lvTxt;

    public Image majorBorderImg;
    
    public Image badgeImg;

    public Image redLineImg;

    private void OnDestroy()
    {
        HelthPointItemRenderers.Clear();
    }
}
