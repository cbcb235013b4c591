/*
 * Pools and shows toast messages from one persistent manager. Awake publishes the instance, checks
 * that a canvas and a toast prefab are assigned, and warms the pool with one toast. GetToast
 * reuses a pooled toast or instantiates the prefab, and ReturnToast keeps up to toastPoolSize idle
 * toasts and destroys any beyond that. The ShowToast overloads fill in defaults and all end in the
 * one that takes a toast, styles it, places it at the bottom and shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class ToastManager : MonoBehaviour
    {
        public static ToastManager Instance { get; private set; }

        public Canvas showCanvas;
        public GameObject preToast;
        /// <summary>
        /// Limits the number of idle toasts kept in the pool, not the number shown at once.
        /// </summary>
        public int toastPoolSize = 5;
        
        private Queue<Toast> _toastPool;
        
        private void Awake()
        {
            Instance = this;
            _toastPool = new Queue<Toast>();
            // Init runs before DontDestroyOnLoad, so a missing binding throws and the object is
            // not marked to persist.
            Init();
            DontDestroyOnLoad(this);
        }

        private void Init()
        {
            if (null == showCanvas)
            {
                throw new Exception("未绑定Canvas");
            }

            if (null == preToast)
            {
                throw new Exception("未绑定Toast");
            }
            // Getting and then returning one toast leaves one ready instance in the pool at
            // startup.
            ReturnToast(GetToast());
        }

        public void ReturnToast(Toast tempToast)
        {
            // With a size of 5, a toast returned while five are already idle is destroyed instead
            // of queued.
            if (_toastPool.Count < toastPoolSize)
            {
                _toastPool.Enqueue(tempToast);
            } else {
                // We're above the pool size, destroy the Game Object
                GameObject.Destroy(tempToast.gameObject);
            }
        }
        
        public Toast GetToast()
        {
            if (_toastPool.Count > 0)
            {
                return _toastPool.Dequeue();
            }

            // The prefab must carry a Toast component; the new toast is parented to this manager,
            // so it lives on across scene loads with it.
            GameObject gameObject = Instantiate(preToast);
            Toast toast = gameObject.GetComponent<Toast>();
            toast.transform.SetParent(this.transform);
            
            return toast;
        }

        public Toast ShowToast(string str)
        {
            // A text-only call gets the long duration, plus the black background and white text
            // set by the next overload.
            return ShowToast(str, Toast.DuringLong);
        }

        public Toast ShowToast(string str, float duringTime)
        {
            return ShowToast(str, Color.black, Color.white, duringTime);
        }
        
        public Toast ShowToast(string str, Color backColor, Color textColor)
        {
            // A call with colours but no duration gets the short duration instead.
            return ShowToast(str, backColor, textColor, Toast.DuringShor);
        }

        public Toast ShowToast(string str, Color backColor, Color textColor, float duringTime)
        {
            // The toast is not returned to the pool here; it stays out of the pool until something
            // calls ReturnToast.
            Toast toast = GetToast();
            toast.SetColor(backColor, textColor);
            toast.SetText(str);
            toast.SetDuring(duringTime);
            toast.SetPositionAndSize(Toast.Position.Bottom);
            toast.Show();
            return toast;
        }
    }
}
