using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Matching scene's objects, as the Unity scene would hold them with blank art: the main camera, the AudioController
/// that the characters' effects report to, MatchingView (its item template, the list parent, the texts and a badge per
/// map series) and MatchingScene (its spawn-point template, whose camera renders the portrait, and a render texture per
/// player of the largest round). MatchingView is activated first, so it listens before MatchingScene announces.
/// Also the lobby's side: GameController with equipment, and the choices the lobby's start button makes.
/// (Named MatchingSceneBuilder: the game's own class is MatchingScene.)
/// </summary>
public static class MatchingSceneBuilder
{
    /// <summary>
    /// This must be at least the player count of any round. A 12-player round uses 12 distinct
    /// textures.
    /// </summary>
    public const int RenderTextureCount = 30;

    public static void Build()
    {
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        new GameObject("AudioController").AddComponent<AudioController>();

        MatchingView view = Engine.Placeholder<MatchingView>("MatchingView");
        MatchingItemRenderer item = view.matchingItemPrefab;
        // The item template stays inactive; the view copies it per player and shows its parts as
        // players are revealed.
        item.gameObject.SetActive(false);
        foreach (Component hidden in new Component[] { item.spawnedImg, item.majorImg, item.rendererImg, item.nickNameTxt })
        {
            hidden.gameObject.SetActive(false);
        }
        view.badges = MapSeriesManager.GetMapSeriesDatas().Select(series => Badge(series, view.transform)).ToList();

        GameObject sceneObject = new GameObject("MatchingScene");
        // MatchingScene stays inactive until after the view is activated at the end of Build.
        sceneObject.SetActive(false);
        MatchingScene scene = sceneObject.AddComponent<MatchingScene>();
        scene.matchingSpawnPointPrefab = SpawnPoint(scene.transform);
        scene.renderTextures = new List<RenderTexture>();
        for (int i = 0; i < RenderTextureCount; i++)
        {
            scene.renderTextures.Add(new RenderTexture { name = "Portrait" + i });
        }

        view.gameObject.SetActive(true);
        scene.gameObject.SetActive(true);
    }

    static Badge Badge(MapSeriesData series, Transform parent)
    {
        GameObject go = new GameObject("Badge" + series.id);
        go.transform.SetParent(parent);
        Badge badge = go.AddComponent<Badge>();
        badge.mapId = series.id;
        badge.badgeAnims = new List<BadgeAnim>();
        foreach (MapData map in series.maps)
        {
            // Anims are added in series.maps order, so the list index follows that order.
            GameObject anim = new GameObject("Round" + map.mapIndex);
            anim.transform.SetParent(go.transform);
            anim.SetActive(false);
            badge.badgeAnims.Add(anim.AddComponent<BadgeAnim>());
        }
        return badge;
    }

    /// <summary>An inactive template in the scene, as MatchingScene instantiates and shows it: a camera in front of the head.</summary>
    static MatchingSpawnPoint SpawnPoint(Transform parent)
    {
        GameObject go = new GameObject("MatchingSpawnPoint");
        go.SetActive(false);
        go.transform.SetParent(parent);
        MatchingSpawnPoint point = go.AddComponent<MatchingSpawnPoint>();
        GameObject cam = new GameObject("RenderCamera");
        cam.transform.SetParent(go.transform);
        // The camera is 1.3 up and 2.5 in front of the spawn point, which is where the portrait
        // check expects the head.
        cam.transform.localPosition = new Vector3(0f, 1.3f, 2.5f);
        point.renderCamera = cam.AddComponent<Camera>();
        point.followCamera = cam.AddComponent<FaceFollowCamera>();
        return point;
    }

    /// <summary>
    /// The GameController that the earlier scenes leave (kept on load), with its audio and these equipment prefabs,
    /// and the lobby's choices as MainView's start button makes them: the role, its series and round, the round's
    /// mode and player count.
    /// </summary>
    public static GameController Lobby(int roleId, int seriesId, int round, params Equipment[] equipments)
    {
        GameController controller = LoginScene.Controller(equipments.ToList());
        controller.gameObject.SetActive(true);

        UserManager.Instance.AddRole(roleId);
        UserManager.Instance.SetRoleMapRound(roleId, seriesId, round);
        MapSeriesData series = MapSeriesManager.GetMapSeriesDataById(seriesId);
        controller.ChooseModeID = roleId;
        controller.ChooseMapData = series;
        // The mode and player count come from the chosen round, so round must be a valid index
        // into series.maps.
        controller.GameMode = series.maps[round].mode;
        PlayerManager.playerMaxCount = series.maps[round].playerCount;
        return controller;
    }

    /// <summary>An equipment prefab: a hat sits on the head, clothes on the body; its power level is its star level.</summary>
    public static Equipment Equipment(int id, EquipmentType type, int starLevel)
    {
        GameObject go = new GameObject("Equipment" + id);
        // Every type other than Hat becomes Trousers.
        Equipment equipment = type == EquipmentType.Hat ? go.AddComponent<ChefHat>() : (Equipment)go.AddComponent<Trousers>();
        equipment.id = id;
        equipment.equipmentType = type;
        equipment.starLevel = starLevel;
        equipment.property = new ObjectProperty { PowerLevel = starLevel };
        // With no per-character transforms, the default transform with unit scale is used.
        equipment.equipmentTransforms = new EquipmentTransformData[0];
        equipment.defaultTransform = new EquipmentTransformData { scale = Vector3.one };
        Engine.Register("Equipment/" + id, go);
        return equipment;
    }
}
