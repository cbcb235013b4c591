/*
 * Keeps one game controller alive across scene loads, holding the scene object collections, the
 * audio manager, the equipment repository and the chosen mode, role and map series. The first
 * Awake registers the static instance and runs Init. Init creates the shared GlobalData, sets the
 * target frame rate and loads character and map series data. It then picks a map series from the
 * first unlocked role's saved progress, or falls back to the first series and records round 0 for
 * it. Finally it asks UserManager to unlock that series, which spends reputation only if the
 * series is still locked.
 */
using Management;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Set only by the first Awake; UserManager reaches the equipment repository through this
    /// field, so it must be set before equipment checks run.
    /// </summary>
    public static GameController instance = null;

    public GameObject pickableCollection;

    public GameObject bombCollection;

    public GameObject buffCollection;
    
    public GameObject plungerCollection;

    public GameObject fxCollection;

    public GameObject characterDeathAudioCollection;

    public Audio.AudioManager audioManager;

    //装备管理
    public EquipmentRepository equipmentRepository;
    public bool IsVedioRecording;
    public bool IsTraining;
    /// <summary>
    /// Static and created in Init, so per-game results are read through the class rather than
    /// through the controller object.
    /// </summary>
    public static GlobalData Data;

    public GameMode GameMode { get; set; }
    
    /// <summary>
    /// 角色ID
    /// </summary>
    public int ChooseModeID { get; set; }

    /// <summary>
    /// 地图系列Id，会根据角色最近游戏的记录选择
    /// </summary>
    public MapSeriesData ChooseMapData { get; set; }
   
    /// <summary>
    /// 最近展示的地图系列Id，会根据地图轮盘显示的选择
    /// </summary>
    public MapSeriesData LastChooseMapData { get; set; }

    public bool IsReturnMain { get; set; }

    public int Rank { get; set; } = 0;
    
    public GameMap CurrentMap { get; set; }

    /// <summary>
    /// A later copy finds instance already set and skips both DontDestroyOnLoad and Init, so Init
    /// runs once per process.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            Init();
        }
    }

    private void Init()
    {
        Data = new GlobalData();
        
        Application.targetFrameRate = 60;
        
        Utils.Singleton<CharacterManager>.Instance.InitCharacterData();
        MapSeriesManager.Init();
        //取第一个已解锁角色选择的地图系列，否则选择第一个地图系列
        //取第一个已解锁角色Id和上次选择的地图系列
        var roleId = Utils.Singleton<UserManager>.Instance.GetUnlockedRoles()[0];
        var lastChooseSeriesId = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapSeriesId(roleId);
        var lastSeriesData = MapSeriesManager.GetMapSeriesDataById(lastChooseSeriesId);
        if (lastSeriesData == null)
        {
            ChooseMapData = MapSeriesManager.GetMapSeriesDatas()[0];
            Utils.Singleton<UserManager>.Instance.SetRoleMapRound(roleId,ChooseMapData.id,0);
        }
        else
        {
            ChooseMapData = lastSeriesData;
        }
        Utils.Singleton<UserManager>.Instance.UnlockedMap(ChooseMapData.id);
        Player.AprMotionFactory.Init();
            
        Debug.Log("Game Controller Init");
    }
    
    /// <summary>
    /// Empties each of the five scene object pools in turn.
    /// </summary>
    public void CleanupSceneObjectPool()
    {
        SceneObjectPool<MapObjectPool, MapObject>.Instance.Clear();
        SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Clear();
        SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Clear();
        SceneObjectPool<FXObjectPool, FXObject>.Instance.Clear();
        SceneObjectPool<CharacterDeathAuidoObjectPool, CharacterDeathAuidoObject>.Instance.Clear();
    }

    /// <summary>
    /// Results of the last game; the setters are private, so values change only through SetInGame
    /// and SetEachGameGetGold.
    /// </summary>
    public class GlobalData
    {
        public float EachGameDuration { get; private set; }
        
        public int MajorDiedCount { get; private set; }
        
        public int EachGameGetGold { get; private set; }

        public void SetInGame(float eachGameDuration, int majorDiedCount)
        {
            EachGameDuration = eachGameDuration;
            MajorDiedCount = majorDiedCount;
        }
        
        public void SetEachGameGetGold(int eachGameGetGold)
        {
            EachGameGetGold = eachGameGetGold;
        }
    }
}
