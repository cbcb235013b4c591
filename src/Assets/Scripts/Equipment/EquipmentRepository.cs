/*
 * Looks up equipment in an inspector-filled list by id, type or star level, and draws a random
 * item weighted by star level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class EquipmentRepository: MonoBehaviour
{
	public List<Equipment> allEquipments;

	public virtual Equipment GetById(int id)
	{
		for(int i = 0; i < allEquipments.Count;i++) 
		{
			if(allEquipments[i].id == id)
			{
				return allEquipments[i];
			}
		}
		return null;
	}

    public List<Equipment> GetEquipmentsByType(EquipmentType equipmentType)
    {
        return allEquipments.Where(x => x.equipmentType == equipmentType).ToList();
    }

    /// <summary>
    /// Expects the id to be in the list. Otherwise FirstOrDefault yields null and reading
    /// equipmentType throws.
    /// </summary>
    public EquipmentType GetEquipmentTypeById(int equipmentId)
    {
        return allEquipments.FirstOrDefault(x => x.id == equipmentId).equipmentType;
    }

    public List<Equipment> GetEquipmentsByStarLevel(int starLevel)
    {
        List<Equipment> result = new List<Equipment>();
        foreach(var equipment in allEquipments)
        {
            if (equipment != null && equipment.starLevel == starLevel)
            {
                result.Add(equipment);
            }
        }
        return result;
    }

    /// <summary>
    /// GetEquipmentByProbability passes 0 to 99. Values 0 to 8 (9%) give 3 stars, 9 to 32 (24%)
    /// give 2, and 33 to 99 (67%) give 1. The 0 result only comes from values outside 0 to 100.
    /// </summary>
    private int GetStarLevelByProbability(int probability)
    {
        //Less than or equal to 8
        if (probability >= 0 && probability <= 8)
        {
            return 3;
        }
        //Greater than or equal to 9 and less than or equal to 32
        else if (probability >= 9 && probability <= 32)
        {
            return 2;
        }
        //Greater than or equal to 33
        else if (probability >= 33 && probability <= 100)
        {
            return 1;
        }
        return 0;
    }

    public Equipment GetEquipmentByProbability()
    {
        var probability = Random.Range(0, 100);
        var starLevel = GetStarLevelByProbability(probability);
        var equipments = GetEquipmentsByStarLevel(starLevel);
        // Expects every star level from 1 to 3 to have at least one item. An empty list leaves no
        // index to pick.
        var random = Random.Range(0, equipments.Count);
        return equipments[random];
    }
    public int storeGetEquipmentCost = 25;
}
