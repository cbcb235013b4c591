// The Main scene's objects (the lobby), as the Unity scene would hold them, with blank art in place of the missing assets.
using System.Collections.Generic;
using System.Linq;
using Management;
using UnityEngine;
using UnityEngine.UI;
using View;

/// <summary>
/// Launch sets up what survives Login, Open registers Build under "Main" and loads it, and Build
/// assembles the camera, audio, the 3D World and MainView. Rounds sizes the maps, badges and hall
/// columns alike, so each series gets one map, one badge animation and one hall step per round.
/// </summary>
public static class MainSceneBuilder
{
    /// <summary>Rounds of each map series, as MapSeriesManager defines them.</summary>
    public static readonly Dictionary<int, int> Rounds = new Dictionary<int, int> { { 9001, 3 }, { 9002, 4 }, { 9003, 5 }, { 9004, 6 }, { 9005, 7 } };

    /// <summary>
    /// Role ids for the hall's happy and side icons and for the role sprites Art loads.
    /// </summary>
    static readonly int[] Roles = { 1001, 1002, 1003, 1004, 1006, 1007 };

    /// <summary>
    /// A launch that has passed the Login scene: the objects it keeps (GameController with its equipment,
    /// ManagementTools, ToastManager), awake and initialised.
    /// </summary>
    public static void Launch()
    {
        // The controller comes from LoginScene, holding this file's five equipment prefabs.
        GameController controller = LoginScene.Controller(Equipments());
        ManagementTools tools = Engine.Placeholder<ManagementTools>("ManagementTools");
        ToastManager toasts = Engine.Placeholder<ToastManager>("ToastManager");
        toasts.preToast = LoginScene.ToastPrefab();
        // The three objects are activated only after preToast is set, so anything run on
        // activation already sees the prefab.
        controller.gameObject.SetActive(true);
        tools.gameObject.SetActive(true);
        toasts.gameObject.SetActive(true);
    }

    /// <summary>Loads the Main scene as LoginView or a match does, and runs its first frame; set fills in MainView's settings.</summary>
    public static MainView Open(System.Action<MainView> set = null)
    {
        // Registering under "Main" before loading makes the load run Build with set; one frame
        // completes it so MainView.instance can be read.
        Engine.RegisterScene("Main", () => Build(set));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        Engine.Frame();
        return MainView.instance;
    }

    /// <summary>
    /// Parameterless form for RegisterScene callers such as LobbyTests.
    /// </summary>
    public static void Build() => Build(null);

    static void Build(System.Action<MainView> set)
    {
        Art();
        GameObject cameraGo = new GameObject("Main Camera");
        cameraGo.tag = "MainCamera";
        cameraGo.AddComponent<Camera>();
        new GameObject("AudioController").AddComponent<AudioController>();
        MainScene scene = World();

        GameObject canvas = new GameObject("MainView");
        // The canvas stays inactive while its parts are wired, so MainView and its children do not
        // wake before their fields are set. set runs last, just before activation.
        canvas.SetActive(false);
        MainView view = canvas.AddComponent<MainView>();
        view.mainScene = scene;
        view.roleItem = Add<RoleItemRenderer>(canvas.transform, "RoleItem", r => r.mainView = view);
        view.roleItem.gameObject.SetActive(false);
        view.equipmentItem = Add<EquipmentItemRenderer>(canvas.transform, "EquipmentItem", e => e.mainView = view);
        view.equipmentItem.clickBg.gameObject.SetActive(false);
        view.equipmentItem.gameObject.SetActive(false);
        view.badges = Badges(canvas.transform);
        view.popupView = Add<PopupView>(canvas.transform, "PopupView", p => { });
        view.popupView.panel.SetActive(false);
        view.popupView.mask.SetActive(false);
        view.mainViewTabCollection = Tabs(view);
        view.settlementHall = Hall(view);
        view.rankImgs = new List<Image>();
        foreach (string name in new[] { "equipmentPowerTxt", "equipmentVelocityTxt", "equipmentWeightTxt", "takeEquipmentPowerTxt", "takeEquipmentVelocityTxt", "takeEquipmentWeightTxt" })
        {
            // each property text sits in its own row, which HandleEquipmentDetails shows or hides
            GameObject row = new GameObject(name + "Row");
            row.transform.SetParent(canvas.transform);
            GameObject text = new GameObject(name);
            text.transform.SetParent(row.transform);
            // GetField finds each public field by the name in the array. A name that is not one
            // returns null, and SetValue then throws NullReferenceException.
            typeof(MainView).GetField(name).SetValue(view, text.AddComponent<Text>());
        }
        // Fill on the view runs after the hand-built parts, so fields used next, such as the
        // equipment field buttons, are set.
        Engine.Fill(view);
        foreach (Button button in new[] { view.equipmentFieldBtn1, view.equipmentFieldBtn2, view.equipmentFieldBtn3 })
        {
            button.gameObject.AddComponent<Image>();
        }
        view.goldNotEnoughTip.gameObject.AddComponent<Image>();
        view.goldNotEnoughTip.gameObject.SetActive(false);
        // Hidden children Star0 to Star2 under the star object and Coin0 to Coin4 under goldFly.
        Children(view.takeEquipmentStarGo.transform, "Star", 3);
        Children(view.goldFly, "Coin", 5);
        view.takeEquipmentMaskGo.SetActive(false);
        view.equipmentSecondaryPopup.gameObject.SetActive(false);
        view.equipmentMaskBtn.gameObject.SetActive(false);
        view.equipmentDetails.SetActive(false);
        view.getGoldGo.SetActive(false);
        view.onLoseTxt.gameObject.SetActive(false);
        set?.Invoke(view);
        canvas.SetActive(true);
    }

