/*
 * Runs a timed match in three phases, Begin, then Crazy, then Fight, and sets the game state to
 * End when Fight runs out. Start registers the static instance and calls Init, which loads the
 * timers, starts the Begin music, sets the skybox colours and subscribes to the player sort and
 * spawn events. Each frame, Update calls CountDown, which lowers the phase timer and the total
 * timer, blends the skybox toward the phase colours, and at each boundary swaps the music and
 * shows a UI tip. Crowns and rank labels appear only during Fight, through the sort event, the
 * spawn event and LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Phases advance only in the order Begin, Crazy, Fight inside CountDown; there is no end value,
/// because the end is signalled through GameSceneController's GameState.
/// </summary>
public enum PointRaceScenePhase
{
    /// <summary>
    /// 开始阶段
    /// </summary>
    Begin,
    /// <summary>
    /// 混战阶段
    /// </summary>
    Crazy,
    /// <summary>
    /// 争夺阶段
    /// </summary>
    Fight
}

public class PointRaceScene : MonoBehaviour
{
    /// <summary>
    /// 实例
    /// </summary>
    public static PointRaceScene instance;
    /// <summary>
    /// 天空盒
    /// </summary>
    public Material skybox;
    /// <summary>
    /// 天空盒Top参数
    /// </summary>
    private static readonly int TopColor = Shader.PropertyToID("_TopColor");
    /// <summary>
    /// 天空盒Bottom参数
    /// </summary>
    private static readonly int BottomColor = Shader.PropertyToID("_BottomColor");
    [Header("开始阶段时间")]
    public float GAME_PHASE_BEGIN = 30;

    [Header("开始阶段 天空盒颜色 顶部")]
    public Color GAME_PHASE_BEGIN_TOP_COLOR;

    [Header("开始阶段 天空盒颜色 底部")]
    public Color GAME_PHASE_BEGIN_BOTTOM_COLOR;

    [Header("开始阶段 背景音乐")]
    public AudioSource GAME_PHASE_BEGIN_BGM;

    [Header("狂欢阶段时间")]
    public float GAME_PHASE_CRAZY = 30;

    [Header("狂欢阶段 天空盒颜色 顶部")]
    public Color GAME_PHASE_CRAZY_TOP_COLOR;

    [Header("狂欢阶段 天空盒颜色 底部")]
    public Color GAME_PHASE_CRAZY_BOTTOM_COLOR;

    [Header("狂欢阶段 背景音乐")]
    public AudioSource GAME_PHASE_CRAZY_BGM;

    [Header("争夺阶段")]
    public float GAME_PHASE_FIGHT = 60;

    [Header("争夺阶段 天空盒颜色 顶部")]
    public Color GAME_PHASE_FIGHT_TOP_COLOR;

    [Header("争夺阶段 天空盒颜色 底部")]
    public Color GAME_PHASE_FIGHT_BOTTOM_COLOR;

    [Header("争夺阶段 背景音乐")]
    public AudioSource GAME_PHASE_FIGHT_BGM;

    [Header("结束阶段 音乐")]
    public AudioSource GAME_PHASE_END_SOUND;

    /// <summary>
    /// 是否狂欢阶段
    /// </summary>
    public bool IsCraze { get; private set; } = false;

    /// <summary>
    /// 金冠设置
    /// </summary>
    public List<Crown> crowns = new List<Crown>();

    /// <summary>
    /// 狂欢阶段特效
    /// </summary>
    public ParticleSystem crazeFX;
    /// <summary>
    /// 目前阶段
    /// </summary>
    public PointRaceScenePhase pointRaceScenePhase;
    /// <summary>
    /// UI视图
    /// </summary>
    public PointRaceView pointRaceView;
    /// <summary>
    /// 地图
    /// </summary>
    private GameMap map;
    /// <summary>
    /// 文字视图
    /// </summary>
    public WordView wordView;
    #region 计时器
    /// <summary>
    /// 总时间
    /// </summary>
    private float totalTimer = 0;
    /// <summary>
    /// 目前阶段时间
    /// </summary>
    private float currentPhaseTimer = 0;
    /// <summary>
    /// 当前天空盒顶部颜色
    /// </summary>
    private Color currentTopColor;
    /// <summary>
    /// 当前天空盒底部颜色
    /// </summary>
    private Color currentBottomColor;
    #endregion

    #region 初始化
    void Init()
    {
        // The total counts down alongside each phase timer; with the defaults it starts at 30 + 30
        // + 60 = 120 seconds.
        totalTimer = GAME_PHASE_BEGIN + GAME_PHASE_CRAZY + GAME_PHASE_FIGHT;
        //时间
        currentPhaseTimer = GAME_PHASE_BEGIN;
        //阶段
        pointRaceScenePhase = PointRaceScenePhase.Begin;
        //背景音乐
        if (GAME_PHASE_BEGIN_BGM)
        {
            GAME_PHASE_BEGIN_BGM.Play();
        }
        //天空盒
        skybox.SetColor(TopColor, GAME_PHASE_BEGIN_TOP_COLOR);
        skybox.SetColor(BottomColor, GAME_PHASE_BEGIN_BOTTOM_COLOR);
        currentTopColor = GAME_PHASE_BEGIN_TOP_COLOR;
        currentBottomColor = GAME_PHASE_BEGIN_BOTTOM_COLOR;
        // Both handlers return at once unless the phase is Fight, so subscribing during Begin has
        // no visible effect until then.
        PlayerManager.Instance.OnPlayerSort += ShowCrowns;
        GameSceneController.instance.OnPlayerSpawn += PlayerSpawn;
        // The map is read once here and used later by OnCraze.
        map = GameController.instance.CurrentMap;
    }
    private void Start()
    {
        instance = this;
        Init();
    }
    /// <summary>
    /// Gives a respawned player the crown for their rank during Fight, so crowns needs at least
    /// three entries. A player below third place gets nothing here, whereas ShowCrowns calls
    /// ShowHat for them.
    /// </summary>
    private void PlayerSpawn(PlayerData player)
    {
        if (pointRaceScenePhase != PointRaceScenePhase.Fight) return;
        var rank = PlayerManager.Instance.GetPlayerRank(player);
        if (rank == 2)
        {
            player.playerObject.WearCrown(crowns[2]);
        }
        if (rank == 1)
        {
            player.playerObject.WearCrown(crowns[1]);
        }
        if (rank == 0)
        {
            player.playerObject.WearCrown(crowns[0]);
        }
    }
    /// <summary>
    /// Treats each player's position in the GetPlayers list as their rank. Indices 0 to 2 get
    /// crowns[0] to crowns[2], and every later index gets ShowHat, so anyone who drops out of the
    /// top three loses their crown on the next sort.
    /// </summary>
    private void ShowCrowns()
    {
        if (pointRaceScenePhase != PointRaceScenePhase.Fight) return;
        var players = PlayerManager.Instance.GetPlayers();

        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];
            switch (i)
            {
                case 0:
                    player.playerObject.WearCrown(crowns[0]);
                    continue;
                case 1:
                    player.playerObject.WearCrown(crowns[1]);
                    continue;
                case 2:
                    player.playerObject.WearCrown(crowns[2]);
                    continue;
                default:
                    player.playerObject.ShowHat();
                    continue;
            }
        }
    }
    /// <summary>
    /// Runs from LateUpdate on every Fight frame, so each rank label is placed after the player has
    /// moved that frame, 200 units above the player root.
    /// </summary>
    private void ShowWordRankImg()
    {
        if (pointRaceScenePhase != PointRaceScenePhase.Fight) return;
        var players = PlayerManager.Instance.GetPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            Transform playerRoot = players[i].playerObject.playerRoot.transform;
            wordView.WordPlayerOfRank(i, playerRoot, new Vector2(0, 200));
        }
    }
    #endregion

    private void OnDestroy()
    {
        instance = null;
        PlayerManager.Instance.OnPlayerSort -= ShowCrowns;
    }

    private void Update()
    {
        //倒计时
        CountDown();
    }

    private void LateUpdate()
    {
        ShowWordRankImg();
    }

    /// <summary>
    /// 倒计时 处理阶段转换
    /// </summary>
    private void CountDown()
    {
        // Once the state is End, nothing more counts down and the UI time stops updating, so
        // Fight's end branch runs only once.
        if (GameSceneController.instance.CurrentGameState == GameState.End)
        {
            return;
        }
        switch (pointRaceScenePhase)
        {
            case PointRaceScenePhase.Begin:
                currentPhaseTimer -= Time.deltaTime;
                totalTimer -= Time.deltaTime;
                // Any overshoot below zero is dropped: the next phase starts from its full
                // duration, while totalTimer keeps the overshoot.
                if (currentPhaseTimer <= 0)
                {
                    currentPhaseTimer = GAME_PHASE_CRAZY;
                    // IsCraze is never set back to false in this class, so it stays true through
                    // Fight as well.
                    IsCraze = true;
                    pointRaceScenePhase = PointRaceScenePhase.Crazy;
                    //背景音乐
                    if (GAME_PHASE_BEGIN_BGM)
                    {
                        GAME_PHASE_BEGIN_BGM.Stop();
                    }
                    if (GAME_PHASE_CRAZY_BGM)
                    {

                        GAME_PHASE_CRAZY_BGM.Play();
                    }
                    //UI 显示阶段提示
                    pointRaceView.ShowCrazeTip(pointRaceScenePhase);
                    //立刻触发狂欢事件
                    OnCraze();
                }
                break;
            case PointRaceScenePhase.Crazy:
                currentPhaseTimer -= Time.deltaTime;
                totalTimer -= Time.deltaTime;
                // Passing Time.deltaTime as the lerp factor closes that fraction of the remaining
                // gap each frame. At 60 fps about 1/60 of the difference is covered per frame, so
                // the colour eases toward the target without ever landing on it exactly. Begin
                // does not blend, so its colours stay at the values set in Init.
                currentTopColor = Color.Lerp(currentTopColor, GAME_PHASE_CRAZY_TOP_COLOR, Time.deltaTime);
                currentBottomColor = Color.Lerp(currentBottomColor, GAME_PHASE_CRAZY_BOTTOM_COLOR, Time.deltaTime);
                skybox.SetColor(TopColor, currentTopColor);
                skybox.SetColor(BottomColor, currentBottomColor);
                if (currentPhaseTimer <= 0)
                {
                    currentPhaseTimer = GAME_PHASE_FIGHT;
                    pointRaceScenePhase = PointRaceScenePhase.Fight;
                    if (GAME_PHASE_CRAZY_BGM)
                    {
                        GAME_PHASE_CRAZY_BGM.Stop();
                    }
                    if (GAME_PHASE_FIGHT_BGM)
                    {
                        GAME_PHASE_FIGHT_BGM.Play();
                    }
                    //UI 显示阶段提示
                    pointRaceView.ShowCrazeTip(pointRaceScenePhase);
                }
                break;
            case PointRaceScenePhase.Fight:
                currentPhaseTimer -= Time.deltaTime;
                totalTimer -= Time.deltaTime;
                currentTopColor = Color.Lerp(currentTopColor, GAME_PHASE_FIGHT_TOP_COLOR, Time.deltaTime);
                currentBottomColor = Color.Lerp(currentBottomColor, GAME_PHASE_FIGHT_BOTTOM_COLOR, Time.deltaTime);
                skybox.SetColor(TopColor, currentTopColor);
                skybox.SetColor(BottomColor, currentBottomColor);
                if (currentPhaseTimer <= 0)
                {
                    // Setting End here makes the guard at the top of CountDown skip every later
                    // call.
                    GameSceneController.instance.SetGameState(GameState.End);
                    if (GAME_PHASE_FIGHT_BGM)
                    {
                        GAME_PHASE_FIGHT_BGM.Stop();
                    }
                    if (GAME_PHASE_END_SOUND)
                    {
                        GAME_PHASE_END_SOUND.Play();
                    }
                    //隐藏剩余时间
                    pointRaceView.SetGameOverCountDownTxtActive(false);

                }
                break;
            // Only reached if the phase holds a value the enum does not name.
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Runs on every counting frame, including the frame that ends the game, when totalTimer
        // may be slightly negative.
        string timeFormatStr = GameUtility.TimeToString(totalTimer);
        //更新UI
        pointRaceView.UpdateGameOverCountDownTxt(timeFormatStr);
    }
    /// <summary>
    /// 狂欢阶段触发的事件
    /// </summary>
    private void OnCraze()
    {
        //切换光照
        map.mainHex.Twinkle();
        //重新设置物品权重
        map.SetBomb(1, 15);
        // Every item weight is reset with the same first argument, 1, and its own second value;
        // this runs only once, from the Begin-to-Crazy transition.
        map.SetPickable(1, 25);
        map.SetPlunger(1, 20);
        map.SetPowerBuff(1, 30);
        map.SetGoldBig(1, 40);
        map.SetGoldSmall(1, 25);
        map.SetSkillBuff(1, 20);
        map.SetSpeedBuff(1, 25);
        //加特效
        crazeFX?.Play();

    }
}
