/*
 * Drives the on-screen HUD of a knockout match: live ranking rows, the major player's hearts,
 * floating badges over players, a struck-out notice, and the promotion and game-over panels. Start
 * reads the promotion threshold for the current map round and subscribes Init to scene
 * initialisation, and Update and LateUpdate do nothing until that init has completed. Death, heal
 * and game-state events from the scene controller and from each player feed OnPlayerDied, OnGetHP
 * and OnGameStateChange. These re-sort the player list held by the player manager and rebuild the
 * ranking. Per-frame work then plays queued heart flights, ages the struck-out notice and keeps
 * badges over their players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Random = UnityEngine.Random;

//生存模式 view层
public class KnockoutView : MonoBehaviour
{
    /// <summary>
    /// Template for one heart of the major player's own health bar; InitHelthPointItem clones it
    /// once per starting health point.
    /// </summary>
    public HelthPointItemRenderer hpItemPrefab;
    public Transform hpItemParent;
    public RankItem rankItemPrefab;
    public RectTransform rankItemParent;
    public GameObject gameOverView;
    public GameObject gameOverGo;
    public GameObject witnessBattleGo;
    public Text rankTxt;
    public Button exitBtn;
    public Image championImg;
    public RectTransform hPItemCollections;
    public PlayerHPItemRenderer playerHPItemPrefab;
    public KnockoutGameOver knockoutGameOver;
    public Image crazeTip1;
    public GameObject gameOverNotice;
    public StruckOutItemRenderer struckOutItemPrefab;
    public Transform struckOutItemParent;
    /// <summary>
    /// Badge sprites indexed by level minus one; UpdateRanking reads indices 0 to 4, so the list
    /// needs at least five entries.
    /// </summary>
    public List<Sprite> badgeImgs;
    public BadgeItemRenderer badgeItem;
    public RectTransform badgeItemParent;
    public GameObject rankTip;
    /// <summary>
    /// Pool of heart images that fly into the health bar; only one whose anchored position is still
    /// at the home position captured in Init may be launched.
    /// </summary>
    public List<RectTransform> flyHeartPrefabs;
    public RectTransform hpImgRect;
    public Text hpText;
    public RectTransform helthPointLayoutRect;
    public Text remainingNumTxt;
    public Text promotedNumTxt;
    public Image promotedImg;
    public Image promoteFailImg;
    public Image confirmPromotedImg;
    public Image promotedNumImg;
    public Image promotedRangeImg;
    public Image promotedFailRangeImg;
    public RectTransform splitLineRect;
    public Image promotedSucceedImg;
    public KnockoutScene knockoutScene;
    public List<Badge> badges;
    public RectTransform badgeGo;
    public Text openingTxt;
    public Text openingParentTxt;
    public GameObject rightUpInfo;
    public Image remainingNumGoldImg;
    public Image promotedNumGoldImg;
    public Image remainingNumImg;
    /// <summary>
    /// One renderer per starting health point of the major, in order, so index n is the (n+1)th
    /// heart.
    /// </summary>
    private List<HelthPointItemRenderer> helthPointItemRenderers;
    /// <summary>
    /// Captured once in Init, while major below is refreshed on every death and stays unset until
    /// the first one.
    /// </summary>
    private PlayerData majorData;

    private bool isDisplayRank = false;
    private bool isExit = false;
    private PlayerData major;
    /// <summary>
    /// One-based place of the major in the last sort, copied into GameController.Rank by
    /// DisplayRank.
    /// </summary>
    private int rank;
    private List<PlayerHPItemRenderer> playerHPItems;
    private KnockoutBonus majorKnockoutBonus;
    private List<StruckOutItemRenderer> struckOutItemRenderers;
    /// <summary>
    /// Queue of struck-out notices shown by StruckOut; OnPlayerDied empties it before adding a new
    /// notice, so it normally holds one.
    /// </summary>
    private List<StruckOutItemRenderer> cacheStruckOutItemRenderers;
    private List<StruckOutItemRenderer> lastStruckOutItemRenderers;
    private List<BadgeItemRenderer> badgeItems;
    private List<RankItem> rankItems = new List<RankItem>();
    /// <summary>
    /// Rows inside the promotion zone after the last rebuild; their count sizes the promoted range
    /// image.
    /// </summary>
    private List<RankItem> promoteds = new List<RankItem>();
    private List<RankItem> promotedFails = new List<RankItem>();
    /// <summary>
    /// Each entry is one heart still waiting to fly; FlyHeart removes the first entry when a flight
    /// completes.
    /// </summary>
    private List<int> flyHeartCountDowm;
    /// <summary>
    /// Set false while a heart is flying so only one flight runs at a time.
    /// </summary>
    private bool isFlyHeart = true;
    private Vector2 heartPrefabAnchorPos;
    /// <summary>
    /// Set when a knocked-out player's row is marked, so the rebuild waits one second and the red
    /// line stays visible.
    /// </summary>
    private bool isDelayUpdateRanking;
    private Vector2 originHelthPointLayoutAnchorPos;
    /// <summary>
    /// Mid-screen spot the health bar jumps to while the major is reviving; Recover puts it back.
    /// </summary>
    private Vector2 targetHelthPointLayoutRectPos = new Vector2(0, 200);
    /// <summary>
    /// Seconds the front struck-out notice stays before StruckOut removes it.
    /// </summary>
    private float showStruckOutItemTimer = 2f;
    /// <summary>
    /// Seconds the top-right info panel stays visible after a knockout; StruckOut counts it down
    /// and hides the panel at zero.
    /// </summary>
    private float showRightUpInfoTimer = 2f;
    private MapSeriesData currentMapSeriesData;
    /// <summary>
    /// Number of top places that count as promoted; also shown as the target count in the HUD and
    /// the opening text.
    /// </summary>
    private int victoryLeague;
    private int round;
    /// <summary>
    /// Screen-space height added above each player for the floating badge; InitUpdateBadgeY
    /// replaces this default.
    /// </summary>
    private float updateBadgeY = 180f;
    private Vector2 badgeGoOriginPos;
    /// <summary>
    /// Guards the looping yoyo tweens on the remaining count so they are started only once.
    /// </summary>
    private bool doRemainingNumTxtAnim;
    /// <summary>
    /// Guards the promotion effect and sound so they play only once per match.
    /// </summary>
    private bool isPromoted;

    void Start()
    {
        // The map's round list is indexed by the player's current round, so the round must be a
        // valid index into maps.
        currentMapSeriesData = GameController.instance.ChooseMapData;
        round = Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, currentMapSeriesData.id);
        victoryLeague = currentMapSeriesData.maps[round].victoryLeague;
        if (GameController.instance.GameMode == GameMode.Tutorial)
        {
            // Tutorial matches use a fixed threshold of four regardless of the map data.
            victoryLeague = 4;
        }

        // Saved so HideOpening can move the badge back after the opening shows it at a fixed spot.
        badgeGoOriginPos = badgeGo.anchoredPosition;
        // Most setup waits for scene init because it reads players created there; Update and
        // LateUpdate also check InitCompleted.
        GameSceneController.instance.onInitCompleted += Init;
        GameSceneController.instance.OnGameStateChange += OnGameStateChange;
        InitUpdateBadgeY();
    }
    private void Init()
    {
        // Lists are created here, before the Init helpers below fill them, so this must run before
        // InitHelthPointItem, InitRealTimeRanking and InitBadgeItem.
        helthPointItemRenderers = new List<HelthPointItemRenderer>();
        playerHPItems = new List<PlayerHPItemRenderer>();
        struckOutItemRenderers = new List<StruckOutItemRenderer>();
        cacheStruckOutItemRenderers = new List<StruckOutItemRenderer>();
        lastStruckOutItemRenderers = new List<StruckOutItemRenderer>();
        badgeItems = new List<BadgeItemRenderer>();
        rankItems = new List<RankItem>();
        flyHeartCountDowm = new List<int>();
        promotedNumTxt.text = victoryLeague.ToString();
        InitHelthPointItem();
        majorData = Singleton<PlayerManager>.Instance.GetMajor();
        InitRealTimeRanking();
        exitBtn.onClick.AddListener(OnExit);
        GameSceneController.instance.onPlayerDied += OnPlayerDied;
        InitBadgeItem();
        DisplayRankTip();
        // Every player, not just the major, is subscribed, since any heal can change the ranking
        // order.
        foreach (var item in Singleton<PlayerManager>.Instance.GetPlayers())
        {
            item.onGetHP += OnGetHP;
        }
        // The first prefab's position is taken as the shared home spot; FlyHeart only launches
        // prefabs sitting exactly there and returns each one there when its flight ends.
        heartPrefabAnchorPos = flyHeartPrefabs[0].anchoredPosition;
        originHelthPointLayoutAnchorPos = helthPointLayoutRect.anchoredPosition;
    }

    /// <summary>
    /// Launches at most one heart per call: when the queue has entries and no flight is running,
    /// the first inactive prefab at its home position flies to the health bar over 0.5 s. On
    /// completion it is hidden and reset, the queue loses one entry, and the first heart with a
    /// hidden icon is restored. Called every frame, so three queued hearts fly one after another.
    /// </summary>
    private void FlyHeart()
    {
        if (isFlyHeart)
        {
            if (flyHeartCountDowm.Count > 0)
            {
                isFlyHeart = false;
                foreach (var item in flyHeartPrefabs)
                {
                    if (!item.gameObject.activeSelf)
                    {
                        if (item.anchoredPosition == heartPrefabAnchorPos)
                        {
                            item.gameObject.SetActive(true);
                            var pos = (Vector2)Vector3.zero;
                            HelthPointItemRenderer hpItemRenderer = null;
                            // The target is the first heart whose icon is hidden, and the flight
                            // aims at the health bar's local position; with no hidden heart the
                            // flight goes to the origin and nothing is restored.
                            foreach (var hpItem in helthPointItemRenderers)
                            {
                                if (!hpItem.icon.gameObject.activeSelf)
                                {
                                    pos = helthPointLayoutRect.localPosition;
                                    hpItemRenderer = hpItem;
                                    break;
                                }
                            }

                            item.DOAnchorPos(pos, 0.5f).onComplete = () =>
                            {
                                item.gameObject.SetActive(false);
                                item.anchoredPosition = heartPrefabAnchorPos;
                                isFlyHeart = true;
                                flyHeartCountDowm.RemoveAt(0);
                                if (hpItemRenderer)
                                {
                                    hpItemRenderer.Recover();
                                }
                            };
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Heals on players with no health left are ignored. Other heals re-sort the ranking, and for
    /// the major (ally 1) each added point queues one heart flight plus a one-second tip; adding 2
    /// queues two flights.
    /// </summary>
    private void OnGetHP(PlayerData data, int addHp)
    {
        if (data.HelthPoint > 0)
        {
            UpdateRanking();
            if (data.ally == 1)
            {
                for (int i = 0; i < addHp; i++)
                {
                    flyHeartCountDowm.Add(0);
                }

                StartCoroutine(ShowHPTip(addHp));
            }
        }
    }

    System.Collections.IEnumerator ShowHPTip(int hp)
    {
        hpImgRect.gameObject.SetActive(true);
        hpText.text = hp.ToString();
        yield return new WaitForSeconds(1f);
        hpImgRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one heart per health point the major has at init, e.g. 3 health gives three hearts;
    /// later heals and losses only toggle these, never add more.
    /// </summary>
    private void InitHelthPointItem()
    {
        var major = Singleton<PlayerManager>.Instance.GetMajor();
        var helthPoint = major.HelthPoint;
        for (int i = 0; i < helthPoint; i++)
        {
            var go = Instantiate(hpItemPrefab, hpItemParent);
            go.gameObject.SetActive(true);
            helthPointItemRenderers.Add(go);
        }
    }

    /// <summary>
    /// The rank tip shows only while more than 15 players remain and is re-checked after each
    /// death.
    /// </summary>
    void DisplayRankTip()
    {
        if (Singleton<PlayerManager>.Instance.GetPlayers().Count > 15)
        {
            rankTip.SetActive(true);
        }
        else
        {
            rankTip.SetActive(false);
        }
    }
    /// <summary>
    /// Runs every frame from Update. It counts down the top-right panel timer, refreshes the
    /// remaining count, and ages the front struck-out notice. When the notice timer runs out, the
    /// notice is removed and the promotion highlight is applied if the remaining count is within
    /// the threshold.
    /// </summary>
    private void StruckOut()
    {
        if (showRightUpInfoTimer > 0)
        {
            showRightUpInfoTimer -= Time.deltaTime;
        }
        else
        {
            rightUpInfo.gameObject.SetActive(false);
        }

        UpdateRightUpInfo();
        if (cacheStruckOutItemRenderers.Count > 0)
        {
            StruckOutItemRenderer curItem = cacheStruckOutItemRenderers[0];
            if (showStruckOutItemTimer > 0)
            {
                showStruckOutItemTimer -= Time.deltaTime;
            }
            else
            {
                // With another notice waiting, the front one is destroyed at once; the last one
                // instead plays DoAnim over 0.5 s and is destroyed in its callback.
                if (cacheStruckOutItemRenderers.Count > 1)
                {
                    Destroy(curItem.gameObject);
                    cacheStruckOutItemRenderers.RemoveAt(0);
                }
                else
                {
                    curItem.DoAnim(0f, 0.5f, () =>
                    {
                        Destroy(curItem.gameObject);
                    });
                    cacheStruckOutItemRenderers.RemoveAt(0);
                }

                // The next notice gets the full 2 s, while an empty queue gets 0.5 s, which
                // matters only once a new notice arrives.
                if (cacheStruckOutItemRenderers.Count >= 1)
                {
                    showStruckOutItemTimer = 2f;
                }
                else
                {
                    showStruckOutItemTimer = 0.5f;
                }

                // Once the field is down to the promotion count, e.g. 4 left with a threshold of
                // 4, the remaining and target numbers turn gold and the remaining number pulses
                // forever (loops of -1).
                if (Singleton<PlayerManager>.Instance.GetPlayers().Count <= victoryLeague)
                {
                    if (!doRemainingNumTxtAnim)
                    {
                        doRemainingNumTxtAnim = true;
                        remainingNumTxt.DOColor(new Color(1, 1, 1, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);
                        remainingNumTxt.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f).SetLoops(-1, LoopType.Yoyo);
                    }

                    remainingNumTxt.color = Color.yellow;
                    promotedNumTxt.color = Color.yellow;
                    promotedNumImg.color = new Color(1, 1, 1, 0f);
                    remainingNumImg.color = new Color(1, 1, 1, 0f);
                    remainingNumGoldImg.gameObject.SetActive(true);
                    promotedNumGoldImg.gameObject.SetActive(true);
                    remainingNumImg.rectTransform.anchoredPosition = Vector2.zero;
                    promotedNumImg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Handles both a life lost and a knockout. It re-sorts, records the major's rank, and on a
    /// knockout swaps the struck-out notice, drops the badge, marks the rank row and removes the
    /// player. It then animates the major's lost heart, rebuilds the ranking now or after one
    /// second, stores the major's gold, and plays the promotion state when the major is inside the
    /// threshold.
    /// </summary>
    void OnPlayerDied(int ally, int attackerAlly)
    {
        if (GameSceneController.instance && GameSceneController.instance.CurrentGameState == GameState.End || GameSceneController.instance.CurrentGameState == GameState.Spectators)
        {
            return;
        }

        // Fetched before RemovePlayer below, so the struck-out notice can still show the removed
        // player's data.
        PlayerData player = Singleton<PlayerManager>.Instance.GetPlayer(ally);
        major = Singleton<PlayerManager>.Instance.GetMajor();
        //排序 优先选血量 然后选buff
        Singleton<PlayerManager>.Instance.GetPlayers().Sort((a, b) =>
        {
            // Descending by health, then by bonus level; List.Sort is not stable, so players equal
            // on both may swap rows between sorts.
            var pointDiff = b.HelthPoint.CompareTo(a.HelthPoint);
            if (pointDiff != 0)
            {
                return pointDiff;
            }

            var bBonus = (KnockoutBonus)b.GetPropertyAttach();
            var aBonus = (KnockoutBonus)a.GetPropertyAttach();
            return bBonus.Level.CompareTo(aBonus.Level);
        });
        // The rank is taken from the sorted list before the knocked-out player is removed, so a
        // major who is knocked out keeps the place they held at that moment.
        rank = Singleton<PlayerManager>.Instance.GetPlayerRank(Singleton<PlayerManager>.Instance.GetMajor()) + 1;
        if (player.HelthPoint <= 0)
        {
            foreach (var item in cacheStruckOutItemRenderers)
            {
                Destroy(item.gameObject);
            }

            cacheStruckOutItemRenderers.Clear();
            var go = Instantiate(struckOutItemPrefab, struckOutItemParent);
            go.gameObject.SetActive(true);
            go.SetData(player);
            cacheStruckOutItemRenderers.Add(go);

            rightUpInfo.SetActive(true);
            showRightUpInfoTimer = 2f;
            var badgeItemRenderer = GetBadgeItem(ally);
            if (badgeItemRenderer)
            {
                Destroy(badgeItemRenderer.gameObject);
                badgeItems.Remove(badgeItemRenderer);
            }

            var rankItem = GetRankItem(ally);
            if (rankItem)
            {
                // The row gets a red line and empty hearts now; isDelayUpdateRanking makes the
                // rebuild wait one second so this state is seen before the row disappears.
                rankItem.redLineImg.gameObject.SetActive(true);
                foreach (var item in rankItem.HelthPointItemRenderers)
                {
                    item.icon.gameObject.SetActive(false);
                }

                isDelayUpdateRanking = true;
            }

            Singleton<PlayerManager>.Instance.RemovePlayer(ally);
        }

        //当自己活到最后
        if (Singleton<PlayerManager>.Instance.GetPlayers().Count == 1 && Singleton<PlayerManager>.Instance.GetPlayers()[0].ally == 1)
        {
            // A lone surviving major is always first, whatever the sort placed them at.
            rank = 1;
        }

        if (ally == 1 && majorData.HelthPoint > -1)
        {
            int hp = majorData.HelthPoint;
            // Health has already dropped, so the new health is the index of the heart just lost:
            // going from 3 to 2 picks index 2, the third heart. Health of -1 is skipped by the
            // check above.
            var hpItemRenderer = helthPointItemRenderers[hp];
            if (hp == 0)
            {
                // On the last heart the bar is reparented into the game-over panel and centred;
                // after the twinkle it hides and the panel's badge is shown, which DisplayRank
                // does not do for a major with no health.
                helthPointLayoutRect.transform.SetParent(knockoutGameOver.transform);
                helthPointLayoutRect.transform.SetAsLastSibling();
                helthPointLayoutRect.anchorMax = new Vector2(0.5f, 0.5f);
                helthPointLayoutRect.anchorMin = new Vector2(0.5f, 0.5f);
                helthPointLayoutRect.anchoredPosition = new Vector2(0, 150);
                hpItemRenderer.Twinkle(() =>
                {
                    helthPointLayoutRect.gameObject.SetActive(false);
                    knockoutGameOver.ShowBadge();
                });
            }
            else
            {
                hpItemRenderer.Twinkle(null);
                helthPointLayoutRect.anchorMax = new Vector2(0.5f, 0.5f);
                helthPointLayoutRect.anchorMin = new Vector2(0.5f, 0.5f);
                // For a lost life that is not the last, the bar is centred at (0, 200) until
                // Recover moves it back after the revive delay.
                helthPointLayoutRect.anchoredPosition = targetHelthPointLayoutRectPos;
                StartCoroutine(Recover());
            }
        }

        if (isDelayUpdateRanking)
        {
            isDelayUpdateRanking = false;
            StartCoroutine(DelayUpdateRanking());
        }
        else
        {
            UpdateRanking();
        }

        if (major != null && major.GetPropertyAttach() != null)
        {
            majorKnockoutBonus = major.GetPropertyAttach() as KnockoutBonus;
            // The major's running bonus total is written after every death, so the last write
            // before the match ends is the value kept.
            GameController.Data.SetEachGameGetGold(majorKnockoutBonus.ExpTotal);
        }

        DisplayRankTip();

        //晋级
        if (Singleton<PlayerManager>.Instance.GetPlayers().Count <= victoryLeague)
        {
            // Promotion plays only when the major is still among the remaining players; rank names
            // turn yellow and the success image fades after one second.
            if (Singleton<PlayerManager>.Instance.GetPlayers().Contains(major))
            {
                promotedImg.gameObject.SetActive(true);
                if (!isPromoted)
                {
                    isPromoted = true;
                    knockoutScene.crazeFX.Play();
                    GameController.instance.audioManager.Play("KillLeader", 1);
                }

                promotedSucceedImg.gameObject.SetActive(true);
                foreach (var item in rankItems)
                {
                    item.nickNameTxt.color = Color.yellow;
                }

                StartCoroutine(FadeOutPromotedSucceed());
            }
        }
    }

    /// <summary>
    /// Builds the first ranking once at init, sorted the same way as UpdateRanking. Unlike
    /// UpdateRanking, it adds the major's border, clones exactly one heart per current health point
    /// and does not choose badge sprites.
    /// </summary>
    void InitRealTimeRanking()
    {
        Singleton<PlayerManager>.Instance.GetPlayers().Sort((a, b) =>
        {
            var pointDiff = b.HelthPoint.CompareTo(a.HelthPoint);
            if (pointDiff != 0)
            {
                return pointDiff;
            }

            var bBonus = (KnockoutBonus)b.GetPropertyAttach();
            var aBonus = (KnockoutBonus)a.GetPropertyAttach();
            return bBonus.Level.CompareTo(aBonus.Level);
        });
        for (int i = 0; i < Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            PlayerData d = Singleton<PlayerManager>.Instance.GetPlayers()[i];
            var go = Instantiate(rankItemPrefab, rankItemParent);
            rankItems.Add(go);
            go.ally = d.ally;
            go.scoreTxt.text = d.totalScore.ToString();
            go.nickNameTxt.text = d.nickName.ToString();
            // Character icons and rank numbers are loaded by path from Resources, so a missing
            // sprite leaves the image empty.
            go.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + d.Character.ID);
            go.gameObject.SetActive(true);
            if (i < 3)
            {
                go.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/Crown" + (i + 1));
            }
            else
            {
                go.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + (i + 1));
            }

            if (d.ally == 1)
            {
                go.bg.gameObject.SetActive(true);
                go.majorBorderImg.gameObject.SetActive(true);
                go.nickNameTxt.color = Color.white;
            }

            KnockoutBonus knockoutBonus = (KnockoutBonus)d.GetPropertyAttach();
            go.lvTxt.text = knockoutBonus.Level.ToString();
            if (knockoutBonus.Level <= 0)
            {
                go.badgeImg.gameObject.SetActive(false);
            }

            int playerHP = d.HelthPoint;
            for (int j = 0; j < playerHP; j++)
            {
                var item = Instantiate(go.hpItem, go.hpItemParent);
                go.HelthPointItemRenderers.Add(item);
                item.gameObject.SetActive(true);
            }

            // The first victoryLeague rows, indices 0 to victoryLeague - 1, go to the promoted
            // group; with a threshold of 4, rows 0 to 3 do.
            if (i <= victoryLeague - 1)
            {
                promoteds.Add(go);
            }
            else
            {
                promotedFails.Add(go);
            }
        }

        UpdatePromotedRange();
    }

    /// <summary>
    /// Sizes the two range backgrounds from the last grouping: promoted rows use 58 units each plus
    /// one extra row, and failed rows use 55 each. With 4 promoted and 6 failed that is 290 and
    /// 330.
    /// </summary>
    private void UpdatePromotedRange()
    {
        var cnt = promoteds.Count + 1;
        var oldRect = promotedRangeImg.rectTransform.sizeDelta;
        promotedRangeImg.rectTransform.sizeDelta = new Vector2(oldRect.x, 58 * cnt);
        var failCnt = promotedFails.Count;
        var oldRectFailRect = promotedFailRangeImg.rectTransform.sizeDelta;
        promotedFailRangeImg.rectTransform.sizeDelta = new Vector2(oldRectFailRect.x, 55 * failCnt);
    }

    /// <summary>
    /// Rebuilds every ranking row from scratch after re-sorting: old rows are destroyed, the groups
    /// cleared, and each player gets a new row with a rank icon, badge, group and a heart strip of
    /// TOTAL_HP slots where slots past the current health show empty. The range resize runs 0.1 s
    /// later.
    /// </summary>
    public void UpdateRanking()
    {
        Singleton<PlayerManager>.Instance.GetPlayers().Sort((a, b) =>
        {
            var pointDiff = b.HelthPoint.CompareTo(a.HelthPoint);
            if (pointDiff != 0)
            {
                return pointDiff;
            }

            var bBonus = (KnockoutBonus)b.GetPropertyAttach();
            var aBonus = (KnockoutBonus)a.GetPropertyAttach();
            return bBonus.Level.CompareTo(aBonus.Level);
        });
        for (int i = 0; i < rankItems.Count; i++)
        {
            Destroy(rankItems[i].gameObject);
        }

        rankItems.Clear();
        promoteds.Clear();
        promotedFails.Clear();
        for (int i = 0; i < Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            PlayerData d = Singleton<PlayerManager>.Instance.GetPlayers()[i];
            var go = Instantiate(rankItemPrefab, rankItemParent);
            rankItems.Add(go);
            go.ally = d.ally;
            go.scoreTxt.text = d.totalScore.ToString();
            go.nickNameTxt.text = d.nickName.ToString();
            go.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + d.Character.ID);
            go.gameObject.SetActive(true);
            if (i < 3)
            {
                go.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/Crown" + (i + 1));
            }
            else
            {
                go.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + (i + 1));
            }

            if (d.ally == 1)
            {
                go.bg.gameObject.SetActive(true);
                go.nickNameTxt.color = Color.white;
            }

            KnockoutBonus knockoutBonus = (KnockoutBonus)d.GetPropertyAttach();
            go.lvTxt.text = knockoutBonus.Level.ToString();
            // Levels 1 to 4 use badge sprites 0 to 3 with scales 0.7, 0.9, 1 and 1, and level 1
            // hides its number; level 5 and above all share sprite 4.
            if (knockoutBonus.Level > 0)
            {
                go.badgeImg.gameObject.SetActive(true);
                if (knockoutBonus.Level >= 5)
                {
                    go.badgeImg.sprite = badgeImgs[4];
                }
                else
                {
                    go.badgeImg.sprite = badgeImgs[knockoutBonus.Level - 1];
                    go.lvTxt.gameObject.SetActive(true);
                    if (knockoutBonus.Level == 1)
                    {
                        go.badgeImg.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                        go.lvTxt.gameObject.SetActive(false);
                    }
                    else if (knockoutBonus.Level == 2)
                    {
                        go.badgeImg.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    }
                    else
                    {
                        go.badgeImg.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                go.badgeImg.gameObject.SetActive(false);
            }


            if (i <= victoryLeague - 1)
            {
                promoteds.Add(go);
            }
            else
            {
                promotedFails.Add(go);
            }

            int playerHP = d.HelthPoint;
            // A player with no health gets a hidden row and the method returns at once, so later
            // rows, the yellow-name pass and the delayed range resize are not run in that call.
            if (playerHP <= 0)
            {
                go.gameObject.SetActive(false);
                return;
            }

            go.HelthPointItemRenderers.Clear();
            for (int j = 0; j < PlayerData.TOTAL_HP; j++)
            {
                var item = Instantiate(go.hpItem, go.hpItemParent);
                go.HelthPointItemRenderers.Add(item);
                item.gameObject.SetActive(true);
                // Slot j stays filled only while j < health: with 2 health, slots 0 and 1 are
                // filled and the rest are empty.
                if (j > playerHP - 1)
                {
                    item.icon.gameObject.SetActive(false);
                }
            }
        }
        if (Singleton<PlayerManager>.Instance.GetPlayers().Count <= victoryLeague)
        {
            // This uses the major stored by OnPlayerDied, so before any death it does not match a
            // player.
            if (Singleton<PlayerManager>.Instance.GetPlayers().Contains(major))
            {
                foreach (var item in rankItems)
                {
                    item.nickNameTxt.color = Color.yellow;
                }
            }
        }
        StartCoroutine(DelayUpdatePromotedRange());
    }

    /// <summary>
    /// The flag makes Update skip its per-frame work after the load has been requested.
    /// </summary>
    private void OnExit()
    {
        SceneManager.LoadScene("Main");
        isExit = true;
    }

    void Update()
    {
        if (!GameSceneController.instance.InitCompleted)
        {
            return;
        }

        if (isExit)
        {
            return;
        }

        StruckOut();
        FlyHeart();
    }
    /// <summary>
    /// Creates a follow-along health strip for each major player (ally 1) in the list; UpdateHPPos
    /// positions and fills these.
    /// </summary>
    void InitPlayerHPItems()
    {
        for (int i = 0; i < Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            PlayerData d = Singleton<PlayerManager>.Instance.GetPlayers()[i];
            if (d.ally == 1)
            {
                PlayerHPItemRenderer playerHPItemRenderer = Instantiate(playerHPItemPrefab, hPItemCollections);
                playerHPItemRenderer.Ally = d.ally;
                playerHPItemRenderer.gameObject.SetActive(true);
                playerHPItems.Add(playerHPItemRenderer);
            }
        }
    }
    /// <summary>
    /// The badge offset scales with screen width, e.g. a 1080-pixel-wide screen gives 180 pixels
    /// above each player.
    /// </summary>
    void InitUpdateBadgeY()
    {
        float screenWith = Screen.width;
        updateBadgeY = screenWith / 6f;
    }
    /// <summary>
    /// Badges are placed in LateUpdate so they follow player positions after that frame's movement.
    /// </summary>
    void LateUpdate()
    {
        if (!GameSceneController.instance.InitCompleted)
        {
            return;
        }
        UpdateBadgePos(new Vector3(0, updateBadgeY, 0));
    }
    /// <summary>
    /// Moves each major strip to the player's screen point plus the offset and shows masks on slots
    /// past current health. Strips for players that are gone or not the major are hidden.
    /// </summary>
    void UpdateHPPos(Vector3 offset)
    {
        foreach (var item in playerHPItems)
        {
            PlayerData player = Singleton<PlayerManager>.Instance.GetPlayer(item.Ally);
            if (player != null && player.ally == 1)
            {
                if (player.playerObject != null)
                {
                    Vector3 vector3 = Camera.main.WorldToScreenPoint(player.playerObject.playerRoot.transform.position);//把世界坐标转换为摄像机坐标
                    item.transform.position = vector3 + offset;
                    for (int i = 0; i < item.helthPointItemRenderers.Count; i++)
                    {
                        if (i > player.HelthPoint - 1)
                        {
                            item.helthPointItemRenderers[i].icon.gameObject.SetActive(false);
                            item.helthPointItemRenderers[i].mask.gameObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Both lookups return the first match by ally number, or null when none exists, which
    /// OnPlayerDied checks before use.
    /// </summary>
    BadgeItemRenderer GetBadgeItem(int ally)
    {
        return badgeItems.FirstOrDefault(x => x.Ally == ally);
    }
    RankItem GetRankItem(int ally)
    {
        return rankItems.FirstOrDefault(x => x.ally == ally);
    }
    public void ShowCrazeTip(KnockoutScenePhase knockoutScenePhase)
    {
        if (knockoutScenePhase == KnockoutScenePhase.Crazy)
        {
            // Two yoyo loops fade the tip in over 2 s and back out over 2 s.
            crazeTip1.DOFade(1f, 2f).SetLoops(2, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Creates one badge for each player present at init; knocked-out players' badges are destroyed
    /// in OnPlayerDied.
    /// </summary>
    void InitBadgeItem()
    {
        for (int i = 0; i < Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            PlayerData d = Singleton<PlayerManager>.Instance.GetPlayers()[i];
            var go = Instantiate(badgeItem, badgeItemParent);
            go.Ally = d.ally;
            go.SetData(d);
            go.gameObject.SetActive(true);
            badgeItems.Add(go);
        }
    }
    /// <summary>
    /// Each badge follows its player's screen point plus the offset. It is hidden while the
    /// player's root is at or below the main hex's height, or when the player is no longer in the
    /// list. A player without a body keeps the badge visible at its last position.
    /// </summary>
    void UpdateBadgePos(Vector3 offset)
    {
        foreach (var item in badgeItems)
        {
            PlayerData player = Singleton<PlayerManager>.Instance.GetPlayer(item.Ally);

            PlayerAPRRoot playerRoot = player != null && player.playerObject ? player.playerObject.playerRoot : null;
            if (playerRoot)
            {
                Vector3 targetPos = GameController.instance.CurrentMap.mainHex.transform.position;
                if (playerRoot.transform.position.y <= targetPos.y)
                {
                    item.gameObject.SetActive(false);
                    continue;
                }
            }
            if (player != null)
            {
                if (player.playerObject != null)
                {
                    Vector3 vector3 = Camera.main.WorldToScreenPoint(player.playerObject.playerRoot.transform.position);//把世界坐标转换为摄像机坐标
                    item.transform.position = vector3 + offset;
                }
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The remaining count is the size of the player list, which shrinks as OnPlayerDied removes
    /// knocked-out players.
    /// </summary>
    private void UpdateRightUpInfo()
    {
        int curRemainingNum = Singleton<PlayerManager>.Instance.GetPlayers().Count;
        remainingNumTxt.text = curRemainingNum.ToString();
    }
    /// <summary>
    /// Both spectating and the end of the match show the final rank and hide the joystick;
    /// DisplayRank's flag keeps the second call from redoing it.
    /// </summary>
    void OnGameStateChange(GameState gameState)
    {
        switch (gameState)
        {
            case GameState.Spectators:
                DisplayRank();
                if (VariableJoystick.instance)
                {
                    VariableJoystick.instance.gameObject.SetActive(false);
                }
                break;
            case GameState.End:
                DisplayRank();
                if (VariableJoystick.instance)
                {
                    VariableJoystick.instance.gameObject.SetActive(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shown once per match. It copies the recorded rank into GameController, picks champion,
    /// promoted or failed images against the threshold, and opens the game-over panel. The panel's
    /// badge is shown here only for a major with health left, since a major on the last heart gets
    /// it from the twinkle callback.
    /// </summary>
    private void DisplayRank()
    {
        if (isDisplayRank)
        {
            return;
        }

        isDisplayRank = true;
        GameController.instance.Rank = rank;
        if (GameController.instance.Rank == 1)
        {
            championImg.gameObject.SetActive(true);
        }

        rankTxt.text = GameController.instance.Rank.ToString();
        if (GameController.instance.Rank <= victoryLeague)
        {
            promotedImg.gameObject.SetActive(true);
        }
        else
        {
            promoteFailImg.gameObject.SetActive(true);
        }

        if (!knockoutGameOver)
        {
            return;
        }

        knockoutGameOver.Show();
        if (major != null && major.HelthPoint > 0)
        {
            knockoutGameOver.ShowBadge();
        }
    }

    /// <summary>
    /// Plays the round intro: the badge matching the chosen map is placed at (0, 342), its
    /// animation for the current round is shown, and the promotion count fades in over 0.5 s. After
    /// 1.5 s everything is put back and faded out, and onCompleted runs without waiting for that
    /// fade.
    /// </summary>
    public void OnOpening(Action onCompleted)
    {
        badgeGo.anchoredPosition = new Vector2(0, 342);
        var color = openingTxt.color;
        var badge = badges.FirstOrDefault(x => x.mapId == GameController.instance.ChooseMapData.id);
        badge.GetBadgeAnim(round).gameObject.SetActive(true);
        openingTxt.text = victoryLeague.ToString();
        openingTxt.DOColor(new Color(color.r, color.g, color.b, 1), 0.5f);
        openingParentTxt.DOColor(new Color(1, 1, 1, 1), 0.5f);
        StartCoroutine(HideOpening());

        IEnumerator HideOpening()
        {
            yield return new WaitForSeconds(1.5f);
            badge.GetBadgeAnim(round).gameObject.SetActive(false);
            badgeGo.anchoredPosition = badgeGoOriginPos;
            openingParentTxt.DOColor(new Color(1, 1, 1, 0), 0.5f);
            openingTxt.DOColor(new Color(color.r, color.g, color.b, 0), 0.5f).onComplete = () =>
            {
                openingTxt.gameObject.SetActive(false);
            };
            onCompleted?.Invoke();
        }
    }

    /// <summary>
    /// Waits the major's revive delay, then re-anchors the health bar to the top-left corner at its
    /// position saved in Init.
    /// </summary>
    IEnumerator Recover()
    {
        yield return new WaitForSeconds(majorData.DeathReviveTimer);
        helthPointLayoutRect.anchorMax = new Vector2(0, 1);
        helthPointLayoutRect.anchorMin = new Vector2(0, 1);
        helthPointLayoutRect.anchoredPosition = originHelthPointLayoutAnchorPos;
    }
    /// <summary>
    /// Gives a knocked-out player's red-lined row one second on screen before the rebuild removes
    /// it.
    /// </summary>
    IEnumerator DelayUpdateRanking()
    {
        yield return new WaitForSeconds(1);
        UpdateRanking();
    }
    IEnumerator FadeOutPromotedSucceed()
    {
        yield return new WaitForSeconds(1f);
        promotedSucceedImg.DOColor(new Color(1, 1, 1, 0), 0.5f);
    }

    /// <summary>
    /// Resizes the range images 0.1 s after a ranking rebuild rather than in the same frame.
    /// </summary>
    IEnumerator DelayUpdatePromotedRange()
    {
        yield return new WaitForSeconds(0.1f);
        UpdatePromotedRange();
    }
}
