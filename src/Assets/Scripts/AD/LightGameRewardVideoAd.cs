/*
 * Loads and shows a mediated reward video ad through the LightGame mediation service, using the
 * same command-id dispatch and the same loading-flag and held-ad guards as the full-screen class.
 * A load request carries the current user id and fixed reward fields. The service's load handler
 * stores the ad, attaches interaction handlers and starts playback immediately, while the cached
 * handler stores the ad and attaches handlers without showing it. When the reward is verified the
 * player receives 5 gold and a currency-flow event is reported through GameEventVerification.
 * Close, completion, skip, error and verification each release the held ad, so a new load can
 * follow.
 */
using ByteDance.Union;
using UnityEngine;
using View;

namespace Management.AD
{
    /// <summary>
    /// Singleton, so _mediationRewardVideoAd and _isLoadingAd are one shared state: a held ad means
    /// further loads are refused and a show is allowed.
    /// </summary>
    public class LightGameRewardVideoAd : Singeton<LightGameRewardVideoAd>
    {
        private const string AndroidAdSlotId = "YOUR_ANDROID_AD_SLOT_ID";
        private const string IosAdSlotId = "YOUR_IOS_AD_SLOT_ID";

        /// <summary>
        /// Set by the load or cached handler and cleared by ReleaseAdObject; null means no ad is
        /// ready.
        /// </summary>
        AbsMediationRewardVideoAd _mediationRewardVideoAd;
        /// <summary>
        /// Raised once a request is sent and cleared by the error, load or cached handler.
        /// </summary>
        private bool _isLoadingAd = false;

