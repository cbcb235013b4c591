using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

/// <summary>
/// The players of the current match: the human (ally 1) and the AIs (allies 2 and up), in ranking order once sorted.
/// </summary>
public class PlayerManager : Singleton<PlayerManager>, IPlayerManager
{
    /// <summary>How many players a match holds, the human included.</summary>
    public static int playerMaxCount = 12;

    /// <summary>
    /// Ally number of the human player. Other players take the following numbers, handed out in
    /// order from nextAlly.
    /// </summary>
    private const int MajorAlly = 1;
    private const float EnergyRecoverInterval = 1f;

    /// <summary>
    /// Base names for the AIs. NextNickName hands them out without repeats, and once all are used
    /// it starts again with the round number appended.
    /// </summary>
    private static readonly string[] AINickNames =
    {
        "小胖", "阿呆", "大力士", "飞毛腿", "胖达", "铁头", "小旋风", "闪电侠",
        "糯米团", "大白", "豆豆", "球球", "阿福", "跳跳", "暴走萌兽", "憨憨",
        "小霸王", "咕咕", "毛毛", "嘟嘟", "奔奔", "团子", "二哈", "吨吨"
    };

    private readonly List<PlayerData> players = new List<PlayerData>();
    private readonly List<string> freeNickNames = new List<string>();
    /// <summary>
    /// Next ally number to assign. It only grows within a match, so an ally number is never reused
    /// after a removal.
    /// </summary>
    private int nextAlly = MajorAlly;
    private int nickNameRound;
    private float energyTimer;

    /// <summary>Raised when InitPlayers has made the match's players.</summary>
    public event Action OnPlayerInit;

    /// <summary>Raised when SortPlayers has ranked the players.</summary>
    public event Action OnPlayerSort;

    /// <summary>Makes the match's players: the human with the chosen role, then AIs up to playerMaxCount.</summary>
    public void InitPlayers()
    {
        // Clear resets nextAlly to 1, so the human always gets ally 1. Resetting the name pool
        // lets the first round of names come out again without a suffix.
        Clear();
        energyTimer = 0f;
        freeNickNames.Clear();
        nickNameRound = 0;

        // Without a GameController the human gets role 0.
        int roleId = GameController.instance != null ? GameController.instance.ChooseModeID : 0;
        string nickName = Singleton<UserManager>.Instance.GetUserNick();
        players.Add(CreatePlayer(nextAlly++, roleId, nickName));
        while (players.Count < playerMaxCount)
        {
            players.Add(CreateAI());
        }

        // Listeners whose Unity object has been destroyed are dropped from the event for good
        // before it is raised.
        OnPlayerInit = Live(OnPlayerInit);
        OnPlayerInit?.Invoke();
    }

    /// <summary>The live list of players: callers sort it and remove from it.</summary>
    public List<PlayerData> GetPlayers()
    {
        // This is the list itself, not a copy. Sorting or removing through it changes what
        // GetPlayerRank and the sort below see.
        return players;
    }

    /// <summary>The player of that ally, or null when he is not (or no longer) in the match.</summary>
    public PlayerData GetPlayer(int ally)
    {
        return players.FirstOrDefault(p => p.ally == ally);
    }

    public PlayerData GetMajor()
    {
        return GetPlayer(MajorAlly);
    }

    /// <summary>The player's place in the list, 0 for the first; -1 when he is not in it.</summary>
    public int GetPlayerRank(PlayerData data)
    {
        return players.IndexOf(data);
    }

    /// <summary>A new AI joins the match.</summary>
    public PlayerData AddPlayer()
    {
        PlayerData data = CreateAI();
        players.Add(data);
        return data;
    }

    public void AddPlayer(PlayerData data)
    {
        if (data == null)
        {
            return;
        }
        if (!players.Contains(data))
        {
            players.Add(data);
        }
        // Keeps later AIs from reusing the ally number of a player added from outside. For
        // example, adding ally 7 while nextAlly is 5 makes the next AI ally 8.
        if (data.ally >= nextAlly)
        {
            nextAlly = data.ally + 1;
        }
    }

    public void RemovePlayer(int ally)
    {
        players.RemoveAll(p => p.ally == ally);
    }

    /// <summary>Ranks the players by total score, best first.</summary>
    public void SortPlayers()
    {
        // OrderByDescending is a stable sort, so players with equal scores keep their previous
        // order. Refilling the same list keeps references from GetPlayers valid.
        List<PlayerData> sorted = players.OrderByDescending(p => p.totalScore).ToList();
        players.Clear();
        players.AddRange(sorted);
        OnPlayerSort = Live(OnPlayerSort);
        OnPlayerSort?.Invoke();
    }

    public void Clear()
    {
        players.Clear();
        nextAlly = MajorAlly;
    }

