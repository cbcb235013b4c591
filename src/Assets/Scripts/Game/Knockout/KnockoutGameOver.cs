/*
 * Drives the knockout-mode game-over panel. Start caches the chosen map, the player's current
 * round on it and that round's victoryLeague threshold, and Show and ShowBadge read those fields,
 * so they rely on Start having run first. Show reveals the round's badge, the panel graphics and
 * the player's rank. ShowBadge animates a promoted or failed image and reveals the exit button
 * only afterward; that button reloads the Main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using UnityEngine.SceneManagement;

public class KnockoutGameOver : MonoBehaviour
{
    public Image promotedFailedImg1;
    public Image promotedFailedImg2;
    public Image PromotedSucceedImg;
    public GameNumbers gameNumbersPrefab;
    public Button exitBtn;
    public Button witnessBattleBtn;
    public GameObject gameoverGo;
    public List<MaskableGraphic> activeGraphic;
    public List<Badge> badges;
    public LightAnim lightAnim;

    MapSeriesData map;
    int currentRound;
    int victoryLeague;
    void Start()
    {
        exitBtn.onClick.AddListener(OnExit);
        map = GameController.instance.ChooseMapData;
        currentRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, map.id);
        victoryLeague = this.map.maps[currentRound].victoryLeague;
    }
    public void Show()
    {
        SetBagedActive(currentRound, true);
        foreach (var item in activeGraphic)
        {
            item.gameObject.SetActive(true);
        }
        gameoverGo.SetActive(true);
        // A rank of 10 or more has two digits, so the number display is moved to its anchor's
        // origin; single digits keep their preset offset.
        if (GameController.instance.Rank >=10)
        {
            gameNumbersPrefab.rect.anchoredPosition = Vector2.zero;
        }

        gameNumbersPrefab.SetValue(GameController.instance.Rank);
    }
    public void OnExit()
    {
        SceneManager.LoadScene("Main");
    }

    BadgeAnim GetBadgeAnim(int mapId, int index)
    {
        // Takes the first Badge whose mapId matches, then picks its animation for the given round
        // index.
        return badges.FirstOrDefault(x => x.mapId == mapId).GetBadgeAnim(index);
    }
    void SetBagedActive(int round, bool isActive)
    {
        GetBadgeAnim(map.id, round).gameObject.SetActive(isActive);
    }
    public void ShowBadge()
    {
        // A lower rank is better: with victoryLeague 3, ranks 1 to 3 take the promoted branch and
        // rank 4 takes the failed one.
        if (GameController.instance.Rank <= victoryLeague)
        {
            PromotedSucceedImg.gameObject.SetActive(true);
            PromotedSucceedImg.DOColor(Color.white, 0.5f);
            // The exit button appears only when the half-second scale tween completes, so the
            // player cannot leave mid-animation.
            PromotedSucceedImg.transform.DOScale(Vector3.one, 0.5f).onComplete = () =>
            {
                exitBtn.gameObject.SetActive(true);
            };
        }
        else
        {
            promotedFailedImg2.gameObject.SetActive(true);
            promotedFailedImg2.DOColor(Color.white, 0.5f);
            promotedFailedImg2.transform.DOScale(Vector3.one, 0.5f).onComplete = () =>
            {
                exitBtn.gameObject.SetActive(true);
            };
        }
    }
}
