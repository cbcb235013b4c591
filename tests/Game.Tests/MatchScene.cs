using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using View;

/// <summary>
/// A match scene's objects, as the Knockout (or another mode's) Unity scene holds them, with blank art: the
/// GameSceneController with one game map per round of the chosen series (square blocks on the Ground layer around
/// a main block, a spawn point above each block, death volumes below), the main camera with GameCamera and
/// ZoomCamera, the AudioController, the skill button, GetPropsView, PlayerReviveImage and CharacterControlView;
/// WithKnockout adds the Knockout views. Build it, add a mode's own objects, then Start.
/// </summary>
public class MatchScene
{
    /// <summary>
    /// This is both the block scale and the spacing between blocks. With the collider's default
    /// unit size, each block is 6 × 6, so neighbouring blocks touch edge to edge.
    /// </summary>
    public const float BlockSize = 6f;
    /// <summary>
    /// The death volumes sit 6 below the floor at y 0. Being 2 thick, they span y -7 to -5.
    /// </summary>
    public const float KillY = -6f;

    public GameSceneController scene;
    public List<GameMap> maps = new List<GameMap>();
    public Camera camera;
    public GameCamera gameCamera;
    public ZoomCamera zoomCamera;
    public AudioController audioController;
    public SkillButton skillButton;
    public GetPropsView propsView;
    public PlayerReviveImage reviveImage;
    public CharacterControlView controlView;

    public KnockoutScene knockoutScene;
    public KnockoutView knockoutView;
    public KnockoutLevel knockoutLevel;
    public KnockoutGameOver knockoutGameOver;

    /// <summary>
    /// Start activates the components in this order. Objects passed to With are added after the
    /// scene's own.
    /// </summary>
    readonly List<Component> order = new List<Component>();

    /// <summary>The map the match plays on (once started).</summary>
    public GameMap Map => GameController.instance.CurrentMap;

    /// <summary>
    /// The GameController, as the Login scene makes it (kept across scenes), for a mode and a role; with the
    /// character prefabs (SceneObject/id) and their death sounds (CharacterDeathAudio/id) registered.
    /// </summary>
    public static GameController Controller(GameMode mode = GameMode.Knockout, int role = 1002)
    {
        GameController controller = LoginScene.Controller(new List<Equipment>());
        controller.gameObject.SetActive(true);
        controller.GameMode = mode;
        controller.ChooseModeID = role;
        // Only these ids get a prefab and a death sound. Any role or AI outside the list has none.
        foreach (int id in new[] { 1001, 1002, 1003, 1004, 1006, 1007 })
        {
            // the APR_Root trigger reaches the floor under the feet, as the floor blocks and PlayerAPRRoot expect
            Characters.Register(id).playerRoot.GetComponent<SphereCollider>().radius = 1f;
            DeathAudio(id);
        }
        return controller;
    }

    /// <summary>The scene's common objects for the chosen series (map id 0 in Tutorial mode), not yet started.</summary>
    public static MatchScene Build(int blocksPerSide = 3) => Build<KnockoutMap>(blocksPerSide);

