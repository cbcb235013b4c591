/*
 * Base class for wearable items. It holds catalog data and adds or removes its stat property on a
 * wearer's equipmentBonus. Equip and Unequip must be called in pairs. Unequip subtracts the same
 * eight fields that Equip added, each read through ModifyProperty.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public abstract class Equipment: MonoBehaviour
{
	public int id;
	
	public string itemName;

	public EquipmentType equipmentType;

	public EquipmentTransformData[] equipmentTransforms;

	public EquipmentTransformData defaultTransform;

	public ObjectProperty property;

	public string description;

	public int goldCost;

	public int starLevel;

	public Material glowMat;

	public virtual void Equip(PlayerObject wearer)
	{
		// An override of ModifyProperty must return the same values at equip and at unequip.
		// Otherwise the wearer's bonus totals drift.
		var property = ModifyProperty();
		wearer.equipmentBonus.PowerLevel += property.PowerLevel;
		wearer.equipmentBonus.ScoreBonus += property.ScoreBonus;
		wearer.equipmentBonus.VelocityLevel += property.VelocityLevel;
		wearer.equipmentBonus.KillEnergyGain += property.KillEnergyGain;
		wearer.equipmentBonus.WeightLevel += property.WeightLevel;
		wearer.equipmentBonus.EnergyCostReduction += property.EnergyCostReduction;
		wearer.equipmentBonus.BuffBonus += property.BuffBonus;
		wearer.equipmentBonus.ExplosionRadiusBonus += property.ExplosionRadiusBonus;
	}

	public virtual ObjectProperty ModifyProperty()
	{
		return property;
	}

	public virtual void Unequip(PlayerObject wearer)
	{
		var property = ModifyProperty();
		wearer.equipmentBonus.PowerLevel -= property.PowerLevel;
		wearer.equipmentBonus.ScoreBonus -= property.ScoreBonus;
		wearer.equipmentBonus.VelocityLevel -= property.VelocityLevel;
		wearer.equipmentBonus.KillEnergyGain -= property.KillEnergyGain;
		wearer.equipmentBonus.WeightLevel -= property.WeightLevel;
		wearer.equipmentBonus.EnergyCostReduction -= property.EnergyCostReduction;
		wearer.equipmentBonus.BuffBonus -= property.BuffBonus;
		wearer.equipmentBonus.ExplosionRadiusBonus -= property.ExplosionRadiusBonus;
		
		// After removal, the item and its direct children move to the Equipment layer.
		SetLayer(GameLayer.GetLayer(LayerType.Equipment));
	}

	/// <summary>
	/// Returns null when no transform array is set or when no entry matches the id.
	/// </summary>
	public virtual EquipmentTransformData GetTransformData(int id)
	{
		if(equipmentTransforms == null)
		{
			return null;
		}
		for(var i = 0; i < equipmentTransforms.Length; i++) 
		{
			if(equipmentTransforms[i].id == id)
			{
				return equipmentTransforms[i];
			}
		}

		return null;
	}

	private TweenerCore<Color, Color, ColorOptions> colorCore;

	public virtual void Twinkle(Color color)
	{
		// Writes the colour straight into glowMat's rim colour. ResetMeshRenderers sets it back to
		// black.
		var colorPropertyID = Shader.PropertyToID("_RimColor");
		glowMat.SetColor(colorPropertyID, color);
	}

	public void ResetMeshRenderers()
	{
		colorCore.Kill();
		var colorPropertyID = Shader.PropertyToID("_RimColor");
		glowMat.SetColor(colorPropertyID, Color.black);
	}

	public void SetLayer(int layer)
	{
		gameObject.layer = layer;
		for(var i = 0; i < transform.childCount; i++) 
		{
			transform.GetChild(i).gameObject.layer = layer;
		}
	}
}
