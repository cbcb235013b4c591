/*
 * Lazily creates one shared instance for each type argument T, using double-checked locking so
 * that concurrent first calls build only one object.
 */
using System;

namespace Utils
{
    /// <summary>
    /// Repeat Single instance
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly Object Locker = new Object();
        
        private static T _instance;
        
        public static T Instance
        {
            get
            {
                // The unlocked check keeps later reads free of locking; the second check inside
                // the lock stops a thread that was waiting from creating a second object.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = Activator.CreateInstance<T>();
                        }
                    }
                }
                return _instance;
            
            }
        }
    }
}
