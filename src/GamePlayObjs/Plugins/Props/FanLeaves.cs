/*
 * Pushes players away from a separate force origin instead of from the fan itself. It does this on
 * every physics step of contact, reusing HammerHead's launch shape, attack power and random value.
 * The trigger handling inherited from HammerHead still runs alongside this collision path.
 */
using UnityEngine;

public class FanLeaves : HammerHead
{
    [SerializeField]
    private Transform forceOrigin;

    /// <summary>
    /// Runs each physics step while touching, so a player resting against the fan keeps receiving
    /// hits. Any object whose name contains "APR" is treated as a player part.
    /// </summary>
    protected virtual void OnCollisionStay(Collision other)
    {
        if (other.gameObject.name.Contains("APR"))
        {
            PlayerAPRRoot root = GameUtility.FindAPRRootFromPart(other.gameObject).gameObject
                .GetComponent<PlayerAPRRoot>();
            Vector3 forceDirection = GetForceDirection(root.gameObject.transform.position);
            root.HitWithObject(this, forceDirection * attackPower, magicNumber, 0.5f);
        }
    }


    protected override void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.name.Contains("APR"))
        {
            SceneObject root = GameUtility.FindAPRRootFromPart(other.gameObject).gameObject
                .GetComponent<SceneObject>();
            // Only a PlayerAPRRoot on the found root is pushed; other scene objects are ignored.
            if (root is PlayerAPRRoot)
            {
                PlayerAPRRoot playerRoot = root as PlayerAPRRoot;
                Vector3 forceDirection = GetForceDirection(playerRoot.gameObject.transform.position);
                playerRoot.HitWithObject(this, forceDirection * attackPower, magicNumber, 0.5f);
            }
        }
    }

    /// <summary>
    /// Same shape as HammerHead's direction, but measured from forceOrigin. forceOrigin must be
    /// assigned or this throws.
    /// </summary>
    protected override Vector3 GetForceDirection(Vector3 hitPos)
    {
        var force = hitPos - forceOrigin.position;
        force.Normalize();
        force.y = Mathf.Sqrt(force.x * force.x + force.z * force.z) / 3 * yAngle;
        force.Normalize();
        return force;
    }
}
