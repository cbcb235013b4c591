/*
 * Drives the two phases of a knockout match. Start reads the crazy-phase player threshold for the
 * current map round and begins in Normal with the normal skybox colours and music. Once
 * PlayerManager holds no more players than that threshold, Update switches to Crazy, swaps the
 * music, plays the effect and the KnockoutView tip, then eases the skybox colours toward the crazy
 * colours every frame. Nothing happens until GameSceneController reports InitCompleted.
 */
using System;
using View;
using UnityEngine;
public class KnockoutScene : MonoBehaviour
{
    [Header("正常阶段时间 未使用")] public float GAME_PHASE_NORMAL = 30f;
    [Header("正常阶段 天空盒颜色 顶部")] public Color GAME_PHASE_NORMAL_TOP_COLOR;
    [Header("正常阶段 天空盒颜色 底部")] public Color GAME_PHASE_NORMAL_BOTTOM_COLOR;
    [Header("正常阶段 背景音乐")] public AudioSource GAME_PHASE_NORMAL_BGM;
    [Header("狂欢阶段时间 未使用")] public float GAME_PHASE_CRAZY = 30f;
    [Header("狂欢阶段 天空盒颜色 顶部")] public Color GAME_PHASE_CRAZY_TOP_COLOR;
    [Header("狂欢阶段 天空盒颜色 底部")] public Color GAME_PHASE_CRAZY_BOTTOM_COLOR;
    [Header("狂欢阶段 背景音乐")] public AudioSource GAME_PHASE_CRAZY_BGM;
    /// <summary>
    /// Property ids are cached once; the skybox material must expose _TopColor and _BottomColor.
    /// </summary>
    private static readonly int TopColor = Shader.PropertyToID("_TopColor");
    private static readonly int BottomColor = Shader.PropertyToID("_BottomColor");

    public Material skybox;
    public ParticleSystem crazeFX;
    
    //KnockoutScenePhase 默认主要阶段是正常阶段 淘汰赛阶段
    [HideInInspector] public KnockoutScenePhase KnockoutScenePhase;

    //KnockoutView 淘汰赛后游戏阶段的UI界面
    public KnockoutView knockoutView;

    //currentPhaseTimer、currentMapSeriesData ——备用变量
    private float currentPhaseTimer;

    private MapSeriesData currentMapSeriesData;
    
    //knockoutCrazyPlayerCount 淘汰赛狂欢玩家数量
    private float knockoutCrazyPlayerCount;
    
    //颜色插值 存储当前的上方颜色和下方颜色 用来逐渐渐变
    private Color currentTopColor;
    private Color currentBottomColor;

    private GameMap map;

    private void Start()
    {
        if (GameController.instance)
        {
            map = GameController.instance.CurrentMap;
        }
        
        KnockoutScenePhase = KnockoutScenePhase.Normal;
        currentPhaseTimer = GAME_PHASE_NORMAL;
        if (GAME_PHASE_NORMAL_BGM)
        {
            GAME_PHASE_NORMAL_BGM.Play();
        }

        if (skybox != null)
        {
            skybox.SetColor(TopColor, GAME_PHASE_NORMAL_TOP_COLOR);
            skybox.SetColor(BottomColor, GAME_PHASE_NORMAL_BOTTOM_COLOR);
        }
        currentTopColor = GAME_PHASE_NORMAL_TOP_COLOR;
        currentBottomColor = GAME_PHASE_NORMAL_BOTTOM_COLOR;

        currentMapSeriesData = GameController.instance.ChooseMapData;

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,currentMapSeriesData.id);
        var mapData = currentMapSeriesData.maps[mapRound];
        knockoutCrazyPlayerCount = mapData.knockoutCrazyPlayerCount;
        if (GameController.instance.GameMode == GameMode.Tutorial)
        {
            // -1 can never be reached by a player count, so the tutorial stays in the Normal
            // phase.
            knockoutCrazyPlayerCount = -1;
        }
    }

    private void Update()
    {
        // Waits for GameSceneController to finish creating the players before checking the count.
        if (!GameSceneController.instance.InitCompleted) return;
        switch (KnockoutScenePhase)
        {
            case KnockoutScenePhase.Normal:
                {
                    currentPhaseTimer -= Time.deltaTime;
                    // E.g. with a threshold of 5, the switch happens in the frame in which the
                    // player count drops from 6 to 5.
                    if (PlayerManager.Instance.GetPlayers().Count <= knockoutCrazyPlayerCount)
                    {
                        currentPhaseTimer = GAME_PHASE_CRAZY;
                        // No branch ever returns to Normal, so the switch and OnCraze happen at
                        // most once.
                        KnockoutScenePhase = KnockoutScenePhase.Crazy;
                        if (GAME_PHASE_NORMAL_BGM)
                        {
                            GAME_PHASE_NORMAL_BGM.Stop();
                        }
                        if (GAME_PHASE_CRAZY_BGM)
                        {
                            GAME_PHASE_CRAZY_BGM.Play();
                        }
                        OnCraze();
                    }
                    break;
                }
            case KnockoutScenePhase.Crazy:
                {
                    currentPhaseTimer -= Time.deltaTime;
                    // Lerping with Time.deltaTime closes a fraction of the remaining gap each
                    // frame, roughly two thirds of it per second at a steady frame rate, so the
                    // colour approaches the target without a fixed end time.
                    currentTopColor = Color.Lerp(currentTopColor, GAME_PHASE_CRAZY_TOP_COLOR, Time.deltaTime);
                    currentBottomColor = Color.Lerp(currentBottomColor, GAME_PHASE_CRAZY_BOTTOM_COLOR, Time.deltaTime);
                    if (skybox != null)
                    {
                        skybox.SetColor(TopColor, currentTopColor);
                        skybox.SetColor(BottomColor, currentBottomColor);
                    }
                    break;
                }
            default:
                // Any phase value other than Normal or Crazy throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnCraze()
    {
        if (crazeFX)
        {
            crazeFX.Play();
        }

        var mapSeriesData = GameController.instance.ChooseMapData;

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, mapSeriesData.id);
        var mapData = mapSeriesData.maps[mapRound];
        
        // The phase passed to the tip is already Crazy, because Update sets it before calling
        // OnCraze.
        knockoutView.ShowCrazeTip(KnockoutScenePhase);
    }
}
