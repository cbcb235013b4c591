/*
 * Keyboard harness for the shared MapObject scene pool. A and S take a Pickable and a Bomb from
 * the pool, and D and F hand the most recently taken ones back, logging each object's name.
 */
using UnityEngine;
using UnityEngine.AI;

public class Test : MonoBehaviour
{
    private APRController aPRController;
    public NavMeshAgent navMeshAgent;
    public Transform targetPos;
    public NavMeshSurface navMeshSurface;
    public LocalNavMeshBuilder localNavMeshBuilder;
    public APRController target;
    public bool inAir;
    public float balanceHeight = 2.5f;

    /// <summary>
    /// These fields hold only the latest object taken of each kind; pressing A or S again
    /// overwrites the reference.
    /// </summary>
    MapObject pickable;
    MapObject bomb;
    void Awake()
    {

    }

    private void Update()
    {
        TestSceneObjectPool();
    }

    /// <summary>
    /// Runs every frame from Update. Each key is checked on its own, so several keys pressed in one
    /// frame act in the order A, S, D, F.
    /// </summary>
    private void TestSceneObjectPool()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            pickable = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable);
            Debug.Log("加载：<color=yellow>" + pickable.name + "</color>");
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            bomb = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Bomb", MapObject.MapObjectType.Bomb);
            Debug.Log("加载：<color=red>" + bomb.name + "</color>");
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(pickable);
            Debug.Log("回收 Pickable：" + pickable.name);
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(bomb);
            Debug.Log("回收 Bomb：" + bomb.name);
        }
    }
}