    /// <summary>The scene's common objects, its game maps of type TMap.</summary>
    public static MatchScene Build<TMap>(int blocksPerSide = 3) where TMap : GameMap
    {
        MatchScene s = new MatchScene();
        GameController controller = GameController.instance;
        bool tutorial = controller.GameMode == GameMode.Tutorial;
        // The map count is the highest mapIndex plus one. For example, rounds with indexes 0 to 3
        // give 4 maps. Tutorial mode always builds 2 maps.
        int mapCount = tutorial ? 2 : controller.ChooseMapData.maps.Max(m => m.mapIndex) + 1;

        s.camera = Make<Camera>("Main Camera");
        s.camera.gameObject.tag = "MainCamera";
        s.gameCamera = s.camera.gameObject.AddComponent<GameCamera>();
        s.zoomCamera = s.camera.gameObject.AddComponent<ZoomCamera>();
        s.audioController = Make<AudioController>("AudioController");

        GameSceneController.GameSceneData data = new GameSceneController.GameSceneData
        {
            mapId = tutorial ? 0 : controller.ChooseMapData.id,
            gameMaps = new List<GameMap>()
        };
        for (int i = 0; i < mapCount; i++)
        {
            GameMap map = BuildMap<TMap>(i, blocksPerSide);
            s.maps.Add(map);
            data.gameMaps.Add(map);
        }

        s.skillButton = Make<SkillButton>("SkillButton");
        s.skillButton.idleIcons = Images(s.skillButton.transform, "Idle", 7);
        s.skillButton.angerIcons = Images(s.skillButton.transform, "Anger", 7);
        foreach (string n in new[] { "n1", "n2", "n3" })
        {
            Numbers numbers = Child<Numbers>(s.skillButton.transform, n);
            numbers.number = Child<Number>(numbers.transform, "Number");
            numbers.number.numbers = Images(numbers.number.transform, "Digit", 10);
            numbers.number.gameObject.SetActive(false);
            // The field is looked up by name. If n1, n2 or n3 no longer matches a public
            // SkillButton field, GetField returns null and SetValue throws.
            typeof(SkillButton).GetField(n).SetValue(s.skillButton, numbers);
        }
        // the scene's button follows the human (no CurrentPlayer of its own)
        s.skillButton.CurrentPlayer = Resources.Load<PlayerObject>("SceneObject/1002");
        Engine.Fill(s.skillButton);
        // The player is set only while the button is filled, so the button starts with none.
        s.skillButton.CurrentPlayer = null;

        s.propsView = Make<GetPropsView>("GetPropsView");
        Engine.Fill(s.propsView);
        s.reviveImage = Make<PlayerReviveImage>("PlayerReviveImage");
        s.reviveImage.list = Images(s.reviveImage.transform, "Count", 7);
        s.controlView = Make<CharacterControlView>("CharacterControlView");
        Engine.Fill(s.controlView);

        s.scene = Make<GameSceneController>("GameSceneController");
        s.scene.gameCamera = s.gameCamera;
        s.scene.cameraOpeningPos = new Vector3(0f, 60f, -60f);
        s.scene.gameSceneDatas = new List<GameSceneController.GameSceneData> { data };
        s.scene.skillButton = s.skillButton;
        s.scene.playerReviveImage = s.reviveImage;

        // The camera, audio and maps are activated before the GameSceneController and the views.
        s.order.AddRange(new Component[] { s.camera, s.audioController });
        s.order.AddRange(s.maps);
        s.order.AddRange(new Component[] { s.scene, s.propsView, s.reviveImage, s.controlView });
        return s;
    }

