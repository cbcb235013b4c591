/*
 * Pools map objects by MapObjectType and keeps the current map's MapObjects list in step. Get adds
 * every object it hands out, whether reused from the cache or newly instantiated. Recycle removes
 * the object again after deactivating and caching it. Clear destroys every created object and
 * resets the singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// used to store map object
/// </summary>
public class MapObjectPool : SceneObjectPool<MapObjectPool, MapObject>
{
    public MapObject Get(string path, MapObject.MapObjectType mapObjectType)
    {
        MapObject res = null;

        List<MapObject> cache = this.cache.Where((x) => x != null && x.mapObjectType == mapObjectType && !x.gameObject.activeSelf).ToList();

        if (cache.Count > 0)
        {
            res = cache[0];
            this.cache.Remove(res);
            res.gameObject.SetActive(true);

            if (GameController.instance)
            {
                GameController.instance.CurrentMap.MapObjects.Add(res);
            }

            return res;
        }

        // instantiate new object
        res = MonoBehaviour.Instantiate(Resources.Load<MapObject>(path));

        if (GameController.instance)
        {
            // New bombs and egg bombs go under the bomb collection. Every other type goes under
            // the pickable collection.
            if (res.mapObjectType == MapObject.MapObjectType.Bomb || res.mapObjectType == MapObject.MapObjectType.EggBomb)
            {
                res.transform.SetParent(GameController.instance.bombCollection.transform);
            }
            else
            {
                res.transform.SetParent(GameController.instance.pickableCollection.transform);
            }

            GameController.instance.CurrentMap.MapObjects.Add(res);
        }

        all.Add(res);

        return res;
    }

    public override void Recycle(MapObject sceneObject)
    {
        sceneObject.gameObject.SetActive(false);
        sceneObject.StopAllCoroutines();

        cache.Add(sceneObject);

        if (GameController.instance)
        {
            // Without this removal, the map would still list the inactive object, and Get would
            // add it a second time when reusing it.
            GameController.instance.CurrentMap.MapObjects.Remove(sceneObject);
        }
    }

    public override void Clear()
    {
        foreach (MapObject mapObject in this.all)
        {
            if (mapObject)
            {
                MonoBehaviour.Destroy(mapObject.gameObject);
            }
        }

        this.cache.Clear();
        this.all.Clear();

        base.Clear();
    }
}
