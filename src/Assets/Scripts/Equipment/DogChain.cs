/*
 * Equipment that attaches its object to the wearer's APR body in a pose chosen for each character,
 * and destroys itself when removed. Equip applies the stat bonus and remembers the original parent
 * and scale. It uses the pose whose id matches the wearer's data ID, or defaultTransform if none
 * matches. Unequip restores the parent and scale, then destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class DogChain: Equipment
{
	Transform originalParent;

	Vector3 originalScale;

	public override void Equip(PlayerObject wearer)
	{
		base.Equip(wearer);
		originalParent = transform.parent;
		originalScale = transform.localScale;
		
		transform.parent = wearer.APRController.GetAPRBody().transform;
		var targetTransform = defaultTransform;
		for(var i = 0; i < equipmentTransforms.Length; i++) 
		{
			if(equipmentTransforms[i].id == wearer.data.ID)
			{
				targetTransform = equipmentTransforms[i];
				break;
			}
		}
		transform.localPosition = targetTransform.position;
		transform.localRotation = Quaternion.Euler(targetTransform.rotation);
		transform.localScale = targetTransform.scale;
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