    /// <summary>Adds the Knockout scene's views: KnockoutScene, KnockoutView, KnockoutLevel and KnockoutGameOver.</summary>
    public MatchScene WithKnockout()
    {
        // Builds one badge per series, each with one inactive BadgeAnim per round of that series.
        List<Badge> Badges(Transform parent)
        {
            return MapSeriesManager.GetMapSeriesDatas().Select(series =>
            {
                Badge badge = Child<Badge>(parent, "Badge" + series.id);
                badge.mapId = series.id;
                badge.badgeAnims = Enumerable.Range(0, series.maps.Count).Select(r =>
                {
                    BadgeAnim anim = Child<BadgeAnim>(badge.transform, "Round" + r);
                    anim.gameObject.SetActive(false);
                    return anim;
                }).ToList();
                Engine.Fill(badge);
                // lightAnim comes from Fill, so it can only be hidden after Fill has run.
                badge.lightAnim.gameObject.SetActive(false);
                return badge;
            }).ToList();
        }

        knockoutScene = Make<KnockoutScene>("KnockoutScene");
        knockoutScene.GAME_PHASE_NORMAL_TOP_COLOR = Color.white;
        knockoutScene.GAME_PHASE_CRAZY_TOP_COLOR = Color.red;
        knockoutScene.GAME_PHASE_CRAZY_BOTTOM_COLOR = Color.yellow;
        knockoutView = Make<KnockoutView>("KnockoutView");
        knockoutGameOver = Make<KnockoutGameOver>("KnockoutGameOver");
        knockoutLevel = Make<KnockoutLevel>("KnockoutLevel");
        knockoutScene.knockoutView = knockoutView;
        Engine.Fill(knockoutScene);
        scene.knockoutView = knockoutView;

        knockoutView.knockoutScene = knockoutScene;
        knockoutView.knockoutGameOver = knockoutGameOver;
        knockoutView.badges = Badges(knockoutView.transform);
        // Loads badge sprites 1 to 5, in that order.
        knockoutView.badgeImgs = Enumerable.Range(1, 5).Select(i => Resources.Load<Sprite>("Sprites/Badge/" + i)).ToList();
        knockoutView.flyHeartPrefabs = new List<RectTransform> { Child<RectTransform>(knockoutView.transform, "FlyHeart") };
        knockoutView.flyHeartPrefabs[0].gameObject.SetActive(false);
        knockoutView.badgeItem = Child<BadgeItemRenderer>(knockoutView.transform, "BadgeItem");
        knockoutView.badgeItem.knockoutView = knockoutView;
        Engine.Fill(knockoutView.badgeItem);
        Engine.Fill(knockoutView);
        // These templates come from Fill, so they are hidden only after it. They stay inactive
        // until the view copies them.
        foreach (Component template in new Component[] { knockoutView.hpItemPrefab, knockoutView.rankItemPrefab, knockoutView.playerHPItemPrefab, knockoutView.struckOutItemPrefab, knockoutView.badgeItem })
        {
            template.gameObject.SetActive(false);
        }
        Hide(knockoutView.championImg, knockoutView.promotedImg, knockoutView.promoteFailImg, knockoutView.promotedSucceedImg, knockoutView.hpImgRect,
            knockoutView.remainingNumGoldImg, knockoutView.promotedNumGoldImg, knockoutView.rankItemPrefab.bg, knockoutView.rankItemPrefab.majorBorderImg,
            knockoutView.rankItemPrefab.badgeImg, knockoutView.rankItemPrefab.redLineImg, knockoutView.hpItemPrefab.leftHeartImg, knockoutView.hpItemPrefab.rightHeartImg);
        knockoutView.rankTip.SetActive(false);
        knockoutView.rightUpInfo.SetActive(false);
        knockoutView.gameOverNotice.SetActive(false);
        knockoutView.hpItemPrefab.heartBrokenGo.SetActive(false);
        // Alpha 0 keeps the tip invisible while it stays active.
        knockoutView.crazeTip1.color = new Color(1f, 1f, 1f, 0f);

        knockoutGameOver.badges = Badges(knockoutGameOver.transform);
        knockoutGameOver.activeGraphic = new List<MaskableGraphic>();
        Engine.Fill(knockoutGameOver);
        knockoutGameOver.gameoverGo.SetActive(false);
        Hide(knockoutGameOver.exitBtn, knockoutGameOver.promotedFailedImg1, knockoutGameOver.promotedFailedImg2, knockoutGameOver.PromotedSucceedImg);
        Digits(knockoutGameOver.gameNumbersPrefab);

        knockoutLevel.knockoutView = knockoutView;
        knockoutLevel.expAmounts = Images(knockoutLevel.transform, "Exp", 3);
        knockoutLevel.flyStarPrefabs = new List<RectTransform> { Child<RectTransform>(knockoutLevel.transform, "FlyStar") };
        knockoutLevel.propertyImgs = Enumerable.Range(0, 3).Select(i => Child<RectTransform>(knockoutLevel.transform, "Property" + i)).ToList();
        knockoutLevel.upFXPrefabs = new List<RectTransform> { Child<RectTransform>(knockoutLevel.transform, "UpFX") };
        knockoutLevel.plusImgs = Images(knockoutLevel.transform, "Plus", 4);
        knockoutLevel.numberImgs = Images(knockoutLevel.transform, "Num", 4);
        Engine.Fill(knockoutLevel);
        foreach (RectTransform fly in knockoutLevel.flyStarPrefabs.Concat(knockoutLevel.upFXPrefabs).Concat(knockoutLevel.propertyImgs))
        {
            fly.gameObject.SetActive(false);
        }
        knockoutLevel.child.SetActive(false);
        knockoutLevel.leftDownInfo.SetActive(false);
        Hide(knockoutLevel.expImg, knockoutLevel.powerDeltaTxt, knockoutLevel.velocityDeltaTxt, knockoutLevel.weightDeltaTxt, knockoutLevel.leftDonwSkillImg);
        Digits(knockoutLevel.expGameNumbers);

        // These are activated after the GameSceneController and the common views.
        order.AddRange(new Component[] { knockoutScene, knockoutView, knockoutGameOver, knockoutLevel });
        return this;
    }

    /// <summary>Activates a mode's own object with the scene (after the scene's objects).</summary>
    public MatchScene With(Component component)
    {
        order.Add(component);
        return this;
    }

    /// <summary>Activates the objects in scene order, as the scene opens.</summary>
    public MatchScene Start()
    {
        foreach (Component c in order)
        {
            c.gameObject.SetActive(true);
        }
        return this;
    }

    /// <summary>Runs frames until the opening is over and the players are in (or the time is up).</summary>
    public MatchScene RunOpening(float seconds = 6f)
    {
        // The loop stops when InitCompleted turns true or the simulated time reaches the limit. At
        // a frame time of 1/60, 6 seconds allows at most 360 frames. Running out of time does not
        // fail; the caller has to check InitCompleted.
        for (float t = 0f; t < seconds && !scene.InitCompleted; t += Engine.FrameTime)
        {
            Engine.Frame();
        }
        return this;
    }

