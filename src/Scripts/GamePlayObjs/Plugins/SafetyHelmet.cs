/*
 * Equipment that attaches to the wearer's head using a per-character placement looked up by ID.
 * Unequip returns it to originalParent and then destroys it.
 */
using UnityEngine;

public class SafetyHelmet : Equipment
{
    public int force = 1;

    [HideInInspector]public Transform originalParent;

    public override void Equip(PlayerObject wearer)
    {
        base.Equip(wearer);
        
        int id = wearer.data.ID;
        // Null when no placement exists for this ID; see the fallback below.
        EquipmentTransformData transformData = GetTransformData(id);
        
        Transform head = wearer.APRController.GetARPHead().transform;
        
        // 挂载点
        transform.parent = head;
        // The fallback uses defaultTransform but keeps the helmet's current local scale.
        if (transformData == null)
        {
            transformData = defaultTransform;
            transformData.scale = transform.localScale;
        }
        transform.localPosition = transformData.position;
        transform.localRotation = Quaternion.Euler(transformData.rotation);
        transform.localScale = transformData.scale;

        wearer.Equipments.Add(this);
    }

    public override void Unequip(PlayerObject wearer)
    {
        base.Unequip(wearer);
        // The local transform is reset right before the object is destroyed, so an unequipped
        // helmet cannot be worn again.
        transform.parent = originalParent;
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        
        wearer.Equipments.Remove(this);
        Destroy(gameObject);
    }
}
