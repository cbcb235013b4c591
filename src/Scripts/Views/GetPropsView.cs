/*
 * Plays pop-ups for gold and buff pickups and keeps a row of buff icons, each with its own
 * countdown. ShowGetBuffImage flies the matching pickup image upward and sets that buff's timer.
 * Update counts every timer down each frame, shows the icon while its timer is positive, blinks it
 * during the last 3 seconds and hides it at zero. RestBuffImageItem clears all three timers and
 * blinks at once. A static instance lets other code reach the view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
public class GetPropsView : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened view.
    /// </summary>
    public static GetPropsView instance;

    [Header("Get Gold")]
    public Image getGoldSmallImg; //小金币
    public Image getGoldBigImg;//大金币

    [Header("Get Buff")]
    public Image getPowerBuffImg;
    public Image getVelocityBuffImg;
    public Image getSkillBuffImg;

    public Image getPowerBuffItem;         //力量道具
    public Image getVelocityBuffItem;      //速度道具
    public Image getSkillBuffItem;         //技能道具

    public Transform getBuffLayout;

    #region timer

    /// <summary>
    /// Seconds left for each buff icon; at 0 or below, Update hides that icon.
    /// </summary>
    private float powerBuffEffectiveTimer; //力量道具生效时长
    private float velocityBuffEffectiveTimer;  //速度道具生效时长
    private float skillBuffEffectiveTimer;  //技能道具生效时长

    #endregion

    #region Twinkleing

    /// <summary>
    /// Each flag records that the matching blink tween has started, so Update starts it once per
    /// countdown rather than every frame.
    /// </summary>
    private bool isPowerTwinkleing;
    private bool isVelocityTwinkleing;
    private bool isSkillTwinkleing;

    #endregion

    /// <summary>
    /// Handles to the looping blink tweens, kept so they can be killed when a timer rises back
    /// above 3 seconds or the row is reset.
    /// </summary>
    private TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> powerDoColorCore;
    private TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> velocityDoColorCore;
    private TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> skillDoColorCore;

    //三个道具图片飞起之前的位置
    private Vector2 powerBuffImgAnchorPos;
    private Vector2 velocityBuffImgAnchorPos;
    private Vector2 skillBuffImgAnchorPos;

    void Awake()
    {
        instance = this;
        // Captured once, before any tween moves the images, so each flight's completion can put
        // its image back where it began.
        powerBuffImgAnchorPos = getPowerBuffImg.rectTransform.anchoredPosition;
        velocityBuffImgAnchorPos = getVelocityBuffImg.rectTransform.anchoredPosition;
        skillBuffImgAnchorPos = getSkillBuffImg.rectTransform.anchoredPosition;
    }

    void OnDestroy()
    {
        instance = null;
    }

    #region ShowGetGoldImage

    //显示金币的动画
    public void ShowGetGoldImage(GoldBuff.GoldType goldType, bool IsCraze)
    {
        switch (goldType)
        {
            case GoldBuff.GoldType.Big:
                getGoldBigImg.gameObject.SetActive(true);
                // Each coin image rises to local y 450 over 1.2 seconds. On completion the image
                // hides and its anchored position is set to (0, 230), ready for the next pickup.
                getGoldBigImg.transform.DOLocalMoveY(450f, 1.2f).onComplete = () =>
                {
                    getGoldBigImg.gameObject.SetActive(false);
                    getGoldBigImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 230);
                };
                break;

            case GoldBuff.GoldType.Small:
                getGoldSmallImg.gameObject.SetActive(true);
                getGoldSmallImg.transform.DOLocalMoveY(450f, 1.2f).onComplete = () =>
                {
                    getGoldSmallImg.gameObject.SetActive(false);
                    getGoldSmallImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 230);
                };
                break;
        }
    }

    #endregion

    #region Show Buff Image

    private void ShowGetPowerBuffImage()
    {
        // Showing one of the power/velocity pop-ups hides the other so they don't overlap. Each
        // pop-up flies to anchored (2, 330) in 1.5 seconds, then hides and returns to the position
        // saved in Awake.
        getVelocityBuffImg.gameObject.SetActive(false);
        getPowerBuffImg.gameObject.SetActive(true);
        getPowerBuffImg.rectTransform.DOAnchorPos(new Vector2(2, 330), 1.5f).onComplete = () =>
        {
            getPowerBuffImg.gameObject.SetActive(false);
            getPowerBuffImg.GetComponent<RectTransform>().anchoredPosition = powerBuffImgAnchorPos;
        };
    }

    private void ShowVelocityBuffImage()
    {
        getPowerBuffImg.gameObject.SetActive(false);
        getVelocityBuffImg.gameObject.SetActive(true);
        getVelocityBuffImg.rectTransform.DOAnchorPos(new Vector2(2, 330), 1.5f).onComplete = () =>
        {
            getVelocityBuffImg.gameObject.SetActive(false);
            getVelocityBuffImg.GetComponent<RectTransform>().anchoredPosition = velocityBuffImgAnchorPos;
        };
    }

    private void ShowSkillBuffImage()
    {
        // The skill pop-up hides both other pop-ups, while those two leave it visible.
        getSkillBuffImg.gameObject.SetActive(true);
        getPowerBuffImg.gameObject.SetActive(false);
        getVelocityBuffImg.gameObject.SetActive(false);
        getSkillBuffImg.rectTransform.DOAnchorPos(new Vector2(2, 330), 1.5f).onComplete = () =>
        {
            getSkillBuffImg.gameObject.SetActive(false);
            getSkillBuffImg.GetComponent<RectTransform>().anchoredPosition = skillBuffImgAnchorPos;
        };
    }

    public void ShowGetBuffImage(float effectiveTimer, BuffObject.BuffType buffType)
    {
        switch (buffType)
        {
            case BuffObject.BuffType.PowerBuff:
                ShowGetPowerBuffImage();
                getPowerBuffItem.gameObject.SetActive(true);

                // Picking any buff sets its own timer and restarts every other still-running buff
                // to the same duration. Example: power has 2 s left and a 10 s speed buff arrives,
                // so both timers become 10. On the next frame power's blink stops, because 10 is
                // above 3.
                powerBuffEffectiveTimer = effectiveTimer;

                if (velocityBuffEffectiveTimer > 0f)
                {
                    velocityBuffEffectiveTimer = effectiveTimer;
                }

                if (skillBuffEffectiveTimer > 0f)
                {
                    skillBuffEffectiveTimer = effectiveTimer;
                }

                break;
            case BuffObject.BuffType.SpeedBuff:
                ShowVelocityBuffImage();
                getVelocityBuffItem.gameObject.SetActive(true);

                velocityBuffEffectiveTimer = effectiveTimer;

                if (powerBuffEffectiveTimer > 0f)
                {
                    powerBuffEffectiveTimer = effectiveTimer;
                }

                if (skillBuffEffectiveTimer > 0f)
                {
                    skillBuffEffectiveTimer = effectiveTimer;
                }
                break;
            case BuffObject.BuffType.SkillBuff:
                ShowSkillBuffImage();
                getSkillBuffItem.gameObject.SetActive(true);

                skillBuffEffectiveTimer = effectiveTimer;

                if (powerBuffEffectiveTimer > 0f)
                {
                    powerBuffEffectiveTimer = effectiveTimer;
                }

                if (velocityBuffEffectiveTimer > 0f)
                {
                    velocityBuffEffectiveTimer = effectiveTimer;
                }
                break;
        }
    }

    #endregion

    #region UpdateBuffLayoutPos    

    public void UpdateBuffLayoutPos(Transform trans, Vector3 offset)
    {
        // Projects the target's world position to screen pixels through the main camera and places
        // the row there plus the offset. Calling this every frame keeps the row on a moving
        // target.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(trans.position);
        getBuffLayout.transform.position = screenPoint + offset;
    }

    #endregion

    #region Update
    // Update is called once per frame
    void Update()
    {
        // Each handler works only on its own buff, so the three icons count down and blink
        // independently.
        HandlePowerImageItem();
        HandleVelocityImageItem();
        HandleSkillImageItem();
    }

    private void HandlePowerImageItem()
    {
        if (powerBuffEffectiveTimer > 0f)
        {
            getPowerBuffItem.gameObject.SetActive(true);
            // The timer is decremented before the 3-second check, so the blink starts on the frame
            // the remaining time first reaches 3 or less.
            powerBuffEffectiveTimer -= Time.deltaTime;
            if (powerBuffEffectiveTimer <= 3f)
            {
                if (!isPowerTwinkleing)
                {
                    isPowerTwinkleing = true;
                    // Fades alpha to 0 in 0.5 s and back again, repeating endlessly (-1 loops,
                    // Yoyo) until killed.
                    powerDoColorCore = getPowerBuffItem.DOColor(new Color32(255, 255, 255, 0), .5f).SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                // Above 3 s, any blink left from an earlier countdown is stopped and full opacity
                // restored. This runs every frame while the timer is above 3, not just once.
                getPowerBuffItem.color = Color.white;
                powerDoColorCore.Kill();
                isPowerTwinkleing = false;
            }
        }
        else
        {
            // Clearing the flag lets the next countdown start a fresh blink when it drops to 3
            // seconds.
            isPowerTwinkleing = false;
            getPowerBuffItem.gameObject.SetActive(false);
        }
    }

    private void HandleVelocityImageItem()
    {
        if (velocityBuffEffectiveTimer > 0f)
        {
            getVelocityBuffItem.gameObject.SetActive(true);
            velocityBuffEffectiveTimer -= Time.deltaTime; ;
            if (velocityBuffEffectiveTimer <= 3f)
            {
                if (!isVelocityTwinkleing)
                {
                    isVelocityTwinkleing = true;
                    velocityDoColorCore = getVelocityBuffItem.DOColor(new Color32(255, 255, 255, 0), .5f).SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                getVelocityBuffItem.color = Color.white;
                velocityDoColorCore.Kill();
                isVelocityTwinkleing = false;
            }

        }
        else
        {
            isVelocityTwinkleing = false;
            getVelocityBuffItem.gameObject.SetActive(false);
        }
    }

    private void HandleSkillImageItem()
    {
        if (skillBuffEffectiveTimer > 0f)
        {
            getSkillBuffItem.gameObject.SetActive(true);
            skillBuffEffectiveTimer -= Time.deltaTime;
            if (skillBuffEffectiveTimer <= 3f)
            {
                if (!isSkillTwinkleing)
                {
                    isSkillTwinkleing = true;
                    skillDoColorCore = getSkillBuffItem.DOColor(new Color32(255, 255, 255, 0), .5f).SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                getSkillBuffItem.color = Color.white;
                skillDoColorCore.Kill();
                isSkillTwinkleing = false;
            }
        }
        else
        {
            isSkillTwinkleing = false;
            getSkillBuffItem.gameObject.SetActive(false);
        }
    }

    #endregion

    public void RestBuffImageItem()
    {
        // With the timers at zero, the next Update takes the hide branch for all three icons.
        // Resetting the colour and tweens puts each icon back to solid white for its next pickup.
        powerBuffEffectiveTimer = 0f;
        velocityBuffEffectiveTimer = 0f;
        skillBuffEffectiveTimer = 0f;

        getSkillBuffItem.gameObject.SetActive(false);
        getVelocityBuffItem.gameObject.SetActive(false);
        getPowerBuffItem.gameObject.SetActive(false);

        getSkillBuffItem.color = Color.white;
        getVelocityBuffItem.color = Color.white;
        getPowerBuffItem.color = Color.white;

        isSkillTwinkleing = false;
        isVelocityTwinkleing = false;
        isPowerTwinkleing = false;

        powerDoColorCore.Kill();
        velocityDoColorCore.Kill();
        skillDoColorCore.Kill();
    }

}