    /// <summary>The character prefab of a death sound, as CharacterDeathAuidoObjectPool loads it.</summary>
    static void DeathAudio(int id)
    {
        GameObject go = new GameObject("CharacterDeathAudio" + id);
        // The object stays inactive, so it does not wake as a registered prefab.
        go.SetActive(false);
        CharacterDeathAuidoObject audio = go.AddComponent<CharacterDeathAuidoObject>();
        audio.modelId = id;
        audio.audioSource = go.AddComponent<AudioSource>();
        audio.audioSource.clip = Resources.Load<AudioClip>("Audio/Death/" + id);
        Engine.Register("CharacterDeathAudio/" + id, go);
    }

    /// <summary>
    /// A game map: side × side blocks on the Ground layer, the main one in the middle, every other one in the map's
    /// fall list (and, on a KnockoutMap, in one block group that waits); a spawn point above each block; a death
    /// volume for players and one for scene objects below.
    /// </summary>
    static TMap BuildMap<TMap>(int index, int side) where TMap : GameMap
    {
        TMap map = Make<TMap>("Map" + index);
        map.fallHexagonBlocks = new List<HexagonBlock>();
        map.openingPropsShowPoints = new List<HexagonBlock>();
        map.obstacles = new List<Obstacle>();
        map.spawnPositionsTransform = new GameObject("SpawnPositions").transform;
        map.spawnPositionsTransform.SetParent(map.transform);
        // A fallTimer of 1000 keeps the group waiting for the length of any test. Every block
        // except the main one joins it.
        Map.MapBlockGroup group = new Map.MapBlockGroup { blocks = new List<HexagonBlock>(), fallTimer = 1000f, fallTimeInterval = 0f };
        if (map is KnockoutMap knockoutMap)
        {
            knockoutMap.mapBlockGroups = new List<Map.MapBlockGroup> { group };
        }
        // The middle is side / 2. For a side of 3, the middle is 1 and blocks sit at -6, 0 and 6.
        // An even side is off centre: for 4, blocks sit at -12 to 6.
        int middle = side / 2;
        for (int x = 0; x < side; x++)
        {
            for (int z = 0; z < side; z++)
            {
                Vector3 local = new Vector3((x - middle) * BlockSize, 0f, (z - middle) * BlockSize);
                HexagonBlock block = Block("Block" + x + z, map.transform, local);
                if (x == middle && z == middle)
                {
                    map.mainHex = block;
                }
                else
                {
                    map.fallHexagonBlocks.Add(block);
                    group.blocks.Add(block);
                }
                GameObject spawn = new GameObject("Spawn" + x + z);
                spawn.transform.SetParent(map.spawnPositionsTransform);
                // Each spawn point is 2 above its block's centre.
                spawn.transform.localPosition = local + new Vector3(0f, 2f, 0f);
            }
        }
        Volume("DeathTrigger", map.transform, LayerType.DeathTrigger, KillY);
        Volume("SceneObjectDeathTrigger", map.transform, LayerType.SceneObjectDeathTrigger, KillY);
        // Maps are placed 1000 apart on x. The 500-wide death volumes span ±250, so one map's
        // volumes never reach another map.
        map.transform.position = new Vector3(index * 1000f, 0f, 0f);
        return map;
    }

    /// <summary>A floor block: mesh, collider and kinematic body on the Ground layer, with its NavMeshSourceTag.</summary>
    public static HexagonBlock Block(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        go.transform.localScale = new Vector3(BlockSize, 1f, BlockSize);
        go.layer = GameLayer.GetLayer(LayerType.Ground);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<NavMeshSourceTag>();
        return go.AddComponent<HexagonBlock>();
    }

    static void Volume(string name, Transform parent, LayerType layer, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(0f, y, 0f);
        // 500 × 500 covers any map up to about 83 blocks per side at 6 each.
        go.transform.localScale = new Vector3(500f, 2f, 500f);
        go.layer = GameLayer.GetLayer(layer);
        go.AddComponent<BoxCollider>().isTrigger = true;
    }

    /// <summary>Parts the views show only when something happens.</summary>
    static void Hide(params Component[] parts)
    {
        foreach (Component part in parts)
        {
            part.gameObject.SetActive(false);
        }
    }

    static void Digits(GameNumbers numbers)
    {
        // The index is the digit: element d is the sprite for d.
        numbers.numberSprites = Enumerable.Range(0, 10).Select(d => Resources.Load<Sprite>("Sprites/Numbers/" + d)).ToList();
    }

    static T Make<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        // The object is created inactive, so its Awake and OnEnable wait for Start's ordered
        // activation.
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // Reuses a component of that type already on the object, or else adds one.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static List<Image> Images(Transform parent, string name, int count)
    {
        // Children are named name0 to name(count - 1), and the list index matches the number.
        return Enumerable.Range(0, count).Select(i => Child<Image>(parent, name + i)).ToList();
    }
}
