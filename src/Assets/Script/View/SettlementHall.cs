/*
 * Shows progress along map series tracks, with badges. SetData must run before Start, because Init
 * reads data straight away. When lastMap is set, Init plays a promotion sequence: the old track is
 * shown full with the character at its final stop and blinking, the old badge fades out while the
 * new one lights up and fades in, then the old track fades out and the new track fades in and
 * moves from round 0. Without lastMap, only the current track is shown and animated through its
 * SetData. Confirm hides the hall and calls the main view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettlementHall : MonoBehaviour
{
    public List<Badge> badges;//勋章
    public List<MaskableGraphic> gradients;
    public GameObject promotedSuccessfullGo;
    public GameObject promotedUnSuccessfulGo;

    public GameObject endRaceGo;
    public GameObject endRaceOnFirstGo;

    public MainView mainView;
    public List<Image> diademas;//diademas

    public List<SettlementHallItemParent> settlementHallItemParents;

    public Button confirmBtn;

    /// <summary>
    /// lastMap chooses which branch Init takes: when it is non-null, Init plays the transition from
    /// lastMap to currentMap.
    /// </summary>
    public class Data
    {
        public int currentRound;
        public MapSeriesData lastMap;
        public MapSeriesData currentMap;
        public bool isWin;
    }
    Data data;
    public void SetData(Data data)
    {
        this.data = data;
    }

    void Start()
    {
        // OnComfirm is added first; Init may add a GetEquipment listener after it, and UnityEvent
        // listeners run in the order they were added.
        confirmBtn.onClick.AddListener(OnComfirm);
        Init();
    }

    void Init()
    {
        if (data.lastMap != null)
        {
            Debug.Log(data.lastMap.id);
            Debug.Log(data.currentMap.id);
            // FirstOrDefault yields null for an unknown id, so both map ids must match a parent
            // and a badge before they are used below.
            SettlementHallItemParent lastItemParent = GetSettlementHallItemParent(data.lastMap.id);
            SettlementHallItemParent currentItemParent = GetSettlementHallItemParent(data.currentMap.id);

            Badge lastBadge = GetBadge(data.lastMap.id);
            Badge currentBadge = GetBadge(data.currentMap.id);

            // The old badge's anim is chosen by the round reached; the new series starts at anim
            // 0.
            BadgeAnim lastBadgeAnim = lastBadge.GetBadgeAnim(data.currentRound);
            BadgeAnim currentBadgeAnim = currentBadge.GetBadgeAnim(0);

            currentItemParent.gameObject.SetActive(true);
            currentItemParent.SetCharacterHappyIconRect();

            lastItemParent.gameObject.SetActive(true);
            lastItemParent.SetCharacterHappyIconRect();
            lastItemParent.fillImg.fillAmount = 1;//设置填充条为满的
            currentBadgeAnim.gameObject.SetActive(true);

            // Alpha 0 with no callback, so the new badge and track start invisible and later fades
            // to alpha 1 reveal them.
            currentBadgeAnim.Gradient(0, null);//渐变
            currentItemParent.GradientGraphics(0);//渐变

            //晋级成功
            SettlementHallItem settlementHallItem = lastItemParent.GetSettlementHallItem(lastItemParent.settlementHallItems.Count - 1);

            Vector2 rect = new Vector2(lastItemParent.characterIconRect.rectTransform.anchoredPosition.x, settlementHallItem.rect.localPosition.y);
            lastItemParent.characterIconRect.rectTransform.anchoredPosition = rect;//把角色设置在终点
            // A yoyo with 3 loops runs 1→0, 0→1, 1→0 and ends transparent, so the completion
            // restores full alpha before showing promotedImg and starting the badge swap.
            lastItemParent.characterIconRect.DOColor(new Color(1, 1, 1, 0), 0.5f).SetLoops(3, LoopType.Yoyo).onComplete = () =>
            {
                lastItemParent.characterIconRect.color = new Color(1, 1, 1, 1);
                lastItemParent.promotedImg.gameObject.SetActive(true);
                Debug.Log(data.currentRound);
                StartCoroutine(FadeToNextBadge());
            };

            // The old badge fades out and its callback starts the new badge. In parallel, 1.3 s
            // after that fade starts, the old track fades out, and GradientGraphics calls
            // ShowCurrentMap 0.5 s later.
            IEnumerator FadeToNextBadge()
            {
                yield return new WaitForSeconds(0f);
                lastBadgeAnim.Gradient(0, () =>
                {
                    lastBadgeAnim.gameObject.SetActive(false);
                    currentBadge.PlayLightAnim();
                    StartCoroutine(ShowNewBadge());
                });
                yield return new WaitForSeconds(1.3f);
                lastItemParent.GradientGraphics(0, () =>
                {
                    StartCoroutine(ShowCurrentMap());
                });
            }//播放渐变进入下一个任务徽章的动画

            IEnumerator ShowNewBadge()
            {
                yield return new WaitForSeconds(0f);
                currentBadgeAnim.gameObject.SetActive(true);
                currentBadgeAnim.Gradient(1, () => {
                });
            }//显示新徽章

            // Swaps the tracks and fades the new one in. Move then runs with round 0 and
            // isUpdateEnjoy false, so it keeps the happy sprite set by SetCharacterHappyIconRect.
            IEnumerator ShowCurrentMap()
            {
                yield return new WaitForSeconds(0f);
                lastItemParent.gameObject.SetActive(false);
                currentItemParent.gameObject.SetActive(true);
                currentItemParent.GradientGraphics(1, () => {
                    currentItemParent.promotedImg.gameObject.SetActive(true);
                    currentItemParent.Move(new SettlementHallItemParent.Data
                    {
                        currentRound = 0,
                        currentMap = data.currentMap
                    },false);
                });
            }//播放当前任务地图进入动画

            // Runs after OnComfirm, so GetEquipment gets the new series and the round reached.
            confirmBtn.onClick.AddListener(() =>
            {
                mainView.GetEquipment(data.currentMap, data.currentRound);
            });
        }
        else
        {
            Debug.Log(data.currentRound);
            SettlementHallItemParent currentItemParent = GetSettlementHallItemParent(data.currentMap.id);
            currentItemParent.gameObject.SetActive(true);
            // SetData sets the round and victoryLeague and immediately starts Move.
            currentItemParent.SetData(new SettlementHallItemParent.Data
            {
                currentMap = data.currentMap,
                currentRound = data.currentRound
            });

            // GetEquipment is wired only when targetMapSeriesId is 0, the current round is the
            // last one and isWin is set; for example, with 5 maps currentRound must be 4.
            if (data.currentMap.targetMapSeriesId==0)
            {
                if (data.currentRound == data.currentMap.maps.Count - 1 && data.isWin)
                {
                    confirmBtn.onClick.AddListener(() =>
                {
                    mainView.GetEquipment(data.currentMap, data.currentRound);
                });
                }
            }

        }


    }

    /// <summary>
    /// Toggles both the anim for that round and the badge object itself.
    /// </summary>
    public void SetBagedActive(int mapId, int round, bool isActive)
    {
        Badge badge = GetBadge(mapId);
        badge.GetBadgeAnim(round).gameObject.SetActive(isActive);
        badge.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 获取徽章
    /// </summary>
    /// <param name="mapId"></param>
    /// <returns></returns>
    public Badge GetBadge(int mapId)
    {
        return badges.FirstOrDefault(x => x.mapId == mapId);
    }

    /// <summary>
    /// 获取徽章动画
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public BadgeAnim GetBadgeAnim(int mapId,int index)
    {
        return GetBadge(mapId).GetBadgeAnim(index);
    }

    /// <summary>
    /// Tweens every listed graphic to alpha a over 2 s, and snaps getGoldGo to (0, -100) with no
    /// tween.
    /// </summary>
    public void Gradient(float a)
    {
        foreach (var item in gradients)
        {
            item.DOColor(new Color(1, 1, 1, a), 2);
        }
        mainView.getGoldGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
    }

    public SettlementHallItemParent GetSettlementHallItemParent(int id)
    {
        return settlementHallItemParents.FirstOrDefault(x => x.id == id);
    }

    public void ActiveSettlementHallItemParent(int mapId)
    {
        GetSettlementHallItemParent(mapId).gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the hall before handing control to the main view.
    /// </summary>
    void OnComfirm()
    {
        //关闭结算大厅
        gameObject.SetActive(false);
        mainView.OnPromotedMaskBtn();
    }
}
