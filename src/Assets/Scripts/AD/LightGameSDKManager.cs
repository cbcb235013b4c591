/*
 * Holds the single LightGameSDK instance, created along with the singleton, from which both ad
 * classes obtain the mediation service; Init does no setup.
 */
using Utils;
using UnityEngine;
using ByteDance.Union;
using View;

namespace Management.AD
{
    public class LightGameSDKManager : Singleton<LightGameSDKManager>
    {
        public const string LgMediationAdTag = "Mediation_Ad";

        public readonly LightGameSDK LightGameSDK = new LightGameSDK();

        public void Init()
        {
        }

        #region Private内部类
        /// <summary>
        /// Shows the IDFA authorization result as one of two toasts.
        /// </summary>
        private sealed class LGIDFARequireCallback : ILGIDFARequireCallback
        {
            public void OnResult(bool hasAuthorized)
            {
                string text = "没有权限";
                if (hasAuthorized)
                {
                    text = "有权限";
                }
                ToastManager.Instance.ShowToast(text);
            }
        }
        #endregion
    }
}
