// Stand-in for the admob ad plugin: the called members only. The ad service is not rebuilt:
// loads succeed at once, every init, banner, removal and show is written to the log, and a shown
// rewarded video raises onRewarded.
using UnityEngine;

namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public static class AdmobEvent
    {
        public const string onRewarded = "onRewarded";
    }

    public static class AdPosition
    {
        public const int TOP_CENTER = 2;
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class Admob
    {
        static Admob instance;
        bool interstitialReady, videoReady;
        public event AdmobEventHandler rewardedVideoEventHandler;

        public static Admob Instance() => instance ??= new Admob();

        public void setTesting(bool testing) => Debug.Log("admob setTesting " + testing);
        public void initAdmob(string bannerID, string fullID) => Debug.Log("admob initAdmob " + bannerID + " " + fullID);
        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName) =>
            Debug.Log("admob showBannerRelative " + position + " " + instanceName);
        public void removeBanner(string instanceName) => Debug.Log("admob removeBanner " + instanceName);
        public void loadInterstitial() => interstitialReady = true;
        public bool isInterstitialReady() => interstitialReady;
        public void showInterstitial()
        {
            if (!interstitialReady) return;
            interstitialReady = false;
            Debug.Log("admob showInterstitial");
        }
        public void loadRewardedVideo(string id) => videoReady = true;
        public bool isRewardedVideoReady() => videoReady;
        public void showRewardedVideo()
        {
            if (!videoReady) return;
            videoReady = false;
            Debug.Log("admob showRewardedVideo");
            rewardedVideoEventHandler?.Invoke(AdmobEvent.onRewarded, "1");
        }
    }
}
