/*
 * Sets up and runs one match scene. OnEnable picks a map from the chosen series and round, or from
 * the tutorial index, activates it and stores it as GameController's CurrentMap. In Knockout mode
 * the camera first pans from cameraOpeningPos, and after the KnockoutView opening the Opening
 * coroutine initialises the players; other modes initialise at once and let Running finish a few
 * frames later. Init creates a PlayerObject for each PlayerData, places it on the next spawn point
 * and equips it. Once InitCompleted is set, Update drives PlayerManager, per-mode AI cheating and
 * the match timer, while SetGameState handles the end of the game and reports the duration and the
 * major player's deaths.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using View;

public class GameSceneController : MonoBehaviour
{
    /// <summary>
    /// Scene-side map objects for one map series; OnEnable selects an entry by mapId and indexes
    /// gameMaps with the map data's mapIndex.
    /// </summary>
    [Serializable]
    public class GameSceneData
    {
        public int mapId;
        public List<GameMap> gameMaps;
    }
    
    /// <summary>
    /// Assigned in Start and cleared in OnDestroy; because OnEnable runs before Start, instance is
    /// still null while OnEnable sets up the map.
    /// </summary>
    public static GameSceneController instance;
    
    public GameState CurrentGameState { get; private set; }
    /// <summary>
    /// Becomes true only at the end of Opening or Running; Update here and KnockoutScene.Update do
    /// nothing until then.
    /// </summary>
    public bool InitCompleted { get; private set; }
    
    /// <summary>
    /// Filled in child order from the current map's spawn transform by InitSpawnPositions and
    /// consumed front-first by RandomSpawnPosition.
    /// </summary>
    private List<Vector3> spawnPositions;

    
    //majorPlayer 主要玩家的引用
    private PlayerObject majorPlayer;

    /// <summary>
    /// Shared by the point race and knockout score cheats; only one of them runs for a given game
    /// mode.
    /// </summary>
    private float aiCheatingTimer;
    
    /// <summary>
    /// 游戏状态改变回调
    /// </summary>
    public Action<GameState> OnGameStateChange;
    
    //OnPlayerSpawn 主角玩家生成时回调
    public Action<PlayerData> OnPlayerSpawn;

    // onPlayerDied 玩家被击杀时回调
    public Action<int, int> onPlayerDied;

    /// <summary>
    /// Invoked once initialisation finishes, just before InitCompleted is set.
    /// </summary>
    public Action onInitCompleted;

    //cameraOpeningPos 摄像机打开位置 渐变会用到的引用，已配置
    public Vector3 cameraOpeningPos;

    //gameCamera 游戏摄像机 已配置
    public GameCamera gameCamera;
    
    // knockoutView 淘汰赛UI界面 注入管理
    public KnockoutView knockoutView;

    //技能按钮
    public View.SkillButton skillButton;

    //gameSceneDatas 游戏场景数据 数据管理

    public List<GameSceneData> gameSceneDatas;
    public PlayerReviveImage playerReviveImage;

    /// <summary>
    /// Index into the selected GameSceneData.gameMaps.
    /// </summary>
    private int mapIndex;

    /// <summary>
    /// Seconds accumulated by Update while initialised and not in the End state; passed to
    /// SetInGame when the game ends.
    /// </summary>
    private float oneGameDuration;
    /// <summary>
    /// Incremented by OnPlayerDied only for ally 1.
    /// </summary>
    private int majorDiedCount;

    /// <summary>
    /// Separate timer for the knockout healing cheat, so it does not interfere with the experience
    /// cheat's aiCheatingTimer.
    /// </summary>
    private float knockoutAIAddHpTimer;
    
    private void OnEnable()
    {
        //生成地图
        int mapId = 0;
        GameMap gameMap;
        if(GameController.instance.GameMode != GameMode.Tutorial)
        {
            var mapSeriesData = GameController.instance.ChooseMapData;

            // The round is looked up per mode and series and then indexes the series' maps; the
            // same lookup is repeated in the cheat methods.
            var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,mapSeriesData.id);
            var mapData = mapSeriesData.maps[mapRound];
            
            mapIndex = mapData.mapIndex;
            mapId = mapSeriesData.id;
        }
        //教学关卡
        else
        {
            int tutorialIndex = Utils.Singleton<UserManager>.Instance.GetTutorialIndex();
            Debug.Log(tutorialIndex);
            // The tutorial index is offset by 4 to get the map index, e.g. tutorial index 5
            // selects gameMaps[1].
            mapIndex = tutorialIndex - 4;
            // The tutorial forces these PlayerManager and mode settings before Init creates its
            // players.
            PlayerManager.playerMaxCount = 13;
            GameController.instance.ChooseModeID = 1002;
        }
        
        //遍历当前生成的地图，根据mapIndex（地图编号）再找到相应的地图(如遍历1，2，3，4，找到1)，再将其setActive（true），其余地图皆为false
        List<GameMap> list = GetGameSceneData(mapId).gameMaps;
        gameMap = list[mapIndex];
        // All maps of the series are hidden before the selected one is shown, so only one stays
        // active.
        foreach (var map in list)
        {
            map.gameObject.SetActive(false);
        }
        gameMap.gameObject.SetActive(true);
        // CurrentMap must be set before InitSpawnPositions, which reads the spawn transform from
        // it.
        GameController.instance.CurrentMap = gameMap;
        //如果为淘汰模式则实行渐变
        if (GameController.instance.GameMode == GameMode.Knockout)
        {
            //将Camera的位置设置为cameraOpeningPos，待会游戏开始时从这个位置移动到Main机位置，用到了DOMove函数
            gameCamera.transform.position = cameraOpeningPos;
            
            //获取游戏地图出生点位置
            InitSpawnPositions();
            
            //保存Camera的目标点，待会函数移动到该位置
            Vector3 targetPos = spawnPositions[0] + gameCamera.NormalVision;
            // The chain is a 2-second camera move, then the KnockoutView opening, whose callback
            // starts Opening; players are only created 0.5 seconds after that.
            gameCamera.transform.DOMove(targetPos,2f).onComplete += () => knockoutView.OnOpening(() => StartCoroutine(Opening()));
        }
        else
        {   //非淘汰模式
            // Spawn positions are read first because Init places every player on one of them.
            InitSpawnPositions();
            Init();
            StartCoroutine(Running());
        }
    }
    
    private void Start()
    {
        instance = this;
    }

    private void Update()
    {
        // Nothing runs before initialisation completes, including the cheats and the timer.
        if (!InitCompleted) return;
        PlayerManager.Instance.Update();
        AICheating();
        // PlayerManager and the cheats keep updating after the End state; only the duration timer
        // stops.
        if(CurrentGameState == GameState.End)return;
        oneGameDuration += Time.deltaTime;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void Init()
    {
        // New player data is created in the tutorial or when PlayerManager holds none; otherwise
        // the existing PlayerData entries are reused and only their scene objects are rebuilt.
        if(GameController.instance.GameMode == GameMode.Tutorial || PlayerManager.Instance.GetPlayers() == null || PlayerManager.Instance.GetPlayers().Count <= 0) PlayerManager.Instance.InitPlayers();
        InitPlayerObject();
        // Subscribes the death counter so that major player deaths are counted for the end-of-game
        // report.
        onPlayerDied += OnPlayerDied;
    }

    //初始化玩家物体
    private void InitPlayerObject()
    {
        // Each player consumes one spawn point, so the map needs at least as many spawn children
        // as there are players, or RandomSpawnPosition throws.
        foreach (var player in PlayerManager.Instance.GetPlayers())
        {
            int characterID = player.Character.ID;
            var sceneObject = LoadSceneObject(characterID);
            // A loaded prefab that is not a PlayerObject is still instantiated but is left
            // unconfigured.
            if (sceneObject is PlayerObject playerObject)
            {
                playerObject.ally = player.ally;

                playerObject.SetPlayerData(player);
                // The equipment bonus is attached to the character before SetSceneObjectData
                // passes that character to the object.
                player.Character.SetEquipmentBonus(playerObject.equipmentBonus);
                playerObject.SetSceneObjectData(player.Character);
                //设置地图生成位置
                playerObject.playerRoot.transform.position = RandomSpawnPosition();
                // The back-reference is set before Equip, because Equip reaches the data through
                // the player object.
                player.playerObject = playerObject;
                Equip(playerObject);
                if (playerObject.IsMajor())
                {
                    majorPlayer = playerObject;
                }
            }
        }
        UnityEngine.Debug.Log("Init");
    }

    //AI装备
    private void AIGetEquipment()
    {
        // Builds random equipment for the AI players from the current round's equipment table and
        // equips it onto their existing scene objects.
        var mapSeriesData = GameController.instance.ChooseMapData;

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,mapSeriesData.id);
        var mapData = mapSeriesData.maps[mapRound];
        List<int> equipmentTable = mapData.aICheating.equipmentTable;
        List<int> equipmentIds = new List<int>();
        Debug.Log("equipmentTable:" + equipmentTable.Count);
        //遍历装备表，AIs
        for (int i = 0; i < equipmentTable.Count; i++)
        {
            //装备数量，装备等级
            int equipmentCount = equipmentTable[i];    
            // Table position i holds a count of items with star level i + 1; e.g. the table [2,1]
            // draws two random 1-star ids and one 2-star id.
            int starLevel = i + 1;
            //装备表中星数为1，2，3的装备数量，根据数量做装备
            List<Equipment> equipmentList = GameController.instance.equipmentRepository.GetEquipmentsByStarLevel(starLevel);
            for (int j = 0; j < equipmentCount; j++)
            {
                int randomIndex = UnityEngine.Random.Range(0, equipmentList.Count);
                Equipment equipment = equipmentList[randomIndex];
                equipmentIds.Add(equipment.id);
            }
        }
        
        //equipmentIds装备id，equipmentIds.Count装备数量
        Debug.Log(equipmentIds.Count);
        //playersCache存储此刻的所有玩家的数据，保留x.ally == 1中ally,让所有玩家中ally不为1（主角）的玩家装备上随机等级随机类型的装备 
        List<PlayerData> playersCache = PlayerManager.Instance.GetPlayers().Where(x => x.ally != 1).ToList();
        // Returns before equipping anything when only the major player exists.
        if (playersCache.Count <= 0) return;
        foreach (var id in equipmentIds)
        {
            Debug.Log(id);
        }
        
        for (int i = 0; i < equipmentIds.Count; i++)
        {
            int equipmentId = equipmentIds[i];
            Equipment equipment = GameController.instance.equipmentRepository.GetById(equipmentId);
            int starLevel = equipment.starLevel;
            //随机选择一个AI，PlayerData是关于该AI的所有信息
            int randomIndex = UnityEngine.Random.Range(0, playersCache.Count);
            PlayerData player = playersCache[randomIndex];
            Debug.Log("AI:"+player.ally);
            //装备数据保存在currentEquipmentIds
            if (!player.currentEquipmentIds.Any(id => GameController.instance.equipmentRepository.GetById(id).equipmentType == equipment.equipmentType))
            {
                player.currentEquipmentIds.Add(equipment.id);
            }
            // Iterates backwards because matching ids are removed during the loop. E.g. with a
            // 2-star helmet held and a 3-star helmet drawn, the 2-star is removed and the 3-star
            // added; a 1-star draw changes nothing.
            for (int j = player.currentEquipmentIds.Count - 1; j >= 0; j--)
            {
                //每把装备根据id保存在currentEquipmentIds中，先根据id取出装备信息
                int currentEquipmentId = player.currentEquipmentIds[j];
                Equipment currentEquipment = GameController.instance.equipmentRepository.GetById(currentEquipmentId);
                //类型相同且原装备星数不高于新装备
                if (currentEquipment.equipmentType == equipment.equipmentType 
                    && currentEquipment.starLevel <= equipment.starLevel)
                {
                    //去掉那些比现在的装备星数低的装备Remove
                    player.currentEquipmentIds.Remove(currentEquipmentId);
                    if (!player.currentEquipmentIds.Contains(equipment.id))
                    {
                        //更新列表
                        player.currentEquipmentIds.Add(equipment.id);
                    }
                }
            }

        }

        // Each kept id is instantiated fresh from the repository and equipped onto
        // player.playerObject, so this must run after the scene objects exist.
        foreach (PlayerData player in playersCache)
        {
            foreach (int equipId in player.currentEquipmentIds)
            {
                Debug.Log("AI："+player.ally+"装备:"+equipId);
            }
            foreach (var id in player.currentEquipmentIds)
            {
                // equip
                UnityEngine.Object.Instantiate(GameController.instance.equipmentRepository.GetById(id)).Equip(player.playerObject);
            }
        }
    }

    //将玩家装备和道具对象化，放入角色中
    private void Equip(PlayerObject player)
    {
        //主角玩家
        if (player.IsMajor())
        {
            foreach (var id in Utils.Singleton<UserManager>.Instance.GetEquipmentsById(player.GetData().ID))
            {
                UnityEngine.Object.Instantiate(GameController.instance.equipmentRepository.GetById(id)).Equip(player);
            }
        }
        //不是的话则先卸载装备，然后再装备
        else
        {
            // Other players first unequip copies of everything the object already lists, then
            // copies of their stored ids, then equip their stored ids; each step instantiates a
            // new copy from the repository.
            foreach (Equipment equipmentItem in player.GetPlayerData().playerObject.Equipments)
            {
                UnityEngine.Object.Instantiate(GameController.instance.equipmentRepository.GetById(equipmentItem.id))
                    .Unequip(player);
            }
            foreach (var id in player.GetPlayerData().currentEquipmentIds)
            {
                // Unequip
                UnityEngine.Object.Instantiate(GameController.instance.equipmentRepository.GetById(id))
                    .Unequip(player);
            }         
            foreach (var id in player.GetPlayerData().currentEquipmentIds)
            {
                // equip
                UnityEngine.Object.Instantiate(GameController.instance.equipmentRepository.GetById(id))
                    .Equip(player);
            }
        }
    }

    //增加玩家物体
    public PlayerObject AddPlayerObject(PlayerData playerData)
    {
        // The spawn list is rebuilt on every call, so the new object always lands on the map's
        // first spawn point unless the caller moves it.
        InitSpawnPositions();
        int characterID = playerData.Character.ID;
        var sceneObject = LoadSceneObject(characterID);
        // Returns null when the loaded prefab is not a PlayerObject.
        if (sceneObject is not PlayerObject playerObject) return null;
        playerObject.ally = playerData.ally;
        // The major player reference is replaced so that PlaySkill targets the newest major
        // object.
        if (playerObject.IsMajor())
        {
            majorPlayer = playerObject;
        }

        playerObject.SetPlayerData(playerData);
        playerData.Character.SetEquipmentBonus(playerObject.equipmentBonus);
        playerObject.SetSceneObjectData(playerData.Character);
        //设置地图生成位置
        playerObject.playerRoot.transform.position = RandomSpawnPosition();
        playerData.playerObject = playerObject;
        Equip(playerObject);
        return playerObject;
    }

    //再次生成玩家
    public void RevivePlayer(int ally)
    {
        // Respawns a player by building a new object through AddPlayerObject, then moving it to a
        // random revive point from the current map.
        PlayerData playerData = Utils.Singleton<PlayerManager>.Instance.GetPlayer(ally);
        PlayerObject playerObject = AddPlayerObject(playerData);
        playerObject.playerRoot.transform.position = GameController.instance.CurrentMap.GetRandomRevivePlayerPos();
        playerObject.playerRoot.isDied = false;
        // The dead flag is cleared and OnPlayerDead is raised with false, so listeners treat the
        // player as alive again.
        playerObject.GetPlayerData().OnPlayerDead?.Invoke(false);
        if (ally == 1)
        {
            // The camera is reset only for the major player, ally 1.
            GameCamera.instance.ResetTransform();
        }
        OnPlayerSpawn?.Invoke(playerData);
    }
    /// <summary>
    /// Same as the overload above, but places the player at the given revivePoint.
    /// </summary>
    public void RevivePlayer(int ally,Vector3 revivePoint) {
        PlayerData playerData = Utils.Singleton<PlayerManager>.Instance.GetPlayer(ally);
        PlayerObject playerObject = AddPlayerObject(playerData);
        playerObject.playerRoot.transform.position = revivePoint;
        playerObject.playerRoot.isDied = false;
        playerObject.GetPlayerData().OnPlayerDead?.Invoke(false);
        if (ally == 1)
        {
            GameCamera.instance.ResetTransform();
        }
        OnPlayerSpawn?.Invoke(playerData);
    }




    //游戏开场，渐入协程
    private IEnumerator Opening()
    {
        // Runs after the knockout opening; players are created here rather than in OnEnable.
        yield return new WaitForSeconds(0.5f);
        Init();
        skillButton.gameObject.SetActive(true);
        // The camera offset is applied after Init, so it is set once the players exist.
        gameCamera.SetOffset();
        onInitCompleted?.Invoke();
        InitCompleted = true;
    }

    //游戏开始默认部分
    private IEnumerator Running()
    {
        // Waits three frames before reporting completion.
        yield return null;
        yield return null;
        yield return null;
        onInitCompleted.Invoke();
        InitCompleted = true;
    }

    //初始化出生点位置
    private void InitSpawnPositions()
    {
        // A new list is built on each call, restoring every spawn point in child order.
        spawnPositions = new List<Vector3>();
        var spawnPositionsTransform = GameController.instance.CurrentMap.spawnPositionsTransform;
        for (int i = 0; i < spawnPositionsTransform.childCount; i++)
        {
            spawnPositions.Add((spawnPositionsTransform.GetChild(i)).transform.position);
        }
    }

    //取出下一个出生点位置
    public Vector3 RandomSpawnPosition()
    {
        // Returns the first remaining spawn point and removes it, so successive calls walk the
        // spawn children in order; the call throws once the list is empty.
        Vector3 spawnPosition = spawnPositions[0];
        spawnPositions.RemoveAt(0);
        return spawnPosition;
    }

    //加载场景物体
    public SceneObject LoadSceneObject(int id)
    {
        // Loads from the Resources path "SceneObject/" plus the id; e.g. id 3 loads
        // "SceneObject/3".
        return UnityEngine.Object.Instantiate(Resources.Load<SceneObject>("SceneObject/" +  id));
    }
    
    public SceneObject LoadSceneObjectSuccedaneum(int id) {
        // Loads "SceneObjectSuccedaneum/Succedaneum" plus the id, e.g.
        // "SceneObjectSuccedaneum/Succedaneum3" for id 3.
        return UnityEngine.Object.Instantiate(Resources.Load<SceneObject>("SceneObjectSuccedaneum/Succedaneum" + id));
    }

    //设置游戏状态
    public void SetGameState(GameState state)
    {
        // Setting the current state again is ignored, so the handlers and listeners fire only on
        // an actual change.
        if (state != CurrentGameState)
        {
            CurrentGameState = state;
            OnGameStateChanged();
        }
    }

    //游戏状态已更改
    private void OnGameStateChanged()
    {
        switch (CurrentGameState)
        {
            case GameState.End:
            case GameState.Spectators:
                // End and Spectators share this path: flag the return to the main scene, save the
                // last role id, show the end UI, then record the duration and the major player's
                // deaths.
                GameController.instance.IsReturnMain = true;
                //记录此次游戏难关
                UserManager.Instance.SetLastRoleId(GameController.instance.ChooseModeID);
                GameOver();
                GameController.Data.SetInGame(oneGameDuration,majorDiedCount);
                break;
            case GameState.Start:
                break;
            case GameState.Prepare:
                break;
            case GameState.Pause:
                break;
        }
        // Listeners are notified for every state change, after the mode-specific handling has run.
        OnGameStateChange?.Invoke(CurrentGameState);
    }

    //游戏结束
    private void GameOver()
    {
        switch (GameController.instance.GameMode)
        {
            case GameMode.Normal:
                // The game counts as won when the only remaining player is ally 1; both outcomes
                // load the Main scene on confirm.
                if(PlayerManager.Instance.GetPlayers().Count == 1 && PlayerManager.Instance.GetPlayers()[0].ally == 1){
                    TipView.instance.Open(true, null, true).OnConfirm(delegate
                    {
                        SceneManager.LoadScene("Main");
                    });
                }
                else
                {
                    TipView.instance.Open(false, null, true).OnConfirm(delegate
                    {
                        SceneManager.LoadScene("Main");
                    });
                }
                // The control buttons and the word view are hidden only in Normal mode.
                CharacterControlView.instance.jumpBtn.gameObject.SetActive(false);
                CharacterControlView.instance.punchBtn.gameObject.SetActive(false);
                WordView.instance.gameObject.SetActive(false);
                
                break;
            case GameMode.PointRace:
                // The gold earned is the major player's total score.
                GameController.Data.SetEachGameGetGold(PlayerManager.Instance.GetMajor().totalScore);
                RankingView.instance.Show();
                break;
            case GameMode.Marathon:
                RankingView.instance.ShowInMarathonMode();
                break;
            case GameMode.None:
                break;
            case GameMode.ArenaCompetition:
                break;
            case GameMode.Knockout:
                break;
            default:
                return;
        }
    }


    //播放技能——将其播放的技能传入playerObject并实行，已放入角色模块
    public void PlaySkill(int id)
    {
        // Uses Unity's object bool conversion, so a destroyed major object is skipped.
        if (majorPlayer)
        {
            majorPlayer.PlaySkill(id);
        }
        
    }

    
    /// <summary>
    /// AI作弊
    /// </summary>
    #region AI作弊

    //AI作弊
    private void AICheating()
    {
        // Only PointRace and Knockout have cheats; the other modes do nothing.
        switch (GameController.instance.GameMode)
        {
            case GameMode.None:
                break;
            case GameMode.Normal:
                break;
            case GameMode.PointRace:
                PointRaceAICheating();
                break;
            case GameMode.ArenaCompetition:
                break;
            case GameMode.Marathon:
                break;
            case GameMode.Knockout:
                KnockoutAICheating();
                break;
            default:
                return;
        }
    }

    //积分赛AI作弊
    private void PointRaceAICheating()
    {
        // Point race cheating stops once the game has ended.
        if(CurrentGameState == GameState.End) return;
        List<PlayerData> playersCache = PlayerManager.Instance.GetPlayers().Where(x => x.ally != 1).ToList();
        if (playersCache.Count <= 0) return;
        
        var mapSeriesData = GameController.instance.ChooseMapData;

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,mapSeriesData.id);
        var mapData = mapSeriesData.maps[mapRound];
        AICheating aICheating = mapData.aICheating;

        // Active only from map round 2 on. Every aICheating.timer seconds one AI gets
        // aICheating.value points; e.g. with timer 10 and value 5, one of playersCache[0..4] gains
        // 5 points every 10 seconds.
        if (mapRound >= 2)
        {
            aiCheatingTimer += Time.deltaTime;
            if (aiCheatingTimer >= aICheating.timer)
            {
                aiCheatingTimer = 0F;
                int randomIndex = UnityEngine.Random.Range(0, 5);
                playersCache[randomIndex].totalScore += aICheating.value;
                UnityEngine.Debug.Log("<color=yellow>玩家:"+ playersCache[randomIndex].ally + "加分:"+ aICheating.value + "</color>");
            }
        }
    }

    //淘汰赛AI作弊
    private void KnockoutAICheating()
    {
        // Knockout cheating keeps running after End because Update calls it regardless of state.
        List<PlayerData> playersCache = PlayerManager.Instance.GetPlayers().Where(x => x.ally != 1).ToList();
        if (playersCache.Count <= 0) return;
        
        var mapSeriesData = GameController.instance.ChooseMapData;

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,mapSeriesData.id);
        var mapData = mapSeriesData.maps[mapRound];
        AICheating aICheating = mapData.aICheating;
        
        if(aICheating.value > 0)
        {
            aiCheatingTimer += Time.deltaTime;
            if (aiCheatingTimer >= aICheating.timer)
            {
                aiCheatingTimer = 0F;
                // Experience goes only to one of the first three non-major players, or to any of
                // them when three or fewer remain; e.g. with seven AI, the pick is from indices 0
                // to 2.
                int maxPlayerCount = 3;
                int randomIndex = 0;
                if (playersCache.Count <= maxPlayerCount)
                {
                    randomIndex = UnityEngine.Random.Range(0, playersCache.Count);
                }
                else
                {
                    randomIndex = UnityEngine.Random.Range(0, maxPlayerCount);
                }
                var playerData = playersCache[randomIndex];
                (playerData.GetPropertyAttach() as KnockoutBonus).AddExp(aICheating.value);
                UnityEngine.Debug.Log("<color=yellow>玩家:"+ playerData.ally + "获取经验:"+ aICheating.value + "</color>");
            }
        }
        
        // Healing runs only while more than 10 AI players remain and addHpValue is positive.
        if(aICheating.addHpValue > 0 && playersCache.Count > 10)
        {
            knockoutAIAddHpTimer += Time.deltaTime;
            if (knockoutAIAddHpTimer >= aICheating.addHpTimer)
            {
                knockoutAIAddHpTimer = 0F;

                // Only AI below PlayerData.TOTAL_HP are candidates; if none is wounded, the timer
                // is still reset and nobody is healed.
                var woundedPlayers = playersCache.Where(x => x.HelthPoint < PlayerData.TOTAL_HP).ToList();
                if (woundedPlayers.Count <= 0)
                {
                    return;
                }
                int randomIndex = UnityEngine.Random.Range(0, woundedPlayers.Count);
                var playerData = woundedPlayers[randomIndex];
                playerData.HelthPoint += aICheating.addHpValue;
                UnityEngine.Debug.Log("<color=cyan>玩家:"+ playerData.ally + "增加血量:"+ aICheating.addHpValue + "</color>");
            }
        }
    }

    #region 回调

    //玩家死亡 回调
    private void OnPlayerDied(int ally, int attackerAlly)
    {
        // Counts only deaths of the major player, ally 1; attackerAlly is not used.
        if (ally == 1)
        {
            majorDiedCount++;
        }
    }
    
    #endregion
    
    #endregion

    // 获取游戏数据
    private GameSceneData GetGameSceneData(int mapId)
    {
        // Returns null when no entry has the given mapId.
        return gameSceneDatas.FirstOrDefault(x => x.mapId == mapId);
    }
    
}
