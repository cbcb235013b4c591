/*
 * Pools death audio objects keyed by modelId. Get reuses the first inactive cached object with
 * that modelId, or instantiates the prefab at the given Resources path under the audio collection.
 * Recycle deactivates and caches an object. Clear destroys everything created and resets the
 * singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// used to store audio cache
/// </summary>
public class CharacterDeathAuidoObjectPool : SceneObjectPool<CharacterDeathAuidoObjectPool, CharacterDeathAuidoObject>
{
    public CharacterDeathAuidoObject Get(string path, int modelId)
    {
        CharacterDeathAuidoObject res = null;

        List<CharacterDeathAuidoObject> cache = this.cache.Where((x) => x != null && !x.gameObject.activeSelf && x.modelId == modelId).ToList();

        if (cache.Count > 0)
        {
            res = cache[0];
            this.cache.Remove(res);
            // Unlike the buff and map pools, this pool registers nothing with the current map, so
            // Recycle has nothing to unregister.
            res.gameObject.SetActive(true);

            return res;
        }

        // instantiate new object
        res = MonoBehaviour.Instantiate(Resources.Load<CharacterDeathAuidoObject>(path));

        if (GameController.instance)
        {
            res.transform.SetParent(GameController.instance.characterDeathAudioCollection.transform);
        }

        // Only newly created objects are tracked in all, which Clear walks to destroy them.
        all.Add(res);

        return res;
    }

    public override void Recycle(CharacterDeathAuidoObject sceneObject)
    {
        sceneObject.gameObject.SetActive(false);
        sceneObject.StopAllCoroutines();

        cache.Add(sceneObject);
    }

    public override void Clear()
    {
        foreach (CharacterDeathAuidoObject audioObject in this.all)
        {
            if (audioObject)
            {
                MonoBehaviour.Destroy(audioObject.gameObject);
            }
        }

        this.cache.Clear();
        this.all.Clear();

        base.Clear();
    }
}
