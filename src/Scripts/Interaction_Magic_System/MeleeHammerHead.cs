/*
 * Filters hammer-head hits before the base HammerHead handling. A hit passes only while the
 * attached weapon is attacking, only on scene-object or main-player layers, and only against a
 * SceneObject of another ally group.
 */
using UnityEngine;

public class MeleeHammerHead : HammerHead
{
    [SerializeField] private MeleeWeapon attachedWeapon; // attached weapon
    protected override void OnTriggerEnter(Collider other)
    {
        if (!attachedWeapon.isAttacking)
        {
            return;
        }

        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) || other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject so = other.gameObject.GetComponent<SceneObject>();
            if (so == null || so.ally == attachedWeapon.faction)
            {
                return;
            }
            base.OnTriggerEnter(other);
        }
    }

    /// <summary>
    /// Left empty, so stay contacts do nothing.
    /// </summary>
    protected override void OnTriggerStay(Collider other)
    {

    }
}
