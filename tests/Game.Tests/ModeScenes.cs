using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The other modes' scenes on top of MatchScene, with blank art: the point race (PointRaceMap with its revive
/// points, PointRaceScene with its crowns, the PointRaceView HUD, RealTimeRankingView, RankingView,
/// KillFeedbackView, WordView, KOView) and the scenes of the plain GameMap modes (Normal, ArenaCompetition and
/// Marathon: the HUD, TipView, WordView, the rankings, and for the marathon MarathonView and a target area).
/// </summary>
public class ModeScene
{
    public MatchScene match;
    public PointRaceScene pointRace;
    public PointRaceView pointRaceView;
    public RealTimeRankingView realTimeRanking;
    public RankingView ranking;
    public KillFeedbackView killFeedback;
    public WordView wordView;
    public KOView koView;
    public TipView tipView;
    public MarathonView marathonView;
    public List<Crown> crowns;
    public VariableJoystick joystick;

    /// <summary>The map the match plays on (once started).</summary>
    public GameMap Map => GameController.instance.CurrentMap;

    /// <summary>The "PointRace" scene: a PointRaceMap per round, a revive point above each block.</summary>
    public static ModeScene PointRace()
    {
        ModeScene s = Match<PointRaceMap>();
        foreach (PointRaceMap map in s.match.maps)
        {
            // Each fall block and the main hex gets a revive point 3 units above it.
            // PlayersRevivingTogetherShareTheOnlyRevivePoint trims this list to one entry, so it
            // must keep at least 16 entries.
            map.revivePlayerPositions = map.fallHexagonBlocks.Concat(new[] { map.mainHex })
                .Select(b => Point("Revive", b.transform, new Vector3(0f, 3f, 0f))).ToList();
        }

        s.wordView = Make<WordView>();
        PointRaceView view = s.pointRaceView = HUD();

        // Made unfilled so that its view, word view and crowns are set before Engine.Fill runs on
        // it.
        s.pointRace = Make<PointRaceScene>(false);
        s.pointRace.pointRaceView = view;
        s.pointRace.wordView = s.wordView;
        // One crown per place of the top three. Each is registered under "Crowns/Crown" plus its
        // index, so a wearer's crown shows up as "Crown0(Clone)" and so on.
        s.crowns = Enumerable.Range(0, 3).Select(CrownPrefab).ToList();
        s.pointRace.crowns = s.crowns;
        Engine.Fill(s.pointRace);
        // Red to yellow keeps the red channel at 1 while green rises, so the race test can check a
        // blend partway through the crazy phase.
        s.pointRace.GAME_PHASE_BEGIN_TOP_COLOR = Color.white;
        s.pointRace.GAME_PHASE_CRAZY_TOP_COLOR = Color.red;
        s.pointRace.GAME_PHASE_FIGHT_TOP_COLOR = Color.yellow;

        s.realTimeRanking = Make<RealTimeRankingView>();
        Hidden(s.realTimeRanking.rankItemPrefab);
        s.ranking = Make<RankingView>();
        Hidden(s.ranking.rankItemPrefab);
        s.ranking.panel.SetActive(false);

        s.killFeedback = Make<KillFeedbackView>();
        KillFeedbackView feedback = s.killFeedback;
        // Nine kill images, each with a hidden "Multiple" child that holds the multiplier sprite.
        feedback.killFeedbackImages = Enumerable.Range(1, 9).Select(i => Hidden(Child<Image>(feedback.transform, "Kill" + i))).ToList();
        feedback.killFeedbackMultipleImages = Enumerable.Range(1, 9).Select(i => Hidden(Child<Image>(feedback.killFeedbackImages[i - 1].transform, "Multiple"))).ToList();
        // The tests expect these sprites by their names "x3", "x5" and "x9".
        feedback.resources = new[] { 3, 5, 9 }.Select(m => Resources.Load<Sprite>("Sprites/KillFeedback/x" + m)).ToList();
        feedback.extraKiilFeedbackCounts = new List<int> { 1, 3, 5, 9 };
        s.koView = Make<KOView>();
        Hidden(s.koView.getCoinTimerImg);
        Hidden(s.koView.koImg);
        Hidden(s.koView.stunImg);

        // The fight-phase test counts these rainbows in the FX pool.
        Props.Fx("RainbowSmall", FXObject.FXType.Rainbow);
        s.match.With(s.wordView).With(view).With(s.pointRace).With(s.realTimeRanking).With(s.ranking).With(feedback).With(s.koView);
        return s;
    }

    /// <summary>
    /// The scene of a GameMap mode (Normal, Marathon, ArenaCompetition): plain game maps, WordView, the HUD
    /// (PointRaceView, which takes the marathon into account), TipView, RankingView and RealTimeRankingView.
    /// </summary>
    public static ModeScene Brawl()
    {
        ModeScene s = Match<GameMap>();
        s.wordView = Make<WordView>();
        s.pointRaceView = HUD();
        s.tipView = Make<TipView>();
        s.ranking = Make<RankingView>();
        Hidden(s.ranking.rankItemPrefab);
        s.ranking.panel.SetActive(false);
        s.realTimeRanking = Make<RealTimeRankingView>();
        Hidden(s.realTimeRanking.rankItemPrefab);
        s.match.With(s.wordView).With(s.pointRaceView).With(s.tipView).With(s.ranking).With(s.realTimeRanking);
        return s;
    }

