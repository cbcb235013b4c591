/*
 * Settings, editable in the inspector, for one group of hexagon floor blocks that drop in timed
 * rounds; fallLoopCount is hidden from the inspector and starts at zero as a running count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Map
{
    [Serializable]
    public class MapBlockGroup
    {
        [Header("地板")]
        public List<HexagonBlock> blocks;
        [Header("初次执行时间修正")]
        public float fixTime = 0;
        [Header("每次掉落间隔")]
        public float fallTimer;
        [Header("掉落计时器")]
        public float fallTimeInterval = 5;
        [Header("掉落次数")]
        public int fallLoops;
        [Header("每次掉落数量")]
        public int fallAmount;
        [HideInInspector]
        public int fallLoopCount=0;
    }
}
