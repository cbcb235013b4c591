/*
 * Pools effect objects by FXType. Get returns the first inactive cached effect of that type, or
 * instantiates the prefab at the given Resources path under the fx collection. Recycle
 * deactivates, stops coroutines and caches an effect. Clear destroys all created effects and
 * resets the singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// used to store effects
/// </summary>
public class FXObjectPool : SceneObjectPool<FXObjectPool, FXObject>
{
    public FXObject Get(string path, FXObject.FXType fXType)
    {
        FXObject res = null;

        // Active objects are skipped even when cached, so only effects hidden by Recycle are
        // handed out.
        List<FXObject> cache = this.cache.Where((x) => x != null && !x.gameObject.activeSelf && x.fXType == fXType).ToList();

        if (cache.Count > 0)
        {
            res = cache[0];
            this.cache.Remove(res);
            res.gameObject.SetActive(true);

            return res;
        }

        // instantiate new object
        res = MonoBehaviour.Instantiate(Resources.Load<FXObject>(path));

        if (GameController.instance)
        {
            res.transform.SetParent(GameController.instance.fxCollection.transform);
        }

        all.Add(res);

        return res;
    }

    public override void Recycle(FXObject sceneObject)
    {
        sceneObject.gameObject.SetActive(false);
        sceneObject.StopAllCoroutines();

        cache.Add(sceneObject);
    }

    public override void Clear()
    {
        foreach (FXObject fXObject in this.all)
        {
            if (fXObject)
            {
                MonoBehaviour.Destroy(fXObject.gameObject);
            }
        }

        this.cache.Clear();
        this.all.Clear();

        base.Clear();
    }
}
