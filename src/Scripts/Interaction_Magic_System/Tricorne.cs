/*
 * Attaches a hat to the wearer's head. Equip saves the current parent and scale, reparents the hat
 * to the head, applies a per-character local pose and registers the item. Unequip restores the
 * parent and scale, unregisters the item and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tricorne : Equipment
{
    private Transform originalParent;
    private Vector3 originalScale;

    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);

        originalScale = transform.localScale;

        Transform headTransform = wearer.APRController.GetARPHead().transform;
        originalParent = transform.parent;
        transform.parent = headTransform;

        // find data from ID
        EquipmentTransformData currentData = this.defaultTransform;
        // There is no break, so if several entries share the wearer's ID, the last one wins. With
        // no match, defaultTransform is used.
        for (int i = 0; i < equipmentTransforms.Length; ++i)
        {
            if (wearer.data.ID == equipmentTransforms[i].id)
            {
                currentData = equipmentTransforms[i];
            }
        }

        transform.localPosition = currentData.position;
        transform.localRotation = Quaternion.Euler(currentData.rotation);
        transform.localScale = currentData.scale;

        wearer.Equipments.Add(this);
    }

    public override void Unequip(PlayerObject wearer)
    {
        base.Unequip(wearer);

        transform.parent = this.originalParent;
        transform.localScale = originalScale;

        wearer.Equipments.Remove(this);

        Destroy(gameObject);
    }
}
