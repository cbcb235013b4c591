/*
 * Knocks players away when they enter its trigger, launching them outward and slightly upward with
 * attackPower. hitObjects keeps a player from being hit again until that player leaves the
 * trigger. The same random value, drawn once in Start, is passed with every hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class HammerHead : SceneObject
{
    [SerializeField] protected float attackPower = 450;
    [SerializeField] protected float yAngle = 1;
    
    protected float magicNumber;
    protected bool enableSmash = false;

    /// <summary>
    /// Players currently inside the trigger who have already been hit; entries are removed on exit.
    /// </summary>
    protected List<PlayerAPRRoot> hitObjects = new List<PlayerAPRRoot>();

    public void ShouldSmash(bool smash)
    {
    }

    /// <summary>
    /// Replaces SceneObject.Start, so the base rb lookup does not run here. The random value is
    /// drawn once per hammer in the range 59 to 100000000.
    /// </summary>
    protected override void Start()
    {
        magicNumber = Random.Range(59f, 100000000f);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // The base call records the attacker and raises OnSceneObjectCollision before the hit is
        // applied.
        base.OnTriggerEnter(other);
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) ||
            other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject sceneObject = other.gameObject.GetComponent<SceneObject>();
            if (sceneObject is PlayerAPRRoot)
            {
                PlayerAPRRoot root = sceneObject as PlayerAPRRoot;
                // A player already in the list is skipped, so staying inside the trigger gives a
                // single hit.
                if (!hitObjects.Contains(root))
                {
                    hitObjects.Add(root);
                    Vector3 forceDirection = GetForceDirection(root.gameObject.transform.position);
                    root.HitWithObject(this, forceDirection * attackPower, magicNumber, 0.5f);
                }
            }
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) ||
            other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject sceneObject = other.gameObject.GetComponent<SceneObject>();
            if (sceneObject is PlayerAPRRoot)
            {
                PlayerAPRRoot root = sceneObject as PlayerAPRRoot;
                if(hitObjects.Contains(root))
                    hitObjects.Remove(root);
            }
        }
    }

    /// <summary>
    /// The incoming y is discarded and replaced by the horizontal length / 3 * yAngle, then
    /// renormalized. Example: an offset of (1,0,0) with yAngle 1 gives (0.949, 0.316, 0). An offset
    /// of zero normalizes to a zero vector, so the hit has no force.
    /// </summary>
    protected virtual Vector3 GetForceDirection(Vector3 hitPos)
    {
        var force = hitPos - transform.position;
        force.Normalize();
        force.y = Mathf.Sqrt(force.x * force.x + force.z * force.z) / 3 * yAngle;
        force.Normalize();
        return force;
    }
}
