/*
 * Runs the lobby screen. It shows the selected role on its map series and lets the player flip
 * between series, unlock roles, and buy and equip pieces of equipment. It also shows the result of
 * the match the player has just returned from. Awake wires the buttons, and Start calls Init,
 * which builds the role entries, applies the promotion and score results, and places camera and
 * model on the current series. Player models live in playerObjects and equipment icons in
 * equipmentItems, and most flows rebuild both through ClearModel, AddPlayer, Equip and the
 * equipment view methods. Progress, gold and unlocks are read from and written to UserManager,
 * while GameController holds the chosen role, map series and game mode shared with other scenes.
 * An optional request at start-up fetches a remote value and, when it lands too far past
 * startTime, blocks starting a game.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using Management;
using Management.AD;
using Utils;
using ByteDance.Union;
using System;

/// <summary>
/// Awake dereferences all the serialized buttons below without null checks, so each one has to be
/// assigned in the scene.
/// </summary>
public class MainView : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other components reach the lobby through it only
    /// while this view is alive.
    /// </summary>
    public static MainView instance;

    /// <summary>
    /// Models currently placed on spawn points, matched to roles through GetData().ID. ClearModel
    /// destroys them and empties the list.
    /// </summary>
    private List<PlayerObject> playerObjects = new List<PlayerObject>();

    /// <summary>
    /// 左切换地图按钮
    /// </summary>
    public Button leftBtn;

    public Button rightBtn;

    public Button startGameBtn;

    public Image alert;
    /// <summary>
    /// 起始时间
    /// </summary>
    [Header("起始时间(毫秒)")]
    public long startTime;
    /// <summary>
    /// 天数
    /// </summary>
    [Header("过期时间(天)")]
    public int days;
    /// <summary>
    /// When enabled, Awake starts RequestExpireTime, and start and map-arrow clicks wait for its
    /// answer. startTime and days define the allowed window, compared in milliseconds.
    /// </summary>
    [Header("是否开启过期检测")]
    public bool isEnableExpirationDetection = false;


    /// <summary>
    /// Starts as true, so a failed or missing answer keeps the start button blocked with the alert.
    /// Only a successful response inside the window sets it to false.
    /// </summary>
    bool timeUp = true;

    /// <summary>
    /// 角色选择
    /// </summary>
    public Transform roleItemParent;

    /// <summary>
    /// 角色渲染
    /// </summary>
    public RoleItemRenderer roleItem;

    /// <summary>
    /// 地图称号文本
    /// </summary>
    public Text mapNameText;

    /// <summary>
    /// 解锁角色按钮
    /// </summary>
    public Button unlockRoleBtn;

    /// <summary>
    /// 解锁角色文本
    /// </summary>
    public Text unlockRoleTxt;

    /// <summary>
    /// 金币文本
    /// </summary>
    public Text goldTxt;

    /// <summary>
    /// 技能名称
    /// </summary>
    public Text skillTxt;

    /// <summary>
    /// 技能介绍
    /// </summary>
    public Image skillDesImg;

    /// <summary>
    /// 属性框
    /// </summary>
    public RectTransform propertyRect;

    /// <summary>
    /// 地图
    /// </summary>
    public Image mapImg;

    /// <summary>
    /// 角色总称号
    /// </summary>
    public Text roleTotalScoreTxt;

    /// <summary>
    /// 特效
    /// </summary>
    public ParticleSystem fx;

    /// <summary>
    /// 力量文本
    /// </summary>
    public Text powerTxt;

    /// <summary>
    /// 速度文本
    /// </summary>
    public Text velocityTxt;

    /// <summary>
    /// 体重文本
    /// </summary>
    public Text weightTxt;

    /// <summary>
    /// Bar whose width UpdateProperty sets from the power level. The velocity and weight bars below
    /// work the same way.
    /// </summary>
    public RectTransform powerImg;

    public RectTransform velocityImg;

    public RectTransform weightImg;


    /// <summary>
    /// 滚动容器
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// 新纪录框
    /// </summary>
    public Image highestScoreBg;

    /// <summary>
    /// 挑战赛框
    /// </summary>
    public GameObject besideMapGo;

    /// <summary>
    /// 地图框
    /// </summary>
    public GameObject mapGo;

    /// <summary>
    /// 挑战赛解锁框
    /// </summary>
    public GameObject mapUnlockedGo;

    /// <summary>
    /// 未解锁的挑战赛
    /// </summary>
    public Text mapUnlockedTxt;

    /// <summary>
    /// 用户称号文本
    /// </summary>
    public Text userNickTxt;

    /// <summary>
    /// 声誉文本
    /// </summary>
    public Text reputationTxt;

    /// <summary>
    /// 场景门饰字段框
    /// </summary>
    public RectTransform equipmentFieldBg1;
    /// <summary>
    /// 鞋袜容器
    /// </summary>
    public RectTransform equipmentFieldBg2;
    /// <summary>
    /// 服装容器
    /// </summary>
    public RectTransform equipmentFieldBg3;

    /// <summary>
    /// Scroll content that InstantiateEquipmentItemByType fills with owned pieces and
    /// ClearEquipmentView empties. Only active children are treated as items there.
    /// </summary>
    public RectTransform equipmentContent;

    /// <summary>
    /// Template that every equipment icon is cloned from. If it sits inactive under
    /// equipmentContent, ClearEquipmentView leaves it alone, because that method destroys only
    /// active children.
    /// </summary>
    public EquipmentItemRenderer equipmentItem;

    /// <summary>
    /// 头饰按键
    /// </summary>
    public Button equipmentFieldBtn1;
    /// <summary>
    /// 鞋饰按键
    /// </summary>
    public Button equipmentFieldBtn2;
    /// <summary>
    /// 武器按键
    /// </summary>
    public Button equipmentFieldBtn3;

    /// <summary>
    /// 点击按钮的背景框
    /// </summary>
    public GameObject equipmentFieldBtnClickBg1;

    public GameObject equipmentFieldBtnClickBg2;

    public GameObject equipmentFieldBtnClickBg3;

    /// <summary>
    /// 门饰操作面板
    /// </summary>
    public RectTransform equipmentTrans;

    /// <summary>
    /// 门饰操作遮罩
    /// </summary>
    public Button equipmentMaskBtn;

    /// <summary>
    /// 装配按键
    /// </summary>
    public Button equipBtn;

    /// <summary>
    /// 卸载按键
    /// </summary>
    public Button disboardBtn;

    /// <summary>
    /// 替换按键
    /// </summary>
    public Button replaceBtn;

    /// <summary>
    /// 已装配的门饰详情
    /// </summary>
    public GameObject equipmentDetails;

    /// <summary>
    /// 已装配的详情门饰名称
    /// </summary>
    public Text equipmentNameTxt;
    /// <summary>
    /// 图标
    /// </summary>
    public Image equipmentIcon;

    /// <summary>
    /// 评分文本
    /// </summary>
    public Text equipmentPowerTxt;

    public Text equipmentVelocityTxt;

    public Text equipmentWeightTxt;

    /// <summary>
    /// 描述文本
    /// </summary>
    public Text equipmentDes;

    /// <summary>
    /// 排名文本
    /// </summary>
    public Text rankTxt;

    /// <summary>
    /// 挑战赛解锁图标
    /// </summary>
    public Image mapAdvanceWhiteImg;
    /// <summary>
    /// 挑战赛解锁图标2
    /// </summary>
    public Image mapAdvanceBlueImg;
    /// <summary>
    /// 挑战赛解锁后的称号图
    /// </summary>
    public Image mapAdvanceTitleImg;
    /// <summary>
    /// 挑战赛解锁后的称号图2
    /// </summary>
    public Image mapAdvanceTitleImg2;

    /// <summary>
    /// 晋级页面
    /// </summary>
    public GameObject promotedGo;

    public Button promotedMaskBtn;

    public Text onLoseTxt;

    /// <summary>
    /// 胜利面板
    /// </summary>
    public Image promotedBg;

    /// <summary>
    /// 晋级阶数数字图
    /// </summary>
    public Image promotedNumberImg;

    /// <summary>
    /// 胜利面板
    /// </summary>
    public GameObject onVectoryGo;

    public Image vectoryPNImg;

    public Image roleTitleImg;

    /// <summary>
    /// 最高称号背景框
    /// </summary>
    public Image highestTitleBg;

    /// <summary>
    /// 排名图
    /// </summary>
    public GameObject rankGo;
    /// <summary>
    /// 胜利排名图
    /// </summary>
    public GameObject vectoryRankGo;
    /// <summary>
    /// 胜利排名图2
    /// </summary>
    public Image vectoryRankImg;
    /// <summary>
    /// 晋级结果的音频
    /// </summary>
    public AudioSource promotedWinAudio;
    public AudioSource promotedLoseAudio;
    public AudioSource mainAudio;

    /// <summary>
    /// 人物界面门饰商店按钮
    /// </summary>
    public Button storeBtn;

    /// <summary>
    /// 购买门饰需要的花费
    /// </summary>
    public Text takeEquipmentCostTxt;
    /// <summary>
    /// 获取到门饰的遮罩
    /// </summary>
    public GameObject takeEquipmentMaskGo;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public Button takeEquipmentBtn;

    /// <summary>
    /// 获得到的门饰图标
    /// </summary>
    public Image takeEquipmentIcon;
    public Text takeEquipmentDesTxt;
    public Text takeEquipmentNameTxt;
    public Text takeEquipmentPowerTxt;
    public Text takeEquipmentVelocityTxt;
    public Text takeEquipmentWeightTxt;

    /// <summary>
    /// 获得到的门饰星级
    /// </summary>
    public GameObject takeEquipmentStarGo;

    /// <summary>
    /// 获得的装备属性背景框
    /// </summary>
    public GameObject takeEquipmentPropertyBg;

    /// <summary>
    /// 金币不足遮罩
    /// </summary>
    public RectTransform goldNotEnoughTip;

    /// <summary>
    /// Confirmation popup shared by equip, unequip and replace. OnEquip, OnDisboard and OnReplace
    /// choose which confirm button is visible, and thinkAgainBtn cancels.
    /// </summary>
    public RectTransform equipmentSecondaryPopup;
    public Button disbordSecondaryBtn;
    public Button equipSendOutBtn;
    public Button replaceSendOutBtn;
    public Button thinkAgainBtn;

    public Text handleEquipmentTipTxt;

    public Text getGoldTxt;

    /// <summary>
    /// 用户界面
    /// </summary>
    public GameObject userGo;

    /// <summary>
    /// Container of coin images that GoldFly animates. The award is divided by its child count, so
    /// it needs at least one child.
    /// </summary>
    public RectTransform goldFly;

    public RectTransform goldImg;

    /// <summary>
    /// Equip dims this to 0.5 while a previewed piece is moved to the Unit layer. Init, ThiknAgain
    /// and OnThinkAgain set it back to 1.
    /// </summary>
    public Light equipmentLight;

    public GameObject equipmentGo;

    public GameObject equipmentTitleGo;

    public Image roleUnlockedImg;

    public Image pointRaceImg;

    public Image knockoutImg;

    /// <summary>
    /// Supplies the map objects with spawn points, looked up by role id in AddPlayer,
    /// UpdateProperty, OnUnlockRole and the camera moves.
    /// </summary>
    public MainScene mainScene;

    /// <summary>
    /// Result panel. While it is active, OnEquipmentBtnClick ignores clicks on role models.
    /// </summary>
    public SettlementHall settlementHall;

    /// <summary>
    /// 结算界面
    /// </summary>
    public GameObject getGoldGo;



    public List<Image> rankImgs;


    public Button getGoldBtn;

    /// <summary>
    /// 试看面板
    /// </summary>
    public PopupView popupView;

    /// <summary>
    /// tips
    /// </summary>
    public MainViewTabCollection mainViewTabCollection;

    /// <summary>
    /// 等级徽章
    /// </summary>
    public List<Badge> badges;

    /// <summary>
    /// Reference point for the equipment panel slide: the panel moves to its x plus 180 to open and
    /// plus 500 to close.
    /// </summary>
    public RectTransform middleRight;

    /// <summary>
    /// 切换角色遮罩
    /// </summary>
    public Image switchCharacterMask;

    /// <summary>
    /// Set once the time request finishes, whether it succeeded or not. With detection on, the
    /// start button and the map arrows do nothing before that.
    /// </summary>
    private bool ready = false;

    /// <summary>
    /// Icons loaded once in Init and looked up by the name "Equipment_" plus the equipment id.
    /// </summary>
    private Sprite[] equipmentTexs;

    /// <summary>
    /// Guards GoldNotEnoughTip so only one tip animation runs at a time. The last step of that
    /// animation clears it.
    /// </summary>
    private bool isClickStoreBtn;

    /// <summary>
    /// Every equipment icon this view creates, both list icons and slot icons. ClearEquipmentItems
    /// destroys them without clearing the list, so entries can be destroyed objects, and loops test
    /// each one.
    /// </summary>
    private List<EquipmentItemRenderer> equipmentItems;

    /// <summary>
    /// Both tweens start now. The first darkens the mask to opaque black in 0.1 s, and the second
    /// waits 0.5 s, then fades it back over 0.5 s. The screen is therefore fully covered from about
    /// 0.1 s to 0.5 s, and the mask is hidden at about 1 s.
    /// </summary>
    public void SwitchCharacterMask()
    {
        switchCharacterMask.gameObject.SetActive(true);
        switchCharacterMask.DOColor(new Color(0, 0, 0, 1), 0.1f);
        switchCharacterMask.DOColor(new Color(0, 0, 0, 0), 0.5f).SetDelay(0.5f).onComplete += () =>
        {
            switchCharacterMask.gameObject.SetActive(false);
        };
    }

    private void Awake()
    {
        // Set first, so anything reached through the listeners below can already use
        // MainView.instance.
        instance = this;
        leftBtn.onClick.AddListener(GetLeftMap);
        rightBtn.onClick.AddListener(GetRightMap);
        alert.gameObject.SetActive(false);
        if (isEnableExpirationDetection)
        {
            // The request runs alongside Start and Init, and ready stays false until it finishes.
            StartCoroutine(RequestExpireTime());
        }

        startGameBtn.onClick.AddListener(OnStartGame);
        // The lambda reads ChooseModeID on each click, so it unlocks the role selected at that
        // moment rather than the one selected at Awake.
        unlockRoleBtn.onClick.AddListener(() => { OnUnlockRole(GameController.instance.ChooseModeID); });

        equipmentFieldBtn1.onClick.AddListener(OnEquipmentFieldBtn1Click);
        equipmentFieldBtn2.onClick.AddListener(OnEquipmentFieldBtn2Click);
        equipmentFieldBtn3.onClick.AddListener(OnEquipmentFieldBtn3Click);

        // Closing through the mask restores the lobby layout via OnEquipmentMask and also hides
        // the property panel that DoEquipmentAnim(1) showed.
        equipmentMaskBtn.onClick.AddListener(() =>
        {
            OnEquipmentMask();
            propertyRect.gameObject.SetActive(false);
        });
        equipBtn.onClick.AddListener(OnEquip);
        disboardBtn.onClick.AddListener(OnDisboard);
        replaceBtn.onClick.AddListener(OnReplace);

        promotedMaskBtn.onClick.AddListener(OnPromotedMaskBtn);

        storeBtn.onClick.AddListener(OnStore);
        takeEquipmentBtn.onClick.AddListener(OnTakeEquipmentBtn);

        disbordSecondaryBtn.onClick.AddListener(OnDisbordSecondary);
        equipSendOutBtn.onClick.AddListener(OnEquipSendOut);
        replaceSendOutBtn.onClick.AddListener(OnReplaceSendOut);
        thinkAgainBtn.onClick.AddListener(OnThinkAgain);


        getGoldBtn.onClick.AddListener(OnGetGold);
    }



    private void Start()
    {
        // Start runs after every Awake in the scene, so singletons that assign themselves in Awake
        // are set by the time Init reads them.
        Init();
    }

    IEnumerator RequestExpireTime()
    {
        // The response body is parsed as Res, and only its data.t value is used below.
        string url = "http://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp";
       var  www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        // ready is set before the error check, so a failed request still unblocks the buttons, but
        // timeUp keeps its initial true and starting shows the alert.
        this.ready = true;
        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Res response = JsonConvert.DeserializeObject<Res>(www.downloadHandler.text);
            // Window length in milliseconds, computed in int. For example, 7 days gives 7 ×
            // 86,400,000 = 604,800,000. Values of days up to 24 (2,073,600,000) stay within the
            // int range.
            int ExpireTime = days * 1000 * 60 * 60 * 24;
            // Only a difference strictly greater than the window counts as expired. A difference
            // exactly equal to the window is still in time.
            timeUp = (response.data.t - this.startTime) > ExpireTime;
            Debug.Log("过期:" + this.timeUp);
        }
    }

    /// <summary>
    /// Id of the piece whose detail is open. OnEquip, OnDisboard, OnReplace and the confirm
    /// handlers all act on this id.
    /// </summary>
    public int CurrentSelectedEquipmentId { get; set; }

    /// <summary>
    /// AddPlayer uses this id to pick the spawn map for a role that is not unlocked.
    /// </summary>
    public int LastModelId { get; set; }

    private void OnDestroy()
    {
        // Listeners added as method groups are removed one by one, and the rest are removed with
        // RemoveAllListeners.
        leftBtn.onClick.RemoveListener(GetLeftMap);
        rightBtn.onClick.RemoveListener(GetRightMap);
        startGameBtn.onClick.RemoveListener(OnStartGame);
        unlockRoleBtn.onClick.RemoveAllListeners();
        playerObjects.Clear();
        equipmentFieldBtn1.onClick.RemoveAllListeners();
        equipmentFieldBtn2.onClick.RemoveAllListeners();
        equipmentFieldBtn3.onClick.RemoveAllListeners();
        equipmentMaskBtn.onClick.RemoveAllListeners();
        promotedMaskBtn.onClick.RemoveAllListeners();
        storeBtn.onClick.RemoveAllListeners();
        takeEquipmentBtn.onClick.RemoveAllListeners();

        disbordSecondaryBtn.onClick.RemoveAllListeners();
        equipSendOutBtn.onClick.RemoveAllListeners();
        replaceSendOutBtn.onClick.RemoveAllListeners();
        thinkAgainBtn.onClick.RemoveAllListeners();

        // Cleared so that callers of MainView.instance get null instead of a destroyed view.
        instance = null;
    }

    void OnGetGold()
    {
        // The shared popup's yes listeners are cleared first, so repeated opens do not stack
        // handlers. The yes button then loads the reward ad named "load_reward_ad_v" and closes
        // the popup.
        popupView.Open(false);
        popupView.yesBtn.onClick.RemoveAllListeners();
        popupView.yesBtn.onClick.AddListener(() =>
        {
            Singeton<LightGameRewardVideoAd>.Instance.Load("load_reward_ad_v");

            this.popupView.Close();

        });
    }

    public void HideAlert()
    {
        alert.gameObject.SetActive(false);
    }

    private void Init()
    {

        // Must run before anything calls DoEquipmentAnim, because it stores the property panel's
        // original anchors and position, which closing restores.
        InitPropertyRect();

        if (equipmentTexs == null)
        {
            // Loaded only on the first Init of this instance and cached after that.
            equipmentTexs = Resources.LoadAll<Sprite>("Sprites/Lobby/Equipment");
        }

        // A fresh list on each Init, so icons from an earlier list are no longer tracked.
        equipmentItems = new List<EquipmentItemRenderer>();

        MapSeriesData mapSeriesData = GameController.instance.ChooseMapData;
        // Called for its side effect of switching between the challenge frame and the locked
        // frame. The returned flag is discarded here.
        IsMapUnlocked(mapSeriesData.id);

        goldTxt.text = UserManager.Instance.GetGold().ToString();

        userNickTxt.text = UserManager.Instance.GetUserNick();

        reputationTxt.text = UserManager.Instance.GetReputation().ToString();

        // Also loads the mapIds sprites, which WhenPromoted looks up by name, so this call must
        // come before WhenPromoted.
        UpdateMapUI(GameController.instance.ChooseMapData.id);

        // Role entries must exist before WhenPromoted and HighestScore, because both look up the
        // selected role's entry through GetRoleItem.
        InitRoles();

        // May move ChooseMapData to the next series and change the saved round, so everything
        // after this line sees the post-match progress.
        WhenPromoted();

        HighestScore();

        takeEquipmentCostTxt.text = GameController.instance.equipmentRepository.storeGetEquipmentCost.ToString();

        equipmentLight.intensity = 1f;

        // Sets currentMapIndex from ChooseMapData, which WhenPromoted may have moved, and places
        // the camera and the model there.
        RefreshMap();

        GameController.instance.CleanupSceneObjectPool();
    }

    /// <summary>
    /// One renderer per character, in GetCharacterData order. InitRoles fills it, and lookups
    /// search it by data id.
    /// </summary>
    private List<RoleItemRenderer> roleItems;

    private void InitRoles()
    {
        roleItems = new List<RoleItemRenderer>();
        foreach (ObjectProperty data in CharacterManager.Instance.GetCharacterData())
        {
            // Roles with an unlock cost of zero or less are passed to AddRole on every Init,
            // whether or not they were added before.
            if (CharacterManager.Instance.GetCharacterDataById(data.ID).UnlockCost <= 0)
            {
                //检索默认角色并自动解锁
                UserManager.Instance.AddRole(data.ID);
            }

            RoleItemRenderer roleItemRenderer = Instantiate(roleItem, roleItemParent);
            roleItemRenderer.gameObject.SetActive(true);
            roleItemRenderer.SetData(data);
            roleItems.Add(roleItemRenderer);

            //是否已购买角色
            if (UserManager.Instance.GetUnlockedRoles().Contains(data.ID))
            {
                roleItemRenderer.IsUnlocked = true;
            }
            // A stored last role id of 0 means no role was chosen before, so the first character
            // in the data list is selected instead. Selection runs inside the loop through
            // OnButtonClick, after the entry has been marked unlocked.
            if (UserManager.Instance.GetLastRoleId() != 0)
            {
                //根据上次使用的角色进行选中
                if (UserManager.Instance.GetLastRoleId() == data.ID)
                {
                    roleItemRenderer.OnButtonClick();
                }
            }
            else
            {
                //第一次进入游戏，选中第一个角色
                if (data.ID == CharacterManager.Instance.GetCharacterData()[0].ID)
                {
                    roleItemRenderer.OnButtonClick();
                }
            }
        }
    }

    /// <summary>
    /// Captures the panel layout once, so DoEquipmentAnim(0) can put it back after
    /// DoEquipmentAnim(1) re-anchors it to the bottom-right corner.
    /// </summary>
    private void InitPropertyRect()
    {
        originPropertyRectAnchoredPos = propertyRect.anchoredPosition;
        originPropertyRectAnchoredMax = propertyRect.anchorMax;
        originPropertyRectAnchoredMin = propertyRect.anchorMin;
    }

    Vector2 originPropertyRectAnchoredPos;
    Vector2 originPropertyRectAnchoredMax;
    Vector2 originPropertyRectAnchoredMin;

    /// <summary>
    /// Sets both anchors only. The caller sets the anchored position separately, because its
    /// meaning depends on the anchors.
    /// </summary>
    private void DoPropertyRect(Vector2 anchorMax, Vector2 anchorMin)
    {
        propertyRect.anchorMax = anchorMax;
        propertyRect.anchorMin = anchorMin;
    }

    public Sprite[] GetEquipmentTexs()
    {
        return equipmentTexs;
    }

    public List<EquipmentItemRenderer> GetEquipmentItems()
    {
        return equipmentItems;
    }

    /// <summary>
    /// Calls Recover on every role entry except the one for the selected role.
    /// </summary>
    public void RecoverRoleItem()
    {
        foreach (RoleItemRenderer renderer in roleItems)
        {
            if (renderer.GetData().ID != GameController.instance.ChooseModeID)
            {
                renderer.Recover();
            }
        }
    }

    /// <summary>
    /// 在地图出生点添加角色模型
    /// </summary>
    public void AddPlayer(int id)
    {
        // Reuses a live model with the same role id if the list has one; the null checks skip
        // destroyed entries and models without data. Otherwise the prefab is loaded from Resources
        // at "Sceneobject/" plus the id, so each role id needs a matching prefab.
        PlayerObject player = playerObjects.FirstOrDefault(x => x != null && x.GetData() != null && x.GetData().ID == id);

        if (player == null)
        {
            player = Instantiate(Resources.Load<PlayerObject>("Sceneobject/" + id));
        }

        ObjectProperty data = CharacterManager.Instance.GetCharacterDataById(id);
        player.SetSceneObjectData(data);

        // A locked role is shown on the spawn point of the map belonging to LastModelId instead of
        // its own map.
        if (UserManager.Instance.GetUnlockedRoles().Contains(id))
        {
            player.transform.SetParent(mainScene.GetMap(id).spawnPoint);
        }
        else
        {
            player.transform.SetParent(mainScene.GetMap(LastModelId).spawnPoint);
        }
        player.transform.localPosition = Vector3.zero;

        // Meshes are hidden now and shown again by TimerEnumerator after 0.2 s.
        foreach (Renderer r in player.meshRenderers)
        {
            r.gameObject.SetActive(false);
        }
        StartCoroutine(TimerEnumerator(player));

        playerObjects.Add(player);

        // The skill description sprite is loaded by role id from Sprites/Lobby/SkillDes, and
        // SetNativeSize resizes the image to match it.
        skillDesImg.sprite = Resources.Load<Sprite>("Sprites/Lobby/SkillDes/" + id);
        skillDesImg.SetNativeSize();
    }

    /// <summary>
    /// Destroys every model that is still alive and empties the list. Callers that need a model
    /// afterwards place a new one, for example through AddPlayer.
    /// </summary>
    public void ClearModel()
    {
        foreach (PlayerObject playerObject in playerObjects)
        {
            if (playerObject)
            {
                Destroy(playerObject.gameObject);
            }
        }

        playerObjects.Clear();
    }

    #region 开始游戏工作

    /// <summary>
    /// 开始游戏
    /// </summary>
    private void OnStartGame()
    {

        // With detection on, a click before the time answer arrives is ignored, and an expired or
        // failed check shows the alert instead of starting a game.
        if (isEnableExpirationDetection)
        {
            if (!ready)
            {
                return;
            }
            if (timeUp)
            {
                alert.gameObject.SetActive(true);
                return;
            }
        }

        GameController.instance.audioManager.Play("ButtonClick", 1);

        MapSeriesData chooseMapData = null;

        // The selected role's saved series id is resolved to series data. When no series is saved,
        // the first series in the list is used, so that list must not be empty.
        MapSeriesData lastMapSeriesData = MapSeriesManager.GetMapSeriesDataById(UserManager.Instance.GetRoleCurrentMapSeriesId(GameController.instance.ChooseModeID));

        if (lastMapSeriesData == null)
        {
            //选中第一个关卡
            chooseMapData = MapSeriesManager.GetMapSeriesDatas()[0];
        }
        else
        {
            chooseMapData = lastMapSeriesData;
        }


        GameController.instance.ChooseMapData = chooseMapData;

        // Round index into chooseMapData.maps. For example, a saved round of 2 picks maps[2], and
        // that map's mode and player count configure the match.
        int currentMapRound = UserManager.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, chooseMapData.id);

        MapData mapData = chooseMapData.maps[currentMapRound];

        GameMode gameMode = mapData.mode;

        GameController.instance.GameMode = gameMode;

        PlayerManager.playerMaxCount = mapData.playerCount;

        // LoadScene takes effect at the end of the frame, so the lines below still run. Disabling
        // the button stops a second click before the scene changes.
        SceneManager.LoadScene("Matching");

        startGameBtn.interactable = false;

        GameController.instance.IsReturnMain = false;

        // Stored so GetMap can tell whether the series being browsed is the one just played, and
        // show the record frames only there.
        GameController.instance.LastChooseMapData = chooseMapData;
    }

    #endregion

    #region 地图工作

    /// <summary>
    /// 设置挑战赛和解锁框是否显示
    /// </summary>
    private void SetBesideMapGoActive(bool isActive)
    {
        // The challenge frame and the locked frame are always set to opposite states.
        besideMapGo.gameObject.SetActive(isActive);
        mapUnlockedGo.gameObject.SetActive(!isActive);
    }

    private void GetLeftMap()
    {
        GameController.instance.audioManager.Play("ButtonClick", 1);
        if (isEnableExpirationDetection)
        {
            if (!ready)
            {
                return;
            }
        }
        // Index 0 is the first series, so the left arrow does nothing there. GetRightMap has the
        // matching upper bound.
        if (currentMapIndex <= 0)
            return;
        GetMap(true);
    }

    /// <summary>
    /// Returns null when no badge has this map id.
    /// </summary>
    private Badge GetBadge(int mapId)
    {
        return badges.FirstOrDefault(x => x.mapId == mapId);
    }
    /// <summary>
    /// Hides the children of every badge for other maps, then resets this map's badge and shows
    /// only the animation for the given round. A badge must exist for mapId, because the result of
    /// GetBadge is used without a check.
    /// </summary>
    private void ActiveTitleBadge(int mapId, int round)
    {
        foreach (Badge badge in this.badges)
        {
            if (badge.mapId != mapId)
            {
                badge.SetChildActive(false);
            }
        }
        Badge mapBadge = GetBadge(mapId);
        mapBadge.SetChildActive(false);
        mapBadge.GetBadgeAnim(round).gameObject.SetActive(true);
    }

    /// <summary>
    /// Refreshes the title, badge, map image and score for a role's saved series and round, and
    /// copies that round's player count to PlayerManager. The series is found the same way as in
    /// OnStartGame, so it can differ from ChooseMapData.
    /// </summary>
    public void UpdateMapRound(int modelId)
    {

        MapSeriesData mapSeriesData = null;

        MapSeriesData lastMapSeriesData = MapSeriesManager.GetMapSeriesDataById(UserManager.Instance.GetRoleCurrentMapSeriesId(modelId));

        if (lastMapSeriesData == null)
        {
            //选中第一个关卡
            mapSeriesData = MapSeriesManager.GetMapSeriesDatas()[0];
        }
        else
        {
            mapSeriesData = lastMapSeriesData;
        }

        int currentMapRound = UserManager.Instance.GetRoleCurrentMapRound(modelId, mapSeriesData.id);
        // The tutorial mode is kept as it is; every other mode is replaced by the saved round's
        // mode.
        if (GameController.instance.GameMode != GameMode.Tutorial)
        {
            GameController.instance.GameMode = mapSeriesData.maps[currentMapRound].mode;
        }


        PlayerManager.playerMaxCount = mapSeriesData.maps[currentMapRound].playerCount;
        ActiveTitleBadge(mapSeriesData.id, currentMapRound);
        promotedNumberImg.SetNativeSize();
        mapNameText.text = mapSeriesData.maps[currentMapRound].mapName;
        int highestMapRound = UserManager.Instance.GetRoleHighestMapRound(modelId, mapSeriesData.id);
        UpdateMapUI(mapSeriesData.id);
        roleTitleImg.SetNativeSize();
        UpdateRoleMapScore(modelId, mapSeriesData.id);
    }

    /// <summary>
    /// Position of the browsed series in MapSeriesManager.GetMapSeriesDatas(). RefreshMap sets it,
    /// and each arrow moves it by one.
    /// </summary>
    private int currentMapIndex;

    /// <summary>
    /// Set when a map change starts and cleared only in the camera tween's onComplete, so arrow
    /// clicks during the 0.5 s move are dropped.
    /// </summary>
    private bool isClick = false;

    /// <summary>
    /// Moves currentMapIndex one step, makes that series the chosen one, refreshes its UI and moves
    /// the camera to it. For an unlocked series, the selected role's model and its saved equipment
    /// are placed once the camera arrives; for a locked series no model is shown.
    /// </summary>
    private void GetMap(bool isGetLeft)
    {
        if (!isClick)
        {
            isClick = true;
            if (isGetLeft)
                currentMapIndex--;
            else
                currentMapIndex++;

            MapSeriesData chooseMapData = MapSeriesManager.GetMapSeriesDatas()[currentMapIndex];

            // UnlockedMap runs before IsMapUnlocked reads the unlocked list, so whatever it adds
            // is already visible to that check.
            UserManager.Instance.UnlockedMap(chooseMapData.id);
            // The locked frame shows the unlock requirement: unlockedCost is appended to the
            // prefix, so 500 is shown as "达到500".
            mapUnlockedTxt.text = "达到" + chooseMapData.unlockedCost;
            bool mapIsUnlocked = IsMapUnlocked(chooseMapData.id);

            GameController.instance.ChooseMapData = chooseMapData;

            UpdateMapRound(GameController.instance.ChooseModeID);

            ClearModel();

            if (mapIsUnlocked)
            {
                // The camera slides on x to the spawn point that mainScene.GetMap returns for the
                // selected role, over 0.5 s.
                Camera.main.transform.DOLocalMoveX(mainScene.GetMap(GameController.instance.ChooseModeID)
                    .spawnPoint.transform.position.x, 0.5f).onComplete += () =>
                    {
                        int modelId = GameController.instance.ChooseModeID;
                        AddPlayer(modelId);

                        isClick = false;

                        List<int> equipmentId = UserManager.Instance.GetEquipmentsById(modelId);
                        foreach (int item in equipmentId)
                        {
                            // Saved pieces are equipped with isActiveEquipments true and without a
                            // layer change, so they appear after 0.2 s along with the model, and
                            // the light stays as it is.
                            Equip(modelId, item, true, false);
                        }
                    };
            }
            else
            {
                Camera.main.transform.DOLocalMoveX(mainScene.GetMap(GameController.instance.ChooseModeID)
                   .spawnPoint.transform.position.x, 0.5f).onComplete += () =>
                   {
                       isClick = false;
                   };
            }

            UpdateMapUI(GameController.instance.ChooseMapData.id);

            // Record frames show only on the series of the last played match, and only for records
            // set by WhenPromoted or HighestScore during this lobby visit.
            if (MapSeriesManager.GetIndex(GameController.instance.LastChooseMapData) != currentMapIndex)
            {
                highestTitleBg.gameObject.SetActive(false);
                highestScoreBg.gameObject.SetActive(false);
            }
            else
            {
                if (IsScoreCutRecord)
                {
                    highestScoreBg.gameObject.SetActive(true);
                }

                if (IsTitleCutRecord)
                {
                    highestTitleBg.gameObject.SetActive(true);
                }
            }

        }
    }

    /// <summary>
    /// Same steps as GetMap, but the index is not moved: it is recomputed from ChooseMapData, and
    /// the record frames are left as they are.
    /// </summary>
    private void RefreshMap()
    {
        if (!isClick)
        {
            isClick = true;

            // GetIndex maps the chosen series back to its position in the list.
            currentMapIndex = MapSeriesManager.GetIndex(GameController.instance.ChooseMapData);

            MapSeriesData chooseMapData = MapSeriesManager.GetMapSeriesDatas()[currentMapIndex];

            UserManager.Instance.UnlockedMap(chooseMapData.id);
            mapUnlockedTxt.text = "达到" + chooseMapData.unlockedCost;
            bool mapIsUnlocked = IsMapUnlocked(chooseMapData.id);

            GameController.instance.ChooseMapData = chooseMapData;

            UpdateMapRound(GameController.instance.ChooseModeID);

            ClearModel();

            if (mapIsUnlocked)
            {
                Camera.main.transform.DOLocalMoveX(mainScene.GetMap(GameController.instance.ChooseModeID)
                    .spawnPoint.transform.position.x, 0.5f).onComplete += () =>
                    {
                        int modelId = GameController.instance.ChooseModeID;
                        AddPlayer(modelId);

                        isClick = false;

                        List<int> equipmentId = UserManager.Instance.GetEquipmentsById(modelId);
                        foreach (int item in equipmentId)
                        {
                            Equip(modelId, item, true, false);
                        }
                    };
            }
            else
            {
                Camera.main.transform.DOLocalMoveX(mainScene.GetMap(GameController.instance.ChooseModeID)
                   .spawnPoint.transform.position.x, 0.5f).onComplete += () =>
                   {
                       isClick = false;
                   };
            }

            UpdateMapUI(GameController.instance.ChooseMapData.id);

        }
    }

    private void GetRightMap()
    {
        GameController.instance.audioManager.Play("ButtonClick", 1);
        if (isEnableExpirationDetection)
        {
            if (!ready)
            {
                return;
            }
        }
        // Count − 1 is the last valid index. For example, with 4 series the right arrow stops at
        // index 3.
        if (currentMapIndex >= MapSeriesManager.GetMapSeriesDatas().Count - 1)
            return;
        GetMap(false);
    }

    /// <summary>
    /// 挑战赛是否解锁
    /// </summary>
    private bool IsMapUnlocked(int mapId)
    {
        // Looks the series up by id before reading its id again, so the id must resolve to a
        // series. The unlocked check also updates the frames through SetBesideMapGoActive.
        MapSeriesData mapSeriesData = MapSeriesManager.GetMapSeriesDataById(mapId);
        bool isUnlocked = UserManager.Instance.GetUnlockedMaps().Contains(mapSeriesData.id);
        SetBesideMapGoActive(isUnlocked);
        return isUnlocked;
    }

    #endregion

    #region 人物工作

    /// <summary>
    /// 解锁角色
    /// </summary>
    private void OnUnlockRole(int modelId)
    {
        GameController.instance.audioManager.Play("ButtonClick", 1);
        ObjectProperty data = CharacterManager.Instance.GetCharacterDataById(modelId);
        // GoldIsEnough decides whether the unlock happens. The gold text is refreshed right after
        // AddRole to show the current balance.
        if (UserManager.Instance.GoldIsEnough(data.UnlockCost))
        {
            UserManager.Instance.AddRole(data.ID);
            goldTxt.text = UserManager.Instance.GetGold().ToString();
            RoleItemRenderer roleItemRenderer = GetRoleItem(modelId);
            roleItemRenderer.IsUnlocked = true;
            roleItemRenderer.Refresh();

            // Existing models are destroyed, and a model for the newly unlocked role is placed on
            // its own map's spawn point.
            ClearModel();
            PlayerObject playerObject = playerObjects.FirstOrDefault(x =>
            {
                return x.GetData().ID == modelId;
            });
            if (playerObject == null)
            {
                playerObject = Instantiate(Resources.Load<PlayerObject>("Sceneobject/" + modelId));
                ObjectProperty data2 = CharacterManager.Instance.GetCharacterDataById(modelId);
                playerObject.SetSceneObjectData(data2);
            }
            playerObject.transform.SetParent(mainScene.GetMap(modelId).spawnPoint);
            playerObject.transform.localPosition = Vector3.zero;
            playerObjects.Add(playerObject);
        }
        else
        {
            // Not enough gold only shows the animated tip; nothing else changes.
            GoldNotEnoughTip();
        }
    }


    /// <summary>
    /// Map sprites loaded once. Besides one sprite per series named by its id, WhenPromoted looks
    /// up the sprites named Clearance, Vectory and Lose here.
    /// </summary>
    private Sprite[] mapIds;

    private void UpdateMapUI(int id)
    {
        if (mapIds == null)
        {
            mapIds = Resources.LoadAll<Sprite>("Sprites/Lobby/Map/MapID");
        }

        // Matches the sprite whose name is the id as text. When nothing matches, the image gets a
        // null sprite.
        mapImg.sprite = mapIds.FirstOrDefault(x => x.name == id.ToString());
        mapImg.SetNativeSize();
    }

    /// <summary>
    /// Two sprite folders for role pictures; GetRoleSprite checks the first one first.
    /// </summary>
    private Sprite[] roleSprites;

    private Sprite[] roleSprites2;

    /// <summary>
    /// Both folders are loaded on the first call. A name match in Role wins; otherwise Role2 is
    /// searched, and null is returned when neither folder has the id.
    /// </summary>
    public Sprite GetRoleSprite(int modelID)
    {
        //加载角色图片
        if (roleSprites == null)
        {
            roleSprites = Resources.LoadAll<Sprite>("Sprites/Lobby/Role");
        }

        if (roleSprites2 == null)
        {
            roleSprites2 = Resources.LoadAll<Sprite>("Sprites/Lobby/Role2");
        }

        Sprite roleSprite = roleSprites.FirstOrDefault(x => x.name == modelID.ToString());
        if (roleSprite)
        {
            return roleSprite;
        }
        else
        {
            return roleSprites2.FirstOrDefault(x => x.name == modelID.ToString());
        }
    }

    #region 属性工作

    private void Update()
    {
        // Copied every frame, which also picks up the gold that GoldFly's tween callbacks add
        // piece by piece.
        goldTxt.text = UserManager.Instance.GetGold().ToString();
        reputationTxt.text = UserManager.Instance.GetReputation().ToString();

        // The click check on role models is polled here, once per frame.
        OnEquipmentBtnClick();
    }

    /// <summary>
    /// Each level is 45 × 0.8 = 36 units wide, so level 5 gives 180 and level 0 gives an empty bar.
    /// Negative levels give negative widths.
    /// </summary>
    private float GetWidthByPropertyLevel(int lv)
    {
        return 45f * lv * 0.8f;
    }

    public void UpdateProperty(int modelId)
    {
        // Builds and places a model when none is tracked for the role, so the stats can be shown
        // even before AddPlayer has run.
        PlayerObject player = playerObjects.FirstOrDefault(x => x.GetData().ID == modelId);

        if (player == null)
        {
            player = Instantiate(Resources.Load<PlayerObject>("Sceneobject/" + modelId));
            player.SetSceneObjectData(CharacterManager.Instance.GetCharacterDataById(modelId));
            player.transform.SetParent(mainScene.GetMap(modelId).spawnPoint);
            player.transform.localPosition = Vector3.zero;
            playerObjects.Add(player);
        }

        ObjectProperty equipmentBonus = player.equipmentBonus;
        // Each stat is the equipment bonus plus the role's base value. For example, a bonus of 2
        // on a base power of 3 gives 5, shown as "5" with a 180-unit bar.
        int power = equipmentBonus.PowerLevel + player.GetData().GetPower(0);
        int velocity = equipmentBonus.VelocityLevel + player.GetData().GetVelocity();
        int weigth = equipmentBonus.WeightLevel + player.GetData().GetWeight();

        float powerWidth = GetWidthByPropertyLevel(power);
        float velocityWidth = GetWidthByPropertyLevel(velocity);
        float weigthWidth = GetWidthByPropertyLevel(weigth);

        powerTxt.text = (power).ToString();
        velocityTxt.text = (velocity).ToString();
        weightTxt.text = (weigth).ToString();

        powerImg.sizeDelta = new Vector2(powerWidth, powerImg.sizeDelta.y);
        velocityImg.sizeDelta = new Vector2(velocityWidth, velocityImg.sizeDelta.y);
        weightImg.sizeDelta = new Vector2(weigthWidth, weightImg.sizeDelta.y);
    }

    #endregion

    /// <summary>
    /// 滚动容器
    /// </summary>
    public void DoRect(int itemIndex)
    {
        // The scroll target is itemIndex divided by the character count, with itemIndex treated as
        // counted from 1; the first item pins to 0 and the last to 1. For example, 5 characters
        // and item 3 give 0.6. The value is clamped to 0..1 before the 0.5 s tween.
        float num = (1.0f / CharacterManager.Instance.GetCharacterData().Count) * itemIndex;
        if (itemIndex == 1)
        {
            num = 0;
        }
        else if (itemIndex == CharacterManager.Instance.GetCharacterData().Count)
        {
            num = 1;
        }
        scrollRect.DOHorizontalNormalizedPos(Mathf.Clamp01(num), 0.5f);
    }

    #region 服饰工作

    /// <summary>
    /// Each field button opens the list for its type and then runs the opening animation, which
    /// also refreshes the stats and slot icons of the selected role.
    /// </summary>
    private void OnEquipmentFieldBtn1Click()
    {
        UpdateEquipmentView(EquipmentType.Hat);

        DoEquipmentAnim(1f);
    }

    private void OnEquipmentFieldBtn2Click()
    {
        UpdateEquipmentView(EquipmentType.Clothes);

        DoEquipmentAnim(1f);
    }

    private void OnEquipmentFieldBtn3Click()
    {
        UpdateEquipmentView(EquipmentType.Weapon);

        DoEquipmentAnim(1f);
    }

    /// <summary>
    /// Fades the three field buttons to alpha a and switches the property panel between its opened
    /// layout and its original layout. Only a value of exactly 1 opens the panel. Any other value,
    /// as with the 0 passed by OnEquipmentMask, restores the layout saved by InitPropertyRect.
    /// </summary>
    public void DoEquipmentAnim(float a)
    {
        equipmentFieldBtn1.image.DOColor(new Color(1, 1, 1, a), 0.5f);
        equipmentFieldBtn2.image.DOColor(new Color(1, 1, 1, a), 0.5f);
        equipmentFieldBtn3.image.DOColor(new Color(1, 1, 1, a), 0.5f);

        if (a == 1f)
        {
            DoPropertyRect(new Vector2(1f, 0), new Vector2(1f, 0));
            // The anchors now sit at the bottom-right corner, so the negated original offset
            // mirrors the panel into view from that corner.
            propertyRect.anchoredPosition = -originPropertyRectAnchoredPos;
            propertyRect.gameObject.SetActive(true);
            mainViewTabCollection.gameObject.SetActive(false);
            mapGo.gameObject.SetActive(false);
            UpdateProperty(GameController.instance.ChooseModeID);
            // Slot icons for the selected role's saved equipment are rebuilt, and each slot is
            // cleared before its icon is added.
            InstantiateEquipmentItemById(GameController.instance.ChooseModeID);
        }
        else
        {
            DoPropertyRect(originPropertyRectAnchoredMax, originPropertyRectAnchoredMin);
            propertyRect.anchoredPosition = originPropertyRectAnchoredPos;
            mainViewTabCollection.gameObject.SetActive(true);
        }

    }

    private void OnEquipmentBtnClick()
    {
        // Only the frame in which the left button goes down counts.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Clicks are ignored while the received-piece popup, the confirm popup, the equipment
            // panel or the result panel is open. The ray reaches 100 units and hits only the
            // SceneObject layer.
            if (!IsTakeEquipmentMaskGoActive() && !IsEquipmentSecondaryPopupActive()
                && !IsEquipmentMaskActive() && !IssettlementHallActive()
                && Physics.Raycast(ray, out RaycastHit hit, 100, 1 << GameLayer.GetLayer(LayerType.SceneObject)) && hit.collider != null)
            {
                PlayerAPRRoot playerRoot = hit.collider.GetComponent<PlayerAPRRoot>();
                if (playerRoot)
                {
                    int modelId = playerRoot.playerObject.GetData().ID;
                    List<int> unlockRoles = UserManager.Instance.GetUnlockedRoles();
                    // Only unlocked roles open the equipment view, and it always opens on the hat
                    // tab.
                    if (unlockRoles.Contains(modelId))
                    {
                        OnEquipmentFieldBtn1Click();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the three types in turn, so the weapon list is the one left showing.
    /// </summary>
    private void RefreshEquipmentView()
    {
        OnEquipmentFieldBtn1Click();
        OnEquipmentFieldBtn2Click();
        OnEquipmentFieldBtn3Click();
    }

    /// <summary>
    /// For the three known types, exactly one background stays on. Any other value leaves the
    /// backgrounds as they were.
    /// </summary>
    private void SetEquipmentFieldBgActive(EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentType.Hat:
                equipmentFieldBg1.gameObject.SetActive(true);
                equipmentFieldBg2.gameObject.SetActive(false);
                equipmentFieldBg3.gameObject.SetActive(false);
                break;
            case EquipmentType.Clothes:
                equipmentFieldBg2.gameObject.SetActive(true);
                equipmentFieldBg1.gameObject.SetActive(false);
                equipmentFieldBg3.gameObject.SetActive(false);
                break;
            case EquipmentType.Weapon:
                equipmentFieldBg3.gameObject.SetActive(true);
                equipmentFieldBg1.gameObject.SetActive(false);
                equipmentFieldBg2.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Removes pieces that the selected role's model wears but that are missing from the role's
    /// saved list, which are the pieces put on only as a preview. Without a tracked model it does
    /// nothing.
    /// </summary>
    private void DisboardPreviewEquipment()
    {
        PlayerObject playerObject = playerObjects.FirstOrDefault(x => x.GetData().ID == GameController.instance.ChooseModeID);

        if (playerObject == null)
        {
            return;
        }

        List<int> roleEquipments = UserManager.Instance.GetEquipmentsById(playerObject.GetData().ID);

        List<Equipment> objEquipments = playerObject.Equipments;

        // Pieces are collected first, so the loop over playerObject.Equipments does not depend on
        // any change Unequip makes to that list.
        List<Equipment> previewEquipments = new List<Equipment>();

        for (int k = 0; k < objEquipments.Count; k++)
        {
            if (!roleEquipments.Contains(objEquipments[k].id))
            {
                previewEquipments.Add(objEquipments[k]);
            }
        }

        foreach (Equipment equipment in previewEquipments)
        {
            equipment.Unequip(playerObject);
        }
        // The role's entry must exist, because its Equip is called without a check after the
        // previews are gone.
        roleItems.FirstOrDefault(x => x.GetData().ID == playerObject.GetData().ID).Equip();
    }

    /// <summary>
    /// Switches the lobby into equipment mode for one type. It hides the start, user and store UI
    /// and the action buttons, rebuilds the owned list, slides the panel in and turns the camera to
    /// y = −174. OnEquipmentMask reverses these steps.
    /// </summary>
    public void UpdateEquipmentView(EquipmentType equipmentType)
    {
        startGameBtn.gameObject.SetActive(false);
        disboardBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        equipmentDetails.SetActive(false);
        userGo.SetActive(false);
        storeBtn.gameObject.SetActive(false);

        ClearEquipmentView();

        InstantiateEquipmentItemByType(equipmentType);

        mapGo.gameObject.SetActive(false);
        DoEquipmentTras(middleRight.position.x + 180f);
        equipmentMaskBtn.gameObject.SetActive(true);
        mainViewTabCollection.OnMask();
        equipmentTitleGo.SetActive(true);

        Camera.main.transform.DORotate(new Vector3(1.5f, -174, Camera.main.transform.rotation.z), 0.5f);

        SetEquipmentFieldBgActive(equipmentType);

    }

    /// <summary>
    /// Walks the owned ids, skips ids the repository does not resolve, and adds one icon for each
    /// piece of the requested type. An id listed twice produces two icons.
    /// </summary>
    private void InstantiateEquipmentItemByType(EquipmentType equipmentType)
    {
        //已拥有装备
        foreach (int equipmentId in UserManager.Instance.GetOwnedEquipments())
        {
            Equipment equipment = GameController.instance.equipmentRepository.GetById(equipmentId);

            if (equipment == null)
                continue;

            if (equipmentType == equipment.equipmentType)
            {
                EquipmentItemRenderer equipmentItemRenderer = Instantiate<EquipmentItemRenderer>(equipmentItem, equipmentContent);
                equipmentItemRenderer.gameObject.SetActive(true);
                equipmentItemRenderer.SetData(equipment);
                equipmentItems.Add(equipmentItemRenderer);
            }
        }
    }

    /// <summary>
    /// Adds one icon for each saved piece of the role to the slot button for its type, clearing the
    /// slot first so each slot holds one icon.
    /// </summary>
    private void InstantiateEquipmentItemById(int modelId)
    {
        foreach (int item in UserManager.Instance.GetEquipmentsById(modelId))
        {
            EquipmentItemRenderer equipmentItemRenderer = Instantiate<EquipmentItemRenderer>(equipmentItem);
            Equipment equipment = GameController.instance.equipmentRepository.GetById(item);
            equipmentItemRenderer.SetData(equipment);

            ClearEquipmentItemByType(equipment);
            switch (equipment.equipmentType)
            {
                case EquipmentType.Hat:
                    equipmentItemRenderer.transform.SetParent(equipmentFieldBtn1.transform);
                    break;
                case EquipmentType.Clothes:
                    equipmentItemRenderer.transform.SetParent(equipmentFieldBtn2.transform);
                    break;
                case EquipmentType.Weapon:
                    equipmentItemRenderer.transform.SetParent(equipmentFieldBtn3.transform);
                    break;
            }
            equipmentItemRenderer.gameObject.SetActive(true);
            // The icon was created without a parent and reparented with its world position kept.
            // Position, anchors and scale are therefore reset here to center it in the slot.
            equipmentItemRenderer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            equipmentItemRenderer.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            equipmentItemRenderer.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            equipmentItemRenderer.transform.localScale = Vector3.one;
            equipmentItemRenderer.IsEquiped = true;
            equipmentItems.Add(equipmentItemRenderer);
        }
    }

    /// <summary>
    /// Clicking an equipped slot icon rebuilds the list for its type, while clicking a list icon
    /// leaves the list untouched. Both paths then hide the lobby UI and open the panel.
    /// </summary>
    public void OnEquipmentItemClick(EquipmentItemRenderer item)
    {
        if (item.IsEquiped)
        {
            UpdateEquipmentView(item.GetData().equipmentType);
        }
        startGameBtn.gameObject.SetActive(false);
        disboardBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        equipmentDetails.SetActive(false);
        userGo.SetActive(false);
        storeBtn.gameObject.SetActive(false);

        mapGo.gameObject.SetActive(false);
        DoEquipmentTras(middleRight.position.x + 180f);
        equipmentMaskBtn.gameObject.SetActive(true);
        mainViewTabCollection.OnMask();
        equipmentTitleGo.SetActive(true);

        Camera.main.transform.DORotate(new Vector3(1.5f, -174, Camera.main.transform.rotation.z), 0.5f);
    }

    /// <summary>
    /// 移动物体
    /// </summary>
    /// <param name="endValue"></param>
    public void DoEquipmentTras(float endValue)
    {
        equipmentTrans.DOAnchorPosX(endValue, 0.5f);
    }

    /// <summary>
    /// Only active children are destroyed, so an inactive template kept under the content survives.
    /// Destroy is deferred to the end of the frame, so childCount and the indexes stay stable
    /// during the loop.
    /// </summary>
    private void ClearEquipmentView()
    {
        for (int i = 0; i < equipmentContent.transform.childCount; i++)
        {
            GameObject child = equipmentContent.transform.GetChild(i).gameObject;
            if (child.activeSelf)
            {
                EquipmentItemRenderer equipmentItem = equipmentContent.transform.GetChild(i).GetComponent<EquipmentItemRenderer>();
                if (equipmentItems.Contains(equipmentItem))
                {
                    equipmentItems.Remove(equipmentItem);
                }
                Destroy(child);
            }
        }
    }

    /// <summary>
    /// 从购买进入该页面的Mask
    /// </summary>
    public void OnEquipmentMask(bool isRefreshEquipment = true)
    {
        // Closes equipment mode. It restores the start, map, user and store UI, slides the panel
        // out to middleRight x + 500, turns the camera back to y = −180, and hides every field
        // background and action button.
        startGameBtn.gameObject.SetActive(true);
        mapGo.gameObject.SetActive(true);
        equipmentMaskBtn.gameObject.SetActive(false);

        DoEquipmentTras(middleRight.position.x + 500f);

        Camera.main.transform.DORotate(new Vector3(1.5f, -180, Camera.main.transform.rotation.z), 0.5f);

        equipmentFieldBg3.gameObject.SetActive(false);
        equipmentFieldBg1.gameObject.SetActive(false);
        equipmentFieldBg2.gameObject.SetActive(false);

        equipmentDetails.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        disboardBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);

        // Passing false keeps previewed pieces on the model.
        if (isRefreshEquipment)
        {
            DisboardPreviewEquipment();
        }

        userGo.SetActive(true);
        storeBtn.gameObject.SetActive(true);

        // Puts the property panel back in its original layout and shows the tabs again.
        DoEquipmentAnim(0f);
        ClearEquipmentItems();
    }

    /// <summary>
    /// Destroys every live icon but keeps the list entries, which afterwards test as null in Unity
    /// checks.
    /// </summary>
    public void ClearEquipmentItems()
    {
        foreach (EquipmentItemRenderer equipment in equipmentItems)
        {
            if (equipment)
            {
                Destroy(equipment.gameObject);
            }
        }
    }

    /// <summary>
    /// 装配装备详情
    /// </summary>
    private void OnEquip()
    {
        // Opens the confirm popup in equip mode, with only the send-out button visible.
        equipmentSecondaryPopup.gameObject.SetActive(true);
        disbordSecondaryBtn.gameObject.SetActive(false);
        replaceSendOutBtn.gameObject.SetActive(false);
        equipSendOutBtn.gameObject.SetActive(true);
        besideMapGo.gameObject.SetActive(false);

        // Closing the panel first removes any earlier preview. The selected piece is then put on
        // as a new preview, which stays unsaved until OnEquipSendOut stores it.
        OnEquipmentMask();
        mapGo.gameObject.SetActive(false);


        Equipment equipment = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);

        // The tip names the piece inside a coloured rich-text span.
        handleEquipmentTipTxt.text = "送出的礼物<color=#fffc00>" + equipment.itemName + "</color>将不可回收哦!";

        // The default arguments dim the light to 0.5 and move the clone to the Unit layer.
        Equip(GameController.instance.ChooseModeID, equipment.id);

        equipment.Twinkle(new Color32(136, 250, 74, 255));

        mainViewTabCollection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts a fresh clone of the repository piece on the role's model, replacing any worn piece of
    /// the same type, and then refreshes the stats. The model for modelId must already be in
    /// playerObjects, because player is used without a check.
    /// </summary>
    public void Equip(int modelId, int equipmentId, bool isActiveEquipments = false, bool isSetEquipmentLayer = true)
    {
        PlayerObject player = playerObjects.FirstOrDefault(x => x.GetData().ID == modelId);

        Debug.Log("equipmentId:" + equipmentId);

        Equipment equipment = GameController.instance.equipmentRepository.GetById(equipmentId);

        // The model wears the clone, so the repository's own object is not attached to any model.
        Equipment newEquipment = Instantiate<Equipment>(equipment);

        Debug.Log(newEquipment.equipmentType);
        //装配时设置对应的层
        if (isSetEquipmentLayer)
        {
            equipmentLight.intensity = 0.5f;
            newEquipment.SetLayer(GameLayer.GetLayer(LayerType.Unit));
        }

        // Only one piece per type is kept: the first worn piece of the new piece's type comes off,
        // and its meshes are reset, before the new piece goes on.
        Equipment wornEquipment = player.Equipments.FirstOrDefault(x => x.equipmentType == newEquipment.equipmentType);

        wornEquipment?.Unequip(player);

        wornEquipment?.ResetMeshRenderers();

        newEquipment.Equip(player);

        newEquipment.ResetMeshRenderers();

        // Used while the model is still hidden: the pieces are hidden now, and
        // EquipmentTimerEnumerator shows them again after 0.2 s.
        if (isActiveEquipments)
        {
            foreach (var item in player.Equipments)
            {
                item.gameObject.SetActive(false);
            }
            StartCoroutine(EquipmentTimerEnumerator(player));
        }

        UpdateProperty(modelId);
    }

    /// <summary>
    /// Opens the confirm popup in unequip mode. Nothing is removed until OnDisbordSecondary runs.
    /// </summary>
    private void OnDisboard()
    {
        equipmentSecondaryPopup.gameObject.SetActive(true);
        disbordSecondaryBtn.gameObject.SetActive(true);
        replaceSendOutBtn.gameObject.SetActive(false);
        equipSendOutBtn.gameObject.SetActive(false);
        besideMapGo.gameObject.SetActive(false);


        OnEquipmentMask();
        mapGo.gameObject.SetActive(false);

        Equipment equipment = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);

        handleEquipmentTipTxt.text = "卸下<color=#fffc00>" + equipment.itemName + "</color>将会消失哟!";

        equipment.Twinkle(new Color32(255, 102, 81, 255));
    }

    /// <summary>
    /// Removes the piece from the selected role's saved list. Only when that removal succeeds does
    /// it take the piece off the model, clear its slot icon and refresh the stats.
    /// </summary>
    private void DisboardEquipment(int equipmentId)
    {
        Equipment equipmentData = GameController.instance.equipmentRepository.GetById(equipmentId);
        int modelId = GameController.instance.ChooseModeID;
        if (UserManager.Instance.RemoveRoleEquipment(modelId, equipmentData.id))
        {
            PlayerObject playerObject = playerObjects.FirstOrDefault(x => x.GetData().ID == modelId);

            // The worn piece is matched by equipment id. If nothing matches, the model is left
            // unchanged but the stats are still refreshed.
            Equipment equipment = playerObject.Equipments.FirstOrDefault(x => x.id == equipmentData.id);
            if (equipment)
            {
                equipment.Unequip(playerObject);

                ClearEquipmentItemByType(equipment);
                equipment.ResetMeshRenderers();
            }

            UpdateProperty(modelId);
        }
    }

    private void ClearEquipmentItemByType(Equipment equipmentData)
    {
        switch (equipmentData.equipmentType)
        {
            case EquipmentType.Hat:
                ClearEquipmentItemRenderer(equipmentFieldBtn1.transform);
                break;
            case EquipmentType.Clothes:
                ClearEquipmentItemRenderer(equipmentFieldBtn2.transform);
                break;
            case EquipmentType.Weapon:
                ClearEquipmentItemRenderer(equipmentFieldBtn3.transform);
                break;
        }
    }

    /// <summary>
    /// Opens the confirm popup in replace mode and previews the selected piece over the worn piece
    /// of the same type.
    /// </summary>
    private void OnReplace()
    {
        equipmentSecondaryPopup.gameObject.SetActive(true);
        disbordSecondaryBtn.gameObject.SetActive(false);
        replaceSendOutBtn.gameObject.SetActive(true);
        equipSendOutBtn.gameObject.SetActive(false);
        besideMapGo.gameObject.SetActive(false);

        OnEquipmentMask();

        mapGo.gameObject.SetActive(false);

        Equipment currentEquipmentData = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);

        int modelId = GameController.instance.ChooseModeID;

        // Finds the saved piece of the same type, for the tip text. If none matches, lastEquipment
        // ends as the last piece checked; an empty saved list leaves it null.
        List<int> equipemntIds = UserManager.Instance.GetEquipmentsById(modelId);
        Equipment lastEquipment = null;
        foreach (int id in equipemntIds)
        {
            lastEquipment = GameController.instance.equipmentRepository.GetById(id);
            if (lastEquipment.equipmentType == currentEquipmentData.equipmentType)
            {
                break;
            }
        }

        handleEquipmentTipTxt.text = "送出新礼物后<color=#fffc00>" + lastEquipment.itemName + "</color>将会消失哟!";

        Equip(modelId, currentEquipmentData.id);

        currentEquipmentData.Twinkle(new Color32(136, 250, 74, 255));

        mainViewTabCollection.gameObject.SetActive(false);
    }

    /// <summary>
    /// 清除当前装备栏下的所有门饰
    /// </summary>
    public void ClearEquipmentItemRenderer()
    {
        // Empties all three slot buttons of their icons.
        ClearEquipmentItemRenderer(equipmentFieldBtn1.transform);
        ClearEquipmentItemRenderer(equipmentFieldBtn2.transform);
        ClearEquipmentItemRenderer(equipmentFieldBtn3.transform);
    }

    /// <summary>
    /// 实例化门饰图标
    /// </summary>
    public void InstantiateEquipmentItem(int equipmentId)
    {
        // Follows the same layout steps as InstantiateEquipmentItemById for a single piece, but
        // does not clear the slot first, so an existing icon stays next to the new one.
        EquipmentItemRenderer equipmentItemRenderer = Instantiate<EquipmentItemRenderer>(equipmentItem);
        Equipment equipment = GameController.instance.equipmentRepository.GetById(equipmentId);
        equipmentItemRenderer.SetData(equipment);
        switch (equipment.equipmentType)
        {
            case EquipmentType.Hat:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn1.transform);
                break;
            case EquipmentType.Clothes:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn2.transform);
                break;
            case EquipmentType.Weapon:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn3.transform);
                break;
        }
        equipmentItemRenderer.gameObject.SetActive(true);
        equipmentItemRenderer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        equipmentItemRenderer.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        equipmentItemRenderer.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        equipmentItemRenderer.transform.localScale = Vector3.one;
        equipmentItemRenderer.IsEquiped = true;
        equipmentItems.Add(equipmentItemRenderer);
    }

    /// <summary>
    /// 清除单个类型门饰图标
    /// </summary>
    /// <param name="equipmentItemParent"></param>
    private void ClearEquipmentItemRenderer(Transform equipmentItemParent)
    {
        // GetComponentsInChildren with no arguments finds only active renderers, including one on
        // the parent itself. Each one found is untracked and destroyed.
        EquipmentItemRenderer[] equipmentItemRenderers = equipmentItemParent.GetComponentsInChildren<EquipmentItemRenderer>();
        for (int i = 0; i < equipmentItemRenderers.Length; i++)
        {
            if (equipmentItems.Contains(equipmentItemRenderers[i]))
            {
                equipmentItems.Remove(equipmentItemRenderers[i]);
            }
            Destroy(equipmentItemRenderers[i].gameObject);
        }
    }

    #endregion

    #endregion

    #region 晋级工作

    public void OnPromotedMaskBtn()
    {
        // Hides the promotion result and switches the audio from the result sounds back to the
        // main music that WhenPromoted paused.
        promotedGo.gameObject.SetActive(false);
        mainAudio.Play();
        promotedWinAudio.Stop();
        promotedLoseAudio.Stop();
        settlementHall.gameObject.SetActive(false);
    }

    /// <summary>
    /// Credits the match award with an animation. The amount comes from
    /// GameController.Data.EachGameGetGold, GoldFly adds it coin by coin, and callback runs after
    /// the last coin is launched.
    /// </summary>
    public void GetGold(MapSeriesData map, int round, System.Action callback = null)
    {
        int playerNumber = map.maps[round].playerCount;

        List<int> goldTable = new List<int>();

        int getGold;

        // Reads the first playerCount entries of the award table, so the table must hold at least
        // that many; 8 players need 8 entries.
        for (int i = 0; i < playerNumber; i++)
        {
            goldTable.Add(map.award.goldTable[i]);
        }

        goldTable.Reverse();

        getGold = GameController.Data.EachGameGetGold;

        getGoldTxt.text = getGold.ToString();

        // The reported new total is the current gold plus the award, computed before GoldFly adds
        // anything.
        if (ManagementTools.Instance)
            ManagementTools.Instance.GameEventVerification.OnTrophyChange(getGold, UserManager.Instance.GetGold() + getGold, "关卡奖励");

        StartCoroutine(GoldFly(getGold, callback));
    }

    public void GetEquipment(MapSeriesData map, int round)
    {
        int equipmentStarLevel;

        // The final round of a series with no next series (targetMapSeriesId 0) gives 3 stars with
        // a 40 percent chance, or 2 otherwise. Other rounds read the star level from
        // equipmentTable by round index, where 0 means no piece.
        if (map.targetMapSeriesId == 0 && round == map.maps.Count - 1)
        {
            if (GameUtility.GetProbability(40))
            {
                equipmentStarLevel = 3;
            }
            else
            {
                equipmentStarLevel = 2;
            }
        }
        else
        {
            equipmentStarLevel = map.award.equipmentTable[round];
        }

        if (equipmentStarLevel != 0)
        {
            List<Equipment> equipments = GameController.instance.equipmentRepository.GetEquipmentsByStarLevel(equipmentStarLevel);
            // Random.Range with ints excludes the upper bound, so any index of the list can be
            // drawn. The list for the star level must not be empty.
            Equipment equipment = equipments[UnityEngine.Random.Range(0, equipments.Count)];

            UserManager.Instance.AddEquipment(equipment.id);
            Debug.Log("get equipment:" + equipment.id);

            takeEquipmentMaskGo.SetActive(true);
            mainViewTabCollection.gameObject.SetActive(false);

            HandleEquipmentDetails(equipment);

            // Turns on the first starLevel children of the star row; OnTakeEquipmentBtn turns them
            // all off again.
            for (int i = 0; i < equipment.starLevel; i++)
            {
                takeEquipmentStarGo.transform.GetChild(i).gameObject.SetActive(true);
            }

            UpdateEquipmentView(equipment.equipmentType);

        }
    }

    /// <summary>
    /// Applies the match result when the player returns to the lobby, outside the tutorial. A rank
    /// at or below the round's victoryLeague counts as a win: with victoryLeague 3, rank 2 wins and
    /// rank 4 loses. The saved round, result panel, badges and sounds all follow from that outcome.
    /// </summary>
    private void WhenPromoted()
    {

        if (GameController.instance.GameMode == GameMode.Tutorial)
        {
            return;
        }

        if (GameController.instance.IsReturnMain)
        {
            ObjectProperty role = CharacterManager.Instance.GetCharacterDataById(GameController.instance.ChooseModeID);

            MapSeriesData lastMap = GameController.instance.ChooseMapData;

            int currentRound = UserManager.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, lastMap.id);

            int victoryLeague = lastMap.maps[currentRound].victoryLeague;

            settlementHall.gameObject.SetActive(true);

            rankTxt.text = GameController.instance.Rank.ToString();

            vectoryPNImg.SetNativeSize();
            Debug.Log(currentRound);
            Debug.Log(lastMap.maps.Count - 1);

            if (GameController.instance.Rank <= victoryLeague)
            {
                // Winning the last round of a series: if there is a next series, the role moves
                // there at round 0 and ChooseMapData follows it. Without a next series, the round
                // stays at the last index and is saved again.
                if (currentRound >= lastMap.maps.Count - 1)
                {
                    int currentRound2 = currentRound;
                    rankGo.SetActive(false);

                    settlementHall.GetBadgeAnim(lastMap.id, currentRound).gameObject.SetActive(true);

                    currentRound = 0;

                    // The result title sprite is found by name in mapIds, which UpdateMapUI loaded
                    // earlier in Init.
                    mapAdvanceTitleImg2.sprite = mapIds.FirstOrDefault(x => x.name == "Clearance");
                    rankGo.SetActive(false);
                    vectoryRankImg.SetNativeSize();
                    //获取下一张地图的id
                    int nextMapSeriesId = lastMap.targetMapSeriesId;
                    //没有下一张地图
                    if (nextMapSeriesId == 0)
                    {
                        nextMapSeriesId = lastMap.id;
                        currentRound = currentRound2;
                        UserManager.Instance.SetRoleMapRound(GameController.instance.ChooseModeID, lastMap.id, currentRound);
                        settlementHall.SetData(new SettlementHall.Data
                        {
                            currentRound = currentRound,
                            currentMap = lastMap,
                            isWin = true
                        });
                    }
                    else
                    {
                        UserManager.Instance.SetRoleMapRound(GameController.instance.ChooseModeID, nextMapSeriesId, currentRound);
                        GameController.instance.ChooseMapData = MapSeriesManager.GetMapSeriesDataById(nextMapSeriesId);
                        Debug.Log("晋级到 " + nextMapSeriesId);
                        settlementHall.SetData(new SettlementHall.Data
                        {
                            currentRound = currentRound2,
                            lastMap = lastMap,
                            currentMap = GameController.instance.ChooseMapData,
                            isWin = true
                        });
                    }

                }
                else
                {
                    settlementHall.SetData(new SettlementHall.Data
                    {
                        currentRound = currentRound,
                        currentMap = lastMap,
                        isWin = true
                    });

                    // Not the last round, so the round advances by one: winning round 1 saves
                    // round 2 and shows the badge for round 2.
                    currentRound++;

                    settlementHall.promotedSuccessfullGo.gameObject.SetActive(true);

                    //设置当前角色的徽章
                    settlementHall.SetBagedActive(lastMap.id, currentRound, true);
                    settlementHall.GetBadgeAnim(lastMap.id, currentRound).gameObject.SetActive(true);
                    MapData mapData = MapSeriesManager.GetMapSeriesDataById(lastMap.id).maps[currentRound - 1];
                    mapAdvanceTitleImg2.sprite = mapIds.FirstOrDefault(x => x.name == "Vectory");
                    rankTxt.color = new Color32(255, 64, 174, 255);
                    onVectoryGo.gameObject.SetActive(false);
                    int highestMapRound = UserManager.Instance.GetRoleHighestMapRound(GameController.instance.ChooseModeID, lastMap.id);
                    Debug.LogFormat("晋级到{0}轮", currentRound);
                    //设置角色的记录
                    UserManager.Instance.SetRoleMapRound(GameController.instance.ChooseModeID, lastMap.id, currentRound);
                    // Comparing the highest round before and after SetRoleMapRound detects a new
                    // title. It also sets IsTitleCutRecord, which GetMap reads.
                    if (UserManager.Instance.GetRoleHighestMapRound(GameController.instance.ChooseModeID, lastMap.id) > highestMapRound)
                    {
                        Debug.Log("获得新称号!");
                        highestTitleBg.gameObject.SetActive(true);
                        IsTitleCutRecord = true;

                        GetRoleItem(GameController.instance.ChooseModeID).IsDisplayHighestTitle = true;
                    }
                }
                promotedWinAudio.Play();

                if (ManagementTools.Instance)
                {
                    // Reports the round just played as currentRound − 1, clamped to 0..Count−1.
                    // After advancing from round 1 to 2 it reports maps[1], and after moving to a
                    // next series at round 0 it reports lastMap.maps[0].
                    int tempRound = currentRound - 1;
                    if (tempRound < 0) tempRound = 0;
                    else if (tempRound >= lastMap.maps.Count) tempRound = lastMap.maps.Count - 1;
                    ManagementTools.Instance.GameEventVerification.OnTournamentFinish(lastMap.mapchapter, lastMap.maps[tempRound].id, 3, GameController.Data.MajorDiedCount, 1, (int)(GameController.Data.EachGameDuration), GameController.Data.EachGameGetGold, role.Name);
                }
            }
            else
            {
                Debug.Log("晋级失败");

                // A loss keeps the role on the same round and saves that round unchanged.
                UserManager.Instance.SetRoleMapRound(GameController.instance.ChooseModeID, lastMap.id, currentRound);

                mapAdvanceTitleImg2.sprite = mapIds.FirstOrDefault(x => x.name == "Lose");

                onLoseTxt.gameObject.SetActive(true);

                rankTxt.color = new Color32(0, 181, 255, 255);
                promotedLoseAudio.Play();
                settlementHall.SetBagedActive(lastMap.id, currentRound, true);

                settlementHall.SetData(new SettlementHall.Data
                {
                    currentRound = currentRound,
                    currentMap = lastMap
                });

                if (ManagementTools.Instance)
                {
                    // Uses the same clamped round as the win path. The call differs from the win
                    // call in two of its numeric arguments.
                    int tempRound = currentRound - 1;
                    if (tempRound < 0) tempRound = 0;
                    else if (tempRound >= lastMap.maps.Count) tempRound = lastMap.maps.Count - 1;
                    ManagementTools.Instance.GameEventVerification.OnTournamentFinish(lastMap.mapchapter, lastMap.maps[tempRound].id, 4, GameController.Data.MajorDiedCount, 0, (int)(GameController.Data.EachGameDuration), GameController.Data.EachGameGetGold, role.Name);
                }
            }
            // Refreshes the title and badge from the saved progress, which may now point to the
            // next series.
            UpdateMapRound(GameController.instance.ChooseModeID);

            // The main music pauses while the result sound plays, and OnPromotedMaskBtn resumes
            // it.
            mainAudio.Pause();
        }
    }

    /// <summary>
    /// Outside the tutorial and only after returning from a match, the gold earned in that match
    /// becomes the role's new best when it is strictly higher. With a stored best of 120, earning
    /// 150 stores 150 and sets IsScoreCutRecord, while earning 120 changes nothing. Init runs
    /// WhenPromoted first, so ChooseMapData may already point to the next series here.
    /// </summary>
    private void HighestScore()
    {
        if (GameController.instance.GameMode == GameMode.Tutorial)
        {
            return;
        }
        if (GameController.instance.IsReturnMain)
        {
            int getGold = GameController.Data.EachGameGetGold;

            int currentHighestScore = UserManager.Instance.GetRoleHighestMapScore(GameController.instance.ChooseModeID, GameController.instance.ChooseMapData.id);

            if (getGold > currentHighestScore)
            {
                UserManager.Instance.SetRoleHighestMapScore(GameController.instance.ChooseModeID, GameController.instance.ChooseMapData.id, getGold);
                Debug.Log("获得新纪录");

                if (fx)
                {
                    fx.Play();
                }

                GetRoleItem(GameController.instance.ChooseModeID).IsDisplayHighestScore = true;

                UpdateRoleMapScore(GameController.instance.ChooseModeID, GameController.instance.ChooseMapData.id);
                IsScoreCutRecord = true;
            }
        }
    }

    /// <summary>
    /// Set when this visit produced a new best score or title. GetMap reads both to show the record
    /// frames only on the series just played.
    /// </summary>
    public bool IsScoreCutRecord { get; set; } = false;

    public bool IsTitleCutRecord { get; set; } = false;

    private void UpdateRoleMapScore(int modelId, int mapSerisId)
    {
        // Shows the role's best score for the series.
        int roleTotalScore = UserManager.Instance.GetRoleHighestMapScore(modelId, mapSerisId);
        roleTotalScoreTxt.text = roleTotalScore.ToString();
    }

    /// <summary>
    /// 处理关卡奖励装备
    /// </summary>
    public void HandleEquipmentDetails(Equipment equipment)
    {
        // Fills both the detail view and the received-piece popup from one piece. The icon is
        // looked up as "Equipment_" plus the id in the sprites Init loaded.
        equipmentIcon.sprite = equipmentTexs.FirstOrDefault(x => x.name == "Equipment_" + equipment.id);
        takeEquipmentIcon.sprite = equipmentTexs.FirstOrDefault(x => x.name == "Equipment_" + equipment.id);

        takeEquipmentNameTxt.text = equipment.itemName;
        takeEquipmentDesTxt.text = equipment.description;

        equipmentNameTxt.text = equipment.itemName;

        int power = equipment.property.PowerLevel;
        int speed = equipment.property.VelocityLevel;
        int weigth = equipment.property.WeightLevel;

        // Each stat row shows only when its value is non-zero, with an explicit sign: 3 shows
        // "+3", −2 shows "-2", and 0 hides the row's parent.
        if (power > 0)
        {
            takeEquipmentPowerTxt.transform.parent.gameObject.SetActive(true);
            equipmentPowerTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentPowerTxt.text = "+" + power;
            equipmentPowerTxt.text = "+" + power;
        }
        else if (power < 0)
        {
            takeEquipmentPowerTxt.transform.parent.gameObject.SetActive(true);
            equipmentPowerTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentPowerTxt.text = "-" + Mathf.Abs(power);
            equipmentPowerTxt.text = "-" + Mathf.Abs(power);
        }
        else
        {
            takeEquipmentPowerTxt.transform.parent.gameObject.SetActive(false);
            equipmentPowerTxt.transform.parent.gameObject.SetActive(false);
        }

        if (speed > 0)
        {
            takeEquipmentVelocityTxt.transform.parent.gameObject.SetActive(true);
            equipmentVelocityTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentVelocityTxt.text = "+" + speed;
            equipmentVelocityTxt.text = "+" + speed;
        }
        else if (speed < 0)
        {
            takeEquipmentVelocityTxt.transform.parent.gameObject.SetActive(true);
            equipmentVelocityTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentVelocityTxt.text = "-" + Mathf.Abs(speed);
            equipmentVelocityTxt.text = "-" + Mathf.Abs(speed);
        }
        else
        {
            takeEquipmentVelocityTxt.transform.parent.gameObject.SetActive(false);
            equipmentVelocityTxt.transform.parent.gameObject.SetActive(false);
        }

        if (weigth > 0)
        {
            takeEquipmentWeightTxt.transform.parent.gameObject.SetActive(true);
            equipmentWeightTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentWeightTxt.text = "+" + weigth;
            equipmentWeightTxt.text = "+" + weigth;
        }
        else if (weigth < 0)
        {
            takeEquipmentWeightTxt.transform.parent.gameObject.SetActive(true);
            equipmentWeightTxt.transform.parent.gameObject.SetActive(true);
            takeEquipmentWeightTxt.text = "-" + Mathf.Abs(weigth);
            equipmentWeightTxt.text = "-" + Mathf.Abs(weigth);
        }
        else
        {
            takeEquipmentWeightTxt.transform.parent.gameObject.SetActive(false);
            equipmentWeightTxt.transform.parent.gameObject.SetActive(false);
        }

        // The property frame is hidden only when all three stats are zero.
        if (power == 0 && speed == 0 && weigth == 0)
        {
            takeEquipmentPropertyBg.gameObject.SetActive(false);
        }
        else
        {
            takeEquipmentPropertyBg.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 金币不足的提示
    /// </summary>
    public void GoldNotEnoughTip()
    {
        // While an animation runs, further calls are ignored. One run takes about 1.5 s: a 0.5 s
        // slide up by 100, a 0.5 s wait and a 0.5 s fade out, after which position, colour and the
        // flag are reset.
        if (!isClickStoreBtn)
        {
            isClickStoreBtn = true;

            Debug.Log("<color=red>您的金币不足！</color>");

            goldNotEnoughTip.gameObject.SetActive(true);

            goldNotEnoughTip.DOAnchorPos(new Vector2(0, 100f), 0.5f).onComplete += () =>
            {
                goldNotEnoughTip.GetComponent<Image>().DOColor(new Color32(255, 255, 255, 0), 0.5f).SetDelay(0.5f).onComplete += () =>
                {
                    goldNotEnoughTip.anchoredPosition = Vector2.zero;
                    goldNotEnoughTip.GetComponent<Image>().DOColor(new Color32(255, 255, 255, 255), 0.5f);
                    goldNotEnoughTip.gameObject.SetActive(false);
                    isClickStoreBtn = false;
                };
            };
        }
    }

    private void OnStore()
    {
        GameController.instance.audioManager.Play("ButtonClick", 1);

        // A piece is drawn before the gold check, but it is only added to the player's equipment
        // when the check passes.
        Equipment eqquipment = GameController.instance.equipmentRepository.GetEquipmentByProbability();

        if (UserManager.Instance.GoldIsEnough(GameController.instance.equipmentRepository.storeGetEquipmentCost))
        {
            // On success the piece is added, shown in the popup and opened in the list for its
            // type.
            UserManager.Instance.AddEquipment(eqquipment.id);

            takeEquipmentMaskGo.SetActive(true);
            mainViewTabCollection.gameObject.SetActive(false);

            HandleEquipmentDetails(eqquipment);

            for (int i = 0; i < eqquipment.starLevel; i++)
            {
                takeEquipmentStarGo.transform.GetChild(i).gameObject.SetActive(true);
            }
            GameController.instance.audioManager.Play("GoldCost", 1);

            UpdateEquipmentView(eqquipment.equipmentType);

            if (ManagementTools.Instance)
            {
                var verification = ManagementTools.Instance.GameEventVerification;
                if (verification != null)
                {
                    var currency = GameController.instance.equipmentRepository.storeGetEquipmentCost;
                    verification.OnEquipmentGain(1, eqquipment.id, eqquipment.itemName, 1, 1, 1, "purchase in item store", "main view", 1, currency, 0);
                }
            }
        }
        else
        {
            GoldNotEnoughTip();
        }

        //抖动动画
        storeBtn.transform.DOScale(0.95f, 0.1f).onComplete += () =>
        {
            storeBtn.transform.DOScale(1.02f, 0.1f).onComplete += () =>
            {
                storeBtn.transform.DOScale(1f, 0.1f);
            };
        };

    }

    private void OnTakeEquipmentBtn()
    {
        // Closes the popup and turns off every star, so the next popup starts with none lit, then
        // opens the equipment panel layout.
        takeEquipmentMaskGo.SetActive(false);

        for (int i = 0; i < takeEquipmentStarGo.transform.childCount; i++)
        {
            takeEquipmentStarGo.transform.GetChild(i).gameObject.SetActive(false);
        }

        DoEquipmentAnim(1f);

    }

    #endregion

    #region 附属功能

    /// <summary>
    /// Shows the model's meshes and worn pieces 0.2 s after AddPlayer hid them, then sets the
    /// model's local rotation.
    /// </summary>
    private IEnumerator TimerEnumerator(PlayerObject player)
    {
        yield return new WaitForSeconds(0.2f);
        if (player.meshRenderers != null)
        {
            foreach (Renderer r in player.meshRenderers)
            {
                if (r)
                {
                    r.gameObject.SetActive(true);
                }
            }
        }

        foreach (Equipment r in player.Equipments)
        {
            if (r)
            {
                r.gameObject.SetActive(true);
            }
        }

        if (player)
        {
            player.transform.localRotation = new Quaternion(0, 180f, 0, 0);
        }
    }

    /// <summary>
    /// Shows the worn pieces 0.2 s after Equip hid them.
    /// </summary>
    private IEnumerator EquipmentTimerEnumerator(PlayerObject player)
    {
        yield return new WaitForSeconds(0.2f);
        foreach (Equipment r in player.Equipments)
        {
            if (r)
            {
                r.gameObject.SetActive(true);
            }
        }
    }

    private void OnDisbordSecondary()
    {
        // Confirms the unequip: it saves and applies the removal, hides the action buttons, and
        // closes the popup while restoring the frames and the light.
        DisboardEquipment(CurrentSelectedEquipmentId);
        disboardBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);
        ThiknAgain();
        GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId).ResetMeshRenderers();
    }

    /// <summary>
    /// Confirms equipping. It puts an icon for the selected piece in its slot, saves the piece to
    /// the role, reopens the list for its type and equips it, which replaces the same-type preview
    /// clone on the model.
    /// </summary>
    private void OnEquipSendOut()
    {
        EquipmentItemRenderer equipmentItemRenderer = Instantiate<EquipmentItemRenderer>(equipmentItem);
        Equipment equipment = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);
        equipmentItemRenderer.SetData(equipment);

        ClearEquipmentItemByType(equipment);
        switch (equipment.equipmentType)
        {
            case EquipmentType.Hat:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn1.transform);
                break;
            case EquipmentType.Clothes:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn2.transform);
                break;
            case EquipmentType.Weapon:
                equipmentItemRenderer.transform.SetParent(equipmentFieldBtn3.transform);
                break;
        }
        equipmentItemRenderer.gameObject.SetActive(true);
        equipmentItemRenderer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        equipmentItemRenderer.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        equipmentItemRenderer.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        equipmentItemRenderer.transform.localScale = Vector3.one;
        equipmentItemRenderer.IsEquiped = true;
        equipmentItems.Add(equipmentItemRenderer);
        int modelId = GameController.instance.ChooseModeID;
        // AddRoleEquipment runs before Equip and DoEquipmentAnim(1), so the slot rebuild and any
        // later DisboardPreviewEquipment treat the piece as saved, not as a preview.
        UserManager.Instance.AddRoleEquipment(modelId, equipment.id);
        UpdateEquipmentView(equipment.equipmentType);
        Equip(modelId, equipment.id);
        disboardBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);
        ThiknAgain();

        equipment.ResetMeshRenderers();

        DoEquipmentAnim(1f);
    }

    /// <summary>
    /// Confirms the replace. DisboardEquipment removes the saved piece of the same type, then
    /// OnEquipSendOut saves and equips the new one. The lookup matches the one in OnReplace,
    /// including its fallback to the last piece when no type matches.
    /// </summary>
    private void OnReplaceSendOut()
    {
        Equipment currentSelectedEquipmentData = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);
        int modelId = GameController.instance.ChooseModeID;
        List<int> equipemntIds = UserManager.Instance.GetEquipmentsById(modelId);
        Equipment lastEquipmentData = null;
        foreach (int id in equipemntIds)
        {
            lastEquipmentData = GameController.instance.equipmentRepository.GetById(id);
            if (lastEquipmentData.equipmentType == currentSelectedEquipmentData.equipmentType)
            {
                break;
            }
        }
        Debug.Log("last:" + lastEquipmentData.id);
        DisboardEquipment(lastEquipmentData.id);
        OnEquipSendOut();
        disboardBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        replaceBtn.gameObject.SetActive(false);
        ThiknAgain();

        currentSelectedEquipmentData.ResetMeshRenderers();

        UpdateProperty(modelId);

        DoEquipmentAnim(1f);
    }

    /// <summary>
    /// Closes the confirm popup and restores the map frames and the light, without touching the
    /// equipment list.
    /// </summary>
    private void ThiknAgain()
    {
        equipmentSecondaryPopup.gameObject.SetActive(false);
        besideMapGo.gameObject.SetActive(true);
        mapGo.gameObject.SetActive(true);
        equipmentLight.intensity = 1f;
    }

    /// <summary>
    /// Cancels the confirm popup: it restores the frames and the light and reopens the list for the
    /// selected piece's type. The previewed piece is not taken off here.
    /// </summary>
    private void OnThinkAgain()
    {
        equipmentSecondaryPopup.gameObject.SetActive(false);

        besideMapGo.gameObject.SetActive(true);

        mapGo.gameObject.SetActive(true);

        Equipment equipment = GameController.instance.equipmentRepository.GetById(CurrentSelectedEquipmentId);

        UpdateEquipmentView(equipment.equipmentType);

        equipment.ResetMeshRenderers();

        equipmentLight.intensity = 1f;

        DoEquipmentAnim(1f);
    }

    /// <summary>
    /// Splits the award evenly over the coin images and gives the remainder to the last coin. For
    /// example, 103 gold over 10 coins adds 10 for each of the first nine and 13 for the last, 103
    /// in all. goldFly must have at least one child, because its child count is the divisor.
    /// </summary>
    private IEnumerator GoldFly(int getGold, System.Action callback = null)
    {
        int delta = getGold / goldFly.childCount;

        int remainder = getGold % goldFly.childCount;

        for (int i = 0; i < goldFly.childCount; i++)
        {
            // Copied on each pass, so the tween callback compares the index of its own coin.
            int index = i;
            RectTransform child = goldFly.GetChild(i).GetComponent<RectTransform>();
            Vector2 originAncorPos = child.anchoredPosition;
            child.gameObject.SetActive(true);
            // Gold is added only when each coin's 0.5 s flight ends, and the coin then jumps back
            // to its start position and is hidden.
            child.DOMove(goldImg.transform.position, 0.5f).onComplete += () =>
            {
                child.gameObject.SetActive(false);
                child.anchoredPosition = originAncorPos;

                if (index >= goldFly.childCount - 1)
                {
                    UserManager.Instance.AddGold(delta + remainder);

                }
                else
                {
                    UserManager.Instance.AddGold(delta);
                }
            };

            // Coins start 0.1 s apart. callback runs after the wait that follows the last launch,
            // about 0.4 s before that last coin lands and adds its share.
            yield return new WaitForSeconds(0.1f);

            if (i >= goldFly.childCount - 1)
            {
                callback?.Invoke();
            }

        }
    }

    public void SetEquipmentItemsClickBgActive()
    {
        // Hides the click highlight on every live icon, skipping destroyed entries.
        foreach (EquipmentItemRenderer equipment in equipmentItems)
        {
            if (equipment)
            {
                equipment.clickBg.gameObject.SetActive(false);
            }
        }
    }

    public RoleItemRenderer GetRoleItem(int id)
    {
        // Returns null when no entry has the id.
        return roleItems.FirstOrDefault(x => x.GetData().ID == id);
    }

    public List<RoleItemRenderer> GetRoleItems()
    {
        return roleItems;
    }

    public bool IsEquipmentMaskActive()
    {
        // The mask button is shown when the panel opens and hidden by OnEquipmentMask, so its
        // state stands for the panel being open.
        return equipmentMaskBtn.gameObject.activeSelf;
    }

    private bool IsEquipmentSecondaryPopupActive()
    {
        return equipmentSecondaryPopup.gameObject.activeSelf;
    }

    private bool IsTakeEquipmentMaskGoActive()
    {
        return takeEquipmentMaskGo.activeSelf;
    }

    private bool IssettlementHallActive()
    {
        return settlementHall.gameObject.activeSelf;
    }
    #endregion
}
