/*
 * Loads and shows one mediated full-screen video ad at a time through the LightGame mediation
 * service, driven by string command ids passed to Load. A load command installs result handlers on
 * AbsMediationAdService, sends a request DTO and raises _isLoadingAd. The error, load and cached
 * handlers clear that flag, and the load and cached handlers store the returned ad object. A show
 * command plays the stored ad only when no load is pending and an ad is held. The interaction
 * handlers, registered once the ad is cached, drop the stored reference on click, close,
 * completion, skip, error or iOS presentation, and that is what lets the next load go through.
 */
using ByteDance.Union;
using UnityEngine;
using View;

namespace Management.AD
{
    /// <summary>
    /// Held as a singleton, so the two fields below are the one shared load state for every caller
    /// of Load.
    /// </summary>
    public class LightGameFullScreenVideoAd : Singeton<LightGameFullScreenVideoAd>
    {
        /// <summary>
        /// Both slot ids go into every load request, one per platform field of the DTO.
        /// </summary>
        private const string AndroidAdSlotId = "YOUR_ANDROID_AD_SLOT_ID";
        private const string IosAdSlotId = "YOUR_IOS_AD_SLOT_ID";

        /// <summary>
        /// 全屏视频的广告对象
        /// </summary>
        AbsMediationFullScreenVideoAd _mediationFullScreenVideoAd;
        /// <summary>
        /// True from the moment a request is sent until the error, load or cached handler runs;
        /// while it is true, both loading and showing are refused with a toast.
        /// </summary>
        private bool _isLoadingAd = false;

        #region 加载聚合广告

