/*
 * Equipment that attaches itself to the wearer's head with a per-character offset and registers in
 * the wearer's Equipments list. Unequipping detaches it, restores the scale it had before
 * equipping, removes it from the list and destroys the object.
 */
using UnityEngine;

public class ChefHat : Equipment
{
    private PlayerObject currentWearer;
    private Transform    originalParent;
    private Vector3      originalScale;
    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);

        currentWearer                   = wearer;
        originalParent                  = transform.parent;
        originalScale                   = transform.localScale;
        transform.parent                = wearer.APRController.GetARPHead().transform;
        
        var transformData               = defaultTransform;
        // Uses the first entry whose id equals the wearer's character ID, otherwise
        // defaultTransform. Position, Euler rotation and scale all come from the chosen entry.
        for (int i = 0; i < equipmentTransforms.Length; i++)
        {
            if(equipmentTransforms[i].id==wearer.data.ID)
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

        transform.parent                = null;
        transform.localScale            = originalScale;
        currentWearer                   = null;
        wearer.Equipments.Remove(this);
        Destroy(gameObject);
    }
}
