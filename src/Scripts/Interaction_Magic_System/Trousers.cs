/*
 * Attaches trousers to the wearer's body. Equip saves the parent and scale, reparents the item to
 * the body transform, applies a per-character local pose and registers it. Unequip reverses those
 * steps and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trousers : Equipment
{
    private Transform originalParent;
    private Vector3 originalScale;

    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);

        originalParent = transform.parent;
        originalScale = transform.localScale;

        Transform pantsTransform = wearer.APRController.GetAPRBody().transform;
        transform.parent = pantsTransform;

        // find data from ID
        EquipmentTransformData currentData = this.defaultTransform;
        // The loop stops at the first entry whose id matches the wearer's ID. With no match, the
        // defaultTransform pose is kept.
        for (int i = 0; i < equipmentTransforms.Length; ++i)
        {
            if (wearer.data.ID == equipmentTransforms[i].id)
            {
                currentData = equipmentTransforms[i];
                break;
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

        transform.parent = originalParent;
        transform.localScale = originalScale;

        wearer.Equipments.Remove(this);

        Destroy(gameObject);
    }
}
