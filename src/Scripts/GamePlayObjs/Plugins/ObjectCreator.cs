/*
 * Spawns one pooled object of the chosen type every interval seconds at the creator's starting x
 * and z, five units up. The timer keeps its remainder between spawns, and loop counts elapsed
 * intervals to stop spawning after loops spawns, unless loops is -1.
 */
using System;
using UnityEngine;

public class ObjectCreator : MonoBehaviour
{
    [Header("道具类型")]
    public ObjectType objectType;
    [Header("时间间隔")]
    public float interval = 30f;
    [Header("循环次数")]
    public int loops = 1;
    [Header("生成数量")]
    public int amount = 1;

    /// <summary>
    /// timer holds seconds since the last spawn; loop counts completed intervals, including those
    /// after the limit is reached.
    /// </summary>
    float timer;
    int loop;

    Vector3 position;

    void Start()
    {
        // Captured once, so moving the creator later does not move where objects appear.
        position = transform.position;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            // Subtracting instead of zeroing keeps the overshoot, so a timer of 30.02 with
            // interval 30 starts the next interval at 0.02. With an interval of 0, this fires
            // every frame.
            timer -= interval;
            // loop is incremented before the check in CreateObject. With loops 1, the first
            // interval has loop 1 and spawns, while the second has loop 2 and does nothing.
            loop++;
            CreateObject();
        }
    }

    void CreateObject()
    {
        // A value of -1 for loops removes the limit.
        if (loop > loops && loops != -1)
        {
            return;
        }
        // Each case asks a pool for an object by key and type, then places it at the fixed height
        // of 5.
        switch (objectType)
        {
            case ObjectType.Bomb:
                SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Bomb", MapObject.MapObjectType.Bomb).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.Plunger:
                SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.Pickable:
                SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.PowerBuff:
                SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("PowerBuffObject",BuffObject.BuffType.PowerBuff, GoldBuff.GoldType.Big).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.SkillBuff:
                SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("SkillBuffObject", BuffObject.BuffType.SkillBuff, GoldBuff.GoldType.Big).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.SpeedBuff:
                SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("SpeedBuffObject", BuffObject.BuffType.SpeedBuff, GoldBuff.GoldType.Big).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.GoldBig:
                SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("Gold_Big", BuffObject.BuffType.Gold, GoldBuff.GoldType.Big).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.GoldSmall:
                SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("Gold_Small", BuffObject.BuffType.Gold, GoldBuff.GoldType.Small).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            case ObjectType.Missile:
                SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Missile", MapObject.MapObjectType.Missile).transform.position =
                    new Vector3(position.x, 5, position.z);
                break;
            default:
                // Reached for any ObjectType value not listed above.
                throw new ArgumentOutOfRangeException();
        }
    }
}