    /// <summary>The 3D lobby: a MainSceneMap with its spawn point for each round of each series, side by side.</summary>
    static MainScene World()
    {
        GameObject root = new GameObject("MainScene");
        // The root stays inactive until every map is built and attached.
        root.SetActive(false);
        MainScene scene = root.AddComponent<MainScene>();
        // Only a Knockout SceneMap is made. Its sceneMapDatas follow the order Rounds enumerates,
        // one per series.
        MainScene.SceneMap knockout = new MainScene.SceneMap { gameMode = GameMode.Knockout, sceneMapDatas = new List<MainScene.SceneMapData>() };
        int x = 0;
        foreach (KeyValuePair<int, int> series in Rounds)
        {
            MainScene.SceneMapData data = new MainScene.SceneMapData { mapId = series.Key, maps = new List<MainSceneMap>() };
            for (int round = 0; round < series.Value; round++)
            {
                MainSceneMap map = Add<MainSceneMap>(root.transform, series.Key + "-" + round, m => { });
                // x is bumped before use, so the first map, "9001-0", stands at x = 20 and each
                // next one 20 further. The 3+4+5+6+7 = 25 maps end at x = 500.
                map.transform.position = new Vector3(x += 20, 0f, 0f);
                data.maps.Add(map);
            }
            knockout.sceneMapDatas.Add(data);
        }
        scene.sceneMaps = new List<MainScene.SceneMap> { knockout };
        root.SetActive(true);
        return scene;
    }

    /// <summary>A badge per series, each with a hidden animation per round and a hidden light.</summary>
    static List<Badge> Badges(Transform parent)
    {
        List<Badge> badges = new List<Badge>();
        foreach (KeyValuePair<int, int> series in Rounds)
        {
            // set runs inside Add before Fill, so badgeAnims exists when the rounds are added
            // below.
            Badge badge = Add<Badge>(parent, "Badge" + series.Key, b =>
            {
                b.mapId = series.Key;
                b.badgeAnims = new List<BadgeAnim>();
            });
            for (int round = 0; round < series.Value; round++)
            {
                BadgeAnim anim = Add<BadgeAnim>(badge.transform, "Round" + round, a => a.graphics = new List<MaskableGraphic>());
                // One hidden animation per round in round order, so badgeAnims[r] belongs to round
                // r.
                anim.gameObject.SetActive(false);
                badge.badgeAnims.Add(anim);
            }
            badge.lightAnim.gameObject.SetActive(false);
            badges.Add(badge);
        }
        return badges;
    }

    static MainViewTabCollection Tabs(MainView view)
    {
        MainViewTabCollection tabs = Add<MainViewTabCollection>(view.transform, "Tabs", c =>
        {
            c.mainView = view;
            c.mainViewTabs = new List<MainViewTab>();
        });
        for (int i = 0; i < 2; i++)
        {
            // index copies the loop variable, so each tab's set sees its own value.
            int index = i;
            MainViewTab tab = Add<MainViewTab>(tabs.transform, "Tab" + i, t =>
            {
                t.index = index;
                t.mainViewTabCollection = tabs;
                t.mainView = view;
            });
            // Each tab's view is 300 by 400 and anchored 250 below, with its mask hidden.
            tab.view.sizeDelta = new Vector2(300f, 400f);
            tab.view.anchoredPosition = new Vector2(0f, -250f);
            tab.mask.gameObject.SetActive(false);
            tabs.mainViewTabs.Add(tab);
        }
        tabs.maskBtn.gameObject.SetActive(false);
        return tabs;
    }

