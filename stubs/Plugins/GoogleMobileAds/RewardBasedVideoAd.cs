// Stand-in for the Google Mobile Ads plug-in's RewardBasedVideoAd: a rewarded video ad that loads at once and, when
// shown, is watched to the end: it opens, starts, rewards and closes, on the calling thread (HostRewarded
// false: it closes unwatched, with no reward).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd sInstance = new RewardBasedVideoAd();
        public static bool HostRewarded = true;

        bool mLoaded;
        string mAdUnitId;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return sInstance; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            mAdUnitId = adUnitId;
            mLoaded = true;
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        // Shows the loaded ad (one ad a load); nothing happens when none is loaded.
        public void Show()
        {
            if (!mLoaded)
                return;
            mLoaded = false;
            Debug.Log("[RewardBasedVideoAd] ad shown: " + mAdUnitId);
            if (OnAdOpening != null)
                OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null)
                OnAdStarted(this, EventArgs.Empty);
            if (HostRewarded && OnAdRewarded != null)
                OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1.0 });
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }
}
