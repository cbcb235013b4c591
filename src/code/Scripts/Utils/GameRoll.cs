/*
 * Integer and float random helpers over UnityEngine.Random; when the range is empty or reversed,
 * they return max instead of sampling.
 */
using System;

using UnityEngine;

namespace Utils
{
    public static class GameRoll
    {
        /// <summary>
        /// get true in probability/totality times roll.
        /// </summary>
        /// <param name="probability"></param>
        /// <param name="totality"></param>
        /// <returns></returns>
        public static bool WinRoll(int probability, int totality)
        {
            // Roll(0, totality) yields 0 to totality-1, so WinRoll(30, 100) is true for 30 of the
            // 100 values. With totality 0 the roll is 0, so any positive probability wins.
            return Roll(0, totality) < probability;
        }
        
        // int型随机数
        public static int Roll(int count)
        {
            return Roll(0, count);
        }
        
        public static int Roll(int min, int max)
        {
            if (min < max)
            {
                // The int range excludes max: Roll(0, 3) gives 0, 1 or 2.
                return UnityEngine.Random.Range(min, max);
            }
            return max;
        }
        
        // float型随机数
        public static float Roll(float min, float max)
        {
            if (min >= max)
            {
                return max;
            }
            // The float range can return max itself.
            return UnityEngine.Random.Range(min, max);
        }
    }
}
