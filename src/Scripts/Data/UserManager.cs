/*
 * Loads the saved UserData once, fills in every missing collection and a default nickname, and
 * tops up a non-positive gold balance. Most methods that change the record write the whole object
 * back through SaveUtil under the key it was loaded from. Equipment moves from the owned list into
 * a per-role list, and the move is refused when the role already wears that type; this check needs
 * GameController.instance and its repository. Map progress is kept per role as a current round, a
 * highest round that only rises and a highest score that only rises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Management;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;

public class UserManager : Singleton<UserManager>
{
    /// <summary>
    /// Loaded in the constructor and never replaced; the getters return its live lists, so a caller
    /// that changes one changes what the next Save writes.
    /// </summary>
    private readonly UserData user;
    
    //解锁地图时触发
    public Action<int> onMapUnlocked;
    /// <summary>
    /// Each null collection is replaced with an empty one, and unlocked roles get the single id
    /// 1002, so later methods need no null checks.
    /// </summary>
    public UserManager()
    {
        user = SaveUtil.LoadData<UserData>("UserData", null, null, false);
        if (user.nickName == null)
        {
            SetUserNick("User");
        }
        if (user.unlockedRoles == null)
        {
            user.unlockedRoles = new List<int> { 1002 };
        }

        if (user.unlockedMaps == null)
        {
            user.unlockedMaps = new List<int>();
        }

        if (user.ownedEquipments == null)
        {
            user.ownedEquipments = new List<int>();
        }

        if (user.equipmentDict == null)
        {
            user.equipmentDict = new Dictionary<int, List<int>>();
        }

        if (user.roleMapRoundDict == null)
        {
            user.roleMapRoundDict = new Dictionary<int, Dictionary<int, int>>();
        }

        if (user.roleHighestMapRoundDict == null)
        {
            user.roleHighestMapRoundDict = new Dictionary<int, Dictionary<int, int>>();
        }

        if (user.roleHighestMapScoreDict == null)
        {
            user.roleHighestMapScoreDict = new Dictionary<int, Dictionary<int, int>>();
        }

        // Adds 60 rather than setting the balance: a balance of 0 becomes 60 and a balance of -10
        // becomes 50.
        if (GetGold() <= 0)
        {
            AddGold(60);
        }
    }

    //花费金币 
    public bool GoldIsEnough(int cost)
    {
        // Deducts and saves only when the balance covers the cost. For example, gold 100 with cost
        // 30 leaves 70 and reports -30 and 70. A cost above the balance changes nothing and
        // returns false.
        if (user.gold >= cost)
        {
            user.gold -= cost;
            Save();
            if (ManagementTools.Instance)
                ManagementTools.Instance.GameEventVerification.OnTrophyChange(-cost, user.gold, "购买装备");
            return true;
        }
        return false;
    }

    //花费声望
    public bool ReputationIsEnough(int cost)
    {
        // Same check-then-deduct as gold, but without an event report.
        if (user.reputation >= cost)
        {
            user.reputation -= cost;
            Save();
            return true;
        }
        return false;
    }
    //解锁角色
    public void AddRole(int id)
    {
        // A duplicate id is ignored, and only a new id triggers a save.
        if(!user.unlockedRoles.Contains(id))
        {
            user.unlockedRoles.Add(id);
            //保存数据
            Save();
        }
    }
    //解锁地图
    public void AddMap(int id)
    {
        if(!user.unlockedMaps.Contains(id))
        {
            user.unlockedMaps.Add(id);
            //保存数据
            Save();
        }
    }

    //解锁地图
    public void UnlockedMap(int mapId)
    {
        // An already unlocked map is left alone. Otherwise the series' unlockedCost is spent in
        // reputation first, and the map is added and announced only if that succeeds. For example,
        // reputation 10 against cost 15 leaves everything unchanged. The series lookup must find
        // data for mapId.
        if (!GetUnlockedMaps().Contains(mapId))
        {
            if (ReputationIsEnough(MapSeriesManager.GetMapSeriesDataById(mapId).unlockedCost))
            {
                AddMap(mapId);
                onMapUnlocked?.Invoke(mapId);
            }
        }
    }

    //读取数据
    public List<int> GetUnlockedRoles()
    {
        return user.unlockedRoles;
    }

    public List<int> GetUnlockedMaps()
    {
        return user.unlockedMaps;
    }

    Dictionary<int, List<int>> GetEquipmentDict()
    {
        return user.equipmentDict;
    }
    //增加金币
    public int AddGold(int value)
    {
        user.gold += value;
        Save();
        return user.gold;
    }
    //增加声望
    public int AddReputation(int value)
    {
        user.reputation += value;
        Save();
        return user.reputation;
    }
    //读取金币数据
    public int GetGold()
    {
        return user.gold;
    }
    //读取声望数据
    public int GetReputation()
    {
        return user.reputation;
    }
    //用户数据保存
    public void Save()
    {
        SaveUtil.SaveData(user, "UserData");
    }

    public string GetUserNick()
    {
        return user.nickName;
    }

    public string SetUserNick(string newNick)
    {
        user.nickName = newNick;
        Save();
        return user.nickName;
    }
    public string GetUserId()
    {
        return user.uuid;
    }

    //获取角色当前装备
    public List<int> GetEquipmentsById(int modelId)
    {
        // An unknown role gets an empty list that is stored and saved, so the result is always the
        // role's live list and adding to it changes the record.
        if (user.equipmentDict.TryGetValue(modelId, out var equipmentsById))
        {
            return equipmentsById;
        }
        else
        {
            equipmentsById = new List<int>();
            user.equipmentDict.Add(modelId,equipmentsById);
            Save();
            return equipmentsById;
        }
    }
    
    public List<int> GetOwnedEquipments()
    {
        return user.ownedEquipments;
    }

    public void AddEquipment(int equipmentId)
    {
        // Duplicates are allowed; RemoveEquipment drops only the first matching entry.
        user.ownedEquipments.Add(equipmentId);
        Save();
    }

    public void RemoveEquipment(int equipmentId)
    {
        if (user.ownedEquipments.Contains(equipmentId))
        {
            user.ownedEquipments.Remove(equipmentId);
            Save();
        }
    }
    //装备角色武器
    public bool AddRoleEquipment(int modelId, int equipmentId)
    {
        // Steps run in this order: refuse on a type clash, add to the role, save, then remove from
        // the owned list, which saves again.
        if (IsExistSameEquimentType(modelId, equipmentId))
        {
            return false;
        }
        GetEquipmentsById(modelId).Add(equipmentId);
        Save();
        RemoveEquipment(equipmentId);
        return true;
    }
    //取下角色装备
    public bool RemoveRoleEquipment(int modelId,int equipmentId)
    {
        // Changes only the role's list; the owned list is not touched here.
        var eq = GetEquipmentsById(modelId);
        if (eq.Contains(equipmentId))
        {
            eq.Remove(equipmentId);
            Save();
            return true;
        }
        else
        {
            Debug.LogFormat("<color=red>角色:{0}不存在此装备:{1}</color>",modelId,equipmentId);
        }
        return false;
    }
    //角色是否存在相同类型装备
    public bool IsExistSameEquimentType(int modelId, int equipmentId)
    {
        // Compares the candidate's equipmentType with each worn item. An id already worn matches
        // its own type, so wearing it twice is refused. The repository must resolve every id.
        var eqIds = GetEquipmentsById(modelId);
        var nowEq = GameController.instance.equipmentRepository.GetById(equipmentId);
        foreach (var eqId in eqIds)
        {
            var eq = GameController.instance.equipmentRepository.GetById(eqId);
            if (eq.equipmentType == nowEq.equipmentType)
            {
                Debug.Log("<color=red>已经装备了类型为"+eq.equipmentType+"的装备:"+eq.id+"</color>");
                return true;
            }//当前准备装备的已存在此装备
        }
        return false;
    }
    /// <summary>
    /// 返回角色上次玩的MapSeriesId
    /// </summary>
    /// <param name="modelId"></param>
    /// <returns></returns>
    public int GetRoleCurrentMapSeriesId(int modelId)
    {
        // Returns the first key of the role's round dictionary, or 0 when the role or its entries
        // are missing. Each write in this class leaves at most one series per role, so that key is
        // the series last set.
        if (user.roleMapRoundDict.TryGetValue(modelId,out var seriesDictionary))
        {
            var keys = seriesDictionary.Keys.ToList();
            if (keys.Count > 0)
            {
                return keys[0];
            }
        }
        return 0;
    }
    //当前角色的关卡数
    public int GetRoleCurrentMapRound(int modelId, int mapSeriesId)
    {//返回对应角色当前关卡
        // A role with no entry gets a new dictionary holding mapSeriesId at round 0, which is
        // saved. A known role that lacks this series just returns 0 and stores nothing.
        if (user.roleMapRoundDict.TryGetValue(modelId, out var mapIntDictionary))
        {
            if (mapIntDictionary.TryGetValue(mapSeriesId, out var roleMapRound))
            {
                return roleMapRound;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            var dic = new Dictionary<int, int>();
            dic.Add(mapSeriesId,0);
            mapIntDictionary = dic;
            user.roleMapRoundDict.Add(modelId, mapIntDictionary);
            Save();
            return 0;
        }
    }

    public void SetRoleMapRound(int modelId, int mapSeriesId,int mapRound)
    {
        // Setting a different series clears the role's dictionary first, so each role keeps one
        // current series: {3:4} followed by a call for series 5, round 0 gives {5:0}. The highest
        // round is raised from the same value before the save.
        if (user.roleMapRoundDict.TryGetValue(modelId, out var mapDictionary))
        {
            if (mapDictionary.ContainsKey(mapSeriesId))
            {
                mapDictionary[mapSeriesId] = mapRound;
            }
            else
            {
                mapDictionary.Clear();
                mapDictionary.Add(mapSeriesId, mapRound);
            }
        }
        else
        {
            var dic = new Dictionary<int, int>();
            dic.Add(mapSeriesId,mapRound);
            mapDictionary = dic;
            user.roleMapRoundDict.Add(modelId, mapDictionary);
        }
        SetRoleHighestMapRound(modelId, mapSeriesId,mapRound);
        Save();
    }
   
    //当前角色的已经解锁的最高关卡数
    public int GetRoleHighestMapRound(int modelId, int mapSeriesId)
    {//返回对应角色最高关卡
        // Unlike the current-round getter, an unknown role gets an empty dictionary, so nothing is
        // stored for the series.
        if (user.roleHighestMapRoundDict.TryGetValue(modelId, out var mapIntDictionary))
        {
            if (mapIntDictionary.TryGetValue(mapSeriesId, out var mapRound))
            {
                return mapRound;
            }

            return 0;
        }
        mapIntDictionary = new Dictionary<int, int>();
        user.roleHighestMapRoundDict.Add(modelId, mapIntDictionary);
        Save();
        return 0;
    }
    public void SetRoleHighestMapRound(int modelId, int mapSeriesId,int maxRound)
    {
        // Only ever raises a stored value: with 3 stored, a call with 2 keeps 3 and a call with 5
        // stores 5. A new series or role takes the value as given.
        if (user.roleHighestMapRoundDict.TryGetValue(modelId, out var mapDictionary))
        {
            if (mapDictionary.ContainsKey(mapSeriesId))
            {
                var lastRound = mapDictionary[mapSeriesId];
                if (maxRound>lastRound)
                {
                    mapDictionary[mapSeriesId] = maxRound;
                }
            }
            else
            {
                mapDictionary.Add(mapSeriesId, maxRound);
            }
        }
        else
        {
            var dic = new Dictionary<int, int>();
            dic.Add(mapSeriesId,maxRound);
            mapDictionary = dic;
            user.roleHighestMapRoundDict.Add(modelId, mapDictionary);
        }
        Save();
    }
    //当前角色的关卡得分
    public int GetRoleHighestMapScore(int modelId, int mapSeriesId)
    {//返回对应角色最高得分
        if (user.roleHighestMapScoreDict.TryGetValue(modelId, out var mapIntDictionary))
        {
            if (mapIntDictionary.TryGetValue(mapSeriesId, out var mapScore))
            {
                return mapScore;
            }

            return 0;
        }
        mapIntDictionary = new Dictionary<int, int>();
        user.roleHighestMapScoreDict.Add(modelId, mapIntDictionary);
        Save();
        return 0;
    }
    public void SetRoleHighestMapScore(int modelId, int mapSeriesId,int maxScore)
    { //判断是否是角色最高得分
        // Keeps the larger of the stored and new score, so a stored 120 stays when 90 arrives;
        // every call saves, even when nothing changed.
        if (user.roleHighestMapScoreDict.TryGetValue(modelId, out var mapDictionary))
        {
            if (mapDictionary.ContainsKey(mapSeriesId))
            {
                var lastScore = mapDictionary[mapSeriesId];
                if (maxScore>lastScore)
                {
                    mapDictionary[mapSeriesId] = maxScore;
                }
            }
            else
            {
                mapDictionary.Add(mapSeriesId, maxScore);
            }
        }
        else
        {
            var dic = new Dictionary<int, int>();
            dic.Add(mapSeriesId,maxScore);
            mapDictionary = dic;
            user.roleHighestMapScoreDict.Add(modelId, mapDictionary);
        }
        Save();
    }
    public int GetLastRoleId()
    {
        return user.lastRoleId;
    }

    /// <summary>
    /// The new id reaches storage only with the next Save made by another method.
    /// </summary>
    public void SetLastRoleId(int id)
    {
        user.lastRoleId = id;
    }

    public int GetTutorialIndex()
    {
        return user.tutorialIndex;
    }
    public void SetTutorialIndex(int index)
    {
        // Reports a quest event named "tutorial" plus the index before saving, so index 3 gives
        // "tutorial3".
        user.tutorialIndex = index;
        if (ManagementTools.Instance)
            ManagementTools.Instance.GameEventVerification.OnEventQuest("tutorial" + index, "tutorial",
                "tutorial" + index, index, true, "");
        Save();
    }

    public bool IsPassedTutorials()
    {
        // Depends only on the index stored by SetTutorialIndex; any value of 5 or above counts.
        return GetTutorialIndex() >= 5;
    }
}
