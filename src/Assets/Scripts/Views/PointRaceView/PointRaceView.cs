/*
 * Provides the heads-up display of the point race scene, reachable through a static instance that
 * is set in Awake and cleared in OnDestroy. Awake loads the map-round sprites and shows the round
 * and player count for the chosen role and map. Start defers score setup until GameSceneController
 * reports that initialization is complete. After that, Update rewrites the player count every
 * frame. Other code calls the public methods to update the game-over countdown, revive images,
 * phase tips and score effects; the star and icon tweens refresh the score text from the major
 * player's total when they land.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class PointRaceView : MonoBehaviour
{
    public static PointRaceView instance;

    /// <summary>
    /// Half-width of the square around an icon's resting position from which its random burst
    /// target is drawn. For example, a rest point at (0,0) gives x and y each in [-200,200].
    /// </summary>
    private float offset = 200;
    public TextMeshProUGUI gameOverCountDownTxt;
    public List<Image> playerReviveImgs;
    public Image crazeTip1;
    public Image crazeTip2;
    public Image crazeBorderTop;
    public Image crazeBorderBottom;
    public List<RectTransform> scoreStarPrefabs;
    public RectTransform starGo;
    public Text scoreTxt;
    public RectTransform starParent;
    public Image mapRoundImg;
    public Text playerCountTxt;

    //击杀前3后得分
    public List<RectTransform> killTheFirstThreeScorePrefabs;
    public List<RectTransform> movePaths;
    /// <summary>
    /// Anchored position that kill-score icons are reset to once their flight path ends.
    /// </summary>
    Vector2 originPos = new Vector2(371, -646);

    /// <summary>
    /// Resting position of the first star, captured in Init. OnScore treats a star as free only
    /// when it is inactive and sits at this position.
    /// </summary>
    private Vector2 scoreStarPrefabAnchoredPos;

    private Sprite[] mapIds;

    private void Awake()
    {
        instance = this;
        
        // With no GameController present, the font size stays as set on the text, just as it does
        // in Marathon mode.
        if (GameController.instance && GameController.instance.GameMode != GameMode.Marathon)
        {
            gameOverCountDownTxt.fontSize = 111;
        }

        if (mapIds == null)
        {
            // InitMapRound looks sprites up by the name "Round_" plus the round number, e.g. round
            // 2 gives "Round_2". If no sprite matches, the image gets a null sprite.
            mapIds = Resources.LoadAll<Sprite>("Sprites/Lobby/Map/MapID");
        }

        InitMapRound();
    }

    private void Start()
    {
        // Init runs through this event, only once the scene controller is ready.
        GameSceneController.instance.onInitCompleted += Init;
    }


    private void Init()
    {
        if (GameController.instance && GameController.instance.IsVedioRecording)
        {
            gameOverCountDownTxt.gameObject.SetActive(false);
        }

        // Needs scene init to have finished, because it reads the major player's total and the
        // first star's position.
        scoreStarPrefabAnchoredPos = scoreStarPrefabs[0].anchoredPosition;
        scoreTxt.text = Utils.Singleton<PlayerManager>.Instance.GetMajor().totalScore.ToString();
    }

    private void InitMapRound()
    {
        var currentMapSeries = GameController.instance.ChooseMapData;
        var round = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,currentMapSeries.id);
        // round indexes the chosen series' maps array directly, so it must fall within that
        // array's range.
        var currentMapData = currentMapSeries.maps[round];
        mapRoundImg.sprite = mapIds.FirstOrDefault(x => x.name == "Round_" + round);
        mapRoundImg.SetNativeSize();
        
        // The first count comes from the map's configured player count. Update later replaces it
        // with the live number of players.
        playerCountTxt.text = "(<color=#00ff6c>人数："+ currentMapData.playerCount + "</color>)";
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void UpdateGameOverCountDownTxt(string content)
    {
        this.gameOverCountDownTxt.text = content;
    }

    public void SetGameOverCountDownTxtActive(bool isActive)
    {
        this.gameOverCountDownTxt.gameObject.SetActive(isActive);
    }

    public void ShowReviveCountDownImage(int index)
    {
        for (int i = 0; i < playerReviveImgs.Count; i++)
        {
            if (i == index)
            {
                playerReviveImgs[i].gameObject.SetActive(true);
            }
            else
            {
                playerReviveImgs[i].gameObject.SetActive(false);
            }
        }
    }

    public void ShowCrazeTip(PointRaceScenePhase pointRaceScenePhase)
    {
        if (pointRaceScenePhase == PointRaceScenePhase.Crazy)
        {
            // In the Crazy phase the first tip fades in and back out over two yoyo loops of two
            // seconds each. In the Fight phase the second tip does the same, and both borders fade
            // in over one second without fading out.
            crazeTip1.DOFade(1, 2).SetLoops(2, LoopType.Yoyo);
        }
        if (pointRaceScenePhase == PointRaceScenePhase.Fight)
        {
            crazeTip2.DOFade(1, 2).SetLoops(2, LoopType.Yoyo);
            crazeBorderTop.DOFade(1, 1);
            crazeBorderBottom.DOFade(1, 1);
        }
    }

    /// <summary>
    /// 加分时
    /// </summary>
    public void OnScore()
    {
        // Starts at most one star per call. The first free star flies to starGo in half a second,
        // then it is hidden and returned to its rest position, the score text updates, and the
        // star parent pulses to double scale before snapping back to one. If every star is in
        // flight, the call does nothing.
        foreach (var item in scoreStarPrefabs)
        {
            if (!item.gameObject.activeSelf && item.anchoredPosition == scoreStarPrefabAnchoredPos)
            {
                item.gameObject.SetActive(true);
                item.DOLocalMove(starGo.anchoredPosition, 0.5f).onComplete = () => 
                {
                    item.gameObject.SetActive(false);
                    item.anchoredPosition = scoreStarPrefabAnchoredPos;
                    scoreTxt.text = Utils.Singleton<PlayerManager>.Instance.GetMajor().totalScore.ToString();
                    starParent.transform.DOScale(2f, 0.65f).onComplete = () => { starParent.transform.localScale = Vector3.one; };
                };
                return;
            }
        }
    }

    /// <summary>
    /// 图标飞起来
    /// </summary>
    Vector3[] RandomPath()
    {
        // Picks one of movePaths at random and returns the world positions of its children in
        // order as waypoints, so movePaths must not be empty.
        int index = Random.Range(0, movePaths.Count);
        var movePath = movePaths[index];
        Vector3[] waypoints = new Vector3[movePath.childCount];
        for (int i = 0; i < movePath.childCount; i++)
        {
            waypoints[i] = movePath.GetChild(i).transform.position;
        }

        return waypoints;
    }

    public void OnKillTheFirstThreeScore()
    {
        StartCoroutine(IE_OnKillTheFirstThreeScore());

        IEnumerator IE_OnKillTheFirstThreeScore()
        {
            // Icons launch 0.2 seconds apart. Each one fades to opaque, bursts to a random nearby
            // point, follows a random path, and is then reset to originPos and made transparent.
            // The score text refreshes as soon as the burst move ends, while the path flight is
            // still running.
            foreach (var item in killTheFirstThreeScorePrefabs)
            {
                var sequence = DOTween.Sequence();
                float originalAnchoredPositionX = item.anchoredPosition.x;
                float originalAnchoredPositionY = item.anchoredPosition.y;
                float x = Random.Range(originalAnchoredPositionX - offset, originalAnchoredPositionX + offset);
                float y = Random.Range(originalAnchoredPositionY - offset, originalAnchoredPositionY + offset);
                var pos = new Vector2(x,y);
                sequence.Append(item.GetComponent<Image>().DOColor(new Color(1,1,1,1), 0.5f));
                sequence.Append(item.DOAnchorPos(pos,0.5f).OnComplete(()=> 
                {
                    // item动画曲线效果 
                   item.DOPath(RandomPath(), 1, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InOutBack).
                       OnComplete(() =>
                       {
                           item.anchoredPosition = originPos;
                           item.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                       });
                }));

                sequence.AppendCallback(() =>
                {
                    scoreTxt.text = Utils.Singleton<PlayerManager>.Instance.GetMajor().totalScore.ToString();
                });
                yield return new WaitForSeconds(0.2f);

            }
        }
    }


    private void Update()
    {
        // Does nothing until scene init completes.
        if (!GameSceneController.instance.InitCompleted) return;
        UpdatePlayerCountText();
    }

    private void UpdatePlayerCountText()
    {
        int playerCount = Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count;
        playerCountTxt.text = "(<color=#00ff6c>人数："+ playerCount + "</color>)";
    }
}