    /// <summary>
    /// Called every frame while a match runs: every second each player recovers his role's energy, and a live AI
    /// whose energy reaches his skill's AI cost spends it on his skill (the human spends his with the skill button).
    /// </summary>
    public void Update()
    {
        // With no scene controller, energy keeps recovering.
        if (GameSceneController.instance && GameSceneController.instance.CurrentGameState == GameState.End)
        {
            return;
        }

        energyTimer += Time.deltaTime;
        if (energyTimer < EnergyRecoverInterval)
        {
            return;
        }
        // Subtracting instead of zeroing keeps the overshoot. A frame that ends at 1.2 s leaves
        // 0.2 s toward the next second. At most one recovery happens per frame.
        energyTimer -= EnergyRecoverInterval;

        // The loop runs over a copy, so players added or removed while a skill plays don't break
        // the enumeration.
        foreach (PlayerData player in players.Where(p => p.Character != null).ToList())
        {
            player.AddEnergy(player.Character.EnergyRecover);
            // Only living AIs with a skill cast automatically. Energy is reset to zero before the
            // skill plays.
            if (player.ally != MajorAlly && player.PlayerSkill != null && player.playerObject && !player.playerObject.playerRoot.isDied
                && player.GetCurrentEnergy() >= player.GetSkillEnergyCostAI())
            {
                player.ResetCurrentEnergy();
                player.playerObject.PlaySkill(player.PlayerSkill.ID);
            }
        }
    }

    private PlayerData CreateAI()
    {
        List<ObjectProperty> characters = GetCharacters();
        RandomHelper.Weight<int> weight = RoundWeight();
        // With no map data the character is picked uniformly. A weighted index past the end of the
        // list falls back to role 0.
        int index = weight != null ? weight.GetRandomValue() : UnityEngine.Random.Range(0, characters.Count);
        int roleId = index < characters.Count ? characters[index].ID : 0;
        return CreatePlayer(nextAlly++, roleId, NextNickName());
    }

    /// <summary>The odds of each character (by its place in CharacterManager's list) for the AIs of the round being played.</summary>
    private static RandomHelper.Weight<int> RoundWeight()
    {
        MapSeriesData mapSeriesData = GameController.instance != null ? GameController.instance.ChooseMapData : null;
        if (mapSeriesData == null)
        {
            return null;
        }
        int mapRound = Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, mapSeriesData.id);
        // mapRound is used directly as an index, so it must stay within the series' map count.
        return mapSeriesData.maps[mapRound].RandomCreatePlayerWeight;
    }

    private static PlayerData CreatePlayer(int ally, int roleId, string nickName)
    {
        // Called for its side effect: character data is loaded lazily before the lookup below.
        GetCharacters();
        PlayerData data = new PlayerData
        {
            ally = ally,
            nickName = nickName,
            Character = Singleton<CharacterManager>.Instance.GetCharacterDataById(roleId)
        };
        data.InitBasic(roleId);
        // A player with no character is still returned and kept, but gets no KnockoutBonus.
        if (data.Character == null)
        {
            Debug.LogError("PlayerManager: no character for role " + roleId + " (ally " + ally + ")");
            return data;
        }
        data.SetPropertyAttach(new KnockoutBonus
        {
            Ally = ally,
            AI = ally != MajorAlly
        });
        return data;
    }

    private static List<ObjectProperty> GetCharacters()
    {
        CharacterManager characterManager = Singleton<CharacterManager>.Instance;
        if (characterManager.GetCharacterData() == null)
        {
            characterManager.InitCharacterData();
        }
        return characterManager.GetCharacterData();
    }

    private string NextNickName()
    {
        // Refills the pool when it is empty. The first round uses the plain names and later rounds
        // append the round number. With 24 base names, the 25th AI draws from the names ending in
        // "2".
        if (freeNickNames.Count == 0)
        {
            nickNameRound++;
            foreach (string name in AINickNames)
            {
                freeNickNames.Add(nickNameRound == 1 ? name : name + nickNameRound);
            }
        }
        int index = UnityEngine.Random.Range(0, freeNickNames.Count);
        string nickName = freeNickNames[index];
        freeNickNames.RemoveAt(index);
        return nickName;
    }

    /// <summary>The listeners of the event whose object still exists: a destroyed listener is dropped.</summary>
    private static Action Live(Action handler)
    {
        if (handler == null)
        {
            return null;
        }
        Action live = null;
        foreach (Delegate listener in handler.GetInvocationList())
        {
            // Unity's overloaded == reports a destroyed object as null. Static handlers and
            // handlers on plain C# objects are always kept.
            if (listener.Target is UnityEngine.Object target && target == null)
            {
                continue;
            }
            live += (Action)listener;
        }
        return live;
    }
}