        /// <summary>
        /// Command ids ending in _h request orientation 2 and those ending in _v request
        /// orientation 1; the express_ variants also set isExpressAd. Both show ids take the same
        /// path, and any other id is ignored. For example, "load_express_full_screen_ad_v" becomes
        /// LoadMediationFullScreenVideoAd(1, ..., true).
        /// </summary>
        public void Load(string itemNameId)
        {
            switch (itemNameId)
            {
                case "load_full_screen_ad_h":
                    {
                        LoadMediationFullScreenVideoAd(2, AndroidAdSlotId, IosAdSlotId);
                        break;
                    }
                case "load_full_screen_ad_v":
                    {
                        LoadMediationFullScreenVideoAd(1, AndroidAdSlotId, IosAdSlotId);
                        break;
                    }
                case "load_express_full_screen_ad_h":
                    {
                        LoadMediationFullScreenVideoAd(2, AndroidAdSlotId, IosAdSlotId, true);
                        break;
                    }
                case "load_express_full_screen_ad_v":
                    {
                        LoadMediationFullScreenVideoAd(1, AndroidAdSlotId, IosAdSlotId, true);
                        break;
                    }
                case "show_full_screen_ad":
                case "show_express_full_screen_ad":
                    {
                        // The pending-load check comes first, so while a request is in flight the
                        // toast reports loading rather than asking for a load.
                        if (_isLoadingAd)
                        {
                            ToastManager.Instance.ShowToast("广告正在加载中...");
                            return;
                        }
                        // A null reference means either nothing was loaded or an interaction
                        // handler has already released the last ad.
                        if (_mediationFullScreenVideoAd == null)
                        {
                            Log.E("请先加载广告");
                            ToastManager.Instance.ShowToast("请先加载广告");
                            return;
                        }
                        _mediationFullScreenVideoAd.showFullScreenVideoAd();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// 加载全屏视频广告
        /// </summary>
        /// <param name="orientation">orientation表示广告期望的播放方向：横向：2，纵向：1</param>
        /// <param name="androidAdId">android广告位id</param>
        /// <param name="iosAdId">ios广告位id</param>
        /// <param name="isExpressAd">这里是反馈保真率使用，开发这一次只需要传true即可上报广告展示失败，LG的sdk中会处理，不用关注</param>
        private void LoadMediationFullScreenVideoAd(int orientation, string androidAdId, string iosAdId,  bool isExpressAd = false)
        {
            // These guards keep at most one request in flight and one ad held: a second load
            // during loading, or while an unreleased ad is stored, only shows a toast.
            if (_isLoadingAd)
            {
                ToastManager.Instance.ShowToast("广告正在加载中...");
                return;
            }
            if (_mediationFullScreenVideoAd != null)
            {
                Log.E("广告已经加载");
                ToastManager.Instance.ShowToast("广告已经加载");
                return;
            }
            // Handlers are assigned with =, so each load replaces the handlers of any earlier
            // request. They are set before the request is sent so that they are in place when the
            // service reports back.
            AbsMediationAdService.Mediation_FullScreenVideoAd_OnError = (int code, string message) =>
            {
                // A failure clears the loading flag but leaves the ad reference null, so a fresh
                // load is accepted right away.
                _isLoadingAd = false;
                string printLog = "OnFullScreenError-- code : " + code + "--message : " + message;
                PrintD(printLog);
                ToastManager.Instance.ShowToast(printLog);
            };
            // The load handler stores the ad but does not register interaction handlers;
            // registration happens only in the cached handler below.
            AbsMediationAdService.Mediation_FullScreenVideoAd_OnFullScreenVideoAdLoad = (AbsMediationFullScreenVideoAd fullscreenVideoAd) =>
            {
                _isLoadingAd = false;
                PrintD("OnFullScreenAdLoad");
                ToastManager.Instance.ShowToast("OnFullScreenAdLoad");
                _mediationFullScreenVideoAd = fullscreenVideoAd;
            };
            // Once the ad is cached, it is stored again and the interaction handlers are attached
            // before any playback starts.
            AbsMediationAdService.Mediation_FullScreenVideoAd_OnFullScreenVideoAdCached = (AbsMediationFullScreenVideoAd fullscreenVideoAd) =>
            {
                _isLoadingAd = false;
                PrintD("OnFullScreenAdCached");
                ToastManager.Instance.ShowToast("OnFullScreenAdLoad");
                _mediationFullScreenVideoAd = fullscreenVideoAd;
                RegisterFullScreenVideoAdInteractionListener();
            };
            // The orientation and the express flag come straight from the command mapping in Load.
            LGMediationFullScreenVideoAdDTO lgMediationFullScreenVideoAdDTO = new LGMediationFullScreenVideoAdDTO()
            {
                android_AdId = androidAdId,
                ios_AdId  = iosAdId,
                videoPlayOrientation = orientation,
                isExpressAd = isExpressAd
            };
            LightGameSDKManager.Instance.LightGameSDK.GetMediationAdService().LoadFullScreenVideoAd(lgMediationFullScreenVideoAdDTO);
            // The flag is raised after the request is issued and stays up until one of the three
            // result handlers above clears it.
            _isLoadingAd = true;
        }
        #endregion
        #region 交互广告回调
        /// <summary>
        /// 加载到广告并缓存下来后，注册广告相关事情，此时还未开始广告播放，提前注册是为了更好捕获播放的反馈
        /// </summary>
        private void RegisterFullScreenVideoAdInteractionListener()
        {
            // These handlers are static fields on AbsMediationFullScreenVideoAd and are set by
            // assignment, so running this after each cached ad just overwrites the same handlers.
            AbsMediationFullScreenVideoAd.MediationFullScreenVideoAd_OnFullVideoAdShow_Interaction = ONFullVideoAdShow;
            AbsMediationFullScreenVideoAd.MediationFullScreenVideoAd_OnFullVideoAdClick_Interaction = ONFullVideoAdClick;
            AbsMediationFullScreenVideoAd.MediationFullScreenVideoAd_OnFullVideoAdClosed_Interaction = ONFullVideoAdClosed;
            AbsMediationFullScreenVideoAd.MediationFullScreenVideoAd_OnVideoError_Interaction = ONVideoError;

            // Skip and completion are wired only through the Android-specific fields.
            AbsMediationFullScreenVideoAd.Android_MediationFullScreenVideoAd_OnSkippedVideo_Interaction = Android_onSkippedVideo;
            AbsMediationFullScreenVideoAd.Android_MediationFullScreenVideoAd_OnVideoComplete_Interaction = Android_onVideoComplete;

            // The iOS-only will-present event is wired here, and its handler also releases the ad.
            AbsMediationFullScreenVideoAd.iOS_MediationFullScreenVideoAd_OnVideoWillPresentFullScreenModal_Interaction = iOS_OnVideoWillPresentFullScreenModal;
        }

        #region 交互回调实现
        /// <summary>
        /// Show is the only interaction handler here that keeps the stored ad; all the others call
        /// ReleaseAdObject.
        /// </summary>
        private void ONFullVideoAdShow()
        {
            PrintD("onFullVideoAdShow");
            ToastManager.Instance.ShowToast("onFullVideoAdShow");
        }

        private void ONFullVideoAdClick()
        {
            PrintD("onFullVideoAdClick");
            ToastManager.Instance.ShowToast("onFullVideoAdClick");
            // Releasing on click drops the reference as soon as the user clicks, so a later show
            // asks for a new load and a later load is accepted.
            ReleaseAdObject();
        }

        private void ONFullVideoAdClosed()
        {
            PrintD("onFullVideoAdClosed");
            ToastManager.Instance.ShowToast("onFullVideoAdClosed");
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
        private void Android_onSkippedVideo()
        {
            PrintD("onSkippedVideo");
            ToastManager.Instance.ShowToast("onSkippedVideo");
            ReleaseAdObject();
        }
        private void iOS_OnVideoWillPresentFullScreenModal()
        {
            PrintD("OnVideoWillPresentFullScreenModal");
            ToastManager.Instance.ShowToast("OnVideoWillPresentFullScreenModal");
            // On iOS the reference is dropped when the ad is about to be presented, not when it
            // finishes.
            ReleaseAdObject();
        }
        #endregion
        #endregion

        /// <summary>
        /// Only clears the reference and does not touch _isLoadingAd, so calling it during a
        /// pending load does not unblock anything. It is public so that other code can discard a
        /// held ad and allow a new load.
        /// </summary>
        public void ReleaseAdObject()
        {
            _mediationFullScreenVideoAd = null;
        }

        /// <summary>
        /// Prefixes the shared LgMediationAdTag, so these messages carry the same tag as the reward
        /// ad's logs.
        /// </summary>
        private void PrintD(string msg)
        {
            Log.D(LightGameSDKManager.LgMediationAdTag + msg);
        }
        /// <summary>
        /// Error-level counterpart with the same tag prefix.
        /// </summary>
        private void PrintE(string msg)
        {
            Log.E(LightGameSDKManager.LgMediationAdTag + msg);
        }

    }
}
