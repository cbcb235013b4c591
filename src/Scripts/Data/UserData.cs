/*
 * Holds the player record that SaveUtil stores as one object: currencies, progress, unlocked roles
 * and maps, equipment, and per-role, per-series tables of rounds and scores. Only uuid is set on
 * construction, from GameTools.GetUserId; the collections stay null until UserManager fills them.
 */
using System.Collections.Generic;

public class UserData 
{
	public string uuid;

	public string nickName;
	
	public int reputation;
	
	public int gold;
	
	public int lastRoleId;

	public int tutorialIndex;
	//已解锁的角色
	public List<int> unlockedRoles;
	//已解锁的地图
	public List<int> unlockedMaps;

	//玩家拥有的装备(未被装备)
	public List<int> ownedEquipments;
	
	//玩家角色装备,<roleId,List<equipmentId>>
	public Dictionary<int, List<int>> equipmentDict;
	//角色的关卡记录<角色ID,Dictionary<关卡序列ID,当前关卡>>
	public Dictionary<int, Dictionary<int, int>>roleMapRoundDict;
	//角色已解锁的最高关卡<角色ID,Dictionary<关卡序列ID,最高关卡>>
	public Dictionary<int, Dictionary<int, int>>roleHighestMapRoundDict;
	//角色关卡最高得分<角色ID,Dictionary<关卡序列ID,最高得分>>
	public Dictionary<int,Dictionary<int,int>> roleHighestMapScoreDict;

	public UserData()
	{
		uuid = Utils.GameTools.GetUserId();
	}
}
