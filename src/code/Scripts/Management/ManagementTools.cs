/*
 * Starts the app's global services from a MonoBehaviour that persists across scenes. On Awake it
 * publishes itself as Instance, keeps itself across scene loads and initialises
 * GameEventVerification. It then builds a LightGameConfig, starts LightGameSDK with it and
 * registers privacy and init callbacks on the SDK object held by the Singleton
 * LightGameSDKManager, before starting ApmAgent. The nested callbacks run later, when the SDK
 * reports back; on iOS, a successful init also initialises LightGameSDKManager and shows a toast.
 */
using System;
using ByteDance.Union;
using UnityEngine;
using Utils;
using View;

namespace Management
{
    public class ManagementTools: MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the instance that woke most recently; null until any ManagementTools has
        /// woken.
        /// </summary>
        public static ManagementTools Instance
        {
            get;
            private set;
        }
        
        public Management.GameData.GameEventVerification GameEventVerification = new Management.GameData.GameEventVerification();
        
        void Awake()
        {
            Instance = this;
            // Keeps the object alive across scene loads, so the SDK setup below runs once for each
            // instance, not again on every scene change.
            DontDestroyOnLoad(this);
            
            // Apply GameEventVerification
            GameEventVerification.Init();

            
            #region Light Game SDK 

            // 填写你的 AppID，在联运开发者中心的 「游戏列表」 - 「游戏接入信息」 页面查看
            var appID = "YOUR_APP_ID";
            
            // 自己渠道游戏使用自定义字符串（如apk就填apk，官网就填offcial）
            var channel = "jrtt";
            // 是否开启debug模式，该模式开启会产生更详细的LightGameSdk日志
            var debug = false;
            
            // Collects all SDK options in one builder chain; none of them reach the SDK until
            // Build returns the config and LightGameSDK.Init receives it.
            var config = new LightGameConfig.Builder()
                
                // 唯一的游戏标识，由 联运平台 分配，不可为空
                .AppID(appID)
                // 游戏名称，统计用；由 接入方 提供，不可为空
                .AppName("我打人贼凶")
                // 游戏开发公司名
                .AppCompanyName("GarbeTo")
                // 游戏包隐私协议生效时间; 由 接入方 提供，不可为空
                .AppPrivacyTime(new PrivacyTime(2020, 5, 25), new PrivacyTime(2025, 5, 25))
                // 游戏公司注册地址
                .AppCompanyRegisterAddress("示例省示例市")

                // 应用渠道，由 接入方 提供，不可为空
                .Channel(channel)
                // 是否开启Debug模式, 正式上线时务必关闭, 由 接入方 提供，不可为空
                .Debug(debug)
                
                // 登录模式
                .LoginMode(LightGameConfig.LoginMode.NORMAL)

                // CMCC - 中国移动，CU - 联通，CT - 电信
                .OneKeyLogin(new LGOneKeyLoginConfig()
                    // Android 一键登录配置
                    .setCMSetting("YOUR_CM_APP_ID", "YOUR_CM_APP_KEY")
                    .setCUSetting("YOUR_CU_APP_ID", "YOUR_CU_APP_KEY")
                    .setCTSetting("YOUR_CT_APP_ID", "YOUR_CT_APP_KEY")
                )
                
                // 悬浮提示控件
                .EnableFloatBall(true)
                .ShowDefaultLogo(false)
                // 昵称系统展示
                .RequestNickSystem(true)
                .Build();
            
            // The callbacks are attached only after this call;
            // Singleton<LightGameSDKManager>.Instance creates the manager on first access if
            // nothing has done so yet.
            ByteDance.Union.LightGameSDK.Init(config);
            
            // 隐私策略监听
            Singleton<Management.AD.LightGameSDKManager>.Instance.LightGameSDK.SetPrivacyPolicyCallback(new LGPrivacyPolicyCallback());
            // 监听SDK初始化完毕
            Singleton<Management.AD.LightGameSDKManager>.Instance.LightGameSDK.AddSdkInitCallback(new SdkInitCallback());

            #endregion

            #region BD Apm 
                ApmAgent.Init();
            #endregion


        }

        /// <summary>
        /// LightGameSDK初始化完毕回调
        /// </summary>
        private sealed class SdkInitCallback : ILGSdkInitCallback
        {
            /// <summary>
            /// On Android, success is only logged; unlike the iOS path, it does not call
            /// LightGameSDKManager.Init.
            /// </summary>
            public void OnInitSuccess()
            {
                // Android 平台初始化完毕回调
                Log.D("LightGameSdk init success");
            }

            // iOS 初始化完毕回调
            public void OniOSSdkInitSuccess(string deviceID, string installID, string ssID, string userUniqueID)
            {
                // Needs ToastManager.Instance to have been set by that component's Awake; if no
                // ToastManager has woken yet, Instance is null here.
                ToastManager.Instance.ShowToast("iOS LightGameSdk init success");
                Debug.Log("iOS LightGameSdk init success");
                Debug.Log("deviceID : " + deviceID + " installID : " + installID + " ssID : " + ssID +
                          " userUniqueID : " + userUniqueID);
                // On iOS the manager is initialised only after the SDK reports success, so it
                // works with an SDK that has already started.
                Singleton<Management.AD.LightGameSDKManager>.Instance.Init();
            }
        }

        /// <summary>
        /// 隐私回调
        /// </summary>
        private sealed class LGPrivacyPolicyCallback : ILGPrivacyPolicyCallback
        {
            /// <summary>
            /// Called by the SDK when the user accepts the privacy policy; it logs the event and
            /// hands the listed Android permission names back to the SDK.
            /// </summary>
            public string[] onUserAgree()
            {
                Debug.Log("onUserAgree");
                return new String[]
                {
                    "android.permission.READ_PHONE_STATE",
                    "android.permission.WRITE_EXTERNAL_STORAGE",
                    "android.permission.READ_EXTERNAL_STORAGE",
                    "android.permission.ACCESS_COARSE_LOCATION",
                    "android.permission.ACCESS_FINE_LOCATION"
                };

            }
        }
    }
}