        #region 加载聚合广告
        /// <summary>
        /// 加载或展示激励视频广告
        /// </summary>
        public void Load(string itemNameId)
        {
            // The _h suffix maps to orientation 2 and _v maps to 1, express_ ids pass isExpressAd
            // true, both show ids share one path, and unknown ids do nothing. For example,
            // "load_reward_ad_h" calls LoadMediationRewardVideoAd(2, ..., false).
            switch (itemNameId)
            {
                case "load_reward_ad_h":
                    {
                        LoadMediationRewardVideoAd(2, AndroidAdSlotId, IosAdSlotId);
                        break;
                    }
                case "load_reward_ad_v":
                    {
                        LoadMediationRewardVideoAd(1, AndroidAdSlotId, IosAdSlotId);
                        break;
                    }
                case "load_express_reward_ad_h":
                    {
                        LoadMediationRewardVideoAd(2, AndroidAdSlotId, IosAdSlotId, true);
                        break;
                    }
                case "load_express_reward_ad_v":
                    {
                        LoadMediationRewardVideoAd(1, AndroidAdSlotId, IosAdSlotId, true);
                        break;
                    }
                case "show_reward_ad":
                case "show_express_reward_ad":
                    {
                        // Same order as the full-screen show: the pending-load check first, then
                        // the missing-ad check.
                        if (_isLoadingAd)
                        {
                            ToastManager.Instance.ShowToast("广告正在加载中...");
                            return;
                        }
                        if (_mediationRewardVideoAd == null)
                        {
                            Log.E("请先加载广告");
                            ToastManager.Instance.ShowToast("请先加载广告");
                            return;
                        }
                        _mediationRewardVideoAd.showRewardVideoAd();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// 加载激励视频广告
        /// </summary>
        /// <param name="orientation">orientation表示广告期望的播放方向：横向：2，纵向：1</param>
        /// <param name="androidAdID">android广告位id</param>
        /// <param name="iosAdId">ios广告位id</param>
        /// <param name="isExpressAd">这里是反馈保真率使用，开发这一次只需要传true即可上报广告展示失败，LG的sdk中会处理，不用关注</param>
        private void LoadMediationRewardVideoAd(int orientation, string androidAdID, string iosAdId, bool isExpressAd = false)
        {
            // At most one request may be in flight and one ad held; either condition turns a load
            // command into a toast.
            if (_isLoadingAd)
            {
                ToastManager.Instance.ShowToast("广告正在加载中...");
                return;
            }
            if (_mediationRewardVideoAd != null)
            {
                Log.E("广告已经加载");
                ToastManager.Instance.ShowToast("广告已经加载");
                return;
            }

            // Handlers are assigned, not added, so each request replaces earlier ones. They are
            // installed before LoadRewardVideoAd is called.
            AbsMediationAdService.Mediation_RewardVideoAd_OnError = (int code, string message) =>
            {
                // A failed load leaves the ad null and clears the flag, so the next load command
                // is accepted.
                _isLoadingAd = false;
                string printLog = "OnRewardVideoAdError-- code : " + code + "--message : " + message;
                PrintD(printLog);
                ToastManager.Instance.ShowToast(printLog);
            };

            // A successful load goes straight to playback. The ad is stored, interaction handlers
            // are attached first so that show and reward events are caught, and then
            // showRewardVideoAd runs, so a load command also displays the ad.
            AbsMediationAdService.Mediation_RewardVideoAd_OnRewardVideoAdLoad = (AbsMediationRewardVideoAd rewardVideoAd) =>
            {
                _isLoadingAd = false;
                PrintD("OnRewardVideoAdLoad");
                ToastManager.Instance.ShowToast("OnRewardVideoAdLoad");
                _mediationRewardVideoAd = rewardVideoAd;
                RegisterRewardVideoAdInteractionListener();
                if (_isLoadingAd)
                {
                    ToastManager.Instance.ShowToast("广告正在加载中...");
                    return;
                }
                if (_mediationRewardVideoAd == null)
                {
                    Log.E("请先加载广告");
                    ToastManager.Instance.ShowToast("请先加载广告");
                    return;
                }
                _mediationRewardVideoAd.showRewardVideoAd();
            };

            // The cached path stores the ad and attaches handlers without showing it; a later show
            // command plays it.
            AbsMediationAdService.Mediation_RewardVideoAd_OnRewardVideoAdCached = (AbsMediationRewardVideoAd rewardVideoAd) =>
            {
                _isLoadingAd = false;
                PrintD("OnRewardVideoAdCached");
                ToastManager.Instance.ShowToast("OnRewardVideoAdCached");
                _mediationRewardVideoAd = rewardVideoAd;
                RegisterRewardVideoAdInteractionListener();
            };

            // userID is read from UserManager at request time, while rewardName, rewardAmount and
            // mediaExtra are the same fixed values on every request.
            LGMediationRewardVideoAdDTO lgMediationRewardVideoAdDTO = new LGMediationRewardVideoAdDTO()
            {
                android_AdId = androidAdID,
                ios_AdId = iosAdId,
                videoPlayOrientation = orientation,
                isExpressAd = isExpressAd,
                userID = UserManager.Instance.GetUserId(), // 可以是你们自己的账号系统用户名，也可以是openid
                rewardName = "金币", // 这是服务器回调拿到的奖励名字，可以用于客户端验证
                rewardAmount = 5,  // 这是服务器回调拿到的奖励数量，用于客户端验证
                mediaExtra = "media_extra"
            };
            LightGameSDKManager.Instance.LightGameSDK.GetMediationAdService().LoadRewardVideoAd(lgMediationRewardVideoAdDTO);
            // Raised after the request is issued; only the three result handlers lower it.
            _isLoadingAd = true;
        }

        #endregion

        #region 交互广告回调
        /// <summary>
        /// 加载到广告时（展示前）及缓存下来后，注册广告相关事情，此时还未开始广告播放，提前注册是为了更好捕获播放的反馈
        /// </summary>
        private void RegisterRewardVideoAdInteractionListener()
        {
            // Static fields on AbsMediationRewardVideoAd, set by assignment, so running this on
            // every load or cache replaces the handlers instead of stacking them.
            AbsMediationRewardVideoAd.MediationRewardAd_OnRewardedAdShow_Interaction = ONRewardedAdShow;
            AbsMediationRewardVideoAd.MediationRewardAd_OnRewardedAdClosed_Interaction = ONRewardedAdClosed;
            AbsMediationRewardVideoAd.MediationRewardAd_OnVideoError_Interaction = ONVideoError;
            AbsMediationRewardVideoAd.MediationRewardAd_OnRewardVerify_Interaction = ONRewardVerify;

            AbsMediationRewardVideoAd.Android_MediationRewardAd_onSkippedVideo_Interaction = Android_onSkippedVideo;
            // The click handler goes into the field without the Android_ prefix, even though its
            // method name carries one.
            AbsMediationRewardVideoAd.MediationRewardAd_OnRewardClick_Interaction = Android_onRewardClick;
            AbsMediationRewardVideoAd.Android_MediationRewardAd_OnVideoComplete_Interaction = Android_onVideoComplete;
            
        }

        #region 交互回调实现
        private void ONRewardedAdShow()
        {
            PrintD("onRewardedAdShow");
            ToastManager.Instance.ShowToast("onRewardedAdShow");
        }

        /// <summary>
        /// Click only logs; unlike the full-screen click, it keeps the held ad.
        /// </summary>
        private void Android_onRewardClick()
        {
            PrintD("onRewardClick");
            ToastManager.Instance.ShowToast("onRewardClick");
        }

        /// <summary>
        /// Close, completion, error, skip and verification all release the held ad.
        /// </summary>
        private void ONRewardedAdClosed()
        {
            PrintD("onRewardedAdClosed");
            ToastManager.Instance.ShowToast("onRewardedAdClosed");
            ReleaseAdObject();
        }

        private void Android_onVideoComplete()
        {
            PrintD("onVideoComplete");
            ToastManager.Instance.ShowToast("onVideoComplete");
            ReleaseAdObject();
        }

        private void ONVideoError()
        {
            PrintD("onVideoError");
            ToastManager.Instance.ShowToast("onVideoError");
            ReleaseAdObject();
        }
        /// <summary>
        /// The gold added is the fixed 5, not the reported rewardAmount, and AddGold runs before
        /// GetGold so the reported balance includes the reward. With 20 gold beforehand, the call
        /// is OnTrophyChange(5, 25, ...), which sends addorreduce 1, mchange 5 and moneyleft 25. An
        /// unverified reward adds nothing but still releases the ad.
        /// </summary>
        private void ONRewardVerify(bool rewardVerify, float rewardAmount, string rewardName)
        {
            string printLog = "onFullVideoAdShow : rewardVerify = " + rewardVerify + "--rewardAmount = " + rewardAmount + "--rewardName = " + rewardName;
            PrintD(printLog);
            ToastManager.Instance.ShowToast(printLog);
            if (rewardVerify)
            {
                UserManager.Instance.AddGold(5);
                ManagementTools.Instance.GameEventVerification.OnTrophyChange(5, UserManager.Instance.GetGold(), "广告激励");
            }
            ReleaseAdObject();
        }
        private void Android_onSkippedVideo()
        {
            PrintD("onSkippedVideo");
            ToastManager.Instance.ShowToast("onSkippedVideo");
            ReleaseAdObject();
        }
        #endregion
        #endregion

        /// <summary>
        /// Drops the reference only; the loading flag is left unchanged.
        /// </summary>
        public void ReleaseAdObject()
        {
            _mediationRewardVideoAd = null;
        }
        /// <summary>
        /// Debug log prefixed with the shared mediation tag.
        /// </summary>
        private void PrintD(string msg)
        {
            Log.D(LightGameSDKManager.LgMediationAdTag + msg);
        }
        private void PrintE(string msg)
        {
            Log.E(LightGameSDKManager.LgMediationAdTag + msg);
        }
        

    }
}
