/*
 * Reuses buff objects by type. Get and GetGoldBuff take the first inactive cached object of the
 * wanted type, or instantiate a prefab from a Resources path, and either way register it in the
 * current map's BuffObjects. Recycle deactivates an object, stops its coroutines, returns it to
 * the cache and unregisters it from the map. Clear destroys every object ever created and drops
 * the singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// used to store buff
/// </summary>
public class BuffObjectPool : SceneObjectPool<BuffObjectPool, BuffObject>
{
    public BuffObject Get(string path, BuffObject.BuffType buffType, GoldBuff.GoldType goldType = GoldBuff.GoldType.Big)
    {
        BuffObject res = null;

        List<BuffObject> cache = null;

        if (buffType == BuffObject.BuffType.Gold)
        {
            // For gold buffs the gold size must match as well. For other types, goldType is
            // ignored.
            cache = this.cache.Where((x) => x != null && !x.gameObject.activeSelf && x.buffType == buffType && (x as GoldBuff).goldType == goldType).ToList();
        }
        else
        {
            cache = this.cache.Where((x) => x != null && !x.gameObject.activeSelf && x.buffType == buffType).ToList();
        }

        // A reused object is removed from the cache, so it cannot be handed out twice until it is
        // recycled again.
        if (cache.Count > 0)
        {
            res = cache[0];
            this.cache.Remove(res);
            res.gameObject.SetActive(true);

            if (GameController.instance)
            {
                GameController.instance.CurrentMap.BuffObjects.Add(res);
            }

            return res;
        }

        // instantiate new object
        res = MonoBehaviour.Instantiate(Resources.Load<BuffObject>(path));

        if (GameController.instance)
        {
            res.transform.SetParent(GameController.instance.buffCollection.transform);

            GameController.instance.CurrentMap.BuffObjects.Add(res);
        }

        // Only new objects are added to all, because reused ones are already there. As a result,
        // all lists each created object once for Clear.
        all.Add(res);

        return res;
    }

    /// <summary>
    /// Performs the same lookup as Get with the Gold type, but returns a GoldBuff so callers need
    /// no cast.
    /// </summary>
    public GoldBuff GetGoldBuff(string path, GoldBuff.GoldType goldType)
    {
        GoldBuff res = null;

        List<BuffObject> cache = this.cache.Where((x) => x != null && !x.gameObject.activeSelf && x.buffType == BuffObject.BuffType.Gold && (x as GoldBuff).goldType == goldType).ToList();

        if (cache.Count > 0)
        {
            res = cache[0] as GoldBuff;
            this.cache.Remove(res);
            res.gameObject.SetActive(true);

            if (GameController.instance)
            {
                GameController.instance.CurrentMap.BuffObjects.Add(res);
            }

            return res;
        }

        // instantiate new object
        res = MonoBehaviour.Instantiate(Resources.Load<GoldBuff>(path));

        if (GameController.instance)
        {
            res.transform.SetParent(GameController.instance.buffCollection.transform);

            GameController.instance.CurrentMap.BuffObjects.Add(res);
        }

        all.Add(res);

        return res;
    }

    public override void Recycle(BuffObject sceneObject)
    {
        sceneObject.gameObject.SetActive(false);
        sceneObject.StopAllCoroutines();

        cache.Add(sceneObject);

        if (GameController.instance)
        {
            GameController.instance.CurrentMap.BuffObjects.Remove(sceneObject);
        }
    }

    public override void Clear()
    {
        foreach (BuffObject buffObject in this.all)
        {
            // Skips entries that were already destroyed elsewhere.
            if (buffObject)
            {
                MonoBehaviour.Destroy(buffObject.gameObject);
            }
        }

        this.cache.Clear();
        this.all.Clear();

        // base.Clear resets the singleton, so the next Instance access builds an empty pool.
        base.Clear();
    }
}