    /// <summary>The settlement hall, hidden: badges and a progress column per series, one step per round.</summary>
    static SettlementHall Hall(MainView view)
    {
        SettlementHall hall = Add<SettlementHall>(view.transform, "SettlementHall", h =>
        {
            h.mainView = view;
            // The hall gets its own set of badges, built under it by Badges.
            h.badges = Badges(h.transform);
            h.gradients = new List<MaskableGraphic>();
            h.diademas = new List<Image>();
            h.settlementHallItemParents = new List<SettlementHallItemParent>();
        });
        foreach (KeyValuePair<int, int> series in Rounds)
        {
            SettlementHallItemParent column = Add<SettlementHallItemParent>(hall.transform, "Column" + series.Key, p =>
            {
                p.id = series.Key;
                p.mainView = view;
                p.settlementHall = hall;
                p.graphics = new List<MaskableGraphic>();
                p.settlementHallItems = new List<SettlementHallItem>();
                p.roleHappyIcons = Roles.Select(id => new SettlementHallItemParent.CharacterIcon { id = id, sprite = Resources.Load<Sprite>("Sprites/Lobby/Happy/" + id) }).ToList();
                p.characterSideIcons = Roles.Select(id => new SettlementHallItemParent.CharacterIcon { id = id, sprite = Resources.Load<Sprite>("Sprites/Lobby/Side/" + id) }).ToList();
            });
            // Steps are added from the last round down, so settlementHallItems[0] is the top step.
            // Each sits 100 × round up: series 9001's three rounds give y = 200, 100, 0 in list
            // order.
            for (int round = series.Value - 1; round >= 0; round--)
            {
                // the top step is the last round
                SettlementHallItem step = Add<SettlementHallItem>(column.transform, "Round" + round, s => s.graphics = new List<MaskableGraphic>());
                step.rect.localPosition = new Vector3(0f, 100f * round, 0f);
                column.settlementHallItems.Add(step);
            }
            // Each column and its promoted image, the confirm button, the success object and the
            // hall itself all start hidden.
            column.promotedImg.gameObject.SetActive(false);
            column.gameObject.SetActive(false);
            hall.settlementHallItemParents.Add(column);
        }
        hall.confirmBtn.gameObject.SetActive(false);
        hall.promotedSuccessfullGo.SetActive(false);
        hall.gameObject.SetActive(false);
        return hall;
    }

    /// <summary>Equipment of each kind and star level, registered as prefabs.</summary>
    static List<Equipment> Equipments()
    {
        // Five prefabs with ids 1 to 5: three hats of star 1 to 3 and two clothes, each with its
        // own property levels. The ids match the equipment sprites Art loads.
        return new List<Equipment>
        {
            Equipment<CowboyHat>(1, "Cowboy hat", EquipmentType.Hat, 1, new ObjectProperty { PowerLevel = 1 }),
            Equipment<ChefHat>(2, "Chef hat", EquipmentType.Hat, 2, new ObjectProperty { PowerLevel = 2 }),
            Equipment<Tricorne>(3, "Tricorne", EquipmentType.Hat, 3, new ObjectProperty { PowerLevel = 3, WeightLevel = -1 }),
            Equipment<Trousers>(4, "Trousers", EquipmentType.Clothes, 1, new ObjectProperty { VelocityLevel = 1 }),
            Equipment<DogChain>(5, "Dog chain", EquipmentType.Clothes, 2, new ObjectProperty { WeightLevel = 2 }),
        };
    }

    static Equipment Equipment<T>(int id, string name, EquipmentType type, int stars, ObjectProperty property) where T : Equipment
    {
        GameObject go = new GameObject(name);
        // The object stays inactive and is only registered under "Equipment/" plus its id.
        go.SetActive(false);
        T equipment = go.AddComponent<T>();
        equipment.id = id;
        equipment.itemName = name;
        equipment.description = "About the " + name;
        equipment.equipmentType = type;
        equipment.starLevel = stars;
        equipment.property = property;
        equipment.equipmentTransforms = new EquipmentTransformData[0];
        equipment.defaultTransform = new EquipmentTransformData { scale = Vector3.one };
        Engine.Fill(equipment);
        Engine.Register("Equipment/" + id, go);
        return equipment;
    }

    /// <summary>The prefabs and the art MainView finds by folder.</summary>
    static void Art()
    {
        Characters.RegisterAll();
        foreach (int id in Enumerable.Range(1, 5))
        {
            Resources.Load<Sprite>("Sprites/Lobby/Equipment/Equipment_" + id);
        }
        // Map sprites are loaded for each series id and three extra names.
        foreach (string name in Rounds.Keys.Select(id => id.ToString()).Concat(new[] { "Clearance", "Vectory", "Lose" }))
        {
            Resources.Load<Sprite>("Sprites/Lobby/Map/MapID/" + name);
        }
        foreach (int id in Roles)
        {
            Resources.Load<Sprite>("Sprites/Lobby/Role/" + id);
        }
    }

    /// <summary>T on a new child of parent (not awake while the parent is inactive): set, then blank art filled in.</summary>
    static T Add<T>(Transform parent, string name, System.Action<T> set) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        T component = go.AddComponent<T>();
        set(component);
        Engine.Fill(component);
        return component;
    }

    static void Children(Transform parent, string name, int count)
    {
        // Adds count hidden children named name plus index; a count of 0 adds none.
        for (int i = 0; i < count; i++)
        {
            GameObject child = new GameObject(name + i);
            child.transform.SetParent(parent);
            child.SetActive(false);
        }
    }
}
