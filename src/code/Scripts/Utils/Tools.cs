/*
 * Random in-place shuffles for lists and arrays built on GameRoll, and a converter that turns each
 * character of a string into a TextMeshPro sprite tag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public static class Tools
    {
        /// <summary>
        /// 洗牌算法
        /// </summary>
        public static void  Shuffle<T>(List<T> array,int depth)
        { 
            // Performs Count × depth swaps of two indexes drawn from 0 to Count-1, so 5 items with
            // depth 3 get 15 swaps. An empty list or depth 0 does nothing, and a step whose two
            // indexes are equal leaves the list unchanged.
            int frequency = array.Count* depth; 
            for (int i=0;i<frequency;i++) 
            { 
                int index1 = GameRoll.Roll(0,array.Count); 
                int index2 = GameRoll.Roll(0,array.Count); 
                T excTemp = array[index1]; 
                array[index1] = array[index2]; 
                array[index2] = excTemp;
            } 
        }
        
        /// <summary>
        /// 洗牌算法
        /// </summary>
        public static void  Shuffle<T>(ref T[] array,int depth)
        { 
            // Does the same swapping on an array; the elements are swapped in place and array is
            // never reassigned, so the caller keeps the same array.
            int frequency = array.Length * depth; 
            for (int i=0;i<frequency;i++) 
            { 
                int index1 = GameRoll.Roll(0,array.Length); 
                int index2 = GameRoll.Roll(0,array.Length); 
                T excTemp = array[index1]; 
                array[index1] = array[index2]; 
                array[index2] = excTemp;
            } 
        }
        
        /// <summary>
        /// 洗牌算法
        /// </summary>
        public static void Shuffle<T>(ref List<T> array,int depth)
        { 
            // Behaves like the non-ref list overload: the list is changed in place.
            int frequency = array.Count* depth; 
            for (int i=0;i<frequency;i++) 
            { 
                int index1 = GameRoll.Roll(0,array.Count); 
                int index2 = GameRoll.Roll(0,array.Count); 
                T excTemp = array[index1]; 
                array[index1] = array[index2]; 
                array[index2] = excTemp;
            } 
        }

        public static string ToTMPProNumber(string numberString)
        {
            var str = "";
            foreach (var c in numberString)
            {
                // Each character becomes its own tag, so "42" gives "<sprite index=4><sprite
                // index=2>"; characters that are not digits are copied into the tag as they are.
                str += "<sprite index=" + c + ">";
            }
            return str;
        }
    }
}
