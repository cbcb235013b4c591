/*
 * Shows a player's knockout-bonus level as a badge icon and a number. SetData must run before
 * Start, because Start reads the bonus from the stored data. Start then subscribes to the bonus's
 * level-up event and writes the initial level text, hiding the icon at level 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeItemRenderer : ItemRenderer
{
    public Image icon;
    public KnockoutView knockoutView;
    public Text levelTxt;

    private PlayerData data;
    private KnockoutBonus bonus;
    public int Ally
    {
        get;
        set;
    }

    public void SetData(PlayerData data)
    {
        this.data = data;
    }

    private void Start()
    {
        bonus = data.GetPropertyAttach() as KnockoutBonus;
        bonus.OnKnockoutBonusLevelUp += OnKnockoutBonusLevelUp;
        if (bonus.Level == 0)
        {
            icon.gameObject.SetActive(false);
        }
        levelTxt.text = bonus.Level.ToString();
    }

    private void OnKnockoutBonusLevelUp(int[] seeds, int ally, KnockoutBonus knockoutBonus)
    {
        var level = bonus.Level;
        levelTxt.text = level.ToString();
        // Levels 1 to 4 use sprite level-1 and scale by level: 1 gives 0.7 with the number hidden,
        // 2 gives 0.9, and 3 or 4 give 1. Level 5 and up uses sprite index 4 and keeps the current
        // scale. SetNativeSize then resizes the icon to its new sprite.
        if (knockoutView.badgeImgs.Count > 0)
        {
            if (level >=5)
            {
                icon.sprite = knockoutView.badgeImgs[4]; // 勋章
            }
            else
            {
                icon.gameObject.SetActive(true);
                icon.sprite = knockoutView.badgeImgs[level - 1];// 勋章
                levelTxt.gameObject.SetActive(true);
                //数字的显示和缩放
                if (level == 1)
                {
                    icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    levelTxt.gameObject.SetActive(false);
                }
                else if (level == 2)
                {
                    icon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                }
                else
                {
                    icon.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            // 大小变化
            icon.SetNativeSize();
        }
    }
}