    /// <summary>The marathon scene: the brawl's views, MarathonView, and a target area over the far corner block of each map.</summary>
    public static ModeScene Marathon(int reachingMaxCount)
    {
        ModeScene s = Brawl();
        s.marathonView = Make<MarathonView>();
        foreach (GameMap map in s.match.maps)
        {
            GameObject area = new GameObject("MarathonTargetArea");
            area.transform.SetParent(map.transform);
            // The area is centred 2 units up and is 4 units tall, so it covers the space from the
            // block's top up to 4 units above it.
            area.transform.localPosition = new Vector3(MatchScene.BlockSize, 2f, MatchScene.BlockSize);
            area.transform.localScale = new Vector3(MatchScene.BlockSize, 4f, MatchScene.BlockSize);
            area.AddComponent<BoxCollider>().isTrigger = true;
            map.marathonTargetArea = area.AddComponent<MarathonTargetArea>();
            map.reachingMaxCount = reachingMaxCount;
        }
        s.match.With(s.marathonView);
        return s;
    }

    /// <summary>A point race of that many players (the human plays 1002), its phases that long, started and opened.</summary>
    public static ModeScene Race(int players, float begin, float crazy = 30f, float fight = 60f)
    {
        // The mode, the human's id and the player count are set before the scene is built and
        // started.
        MatchScene.Controller(GameMode.PointRace, 1002);
        PlayerManager.playerMaxCount = players;
        ModeScene s = PointRace();
        s.pointRace.GAME_PHASE_BEGIN = begin;
        s.pointRace.GAME_PHASE_CRAZY = crazy;
        s.pointRace.GAME_PHASE_FIGHT = fight;
        return s.Start().RunOpening();
    }

    /// <summary>
    /// MatchScene with game maps of type TMap and the joystick the human walks with; the prefabs its maps drop and its
    /// roles' skills load registered, as Resources hold them.
    /// </summary>
    static ModeScene Match<TMap>() where TMap : GameMap
    {
        Props.MapDrops();
        Props.SkillEffects();
        // Created inactive by Make, so the joystick's Awake waits until the match activates it.
        ModeScene s = new ModeScene { match = MatchScene.Build<TMap>(4), joystick = Make<VariableJoystick>() };
        s.match.With(s.joystick);
        return s;
    }

    public ModeScene Start()
    {
        match.Start();
        return this;
    }

    /// <summary>Runs frames until the players are in and the views have taken them (onInitCompleted).</summary>
    public ModeScene RunOpening()
    {
        match.RunOpening();
        return this;
    }

    /// <summary>The shown items of a ranking list, in order: (nick name, score).</summary>
    public static List<(string name, string score)> Items(Transform content)
    {
        // Only active rows count, so the hidden prefab and any unused rows are left out.
        return content.GetComponentsInChildren<RankItem>().Where(r => r.gameObject.activeSelf)
            .Select(r => (r.nickNameTxt.text, r.scoreTxt.text)).ToList();
    }

    /// <summary>Kills a player as a fall does: his ragdoll root drops into the map's death volume, credited to the attacker.</summary>
    public static void Kill(PlayerData victim, PlayerData attacker = null)
    {
        PlayerAPRRoot root = victim.playerObject.playerRoot;
        // With no attacker the root's faction is left alone, and the death is credited to no one.
        if (attacker != null)
        {
            root.attackerFaction = attacker.ally;
        }
        // Only the height changes, so the body falls straight into the death volume. The frame
        // lets that volume react.
        root.transform.position = new Vector3(root.transform.position.x, MatchScene.KillY, root.transform.position.z);
        Engine.Frame();
    }

    /// <summary>PointRaceView, the matches' common HUD (time left, players left, score, revive count).</summary>
    static PointRaceView HUD()
    {
        PointRaceView view = Make<PointRaceView>();
        view.playerReviveImgs = Images(view.transform, "Revive", 7);
        view.scoreStarPrefabs = Enumerable.Range(0, 3).Select(i => Hidden(Child<RectTransform>(view.transform, "Star" + i))).ToList();
        // Unlike the stars these icons stay active. The fight test watches them leave their start
        // position.
        view.killTheFirstThreeScorePrefabs = Enumerable.Range(0, 3).Select(i => Child<Image>(view.transform, "Multiple" + i).rectTransform).ToList();
        RectTransform path = Child<RectTransform>(view.transform, "Path");
        // Two waypoints under the path that the HUD moves items along.
        Point("Waypoint0", path, new Vector3(10f, 10f, 0f));
        Point("Waypoint1", path, new Vector3(20f, 0f, 0f));
        view.movePaths = new List<RectTransform> { path };
        return view;
    }

    static Crown CrownPrefab(int place)
    {
        GameObject go = new GameObject("Crown" + place);
        // Created inactive so the crown's Awake does not run on the prefab itself. Unity defers
        // Awake until the object is activated.
        go.SetActive(false);
        Crown crown = go.AddComponent<Crown>();
        crown.equipmentType = EquipmentType.Hat;
        crown.defaultTransform = new EquipmentTransformData { scale = Vector3.one };
        crown.equipmentTransforms = new EquipmentTransformData[0];
        Engine.Register("Crowns/Crown" + place, go);
        return crown;
    }

    static T Make<T>(bool fill = true) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        // Inactive for the same reason: Awake and Start wait until the match switches the object
        // on.
        go.SetActive(false);
        T c = go.AddComponent<T>();
        if (fill)
        {
            Engine.Fill(c);
        }
        return c;
    }

    static T Hidden<T>(T c) where T : Component
    {
        c.gameObject.SetActive(false);
        return c;
    }

    static Transform Point(string name, Transform parent, Vector3 local)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = local;
        return go.transform;
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static List<Image> Images(Transform parent, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Hidden(Child<Image>(parent, name + i))).ToList();
    }
}
