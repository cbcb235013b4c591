/*
 * Turns the map's scenery colliders into static triggers on the DeathTrigger layer when the object
 * wakes. Awake walks this object and every child and skips hexagon blocks and blacklisted names.
 * It hands whichever Box or Mesh collider it finds to SetColliderTriggerAndLayerAndStatic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 将地图上的碰撞体设置为触发器，玩家落地触发
/// </summary>
public class MapColliderBecameTrigger : MonoBehaviour
{
    public List<GameObject> BlackListGameObject;
    void Awake()
    {
        var transforms = transform.GetComponentsInChildren<Transform>();
        // Matching is by name, so any child sharing a name with a blacklisted object is also left
        // alone.
        List<string> BlackListGameObjectNames = BlackListGameObject.Select(item => item.name).Distinct().ToList();

        foreach (var item in transforms)
        {
            GameObject go = item.gameObject;
            if (IsHexagon(go) || BlackListGameObjectNames.Contains(go.name))
            {
                continue;
            }

            // When both colliders exist, the MeshCollider is removed and only the BoxCollider
            // becomes the trigger.
            if (IsHaveTwoCollider(go))
            {
                Destroy(go.GetComponent<MeshCollider>());
                SetColliderTriggerAndLayerAndStatic(go.GetComponent<BoxCollider>());
            }
            else if (IsHaveBoxCollider(go))
            {
                SetColliderTriggerAndLayerAndStatic(go.GetComponent<BoxCollider>());
            }
            else if (IsHaveMeshCollider(go))
            {
                SetColliderTriggerAndLayerAndStatic(go.GetComponent<MeshCollider>());
            }
        }
    }


    private bool IsHexagon(GameObject go)
    {
        return go.GetComponent<HexagonBlock>() != null;
    }

    private bool IsHaveBoxCollider(GameObject go)
    {
        return go.GetComponent<BoxCollider>() != null;
    }

    private bool IsHaveMeshCollider(GameObject go)
    {
        return go.GetComponent<MeshCollider>() != null;
    }

    private bool IsHaveTwoCollider(GameObject go)
    {
        return IsHaveBoxCollider(go) && IsHaveMeshCollider(go);
    }

    private void SetColliderTriggerAndLayerAndStatic(Collider collider)
    {
        // Unity only lets a MeshCollider act as a trigger when it is convex, so the mesh branch
        // sets convex as well.
        if (collider is BoxCollider)
        {
            collider.isTrigger = true;
        }
        else if (collider is MeshCollider)
        {
            (collider as MeshCollider).convex = true;
            (collider as MeshCollider).isTrigger = true;
        }

        collider.gameObject.isStatic = true;
        collider.gameObject.layer = LayerMask.NameToLayer("DeathTrigger");
    }
}
