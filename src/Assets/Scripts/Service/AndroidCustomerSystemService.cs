/*
 * Bridges ICustomerSystemService calls to the Android SDK's Java customer-system object. The
 * constructor fetches that object once through the static getCustomerSystemService on
 * AndroidObjectFactory.LGSDK. Every method then forwards to the Java method of the same name, so
 * the object must have been obtained before any call. C# callbacks are wrapped in AndroidJavaProxy
 * subclasses that implement the named Java callback interfaces and forward each result to the C#
 * callback when one was given.
 */
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// 安卓客服系统接口
    /// </summary>
    public class AndroidCustomerSystemService : ICustomerSystemService
    {
        private AndroidJavaObject customerSystemServiceJavaObject;

        public AndroidCustomerSystemService()
        {
            customerSystemServiceJavaObject = AndroidObjectFactory.LGSDK.CallStatic<AndroidJavaObject>("getCustomerSystemService");
        }

        public void OpenCustomerSystem(IOpenCustomerSystemCallback callback)
        {
            // Opening the customer system needs the current activity, which is passed as the first
            // Java argument.
            customerSystemServiceJavaObject.Call("openCustomerSystem", AndroidObjectFactory.GetActivity(), new AndroidOpenCustomerSystemCallback(callback));
        }

        public void FindUnReadMessageCount(IFindUnReadMessageCountCallback findUnReadMessageCountCallback)
        {
            customerSystemServiceJavaObject.Call("findUnReadMessageCount", new AndroidFindUnReadMessageCountCallback(findUnReadMessageCountCallback));

        }

        public void StartPollingUnreadMessageCount(IFindUnReadMessageCountCallback findUnReadMessageCountCallback)
        {
            // Each start wraps the callback in a new proxy; stopPolling on the same Java object is
            // its counterpart.
            customerSystemServiceJavaObject.Call("startPollingUnreadMessageCount", new AndroidFindUnReadMessageCountCallback(findUnReadMessageCountCallback));
        }

        public void StopPolling()
        {
            customerSystemServiceJavaObject.Call("stopPolling");
        }

        public void SetPollingUnreadMessageIntervalSecond(long intervalSecond)
        {
            // The C# long is passed as a Java long giving the interval in seconds.
            customerSystemServiceJavaObject.Call("setPollingUnreadMessageIntervalSecond", intervalSecond);
        }

        #region inner impl
        private sealed class AndroidFindUnReadMessageCountCallback : AndroidJavaProxy
        {
            IFindUnReadMessageCountCallback _findUnReadMessageCountCallback;

            /// <summary>
            /// The base constructor names the Java interface this proxy implements, and the method
            /// names below match that interface's callbacks.
            /// </summary>
            public AndroidFindUnReadMessageCountCallback(IFindUnReadMessageCountCallback findUnReadMessageCountCallback) : base("com.ss.union.sdk.customer_system.FindUnReadMessageCountCallback")
            {
                _findUnReadMessageCountCallback = findUnReadMessageCountCallback;
            }
            public void onUnreadMessageResult(int unReadMessageCount)
            {
                // A null C# callback is allowed; the result is then dropped.
                if (this._findUnReadMessageCountCallback != null)
                {
                    this._findUnReadMessageCountCallback.OnUnreadMessageResult(unReadMessageCount);
                }
            }
            public void onFail(int code, string msg)
            {
                if (this._findUnReadMessageCountCallback != null)
                {
                    this._findUnReadMessageCountCallback.OnFail(code, msg);
                }
            }
        }

        private sealed class AndroidOpenCustomerSystemCallback : AndroidJavaProxy
        {
            IOpenCustomerSystemCallback _openCustomerSystemCallback;

            /// <summary>
            /// Implements the Java open-callback interface, forwarding success and failure to the
            /// C# callback when it is not null.
            /// </summary>
            public AndroidOpenCustomerSystemCallback(IOpenCustomerSystemCallback openCustomerSystemCallback) : base("com.ss.union.sdk.customer_system.OpenCustomerSystemCallback")
            {
                _openCustomerSystemCallback = openCustomerSystemCallback;
            }

            private void onSuc()
            {
                if (_openCustomerSystemCallback != null)
                {
                    _openCustomerSystemCallback.OnSuc();
                }
            }
            private void onFail(int code, string msg)
            {
                if (_openCustomerSystemCallback != null)
                {
                    _openCustomerSystemCallback.OnFail(code, msg);
                }
            }

        }
        #endregion
    }
}
