/*
 * Builds the pre-match lineup when the scene starts. It reinitialises and shuffles the players,
 * then spawns each character under its own spawn point, with a camera rendering into one of
 * renderTextures. Each spawn is equipped and announced through static events: onInit gives the
 * count, onInstantiate gives texture, data and reveal delay, and onInstantiateCompelete follows
 * the last spawn. The player manager is then refilled in shuffled order, and AI players get random
 * equipment from the current map round's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

public class MatchingScene : MonoBehaviour
{
    public MatchingSpawnPoint             matchingSpawnPointPrefab;
    public List<RenderTexture>            renderTextures;

    public static Action<RenderTexture, PlayerData, float> onInstantiate;
    public static Action<int> onInit;
    public static Action onInstantiateCompelete;

    private void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        // Static delegates outlive the scene, so clearing them keeps handlers on destroyed objects
        // from being called the next time.
        onInstantiate = null;
        onInit = null;
    }

    private void Init()
    {
        Singleton<PlayerManager>.Instance.InitPlayers();

        InitPlayerObject();
    }

    private void InitPlayerObject()
    {
        var players     = Singleton<PlayerManager>.Instance.GetPlayers();

        // The count is taken before the shuffle loop below empties players by removing each entry
        // it picks.
        onInit?.Invoke(players.Count);

        List<PlayerData> all=new List<PlayerData>();

        while (players.Count>0)
        {
            // Each pass picks a random remaining player, so all ends up as a random ordering. For
            // 3 players the picks use Range(0,3), then (0,2), then (0,1).
            int i = UnityEngine.Random.Range(0, players.Count);

            var data = players[i];

            all.Add(data);

            players.Remove(data);
        }

        List<PlayerData> aiList=new List<PlayerData>();

        var aiPool= all.Where(y => y.ally != 1).ToList();
        if (aiPool.Count>0)
        {
            // Integer Range excludes the upper bound, so 0 to 8 players are picked, capped at the
            // pool size. Each pick is removed from the pool, so no player is chosen twice.
            var aiCount = UnityEngine.Random.Range(0,9);
            if (aiCount > aiPool.Count)
            {
                aiCount = aiPool.Count;
            }
            for (int j=0;j<aiCount;j++)
            {
                int i = UnityEngine.Random.Range(0,aiPool.Count);
                aiList.Add(aiPool[i]);
                aiPool.RemoveAt(i);
            }

        }

        Debug.Log(aiPool.Count);

        int spawnX=0;

        // p indexes both all and renderTextures, so renderTextures needs at least as many entries
        // as there are players.
        for(int p=0;p<all.Count;p++)
        {
            PlayerData pd = all[p];
            int id = pd.Character.ID;

            var playerObject = LoadSceneObject(id) as PlayerObject;

            if (playerObject)
            {
                playerObject.ally = pd.ally;

                playerObject.SetPlayerData(pd);

                pd.Character.SetEquipmentBonus(playerObject.equipmentBonus);

                playerObject.SetSceneObjectData(pd.Character);

                pd.playerObject = playerObject;

                Equip(playerObject);

                //创建容器
                var spawnPoint = Instantiate(matchingSpawnPointPrefab, transform);
                spawnPoint.gameObject.SetActive(true);

                var pos = spawnPoint.transform.localPosition;

                // Spawn points sit 100 units apart on local X (0, 100, 200 and so on). The
                // character root is placed at the spawn point's local coordinates, raised by 1 and
                // used as a world position.
                spawnPoint.transform.localPosition = new Vector3(spawnX, pos.y, pos.z);

                playerObject.transform.SetParent(spawnPoint.transform);

                playerObject.playerRoot.transform.position = new Vector3(spawnPoint.transform.localPosition.x,spawnPoint.transform.localPosition.y+1,spawnPoint.transform.localPosition.z);

                spawnPoint.renderCamera.targetTexture = renderTextures[p];
                var headTransform = playerObject.APRController.GetARPHead().transform;
                spawnPoint.SetCameraTarget(headTransform);

                // The reveal delay is random between 0.01 and 0.4 seconds. The player with ally 1,
                // and any player whose ally value matches one in aiList, get 0 and are shown at
                // once.
                float displayDelay = UnityEngine.Random.Range(0.01f,0.4f);
                if (pd.ally == 1)
                {
                    displayDelay = 0;

                    playerObject.IsDisplayDirectionalIndicator = false;

                }

                foreach (var ai in aiList)
                {
                    if (pd.ally==ai.ally)
                    {
                        displayDelay = 0;
                        break;
                    }
                }

                onInstantiate?.Invoke(renderTextures[p], pd, displayDelay);

                if (p >= all.Count-1)
                {
                    onInstantiateCompelete?.Invoke();
                }

                spawnX+= 100;
            }
        }

        // The manager is emptied and refilled so that its order matches the shuffled all.
        Singleton<PlayerManager>.Instance.Clear();



        Debug.Log("Init");

        foreach (var data in all)
        {
            Singleton<PlayerManager>.Instance.AddPlayer(data);
        }



        foreach (var player in Singleton<PlayerManager>.Instance.GetPlayers())
        {
            if (player.currentEquipmentIds.Count>0)
            {
                foreach (var t in player.currentEquipmentIds)
                {
                    Debug.Log("Id:"+player.ally+"  c:"+t);
                }
            }
        }

        AIGetEquipment(Singleton<PlayerManager>.Instance.GetPlayers().Where(x => x.ally != 1).ToList());

    }

    /// <summary>
    /// Turns the map round's equipmentTable into random equipment ids and gives each id to a random
    /// AI player. Entry i is a count for star level i + 1, so a table of [2, 1] draws two random
    /// 1-star ids and one random 2-star id. Each AI keeps one piece per equipment type: a new piece
    /// replaces one of the same type with equal or lower star level, and is dropped if a higher one
    /// is held. Finally each AI's kept pieces are instantiated and equipped.
    /// </summary>
    private void AIGetEquipment(List<PlayerData> ais)
    {
        var mapSeriesData = GameController.instance.ChooseMapData;
        int index = Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, mapSeriesData.id);

        var aiCheatEquipments=mapSeriesData.maps[index].aICheating.equipmentTable;

        List<int> ids = new List<int>();

        Debug.Log("equipmentTable:"+aiCheatEquipments.Count);

        for(int i=0;i<aiCheatEquipments.Count;i++)
        {
            var equipmentCount = aiCheatEquipments[i];

            var star = i + 1;
            var equipments = GameController.instance.equipmentRepository.GetEquipmentsByStarLevel(star);

            for(int j=0;j<equipmentCount;j++)
            {
                int k = UnityEngine.Random.Range(0, equipments.Count);
                var e = equipments[k];

                ids.Add(e.id);
            }
        }

        Debug.Log(ids.Count);
        Debug.Log(ais.Count);

        if (ais.Count <= 0)
        {
            return;
        }

        foreach (var id in ids)
        {
            Debug.Log(id);
        }
        for (int i=0;i<ids.Count;i++)
        {
            var equipmentId = ids[i];
            var equipment = GameController.instance.equipmentRepository.GetById(equipmentId);
            var starLevel = equipment.starLevel;

            int k = UnityEngine.Random.Range(0, ais.Count);
            var p = ais[k];

            Debug.Log("AI:"+p.ally);

            if (!p.currentEquipmentIds.Any(x => GameController.instance.equipmentRepository.GetById(x).equipmentType == equipment.equipmentType))
            {
                p.currentEquipmentIds.Add(equipment.id);
            }

            // Example: an AI holds a 2-star hat and draws a 3-star hat. The check above adds
            // nothing, and this loop removes the 2-star id and adds the 3-star one. Drawing a
            // 1-star hat instead changes nothing, because 2 <= 1 fails.
            for (int j = p.currentEquipmentIds.Count - 1; j >= 0; j--)
            {
                var currentEquipmentId = p.currentEquipmentIds[j];
                var e = GameController.instance.equipmentRepository.GetById(currentEquipmentId);
                if (e.equipmentType == equipment.equipmentType && e.starLevel <= equipment.starLevel)
                {
                    p.currentEquipmentIds.Remove(currentEquipmentId);
                    if (!p.currentEquipmentIds.Contains(equipment.id))
                    {
                        p.currentEquipmentIds.Add(equipment.id);
                    }
                }
            }

        }

        foreach (var ai in ais)
        {
            foreach (var t in ai.currentEquipmentIds)
            {
                Debug.Log("AI："+ai.ally+"装备:"+t);
            }

            foreach (var t in ai.currentEquipmentIds)
            {
                // Equip needs playerObject, which was set on the data during spawning.
                Instantiate(GameController.instance.equipmentRepository.GetById(t)).Equip(ai.playerObject);
            }
        }
    }

    /// <summary>
    /// The major player is equipped from the ids UserManager stores for its character ID. Other
    /// players are equipped from their currentEquipmentIds.
    /// </summary>
    private void Equip(PlayerObject player)
    {
        if (player.IsMajor())
        {
            var all=Singleton<UserManager>.Instance.GetEquipmentsById(player.GetData().ID);

            foreach (var id in all)
            {
                Instantiate(GameController.instance.equipmentRepository.GetById(id)).Equip(player);
            }

        }
        else
        {
            foreach (var t in player.GetPlayerData().playerObject.Equipments)
            {
                Instantiate(GameController.instance.equipmentRepository.GetById(t.id)).Unequip(player);
            }

            foreach (var t in player.GetPlayerData().currentEquipmentIds)
            {
                Instantiate(GameController.instance.equipmentRepository.GetById(t)).Unequip(player);
            }

            foreach (var t in player.GetPlayerData().currentEquipmentIds)
            {
                Instantiate(GameController.instance.equipmentRepository.GetById(t)).Equip(player);
            }
        }
    }

    private SceneObject LoadSceneObject(int id)
    {
        // Prefabs are loaded from Resources at SceneObject/ followed by the character ID, for
        // example SceneObject/1002.
        return Instantiate(Resources.Load<SceneObject>("SceneObject/"+id));
    }
}
