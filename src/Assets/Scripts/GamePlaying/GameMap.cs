/*
 * Runs a hex-tile arena during a match: per frame it counts down independent timers, makes batches
 * of floor tiles flash and then fall, drops pooled buffs, weapons, hazards and gold onto random
 * tiles, and in Normal mode adds AI players at the central tile. Start must run before Update
 * because it copies each inspector interval into an origin field and builds the pool of auto-fall
 * tiles. Each countdown reloads from its origin value when it expires. The Set methods replace a
 * count and an interval at runtime, and the virtual members let derived maps supply revive
 * positions and position checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Intervals are in seconds, because every countdown is decreased by Time.deltaTime; counts are per
/// batch, except showAICount, which is a running total.
/// </summary>
public class GameMap : MonoBehaviour
{
    /// <summary>
    /// Seconds between floor drops; RandomFall counts it down and reloads it from originFallTimer
    /// after each drop.
    /// </summary>
    [Header("大乱斗地板掉落间隔")]
    public float fallTimer;
    /// <summary>
    /// Lead time before a drop, during which the chosen tiles flash. RandomFall sets it to -1 after
    /// picking so the pick happens once per cycle, then restores it from originTwinkleTipTimer.
    /// </summary>
    [Header("地板闪烁提示时间")]
    public float twinkleTipTimer;
    /// <summary>
    /// RandomBlocks lowers this field to the number of tiles left when fewer remain, and the
    /// lowered value persists for later cycles.
    /// </summary>
    [Header("地板掉落数量")]
    public int fallCount;
    /// <summary>
    /// ShowAI places each new AI player at height 6 over the x/z of this tile's mesh bounds center.
    /// </summary>
    [Header("地板中心点")]
    public HexagonBlock mainHex;
    /// <summary>
    /// Candidate tiles for prop placement and, after Start filters them to FallType.Auto, for floor
    /// drops.
    /// </summary>
    [Header("可掉落的所有地板")]
    public List<HexagonBlock> fallHexagonBlocks;

    [Header("力量buff掉落间隔")]
    public float showPowerBuffTimer;
    [Header("力量buff掉落数量")]
    public int showPowerBuffCount;
    [Header("速度buff掉落间隔")]
    public float showSpeedBuffTimer;
    [Header("速度buff掉落数量")]
    public int showSpeedBuffCount;
    [Header("技能buff掉落间隔")]
    public float showSkillBuffTimer;
    [Header("技能buff掉落数量")]
    public int showSkillBuffCount;
    [Header("血量buff掉落间隔")]
    public float showHPBuffTimer;
    [Header("血量buff掉落数量")]
    public int showHPBuffCount;
    [Header("箱子掉落间隔")]
    public float showPickableTimer;
    [Header("箱子掉落数量")]
    public int showPickableCount;
    [Header("皮搋子掉落间隔")]
    public float showPlungerTimer;
    [Header("皮搋子掉落数量")]
    public int showPlungerCount;
    [Header("火腿掉落间隔")]
    public float showSeveredLimbTimer;
    [Header("火腿掉落数量")]
    public int showSeveredLimbCount;
    [Header("炸弹掉落数量")]
    public int showBombCount;
    [Header("炸弹掉落时间")]
    public float showBombTimer;
    /// <summary>
    /// Total number of AI players still to add; ShowAI decrements it after each spawn and stops
    /// when it reaches zero.
    /// </summary>
    [Header("AI掉落的最大数量")]
    public int showAICount;
    [Header("AI掉落的间隔")]
    public float showAITimer;
    /// <summary>
    /// Consumed once: counted down to zero before the first AI interval starts, and never restored.
    /// </summary>
    [Header("AI掉落的延迟时间")]
    public float showAIDelay;
    [Header("金币-大 掉落间隔")]
    public float showGoldBigTimer;
    [Header("金币-大 掉落数量")]
    public int showGoldBigCount;
    [Header("金币-小 掉落间隔")]
    public float showGoldSmallTimer;
    [Header("金币-小 掉落数量")]
    public int showGoldSmallCount;
    [Header("金蛋 掉落间隔")]
    public float showGoldEggTimer;
    [Header("金蛋 掉落数量")]
    public int showGoldEggCount;
    [Header("导弹 掉落间隔")]
    public float showMissileTimer;
    [Header("导弹 掉落数量")]
    public int showMissleCount;
    [Header("障碍物 掉落间隔")]
    public float showObstacleTimer;
    [Header("障碍物 掉落数量")]
    public int showObstacleCount;

    [Header("开局障碍物掉落点")]
    public List<HexagonBlock> openingPropsShowPoints;
    /// <summary>
    /// Both bounds are inclusive, because ShowOpeningObstacle adds 1 to the max for the exclusive
    /// upper bound of the int overload of Random.Range.
    /// </summary>
    [Header("障碍物 开局掉落数量区间")]
    public int showOpeningObstacleMinCount;
    public int showOpeningObstacleMaxCount;
    /// <summary>
    /// Prefabs instantiated rather than pooled, by both ShowOpeningObstacle and ShowObstacle; an
    /// entry is picked at random each time.
    /// </summary>
    [Header("障碍物 列表")]
    public List<Obstacle> obstacles;

    [Header("角色出生点")]
    public Transform spawnPositionsTransform;

    [Header("马拉松目的地区域")]
    public MarathonTargetArea marathonTargetArea;
    [Header("达标最大人数")]
    public int reachingMaxCount;

    #region 可选调参
    [Header("是否开起地板掉落")]
    public bool isFall = true;
    [Header("是否开起地板闪烁")]
    public bool isTwinkle = true;

    /// <summary>
    /// When its interval expires, each weight is passed to GameUtility.GetProbability, and a false
    /// result skips that batch.
    /// </summary>
    [Header("力量buff掉落概率")]
    public int showPowerBuffProbability = 100;
    [Header("速度buff掉落概率")]
    public int showSpeedBuffProbability = 100;
    [Header("技能buff掉落概率")]
    public int showSkillBuffProbability = 100;
    [Header("血量buff掉落概率")]
    public int showHPBuffProbability = 100;
    [Header("箱子掉落概率")]
    public int showPickableProbability = 100;
    [Header("皮搋子掉落概率")]
    public int showPlungerProbability = 100;
    [Header("火腿掉落概率")]
    public int showSeveredLimbProbability = 100;
    [Header("炸弹掉落概率")]
    public int showBombProbability = 100;
    [Header("金币-大 掉落概率")]
    public int showGoldBigProbability = 100;
    [Header("金币-小 掉落概率")]
    public int showGoldSmallProbability = 100;
    [Header("导弹 掉落概率")]
    public int showMissleProbability = 100;
    [Header("障碍物 掉落概率")]
    public int showObstacleProbability = 100;
    #endregion
    /// <summary>
    /// Interval values captured in Start or replaced by the Set methods; each countdown reloads
    /// from its origin value on expiry.
    /// </summary>
    private float originShowAITimer;
    private float originFallTimer;
    private float originTwinkleTipTimer;

    /// <summary>
    /// Auto-fall tiles not yet chosen. RandomBlocks removes each pick, so a tile is chosen at most
    /// once per match and the pool shrinks until it is empty.
    /// </summary>
    private List<HexagonBlock> autos;
    private float originBuffTimer;
    private float originPickableTimer;
    private float originPlungerTimer;
    private float originSeveredLimbTimer;
    private float originBombTimer;
    private float originGoldBigTimer;
    private float originGoldSmallTimer;
    private float originSpeedBuffTimer;
    private float originGoldEggTimer;
    private float originSkillBuffTimer;
    private float originMissleTimer;
    private float originObstacleTimer;
    private float originHPBuffTimer;
    /// <summary>
    /// Tiles picked for the current cycle: RandomBlocks fills it when flashing starts, and
    /// RandomFall flags its tiles to fall when the cycle ends.
    /// </summary>
    private List<HexagonBlock> randomBlocks = new List<HexagonBlock>();

    public List<BuffObject> BuffObjects { get; set; } = new List<BuffObject>();
    public List<MapObject> MapObjects { get; set; } = new List<MapObject>();
    /// <summary>
    /// 已到达的玩家数量
    /// </summary>
    public int ReachingCount { get; set; }
    /// <summary>
    /// 马拉松是否开始了
    /// </summary>
    public bool IsStartMarathon { get; private set; }

    /// <summary>
    /// A derived class overriding this must call it. Otherwise every origin interval stays 0 and
    /// autos stays null, and RandomBlocks reads autos.Count.
    /// </summary>
    protected virtual void Start()
    {
        originFallTimer = fallTimer;
        originTwinkleTipTimer = twinkleTipTimer;

        //初始化地板类型
        autos = fallHexagonBlocks.Where(x => x.fallType == HexagonBlock.FallType.Auto).ToList();

        //刷新道具timer
        originBuffTimer = showPowerBuffTimer;
        originPickableTimer = showPickableTimer;
        originPlungerTimer = showPlungerTimer;
        originBombTimer = showBombTimer;
        originShowAITimer = showAITimer;
        originGoldBigTimer = showGoldBigTimer;
        originGoldSmallTimer = showGoldSmallTimer;
        originSpeedBuffTimer = showSpeedBuffTimer;
        originGoldEggTimer = showGoldEggTimer;
        originSkillBuffTimer = showSkillBuffTimer;
        originMissleTimer = showMissileTimer;
        originObstacleTimer = showObstacleTimer;
        originHPBuffTimer = showHPBuffTimer;
        originSeveredLimbTimer = showSeveredLimbTimer;

    }
    #region 开局显示障碍物
    /// <summary>
    /// Instantiates a random number of obstacle prefabs, each on a different tile taken from list.
    /// The tiles are removed from the caller's list, so the list is consumed. Each obstacle is
    /// placed 5 units above its tile's mesh center height.
    /// </summary>
    protected virtual void ShowOpeningObstacle(List<HexagonBlock> list)
    {
        if (list.Count <= 0) { return; }
        //生成障碍物
        var count = UnityEngine.Random.Range(showOpeningObstacleMinCount, showOpeningObstacleMaxCount + 1);
        for (int i = 0; i < count; i++)
        {
            var index = UnityEngine.Random.Range(0, obstacles.Count);
            Obstacle obstacle = Instantiate(obstacles[index]);
            var indexHex = UnityEngine.Random.Range(0, list.Count);
            HexagonBlock hexagonBlock = list[indexHex];
            // Removing the chosen tile keeps two obstacles from landing on one tile within this
            // call.
            list.RemoveAt(indexHex);
            var v = hexagonBlock.Mesh.bounds.center;
            obstacle.transform.position = new Vector3(v.x, v.y + 5f, v.z);
        }
    }
    #endregion

    #region 显示道具
    /// <summary>
    /// The per-frame order is floor cycle, then props, then AI. Props in Normal mode depend on
    /// which tiles are already flashing. Once the state is End, nothing advances and all countdowns
    /// freeze.
    /// </summary>
    protected virtual void Update()
    {
        if (GameSceneController.instance.CurrentGameState == GameState.End) { return; }
        //掉落地板
        RandomFall();

        //掉落道具
        ShowProps();

        //掉落AI
        if (GameController.instance && GameController.instance.GameMode == GameMode.Normal)
        {
            ShowAI();
        }
    }

    /// <summary>
    /// Example: fallTimer 10 and twinkleTipTimer 3. After about 7 s the countdown drops below 3, so
    /// tiles are picked and flash. About 3 s later it reaches 0 or less, and the picked tiles are
    /// flagged to fall. Both timers then reload and the cycle repeats.
    /// </summary>
    public void RandomFall()
    {
        if (fallTimer > 0f)
        {
            fallTimer -= Time.deltaTime;

            // This runs after the decrement in the same frame. twinkleTipTimer then becomes -1
            // while fallTimer stays positive in this branch, so the test cannot pass again until
            // the reset below.
            if (fallTimer < twinkleTipTimer)
            {
                RandomBlocks();
                twinkleTipTimer = -1f;
            }
        }
        else
        {
            // These tiles were already removed from autos, so they are never picked again. If
            // autos was empty at the flashing point, randomBlocks is empty and nothing falls this
            // cycle.
            foreach (var item in randomBlocks)
            {
                item.isAutoFall = true;
            }
            twinkleTipTimer = originTwinkleTipTimer;
            fallTimer = originFallTimer;
        }
    }
    /// <summary>
    /// Example: 5 tiles in autos and fallCount 8. fallCount is lowered to 5, all five tiles flash
    /// and leave autos, and later calls find autos empty and pick nothing.
    /// </summary>
    private void RandomBlocks()
    {
        randomBlocks.Clear();
        if (autos.Count > 0)
        {
            if (autos.Count <= fallCount)
            {
                fallCount = autos.Count;
            }

            // Count is re-read each pass because the removal below shrinks the list, which keeps
            // the index in range.
            for (int i = 0; i < fallCount; i++)
            {
                var count = autos.Count;
                var index = UnityEngine.Random.Range(0, count);
                var block = autos[index];
                block.Twinkle();
                randomBlocks.Add(block);
                autos.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// In Normal mode, tiles that are currently flashing are filtered out. The filter is rebuilt
    /// each frame, so a tile picked by RandomBlocks this frame is already excluded. Other modes
    /// pass the full list, flashing tiles included. Each Show method runs its own timer, so this is
    /// called per frame even when nothing spawns.
    /// </summary>
    protected void ShowProps()
    {
        if (GameController.instance && GameController.instance.GameMode == GameMode.Normal)
        {
            // The count clamps in the spawners below compare against this filtered size, which can
            // change from frame to frame.
            List<HexagonBlock> fallList = fallHexagonBlocks.Where(x => x.IsTwinkleing == false).ToList();

            ShowPowerBuff(fallList);
            ShowPickable(fallList);
            ShowPlunger(fallList);
            ShowBomb(fallList);
            ShowGold(fallList);
            ShowSpeedBuff(fallList);
            ShowSkillBuff(fallList);
            ShowMissle(fallList);
            ShowObstacle(fallList);
            ShowHPBuff(fallList);
            ShowSeveredLimb(fallList);
        }
        else
        {
            ShowPowerBuff(fallHexagonBlocks);
            ShowPickable(fallHexagonBlocks);
            ShowPlunger(fallHexagonBlocks);
            ShowBomb(fallHexagonBlocks);
            ShowGold(fallHexagonBlocks);
            ShowSpeedBuff(fallHexagonBlocks);
            ShowSkillBuff(fallHexagonBlocks);
            ShowMissle(fallHexagonBlocks);
            ShowObstacle(fallHexagonBlocks);
            ShowHPBuff(fallHexagonBlocks);
            ShowSeveredLimb(fallHexagonBlocks);
        }
    }

    /// <summary>
    /// These steps are shared by the spawn methods below. A count of 0 or less stops the method at
    /// once. Otherwise the timer counts down. On the frame it reaches 0 or less, the timer reloads,
    /// the probability is rolled, and count items are fetched from a pool onto random tiles. Tile
    /// indexes are not removed, so one batch can put several items on the same tile.
    /// </summary>
    private void ShowPowerBuff(List<HexagonBlock> list)
    {
        if (showPowerBuffCount <= 0) { return; }
        if (showPowerBuffTimer > 0f)
        {
            showPowerBuffTimer -= Time.deltaTime;
        }
        else
        {
            // The timer reloads before the roll, so a failed roll still waits a full interval
            // before the next try.
            showPowerBuffTimer = originBuffTimer;
            if (!IsProbability(showPowerBuffProbability)) { return; }
            // The clamp writes back into the field. With 3 eligible tiles and a count of 5, the
            // count becomes 3 for later batches too. An empty list sets it to 0, which ends this
            // item's drops until SetPowerBuff is called.
            if (list.Count <= showPowerBuffCount)
            {
                showPowerBuffCount = list.Count;
            }
            for (int i = 0; i < showPowerBuffCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                // Unity's bool conversion skips list entries that are null or destroyed; a skipped
                // entry still uses one pass of the loop.
                if (fallHexagonBlock)
                {
                    // Fetched from the buff pool by prefab name and buff type; non-gold buffs also
                    // pass GoldType.Big.
                    BuffObject powerBuffObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("PowerBuffObject", BuffObject.BuffType.PowerBuff, GoldBuff.GoldType.Big);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    // The height is a fixed world y of 5, unlike ShowOpeningObstacle, which adds 5
                    // to the tile's own center height.
                    powerBuffObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same countdown, roll, clamp and placement as ShowPowerBuff, using the speed-buff fields and
    /// pool prefab.
    /// </summary>
    private void ShowSpeedBuff(List<HexagonBlock> list)
    {
        if (showSpeedBuffCount <= 0) { return; }
        if (showSpeedBuffTimer > 0f)
        {
            showSpeedBuffTimer -= Time.deltaTime;
        }
        else
        {
            showSpeedBuffTimer = originSpeedBuffTimer;
            if (!IsProbability(showSpeedBuffProbability)) { return; }
            if (list.Count <= showSpeedBuffCount)
            {
                showSpeedBuffCount = list.Count;
            }
            for (int i = 0; i < showSpeedBuffCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    BuffObject speedBuffObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("SpeedBuffObject", BuffObject.BuffType.SpeedBuff, GoldBuff.GoldType.Big);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    speedBuffObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as ShowPowerBuff, using the skill-buff count, timer, weight and prefab.
    /// </summary>
    private void ShowSkillBuff(List<HexagonBlock> list)
    {
        if (showSkillBuffCount <= 0) { return; }
        if (showSkillBuffTimer > 0f)
        {
            showSkillBuffTimer -= Time.deltaTime;
        }
        else
        {
            showSkillBuffTimer = originSkillBuffTimer;
            if (!IsProbability(showSkillBuffProbability)) { return; }
            if (list.Count <= showSkillBuffCount)
            {
                showSkillBuffCount = list.Count;
            }
            for (int i = 0; i < showSkillBuffCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    BuffObject skillBuffObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("SkillBuffObject", BuffObject.BuffType.SkillBuff, GoldBuff.GoldType.Big);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    skillBuffObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as ShowPowerBuff, using the health buff fields. This interval has no Set method,
    /// so it changes only through the inspector value captured in Start.
    /// </summary>
    private void ShowHPBuff(List<HexagonBlock> list)
    {
        if (showHPBuffCount <= 0) { return; }
        if (showHPBuffTimer > 0f)
        {
            showHPBuffTimer -= Time.deltaTime;
        }
        else
        {
            showHPBuffTimer = originHPBuffTimer;
            if (!IsProbability(showHPBuffProbability)) { return; }
            if (list.Count <= showHPBuffCount)
            {
                showHPBuffCount = list.Count;
            }
            for (int i = 0; i < showHPBuffCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    BuffObject hpBuffObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("HelthPointBuff", BuffObject.BuffType.HelthPointBuff, GoldBuff.GoldType.Big);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    hpBuffObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as ShowPowerBuff, but the item comes from the map-object pool as a Pickable.
    /// </summary>
    void ShowPickable(List<HexagonBlock> list)
    {
        if (showPickableCount <= 0) { return; }
        if (showPickableTimer > 0f)
        {
            showPickableTimer -= Time.deltaTime;
        }
        else
        {
            showPickableTimer = originPickableTimer;
            if (!IsProbability(showPickableProbability)) { return; }
            if (list.Count <= showPickableCount)
            {
                showPickableCount = list.Count;
            }
            for (int i = 0; i < showPickableCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MapObject pickableObject = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    pickableObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same steps, with the weapon taken from the melee weapon pool under the Plungers prefab path.
    /// </summary>
    void ShowPlunger(List<HexagonBlock> list)
    {
        if (showPlungerCount <= 0) { return; }
        if (showPlungerTimer > 0f)
        {
            showPlungerTimer -= Time.deltaTime;
        }
        else
        {
            showPlungerTimer = originPlungerTimer;
            if (!IsProbability(showPlungerProbability)) { return; }
            if (list.Count <= showPlungerCount)
            {
                showPlungerCount = list.Count;
            }
            for (int i = 0; i < showPlungerCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MeleeWeapon plunger = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    plunger.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Shares the pool and the Plungers prefab folder with ShowPlunger, but requests the
    /// SeveredLimb weapon type.
    /// </summary>
    void ShowSeveredLimb(List<HexagonBlock> list)
    {
        if (showSeveredLimbCount <= 0) { return; }
        if (showSeveredLimbTimer > 0f)
        {
            showSeveredLimbTimer -= Time.deltaTime;
        }
        else
        {
            showSeveredLimbTimer = originSeveredLimbTimer;
            if (!IsProbability(showSeveredLimbProbability)) { return; }
            if (list.Count <= showSeveredLimbCount)
            {
                showSeveredLimbCount = list.Count;
            }
            for (int i = 0; i < showSeveredLimbCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MeleeWeapon severedLimb = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get("Plungers/SeveredLimb", MeleeWeapon.MeleeWeaponType.SeveredLimb);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    severedLimb.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as the other map-object spawners, requesting the Bomb prefab and type.
    /// </summary>
    void ShowBomb(List<HexagonBlock> list)
    {
        if (showBombCount <= 0) { return; }
        if (showBombTimer > 0f)
        {
            showBombTimer -= Time.deltaTime;
        }
        else
        {
            showBombTimer = originBombTimer;
            if (!IsProbability(showBombProbability)) { return; }
            if (list.Count <= showBombCount)
            {
                showBombCount = list.Count;
            }
            for (int i = 0; i < showBombCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MapObject bombObject = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Bomb", MapObject.MapObjectType.Bomb);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    bombObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Example: delay 5, interval 10, count 3. Nothing happens for 5 s. The first AI arrives after
    /// a further 10 s, because showAITimer starts from its inspector value. Then another arrives
    /// every 10 s until three have been added.
    /// </summary>
    void ShowAI()
    {
        if (GameSceneController.instance.CurrentGameState == GameState.End) { return; }
        if (showAIDelay > 0)
        {
            showAIDelay -= Time.deltaTime;
            // Returning here keeps the interval countdown from starting until the delay has fully
            // run out.
            return;
        }
        if (showAICount <= 0) { return; }

        if (showAITimer > 0f)
        {
            showAITimer -= Time.deltaTime;
        }
        else
        {
            // A new player record is created through PlayerManager and its scene object is built
            // by GameSceneController; its playerRoot is then moved over the center tile.
            var playerData = Utils.Singleton<PlayerManager>.Instance.AddPlayer();
            var playerObj = GameSceneController.instance.AddPlayerObject(playerData);

            var v = mainHex.Mesh.bounds.center;
            playerObj.playerRoot.transform.position = new Vector3(v.x, 6f, v.z);

            showAITimer = originShowAITimer;
            showAICount--;
        }
    }

    /// <summary>
    /// Runs three independent countdowns: big gold, small gold and gold eggs. There is no early
    /// return on a zero count, so a zero count spawns nothing while the timers keep cycling.
    /// </summary>
    private void ShowGold(List<HexagonBlock> list)
    {
        if (showGoldBigTimer > 0f)
        {
            showGoldBigTimer -= Time.deltaTime;
        }
        else
        {
            showGoldBigTimer = originGoldBigTimer;
            if (IsProbability(showGoldBigProbability))
            {
                if (list.Count <= showGoldBigCount)
                {
                    showGoldBigCount = list.Count;
                }
                string bigName = "Gold_Big";
                // In Knockout mode the star variants of the prefab are requested; the buff type
                // and gold size passed to the pool stay the same.
                if (GameController.instance && GameController.instance.GameMode == GameMode.Knockout)
                {
                    bigName = "Gold_BigStar";
                }
                for (int i = 0; i < showGoldBigCount; i++)
                {
                    //随机取一个可掉落地板
                    var index = UnityEngine.Random.Range(0, list.Count);
                    HexagonBlock fallHexagonBlock = list[index];
                    if (fallHexagonBlock)
                    {
                        BuffObject goldObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get(bigName, BuffObject.BuffType.Gold, GoldBuff.GoldType.Big);

                        var v = fallHexagonBlock.Mesh.bounds.center;
                        goldObject.transform.position = new Vector3(v.x, 5f, v.z);
                    }
                }
            }
        }

        // Small gold repeats the big-gold steps with its own timer, weight and count, and passes
        // GoldType.Small to the pool.
        if (showGoldSmallTimer > 0f)
        {
            showGoldSmallTimer -= Time.deltaTime;
        }
        else
        {
            showGoldSmallTimer = originGoldSmallTimer;
            if (IsProbability(showGoldSmallProbability))
            {
                if (list.Count <= showGoldSmallCount)
                {
                    showGoldSmallCount = list.Count;
                }
                string smallName = "Gold_Small";
                if (GameController.instance && GameController.instance.GameMode == GameMode.Knockout)
                {
                    smallName = "Gold_SmallStar";
                }
                for (int i = 0; i < showGoldSmallCount; i++)
                {
                    //随机取一个可掉落地板
                    var index = UnityEngine.Random.Range(0, list.Count);
                    HexagonBlock fallHexagonBlock = list[index];
                    if (fallHexagonBlock)
                    {
                        BuffObject goldObject = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get(smallName, BuffObject.BuffType.Gold, GoldBuff.GoldType.Small);

                        var v = fallHexagonBlock.Mesh.bounds.center;
                        goldObject.transform.position = new Vector3(v.x, 5f, v.z);
                    }
                }
            }
        }

        // Gold eggs have no probability roll, come from the melee weapon pool, and reload their
        // timer after the batch instead of before it.
        if (showGoldEggTimer > 0f)
        {
            showGoldEggTimer -= Time.deltaTime;
        }
        else
        {
            if (list.Count <= showGoldEggCount)
            {
                showGoldEggCount = list.Count;
            }
            for (int i = 0; i < showGoldEggCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MeleeWeapon goldEgg = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    goldEgg.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
            showGoldEggTimer = originGoldEggTimer;
        }
    }

    /// <summary>
    /// Same steps as the other map-object spawners, requesting the Missile prefab and type.
    /// </summary>
    private void ShowMissle(List<HexagonBlock> list)
    {
        if (showMissleCount <= 0) { return; }
        if (showMissileTimer > 0f)
        {
            showMissileTimer -= Time.deltaTime;
        }
        else
        {
            showMissileTimer = originMissleTimer;
            if (!IsProbability(showMissleProbability)) { return; }
            if (list.Count <= showMissleCount)
            {
                showMissleCount = list.Count;
            }
            for (int i = 0; i < showMissleCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    MapObject missleObject = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Missile", MapObject.MapObjectType.Missile);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    missleObject.transform.position = new Vector3(v.x, 5f, v.z);
                }
            }
        }
    }

    /// <summary>
    /// Same countdown, roll and clamp, but each obstacle is instantiated from a random prefab in
    /// obstacles and placed exactly at the tile's mesh center, with no height offset.
    /// </summary>
    private void ShowObstacle(List<HexagonBlock> list)
    {
        if (showObstacleCount <= 0) { return; }
        if (showObstacleTimer > 0f)
        {
            showObstacleTimer -= Time.deltaTime;
        }
        else
        {
            showObstacleTimer = originObstacleTimer;
            if (!IsProbability(showObstacleProbability)) { return; }
            if (list.Count <= showObstacleCount)
            {
                showObstacleCount = list.Count;
            }
            for (int i = 0; i < showObstacleCount; i++)
            {
                //随机取一个可掉落地板
                var index = UnityEngine.Random.Range(0, list.Count);
                HexagonBlock fallHexagonBlock = list[index];
                if (fallHexagonBlock)
                {
                    var index2 = UnityEngine.Random.Range(0, obstacles.Count);
                    Obstacle obstacle = Instantiate(obstacles[index2]);

                    var v = fallHexagonBlock.Mesh.bounds.center;
                    obstacle.transform.position = v;
                }
            }
        }
    }
    #endregion

    #region 设置数量和timer
    /// <summary>
    /// Each Set method overwrites the count, restarts the current countdown at timer, and stores
    /// timer as the interval for later cycles. This is also how a count lowered to 0 by a clamp can
    /// be brought back.
    /// </summary>
    public void SetPowerBuff(int count, float timer)
    {
        showPowerBuffCount = count;
        showPowerBuffTimer = timer;

        originBuffTimer = timer;
    }

    public void SetPlunger(int count, float timer)
    {
        showPlungerCount = count;
        showPlungerTimer = timer;

        originPlungerTimer = timer;
    }

    public void SetPickable(int count, float timer)
    {
        showPickableCount = count;
        showPickableTimer = timer;

        originPickableTimer = timer;
    }

    public void SetBomb(int count, float timer)
    {
        showBombCount = count;
        showBombTimer = timer;
        originBombTimer = timer;
    }

    public void SetGoldBig(int count, float timer)
    {
        showGoldBigCount = count;
        showGoldBigTimer = timer;
        originGoldBigTimer = timer;
    }

    public void SetGoldSmall(int count, float timer)
    {
        showGoldSmallCount = count;
        showGoldSmallTimer = timer;
        originGoldSmallTimer = timer;
    }

    public void SetSpeedBuff(int count, float timer)
    {
        showSpeedBuffCount = count;
        showSpeedBuffTimer = timer;
        originSpeedBuffTimer = timer;
    }

    /// <summary>
    /// Because ShowGold has no zero-count return, setting the egg count to 0 stops eggs from
    /// spawning while the egg timer keeps cycling.
    /// </summary>
    public void SetGoldEgg(int count, float timer)
    {
        showGoldEggCount = count;
        showGoldEggTimer = timer;
        originGoldEggTimer = timer;
    }

    public void SetSkillBuff(int count, float timer)
    {
        showSkillBuffCount = count;
        showSkillBuffTimer = timer;
        originSkillBuffTimer = timer;
    }

    public void SetMissle(int count, float timer)
    {
        showMissleCount = count;
        showMissileTimer = timer;
        originMissleTimer = timer;
    }

    public void SetSeveredLimb(int count, float timer)
    {
        showSeveredLimbCount = count;
        showSeveredLimbTimer = timer;
        originSeveredLimbTimer = timer;
    }
    #endregion

    /// <summary>
    /// 后面复活时随机
    /// </summary>
    /// <returns></returns>
    public virtual Vector3 GetRandomRevivePlayerPos()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// 是否安全
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public virtual bool IsPositionSafe(Vector3 target)
    {
        return true;
    }
    /// <summary>
    /// Every spawner with a probability field rolls its weight through this wrapper around
    /// GameUtility.GetProbability.
    /// </summary>
    private bool IsProbability(int weight)
    {
        return GameUtility.GetProbability(weight);
    }
}
