// Stand-in for the LightGame (ByteDance/Ohayoo) SDK's mediation ads: a blank ad that always loads and plays through.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public class LGMediationRewardVideoAdDTO
    {
        public string android_AdId;
        public string ios_AdId;
        public int videoPlayOrientation;
        public bool isExpressAd;
        public string userID;
        public string rewardName;
        public int rewardAmount;
        public string mediaExtra;
    }

    public class LGMediationFullScreenVideoAdDTO
    {
        public string android_AdId;
        public string ios_AdId;
        public int videoPlayOrientation;
        public bool isExpressAd;
    }

    /// <summary>
    /// Loads ads. Every callback comes on a later frame, one step per frame:
    /// load, then cached; the ad's play steps start only once it is cached and shown.
    /// </summary>
    public abstract class AbsMediationAdService
    {
        public static Action<int, string> Mediation_RewardVideoAd_OnError;
        public static Action<AbsMediationRewardVideoAd> Mediation_RewardVideoAd_OnRewardVideoAdLoad;
        public static Action<AbsMediationRewardVideoAd> Mediation_RewardVideoAd_OnRewardVideoAdCached;

        public static Action<int, string> Mediation_FullScreenVideoAd_OnError;
        public static Action<AbsMediationFullScreenVideoAd> Mediation_FullScreenVideoAd_OnFullScreenVideoAdLoad;
        public static Action<AbsMediationFullScreenVideoAd> Mediation_FullScreenVideoAd_OnFullScreenVideoAdCached;

        internal AbsMediationAdService()
        {
        }

        public abstract void LoadRewardVideoAd(LGMediationRewardVideoAdDTO dto);

        public abstract void LoadFullScreenVideoAd(LGMediationFullScreenVideoAdDTO dto);

        internal static void ClearCallbacks()
        {
            Mediation_RewardVideoAd_OnError = null;
            Mediation_RewardVideoAd_OnRewardVideoAdLoad = null;
            Mediation_RewardVideoAd_OnRewardVideoAdCached = null;
            Mediation_FullScreenVideoAd_OnError = null;
            Mediation_FullScreenVideoAd_OnFullScreenVideoAdLoad = null;
            Mediation_FullScreenVideoAd_OnFullScreenVideoAdCached = null;
        }
    }

    public abstract class AbsMediationRewardVideoAd
    {
        public static Action MediationRewardAd_OnRewardedAdShow_Interaction;
        public static Action MediationRewardAd_OnRewardClick_Interaction;
        public static Action MediationRewardAd_OnRewardedAdClosed_Interaction;
        public static Action MediationRewardAd_OnVideoError_Interaction;
        public static Action<bool, float, string> MediationRewardAd_OnRewardVerify_Interaction;
        public static Action Android_MediationRewardAd_onSkippedVideo_Interaction;
        public static Action Android_MediationRewardAd_OnVideoComplete_Interaction;

        internal AbsMediationRewardVideoAd()
        {
        }

        public abstract void showRewardVideoAd();

        internal static void ClearCallbacks()
        {
            MediationRewardAd_OnRewardedAdShow_Interaction = null;
            MediationRewardAd_OnRewardClick_Interaction = null;
            MediationRewardAd_OnRewardedAdClosed_Interaction = null;
            MediationRewardAd_OnVideoError_Interaction = null;
            MediationRewardAd_OnRewardVerify_Interaction = null;
            Android_MediationRewardAd_onSkippedVideo_Interaction = null;
            Android_MediationRewardAd_OnVideoComplete_Interaction = null;
        }
    }

    public abstract class AbsMediationFullScreenVideoAd
    {
        public static Action MediationFullScreenVideoAd_OnFullVideoAdShow_Interaction;
        public static Action MediationFullScreenVideoAd_OnFullVideoAdClick_Interaction;
        public static Action MediationFullScreenVideoAd_OnFullVideoAdClosed_Interaction;
        public static Action MediationFullScreenVideoAd_OnVideoError_Interaction;
        public static Action Android_MediationFullScreenVideoAd_OnSkippedVideo_Interaction;
        public static Action Android_MediationFullScreenVideoAd_OnVideoComplete_Interaction;
        public static Action iOS_MediationFullScreenVideoAd_OnVideoWillPresentFullScreenModal_Interaction;

        internal AbsMediationFullScreenVideoAd()
        {
        }

        public abstract void showFullScreenVideoAd();

        internal static void ClearCallbacks()
        {
            MediationFullScreenVideoAd_OnFullVideoAdShow_Interaction = null;
            MediationFullScreenVideoAd_OnFullVideoAdClick_Interaction = null;
            MediationFullScreenVideoAd_OnFullVideoAdClosed_Interaction = null;
            MediationFullScreenVideoAd_OnVideoError_Interaction = null;
            Android_MediationFullScreenVideoAd_OnSkippedVideo_Interaction = null;
            Android_MediationFullScreenVideoAd_OnVideoComplete_Interaction = null;
            iOS_MediationFullScreenVideoAd_OnVideoWillPresentFullScreenModal_Interaction = null;
        }
    }

    internal sealed class BlankMediationAdService : AbsMediationAdService
    {
        public override void LoadRewardVideoAd(LGMediationRewardVideoAdDTO dto)
        {
            Debug.Log("[LightGameSDK] load reward video ad " + dto.android_AdId);
            new BlankMediationRewardVideoAd(dto).Load();
        }

        public override void LoadFullScreenVideoAd(LGMediationFullScreenVideoAdDTO dto)
        {
            Debug.Log("[LightGameSDK] load full screen video ad " + dto.android_AdId);
            new BlankMediationFullScreenVideoAd().Load();
        }
    }

    /// <summary>
    /// A blank ad, frame by frame: loaded, cached; once cached and asked to show, its play steps one a frame.
    /// Each callback is read when its step runs.
    /// </summary>
    internal sealed class BlankAd
    {
        private readonly string _kind;
        private readonly Action _loaded;
        private readonly Action _cachedCallback;
        private readonly (string name, Action callback)[] _play;
        private bool _cached;
        private bool _showAsked;

        internal BlankAd(string kind, Action loaded, Action cached, params (string name, Action callback)[] play)
        {
            _kind = kind;
            _loaded = loaded;
            _cachedCallback = cached;
            _play = play;
        }

        internal void Load()
        {
            Step("loaded", () =>
            {
                _loaded();
                Step("cached", () =>
                {
                    _cached = true;
                    _cachedCallback();
                    if (_showAsked)
                    {
                        Play(0);
                    }
                });
            });
        }

        internal void Show()
        {
            if (_showAsked)
            {
                return;
            }
            _showAsked = true;
            if (_cached)
            {
                Play(0);
            }
        }

        private void Play(int step)
        {
            if (step < _play.Length)
            {
                Step(_play[step].name, () =>
                {
                    _play[step].callback();
                    Play(step + 1);
                });
            }
        }

        private void Step(string name, Action action)
        {
            LightGameSDK.Later(() =>
            {
                Debug.Log("[LightGameSDK] " + _kind + " " + name);
                action();
            });
        }
    }

    internal sealed class BlankMediationRewardVideoAd : AbsMediationRewardVideoAd
    {
        private readonly BlankAd _ad;

        internal BlankMediationRewardVideoAd(LGMediationRewardVideoAdDTO dto)
        {
            _ad = new BlankAd("reward video ad",
                () => AbsMediationAdService.Mediation_RewardVideoAd_OnRewardVideoAdLoad?.Invoke(this),
                () => AbsMediationAdService.Mediation_RewardVideoAd_OnRewardVideoAdCached?.Invoke(this),
                ("shown", () => MediationRewardAd_OnRewardedAdShow_Interaction?.Invoke()),
                ("complete", () => Android_MediationRewardAd_OnVideoComplete_Interaction?.Invoke()),
                ("reward verified: " + dto.rewardAmount + " " + dto.rewardName, () => MediationRewardAd_OnRewardVerify_Interaction?.Invoke(true, dto.rewardAmount, dto.rewardName)),
                ("closed", () => MediationRewardAd_OnRewardedAdClosed_Interaction?.Invoke()));
        }

        internal void Load() => _ad.Load();

        public override void showRewardVideoAd() => _ad.Show();
    }

    internal sealed class BlankMediationFullScreenVideoAd : AbsMediationFullScreenVideoAd
    {
        private readonly BlankAd _ad;

        internal BlankMediationFullScreenVideoAd()
        {
            _ad = new BlankAd("full screen video ad",
                () => AbsMediationAdService.Mediation_FullScreenVideoAd_OnFullScreenVideoAdLoad?.Invoke(this),
                () => AbsMediationAdService.Mediation_FullScreenVideoAd_OnFullScreenVideoAdCached?.Invoke(this),
                ("shown", () => MediationFullScreenVideoAd_OnFullVideoAdShow_Interaction?.Invoke()),
                ("complete", () => Android_MediationFullScreenVideoAd_OnVideoComplete_Interaction?.Invoke()),
                ("closed", () => MediationFullScreenVideoAd_OnFullVideoAdClosed_Interaction?.Invoke()));
        }

        internal void Load() => _ad.Load();

        public override void showFullScreenVideoAd() => _ad.Show();
    }
}
