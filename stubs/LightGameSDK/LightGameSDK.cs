// Stand-in for the LightGame (ByteDance/Ohayoo) SDK: init, config, privacy and platform calls, run locally.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public interface ILGSdkInitCallback
    {
        void OnInitSuccess();

        void OniOSSdkInitSuccess(string deviceID, string installID, string ssID, string userUniqueID);
    }

    public interface ILGPrivacyPolicyCallback
    {
        string[] onUserAgree();
    }

    public interface ILGIDFARequireCallback
    {
        void OnResult(bool hasAuthorized);
    }

    public interface ILGAppParam
    {
        Dictionary<string, string> GetAppSSIDs();

        Dictionary<string, string> GetExtraParams();
    }

    public interface IOpenCustomerSystemCallback
    {
        void OnSuc();

        void OnFail(int code, string msg);
    }

    public interface IFindUnReadMessageCountCallback
    {
        void OnUnreadMessageResult(int unReadMessageCount);

        void OnFail(int code, string msg);
    }

    public interface ICustomerSystemService
    {
        void OpenCustomerSystem(IOpenCustomerSystemCallback callback);

        void FindUnReadMessageCount(IFindUnReadMessageCountCallback findUnReadMessageCountCallback);

        void StartPollingUnreadMessageCount(IFindUnReadMessageCountCallback findUnReadMessageCountCallback);

        void StopPolling();

        void SetPollingUnreadMessageIntervalSecond(long intervalSecond);
    }

    public class PrivacyTime
    {
        internal readonly int Year;
        internal readonly int Month;
        internal readonly int Day;

        public PrivacyTime(int year, int month, int day)
        {
            Year = year;
            Month = month;
            Day = day;
        }
    }

    public class LGOneKeyLoginConfig
    {
        internal readonly Dictionary<string, string[]> Settings = new Dictionary<string, string[]>();

        public LGOneKeyLoginConfig setCMSetting(string appId, string appKey)
        {
            Settings["CM"] = new[] { appId, appKey };
            return this;
        }

        public LGOneKeyLoginConfig setCUSetting(string appId, string appKey)
        {
            Settings["CU"] = new[] { appId, appKey };
            return this;
        }

        public LGOneKeyLoginConfig setCTSetting(string appId, string appKey)
        {
            Settings["CT"] = new[] { appId, appKey };
            return this;
        }
    }

    /// <summary>
    /// Of these settings, only AppId, AppName and ChannelName are ever read, by Init's log line.
    /// The rest are stored and never used in this stub.
    /// </summary>
    public class LightGameConfig
    {
        public enum LoginMode
        {
            NORMAL
        }

        internal string AppId;
        internal string AppName;
        internal string CompanyName;
        internal string CompanyRegisterAddress;
        internal PrivacyTime PrivacyStart;
        internal PrivacyTime PrivacyEnd;
        internal string ChannelName;
        internal bool IsDebug;
        internal LoginMode SelectedLoginMode;
        internal LGOneKeyLoginConfig OneKeyLoginConfig;
        internal bool FloatBall;
        internal bool DefaultLogo;
        internal bool NickSystem;

        public class Builder
        {
            private readonly LightGameConfig _config = new LightGameConfig();

            public Builder AppID(string appId)
            {
                _config.AppId = appId;
                return this;
            }

            public Builder AppName(string appName)
            {
                _config.AppName = appName;
                return this;
            }

            public Builder AppCompanyName(string companyName)
            {
                _config.CompanyName = companyName;
                return this;
            }

            public Builder AppCompanyRegisterAddress(string address)
            {
                _config.CompanyRegisterAddress = address;
                return this;
            }

            public Builder AppPrivacyTime(PrivacyTime start, PrivacyTime end)
            {
                _config.PrivacyStart = start;
                _config.PrivacyEnd = end;
                return this;
            }

            public Builder Channel(string channel)
            {
                _config.ChannelName = channel;
                return this;
            }

            public Builder Debug(bool debug)
            {
                _config.IsDebug = debug;
                return this;
            }

            public Builder LoginMode(LightGameConfig.LoginMode loginMode)
            {
                _config.SelectedLoginMode = loginMode;
                return this;
            }

            public Builder OneKeyLogin(LGOneKeyLoginConfig oneKeyLoginConfig)
            {
                _config.OneKeyLoginConfig = oneKeyLoginConfig;
                return this;
            }

            public Builder EnableFloatBall(bool enable)
            {
                _config.FloatBall = enable;
                return this;
            }

            public Builder ShowDefaultLogo(bool show)
            {
                _config.DefaultLogo = show;
                return this;
            }

            public Builder RequestNickSystem(bool request)
            {
                _config.NickSystem = request;
                return this;
            }

            public LightGameConfig Build()
            {
                return _config;
            }
        }
    }

    /// <summary>
    /// The SDK entry point. It behaves as on Android: Init asks the privacy callback on the next
    /// frame, then calls OnInitSuccess of every registered init callback on the frame after.
    /// </summary>
    public class LightGameSDK
    {
        private static readonly List<ILGSdkInitCallback> InitCallbacks = new List<ILGSdkInitCallback>();
        private static ILGPrivacyPolicyCallback _privacyCallback;
        private static bool _privacyStepDone;
        private static bool _initDone;
        private static int _generation;

        private readonly AbsMediationAdService _mediationAdService = new BlankMediationAdService();

        public static void Init(LightGameConfig config)
        {
            Debug.Log("[LightGameSDK] Init appId=" + config.AppId + " appName=" + config.AppName + " channel=" + config.ChannelName);
            // The config is only logged. In this stub, init never contacts any service and always
            // succeeds, two frames after this call.
            Later(() =>
            {
                _privacyStepDone = true;
                AskPrivacy();
                Later(FinishInit);
            });
        }

        public void SetPrivacyPolicyCallback(ILGPrivacyPolicyCallback callback)
        {
            _privacyCallback = callback;
            if (_privacyStepDone)
            {
                Later(AskPrivacy);
            }
        }

        public void AddSdkInitCallback(ILGSdkInitCallback callback)
        {
            if (_initDone)
            {
                Later(() => callback.OnInitSuccess());
                return;
            }
            InitCallbacks.Add(callback);
        }

        public AbsMediationAdService GetMediationAdService()
        {
            return _mediationAdService;
        }

        /// <summary>
        /// For tests: forgets everything the stand-in keeps (init state and callbacks, the static
        /// ad callbacks, the reported events, the user unique id, the Singeton instances) and
        /// drops every callback still waiting for a later frame.
        /// </summary>
        public static void ResetForTests()
        {
            _generation++;
            InitCallbacks.Clear();
            _privacyCallback = null;
            _privacyStepDone = false;
            _initDone = false;
            AbsMediationAdService.ClearCallbacks();
            AbsMediationRewardVideoAd.ClearCallbacks();
            AbsMediationFullScreenVideoAd.ClearCallbacks();
            LGLogManager.Clear();
            SingetonInstances.Clear();
        }

        /// <summary>
        /// Runs the action on the next frame, unless ResetForTests is called before then.
        /// </summary>
        internal static void Later(Action action)
        {
            int generation = _generation;
            Engine.Later(() =>
            {
                if (generation == _generation)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// onUserAgree is called with no privacy dialog shown, as if the user agreed at once, where
        /// the SDK calls it only after the user accepts its dialog. The callback is cleared first,
        /// so each callback set is asked at most once.
        /// </summary>
        private static void AskPrivacy()
        {
            ILGPrivacyPolicyCallback callback = _privacyCallback;
            _privacyCallback = null;
            if (callback != null)
            {
                string[] permissions = callback.onUserAgree();
                Debug.Log("[LightGameSDK] privacy policy agreed, permissions: " + (permissions == null ? "" : string.Join(", ", permissions)));
            }
        }

        private static void FinishInit()
        {
            _initDone = true;
            Debug.Log("[LightGameSDK] init success");
            List<ILGSdkInitCallback> callbacks = new List<ILGSdkInitCallback>(InitCallbacks);
            InitCallbacks.Clear();
            foreach (ILGSdkInitCallback callback in callbacks)
            {
                callback.OnInitSuccess();
            }
        }
    }

    public static class ApmAgent
    {
        /// <summary>
        /// In this stub this only logs; no performance monitoring is started.
        /// </summary>
        public static void Init()
        {
            Debug.Log("[ApmAgent] Init");
        }
    }

    /// <summary>
    /// Android-only: there is no Java side here, so the SDK object's calls do nothing and there is no activity.
    /// </summary>
    public static class AndroidObjectFactory
    {
        public static AndroidJavaObject LGSDK
        {
            get
            {
                return new AndroidJavaObject();
            }
        }

        public static AndroidJavaObject GetActivity()
        {
            return null;
        }
    }
}
