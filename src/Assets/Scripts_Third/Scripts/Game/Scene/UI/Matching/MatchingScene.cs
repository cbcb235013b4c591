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
        var temp     = Singleton<PlayerManager>.Instance.GetPlayers();

        onInit?.Invoke(temp.Count);

        List<PlayerData> all=new List<PlayerData>();

        while (temp.Count>0)
        {
            int i = UnityEngine.Random.Range(0, temp.Count);

            var data = temp[i];

            all.Add(data);

            temp.Remove(data);
        }

        List<PlayerData> aiList=new List<PlayerData>();

        var temp2= all.Where(y => y.ally != 1).ToList();
        if (temp2.Count>0)
        {
            var a2 = UnityEngine.Random.Range(0,9);
            if (a2 > temp2.Count)
            {
                a2 = temp2.Count;
            }
            for (int j=0;j<a2;j++)
            {
                int i = UnityEngine.Random.Range(0,temp2.Count);
                aiList.Add(temp2[i]);
                temp2.RemoveAt(i);
            }

        }

        Debug.Log(temp2.Count);

        int a=0;

        for(int p=0;p<all.Count;p++)
        {
            PlayerData pd = all[p];
            int id = pd.Character.ID;

            var p2 = LoadSceneObject(id) as PlayerObject;

            if (p2)
            {
                p2.ally = pd.ally;

                p2.SetPlayerData(pd);

                pd.Character.SetEquipmentBonus(p2.equipmentBonus);

                p2.SetSceneObjectData(pd.Character);

                pd.playerObject = p2;

                Equip(p2);

                //创建容器
                var p1 = Instantiate(matchingSpawnPointPrefab, transform);
                p1.gameObject.SetActive(true);

                var pos = p1.transform.localPosition;

                p1.transform.localPosition = new Vector3(a, pos.y, pos.z);

                p2.transform.SetParent(p1.transform);

                p2.playerRoot.transform.position = new Vector3(p1.transform.localPosition.x,p1.transform.localPosition.y+1,p1.transform.localPosition.z);

                p1.renderCamera.targetTexture = renderTextures[p];
                var headTransform = p2.APRController.GetARPHead().transform;
                p1.SetCameraTarget(headTransform);

                float displayDelay = UnityEngine.Random.Range(0.01f,0.4f);
                if (pd.ally == 1)
                {
                    displayDelay = 0;

                    p2.IsDisplayDirectionalIndicator = false;

                }

                foreach (var temp3 in aiList)
                {
                    if (pd.ally==temp3.ally)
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

                a+= 100;
            }
        }

        Singleton<PlayerManager>.Instance.Clear();



        Debug.Log("Init");

        foreach (var a4 in all)
        {
            Singleton<PlayerManager>.Instance.AddPlayer(a4);
        }



        foreach (var a3 in Singleton<PlayerManager>.Instance.GetPlayers())
        {
            if (a3.currentEquipmentIds.Count>0)
            {
                foreach (var t in a3.currentEquipmentIds)
                {
                    Debug.Log("Id:"+a3.ally+"  c:"+t);
                }
            }
        }

        AIGetEquipment(Singleton<PlayerManager>.Instance.GetPlayers().Where(x => x.ally != 1).ToList());

    }

    private void AIGetEquipment(List<PlayerData> ais)
    {
        var mapSeriesData = GameController.instance.ChooseMapData;
        int index = Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID, mapSeriesData.id);

        var aiCheatEquipments=mapSeriesData.maps[index].aICheating.equipmentTable;

        List<int> ids = new List<int>();

        Debug.Log("equipmentTable:"+aiCheatEquipments.Count);

        for(int i=0;i<aiCheatEquipments.Count;i++)
        {
            var a = aiCheatEquipments[i];

            var star = i + 1;
            var all = GameController.instance.equipmentRepository.GetEquipmentsByStarLevel(star);

            for(int j=0;j<a;j++)
            {
                int k = UnityEngine.Random.Range(0, all.Count);
                var e = all[k];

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
            var h = ids[i];
            var h1 = GameController.instance.equipmentRepository.GetById(h);
            var h2 = h1.starLevel;

            int k = UnityEngine.Random.Range(0, ais.Count);
            var p = ais[k];

            Debug.Log("AI:"+p.ally);

            if (!p.currentEquipmentIds.Any(x => GameController.instance.equipmentRepository.GetById(x).equipmentType == h1.equipmentType))
            {
                p.currentEquipmentIds.Add(h1.id);
            }

            for (int j = p.currentEquipmentIds.Count - 1; j >= 0; j--)
            {
                var i2 = p.currentEquipmentIds[j];
                var e = GameController.instance.equipmentRepository.GetById(i2);
                if (e.equipmentType == h1.equipmentType && e.starLevel <= h1.starLevel)
                {
                    p.currentEquipmentIds.Remove(i2);
                    if (!p.currentEquipmentIds.Contains(h1.id))
                    {
                        p.currentEquipmentIds.Add(h1.id);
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
                Instantiate(GameController.instance.equipmentRepository.GetById(t)).Equip(ai.playerObject);
            }
        }
    }

    private void Equip(PlayerObject player)
    {
        if (player.IsMajor())
        {
            var all=Singleton<UserManager>.Instance.GetEquipmentsById(player.GetData().ID);

            foreach (var temp in all)
            {
                Instantiate(GameController.instance.equipmentRepository.GetById(temp)).Equip(player);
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
        return Instantiate(Resources.Load<SceneObject>("SceneObject/"+id));
    }
}
