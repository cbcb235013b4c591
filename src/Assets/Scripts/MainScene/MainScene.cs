/*
 * Shows the scene map for a role's current map round. GetMap looks up the role's map series and
 * round, then finds the SceneMap for that round's game mode and the SceneMapData whose mapId
 * matches the series. It hides every configured map and activates only the one at the round index,
 * which it returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainScene : MonoBehaviour
{
    [System.Serializable]
    public class SceneMap
    {
        public GameMode gameMode;
        public List<SceneMapData> sceneMapDatas;
    }

    [System.Serializable]
    public class SceneMapData
    {
        public int mapId;
        public List<MainSceneMap> maps;
    }

    public List<SceneMap> sceneMaps;

    private SceneMap GetSceneMap(GameMode gameMode)
    {
        return sceneMaps.FirstOrDefault(x => x.gameMode == gameMode);
    }

    public MainSceneMap GetMap(int modelId)
    {
        int mapSeriesId = UserManager.Instance.GetRoleCurrentMapSeriesId(modelId);
        var map = MapSeriesManager.GetMapSeriesDataById(mapSeriesId);

        var mapRound = Utils.Singleton<UserManager>.Instance.GetRoleCurrentMapRound(modelId,map.id);
        var mapData = map.maps[mapRound];
        
        var sceneMap = GetSceneMap(mapData.mode);
        var sceneMapData = sceneMap.sceneMapDatas.FirstOrDefault(x => x.mapId == map.id);
        
        // Every map under every game mode is hidden first, so exactly one map stays active
        // afterwards.
        foreach (var m in sceneMaps)
        {
            foreach (var mm in m.sceneMapDatas)
            {
                foreach (var mmm in mm.maps)
                {
                    mmm.gameObject.SetActive(false);
                }
            }
        }
        
        // The same round index picks both the series' map data and this scene map, so both lists
        // must be in matching order.
        var currentMap = sceneMapData.maps[mapRound];
        currentMap.gameObject.SetActive(true);
        return currentMap;
    }

    
}
