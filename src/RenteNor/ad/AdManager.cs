/*
 * InitAd stores the config list, and every preload, readiness check, banner and show call reads
 * its unit id from the first entry through GetAdConfig. So InitAd must run first with a non-empty
 * list. Otherwise GetAdConfig returns null and those calls throw NullReferenceException. Both show
 * calls go through Show, which reports the outcome to the listener passed in, together with the
 * caller's key.
 */
using System;
using System.Collections.Generic;
using RenteNor.Config;

namespace RenteNor.ad
{
    /// <summary>
    /// The callbacks Lua sets for one ad show; each is given the key the show was asked with.
    /// </summary>
    public class AdShowListener
    {
        public Action<string> onAdClosed;
        public Action<string> onAdRewarded;
        public Action<string> onAdFailed;
    }

    /// <summary>
    /// Drives the ad network with the unit ids of the first config InitAd received, and tells the listener how a
    /// show ended.
    /// </summary>
    public class AdManager
    {
        private List<AdConfig> adConfigList = new List<AdConfig>();
        /// <summary>
        /// Created with the manager, so GetAdShowListener never returns null, and callbacks can be
        /// set on it before any show.
        /// </summary>
        private AdShowListener adShowListener = new AdShowListener();

        public AdShowListener GetAdShowListener()
        {
            return adShowListener;
        }

        public AdConfig GetAdConfig()
        {
            return adConfigList.Count > 0 ? adConfigList[0] : null;
        }

        public List<AdConfig> GetAdConfigList()
        {
            return adConfigList;
        }

        public void InitAd(List<AdConfig> adConfigList)
        {
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // change which ids are used. A null list makes GetAdConfig throw on Count.
            this.adConfigList = adConfigList;
        }

        public void showBannerAd()
        {
            AdNetwork.ShowBanner(GetAdConfig().bannerId);
        }

        public void preloadAd()
        {
            // Loads the interstitial unit, then the reward unit.
            preloadInterstitialAd();
            preloadRewardAd();
        }

        public void preloadInterstitialAd()
        {
            AdNetwork.Load(GetAdConfig().interstitialId);
        }

        public void preloadRewardAd()
        {
            AdNetwork.Load(GetAdConfig().rewardId);
        }

        public bool canShowRewardAd()
        {
            return AdNetwork.IsLoaded(GetAdConfig().rewardId);
        }

        public bool canShowInterstitialAd()
        {
            return AdNetwork.IsLoaded(GetAdConfig().interstitialId);
        }

        public void ShowInterstitialWithKey(AdShowListener showListener, string key)
        {
            Show(GetAdConfig().interstitialId, showListener, key, false);
        }

        public void ShowRewardBasedVideoWithKey(AdShowListener showListener, string key)
        {
            Show(GetAdConfig().rewardId, showListener, key, true);
        }

        private void Show(string unitId, AdShowListener showListener, string key, bool rewarded)
        {
            // For a rewarded show that was watched, onAdRewarded fires before onAdClosed. For an
            // interstitial, or a reward not watched, only onAdClosed fires. Callbacks left null
            // are skipped.
            bool shown = AdNetwork.Show(unitId, (watched) =>
            {
                if (rewarded && watched && showListener.onAdRewarded != null)
                {
                    showListener.onAdRewarded(key);
                }
                if (showListener.onAdClosed != null)
                {
                    showListener.onAdClosed(key);
                }
            });
            // When the network reports that nothing was shown, this code reaches only onAdFailed,
            // with the same key.
            if (!shown && showListener.onAdFailed != null)
            {
                showListener.onAdFailed(key);
            }
        }
    }
}
