/*
 * Defines the static table of player skills with their energy numbers, and a method that copies an
 * entry. The static constructor fills PlayerSkills the first time the type is used, with seven
 * entries with IDs 1001 to 1007. Each entry has a name, a description, a focus time and energy
 * values for the player and for AI. Callers that need a skill they can change take an entry from
 * the shared list and call Clone, so their edits do not reach the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    [Serializable]
    public class PlayerSkill
    {
        /// <summary>
        /// Public and writable, so any change made directly to these entries is seen by every
        /// reader; Clone gives an independent copy.
        /// </summary>
        public static List<PlayerSkill> PlayerSkills;
        
        public int ID;
        public string Name;
        public string Description;
        /// <summary>
        /// Zero in five entries, 1 for ID 1002 and 8 for ID 1005.
        /// </summary>
        public float FocusTime;
        public int EnergyCost;
        /// <summary>
        /// In every entry below, EnergyCostAI is three times EnergyCost (12 gives 36, 39 gives
        /// 117), and EnergyCostReduceAI is 0.6 where the player value is 0.8.
        /// </summary>
        public int EnergyCostAI;
        public float EnergyCostReduce;
        public float EnergyCostReduceAI;

        /// <summary>
        /// Runs once, before any static member is read or the first instance is made, so
        /// PlayerSkills is already filled when first read through this type.
        /// </summary>
        static PlayerSkill()
        {
            PlayerSkills = new List<PlayerSkill>()
            {
                new PlayerSkill()
                {
                    ID = 1001,
                    Name = "蛮野冲撞",
                    Description = "突然狂奔撞飞挡路者！",
                    FocusTime = 0,
                    EnergyCost = 12,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 36,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1002,
                    Name = "爆炸气劲",
                    Description = "内功暴气！震开周围动物",
                    FocusTime = 1f,
                    EnergyCost = 20,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 60,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1003,
                    Name = "一飞冲天",
                    Description = "生下一个蛋... 炸弹",
                    FocusTime = 0,
                    EnergyCost = 20,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 60,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1004,
                    Name = "超级加速",
                    Description = "高高跳起~ ",
                    FocusTime = 0,
                    EnergyCost = 7,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 21,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1005,
                    Name = "怒气爆发",
                    Description = "他生气了... 力大无比哟",
                    FocusTime = 8,
                    EnergyCost = 39,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 117,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1006,
                    Name = "跳击",
                    Description = "向前跳...一屁股坐下去",
                    FocusTime = 0,
                    EnergyCost = 25,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 75,
                    EnergyCostReduceAI = 0.6f,
                },
                new PlayerSkill()
                {
                    ID = 1007,
                    Name = "炫目闪光",
                    Description = "七彩炫光，迷幻周围动物",
                    FocusTime = 0,
                    EnergyCost = 18,
                    EnergyCostReduce = 0.8f,
                    EnergyCostAI = 54,
                    EnergyCostReduceAI = 0.6f,
                }
            };
        }

        /// <summary>
        /// Copies every field into a new object: the strings are shared but immutable and the rest
        /// are value types, so changing the clone leaves the table entry untouched.
        /// </summary>
        public PlayerSkill Clone()
        {
            return new PlayerSkill
            {
                ID=this.ID,
                Name=this.Name,
                Description=this.Description,
                FocusTime=this.FocusTime,
                EnergyCost=this.EnergyCost,
                EnergyCostAI=this.EnergyCostAI,
                EnergyCostReduce=this.EnergyCostReduce,
                EnergyCostReduceAI=this.EnergyCostReduceAI
            };
        }
    }
}
