/*
 * Holds a character's base stat levels and combines them with stacked buffs, an equipment bonus
 * and an attached modifier. The combined levels are clamped and then mapped through lookup tables
 * to actual power and velocity. Power is reduced by the target's weight before clamping, so the
 * same attacker reaches a higher table entry against lighter targets. The equipment bonus and
 * attach objects are stored by reference, so later changes to them show up in every getter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ObjectProperty
{
    public int ID;
    public string Name;
    public const int MajorBuffPower = 0;
    public const int MajorBuffWeight = 0;
    public const int MajorBuffVelocity = 0;
    /// <summary>
    /// Indexed by power level minus PowerLimit[0]. Its 46 entries cover levels -30 to 15 exactly:
    /// level -30 gives 16, level 0 gives 241 and level 15 gives 563.
    /// </summary>
    public static readonly List<int> PowerTable = new List<int>
    {
        16, 19, 21, 23, 25,
        28, 31, 34, 38, 42,
        46, 51, 56, 
        61, 68, 
        71, 78,
        85, 93, 101,
        110, 120, 
        129, 140, 
        150, 161, 
        173, 196,
        209, 222,
        241, 272, 309, 
        343, 373, 
        400, 425, 
        447, 467, 
        484, 501,515,528,540, 551, 563,
    };
    /// <summary>
    /// Inclusive [min, max] clamp for GetPower. Element 0 is also the index offset into PowerTable.
    /// </summary>
    public static readonly List<int> PowerLimit = new List<int> {-30, 15};

    /// <summary>
    /// Inclusive [min, max] clamp for GetWeight, so weight is always between 1 and 15.
    /// </summary>
    public static readonly List<int> WeightLimit = new List<int> {1, 15};

    public int PowerLevel;
    public int WeightLevel;
    public int VelocityLevel;

    /// <summary>
    /// 初始解锁费用
    /// </summary>
    public int UnlockCost;

    /// <summary>
    /// 击杀获取能量值
    /// </summary>
    public int KillEnergyGain;
    /// <summary>
    /// 能量恢复速度
    /// </summary>
    public int EnergyRecover;
    /// <summary>
    /// 加分
    /// </summary>
    public float ScoreBonus;
    /// <summary>
    /// buff效果加成
    /// </summary>
    public int BuffBonus;
    /// <summary>
    /// 技能能量消耗减少
    /// </summary>
    public float EnergyCostReduction;
    /// <summary>
    /// 技能爆炸半径增加
    /// </summary>
    public float ExplosionRadiusBonus;

    /// <summary>
    /// Stacked buff levels. They are not copied by Clone and only RemoveBuff resets them.
    /// </summary>
    private int _buffPowerLevel = 0;
    private int _buffVelocityLevel = 0;

    /// <summary>
    /// Another ObjectProperty whose levels and bonus fields are added when read; null adds nothing.
    /// </summary>
    private ObjectProperty _equipmentBonus;
    private PropertyAttach propertyAttach;
    /// <summary>
    /// Indexed by velocity level minus VelocityLimit[0]. Level 0 gives 3, level 1 gives 10, and
    /// each further level adds 1, up to 24 at level 15.
    /// </summary>
    public static readonly List<float> VelocityTable = new List<float>
    {
        3f, 10, 11, 12, 13,
        14, 15, 16, 17, 18,
        19, 20, 21, 22, 23, 24
    };

    public static readonly List<int> VelocityLimit = new List<int> {0, 15};

    
    /// <summary>
    /// Copies only the public stat fields. The copy gets a fresh Uuid from its initializer, and its
    /// buff levels, equipment bonus and attach stay at defaults.
    /// </summary>
    public ObjectProperty Clone()
    {
        return new ObjectProperty()
        {
            ID=this.ID,
            Name=this.Name,
            PowerLevel=this.PowerLevel,
            WeightLevel=this.WeightLevel,
            VelocityLevel=this.VelocityLevel,
            UnlockCost=this.UnlockCost,
            KillEnergyGain=this.KillEnergyGain,
            EnergyRecover=this.EnergyRecover,
            ScoreBonus=this.ScoreBonus,
            BuffBonus=this.BuffBonus,
            EnergyCostReduction=this.EnergyCostReduction,
            ExplosionRadiusBonus=this.ExplosionRadiusBonus
        };
    }

    /// <summary>
    /// Adds this object's three levels into the given property. RemoveBonus subtracts the same
    /// amounts, so the levels must not change between the two calls, and applying twice counts
    /// twice.
    /// </summary>
    public virtual void ApplyBonus(ObjectProperty property)
    {
            property.PowerLevel += PowerLevel;
            property.WeightLevel += WeightLevel;
            property.VelocityLevel += VelocityLevel;
    }

    public virtual void RemoveBonus(ObjectProperty objectProperty)
    {
            objectProperty.PowerLevel -= PowerLevel;
            objectProperty.WeightLevel -= WeightLevel;
            objectProperty.VelocityLevel -= VelocityLevel;
    }

    public void SetAttach(PropertyAttach propertyAttach)
    {
        this.propertyAttach = propertyAttach;
    }

    public PropertyAttach GetAttach()
    {
        return propertyAttach;
    }

    /// <summary>
    /// Held by reference; passing null removes the bonus from all getters.
    /// </summary>
    public void SetEquipmentBonus(ObjectProperty objectProperty)
    {
        _equipmentBonus = objectProperty;
    }

    /// <summary>
    /// Buffs stack: two calls with 2 give a buff level of 4.
    /// </summary>
    public void AddBuffPowerLevel(int powerLevel)
    {
        _buffPowerLevel += powerLevel;
    }

    public void AddBuffVelocityLevel(int velocityLevel)
    {
        _buffVelocityLevel += velocityLevel;
    }

    public void RemoveBuff()
    {
        _buffPowerLevel = 0;
        _buffVelocityLevel = 0;
    }
    /// <summary>
    /// 获取自身的数值能力表
    /// </summary>
    /// <returns></returns>
    public int GetActualPower(int targetWeight)
    {
        // Example: a power level of 5 gives index 5 - (-30) = 35, which returns 400.
        int actualPowerLevel = GetPower(targetWeight);
        if (actualPowerLevel - PowerLimit[0] < PowerTable.Count)
        {
            return PowerTable[actualPowerLevel - PowerLimit[0]];
        }
        else
        {
            return PowerTable[PowerTable.Count - 1];
        }
    }
    /// <summary>
    /// 获取自身的重量
    /// </summary>
    /// <returns></returns>
    public int GetWeight()
    {
        // Buffs do not count toward weight. A sum of 20 is clamped to 15, and a sum of 0 becomes
        // 1.
        int weightLevel = WeightLevel + (_equipmentBonus?.WeightLevel ?? 0) + (propertyAttach?.WeightLevel ?? 0);
        if (weightLevel < WeightLimit[0])
        {
            weightLevel = WeightLimit[0];
        }else if (weightLevel > WeightLimit[1])
        {
            weightLevel = WeightLimit[1];
        }
        return weightLevel;
    }
    /// <summary>
    /// 获取自身数值能力的速度
    /// </summary>
    /// <returns></returns>
    public float GetActualVelocity()
    {
        int actualVelocityLevel = GetVelocity();
        if (actualVelocityLevel - VelocityLimit[0] < VelocityTable.Count)
        {
            return VelocityTable[actualVelocityLevel - VelocityLimit[0]];
        }
        else
        {
            return VelocityTable[VelocityTable.Count - 1];
        }
    }
    /// <summary>
    /// 获取实际能力等级
    /// </summary>
    /// <returns></returns>
    public int GetPower(int targetWeight)
    {
        // Example: base 5, buff 2, equipment 1, attach 0 and target weight 3 give 5. A sum of -40
        // is clamped to -30.
        int actualPower = PowerLevel + _buffPowerLevel + (_equipmentBonus?.PowerLevel ?? 0) + (propertyAttach?.PowerLevel ?? 0) - targetWeight;
        if (actualPower < PowerLimit[0])
        {
            actualPower = PowerLimit[0];
        } else if (actualPower>PowerLimit[1])
        {
            actualPower = PowerLimit[1];
        }
        return actualPower;
    }

    /// <summary>
    /// 获取实际速度等级
    /// </summary>
    /// <returns></returns>
    public int GetVelocity()
    {
        // Example: base 1, buff 0, equipment -3 and no attach give -2, which clamps to 0 and maps
        // to 3 in VelocityTable.
        int velocity = VelocityLevel + _buffVelocityLevel + (_equipmentBonus?.VelocityLevel ?? 0) + (propertyAttach?.VelocityLevel ?? 0);
        if (velocity < VelocityLimit[0])
        {
            velocity = VelocityLimit[0];
        }
        else if (velocity > VelocityLimit[1])
        {
            velocity = VelocityLimit[1];
        }
        return velocity;
    }

    /// <summary>
    /// 获取实际击杀能量获取等级
    /// </summary>
    /// <returns></returns>
    public int GetKillEnergyGain()
    {
        // This getter and the ones below add only the equipment bonus; buffs and attach are not
        // included.
        return KillEnergyGain + (_equipmentBonus?.KillEnergyGain ?? 0);
    }

    /// <summary>
    /// 获取实际加分
    /// </summary>
    /// <returns></returns>
    public float GetScoreBonus()
    {
        return ScoreBonus + (_equipmentBonus?.ScoreBonus ?? 0);
    }

    /// <summary>
    /// 获取实际buff加成
    /// </summary>
    /// <returns></returns>
    public float GetBuffBonus()
    {
        return BuffBonus + (_equipmentBonus?.BuffBonus ?? 0);
    }

    /// <summary>
    /// 获取实际技能能量消耗减少
    /// </summary>
    /// <returns></returns>
    public float GetEnergyCostReduction()
    {
        return EnergyCostReduction + (_equipmentBonus?.EnergyCostReduction ?? 0);
    }

    /// <summary>
    /// 获取实际技能爆炸半径增加
    /// </summary>
    /// <returns></returns>
    public float GetExplosionRadioBonus()
    {
        return ExplosionRadiusBonus + (_equipmentBonus?.ExplosionRadiusBonus ?? 0);
    }

    /// <summary>
    /// Generated per instance at construction.
    /// </summary>
    public string Uuid = Guid.NewGuid().ToString();
}
