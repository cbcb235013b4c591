/*
 * Pools melee weapons by MeleeWeaponType. Get reuses the first inactive cached weapon of that type
 * or instantiates one from Resources, placing new ones under the plunger collection. Recycle and
 * Clear work as in the other scene pools.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// used to store melee weapons
/// </summary>
public class MeleeWeaponPool : SceneObjectPool<MeleeWeaponPool, MeleeWeapon>
{
    public MeleeWeapon Get(string path, MeleeWeapon.MeleeWeaponType meleeWeaponType)
    {
        MeleeWeapon res = null;

        // The lookup matches only the weapon type, so a cached plunger of any random variant may
        // be reused.
        List<MeleeWeapon> cache = this.cache.Where((x) => x != null && x.meleeWeaponType == meleeWeaponType && !x.gameObject.activeSelf).ToList();

        if (cache.Count > 0)
        {
            res = cache[0];
            this.cache.Remove(res);
            res.gameObject.SetActive(true);

            return res;
        }

        // instantiate new object
        if (meleeWeaponType == MeleeWeapon.MeleeWeaponType.Plunger)
        {
            // random a type
            int random = Random.Range(0, 3);
            // Random.Range with int bounds excludes the maximum, so the suffix is 0, 1 or 2. The
            // prefab loaded is therefore path followed by one of those digits.
            res = MonoBehaviour.Instantiate(Resources.Load<MeleeWeapon>(path + random));
            if (GameController.instance)
            {
                res.transform.SetParent(GameController.instance.plungerCollection.transform);
            }

            all.Add(res);
        }
        else
        {
            res = MonoBehaviour.Instantiate(Resources.Load<MeleeWeapon>(path));

            if (GameController.instance)
            {
                res.transform.SetParent(GameController.instance.plungerCollection.transform);
            }

            all.Add(res);
        }

        return res;
    }

    public override void Recycle(MeleeWeapon sceneObject)
    {
        sceneObject.gameObject.SetActive(false);
        sceneObject.StopAllCoroutines();

        cache.Add(sceneObject);
    }

    public override void Clear()
    {
        foreach (MeleeWeapon meleeWeapon in this.all)
        {
            if (meleeWeapon)
            {
                MonoBehaviour.Destroy(meleeWeapon.gameObject);
            }
        }

        this.cache.Clear();
        this.all.Clear();

        base.Clear();
    }
}
