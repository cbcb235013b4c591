/*
 * Head-worn equipment that picks a per-character local pose on the wearer's head and registers in
 * the wearer's Equipments list. On unequip it goes back to the parent and scale recorded at equip
 * time, leaves the list and is destroyed.
 */
using UnityEngine;

public class CowboyHat : Equipment
{
    public int           speed = 1;

    private PlayerObject currentWearer;
    private Vector3      originalScale;
    private Transform    originalParent;

    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);

        // Scale and parent are captured before reparenting, because the pose applied below
        // overwrites localScale.
        originalScale                   = transform.localScale;
        originalParent                  = transform.parent;
        currentWearer                   = wearer;
        transform.parent                = wearer.APRController.GetARPHead().transform;
        
        var transformData               = defaultTransform;
        // The loop stops at the first id match. A character with no entry gets defaultTransform.
        for (int i=0;i<equipmentTransforms.Length;i++)
        {
            if(wearer.data.ID==equipmentTransforms[i].id)
            {
                transformData           = equipmentTransforms[i];
                break;
            }
        }

        transform.localPosition         = transformData.position;
        transform.localRotation         = Quaternion.Euler(transformData.rotation);
        transform.localScale            = transformData.scale;
        wearer.Equipments.Add(this);
    }

    public override void Unequip(PlayerObject wearer)
    {
        base.Unequip(wearer);

        transform.parent                = originalParent;
        transform.localScale            = originalScale;
        currentWearer                   = null;
        wearer.Equipments.Remove(this);
        Destroy(gameObject);
    }
}
