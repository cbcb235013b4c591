// Stand-in for the LightGame (ByteDance/Ohayoo) SDK's helpers the game uses: the Singeton base and Log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// A plain (not MonoBehaviour) singleton: Instance is created on first use.
    /// </summary>
    public class Singeton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                    SingetonInstances.Add(() => _instance = null);
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Remembers how to forget each Singeton instance made, for LightGameSDK.ResetForTests.
    /// </summary>
    internal static class SingetonInstances
    {
        private static readonly List<Action> Forgets = new List<Action>();

        internal static void Add(Action forget)
        {
            Forgets.Add(forget);
        }

        internal static void Clear()
        {
            foreach (Action forget in Forgets)
            {
                forget();
            }
            Forgets.Clear();
        }
    }

    public static class Log
    {
        public static void D(string message)
        {
            Debug.Log(message);
        }

        public static void E(string message)
        {
            Debug.LogError(message);
        }
    }
}
