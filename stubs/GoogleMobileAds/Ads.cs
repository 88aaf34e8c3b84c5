// Stand-in for the Google Mobile Ads SDK. No ad network is here: an ad with a unit id loads and one without fails.
// As in the SDK, events come on a later frame, after LoadAd or Show has returned; a shown ad closes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// In this stub this only logs the app id, whereas the real SDK starts the mobile ads
        /// runtime here.
        /// </summary>
        public static void Initialize(string appId) => Debug.Log("Ads: initialized " + appId);
    }

    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();
        public List<Mediation.MediationExtras> MediationExtras { get; } = new List<Mediation.MediationExtras>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddExtra(string key, string value)
            {
                request.Extras[key] = value;
                return this;
            }

            public Builder AddMediationExtras(Mediation.MediationExtras extras)
            {
                request.MediationExtras.Add(extras);
                return this;
            }

            public AdRequest Build() => request;
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    // What the three formats share in this stand-in.
    public abstract class StandInAd
    {
        readonly string kind;
        protected string unitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected StandInAd(string kind, string unitId)
        {
            this.kind = kind;
            this.unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ads: " + kind + " '" + unitId + "' requested with " + string.Join(", ", request.Extras.Concat(request.MediationExtras.SelectMany(m => m.Extras)).Select(e => e.Key + " " + e.Value)));
            MobileAdsEventExecutor.Later(() =>
            {
                if (string.IsNullOrEmpty(unitId))
                {
                    Debug.Log("Ads: " + kind + " failed to load: no ad unit id");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                }
                else
                {
                    loaded = true;
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public bool IsLoaded() => loaded;

        /// <summary>
        /// In this stub this only logs and leaves IsLoaded as it was, whereas the real SDK releases
        /// the native ad behind the object.
        /// </summary>
        public void Destroy() => Debug.Log("Ads: " + kind + " removed");

        public virtual void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Ads: " + kind + " shown");
            MobileAdsEventExecutor.Later(() =>
            {
                Debug.Log("Ads: " + kind + " closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView : StandInAd
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId) { }
        public override void Show() => Debug.Log("Ads: banner shown");
    }

    public class InterstitialAd : StandInAd
    {
        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId) { }
    }

    public class RewardBasedVideoAd : StandInAd
    {
        /// <summary>
        /// In this stub the rewarded video raises only load, failure and close and has no reward
        /// event, unlike the real RewardBasedVideoAd, which also raises OnAdRewarded when the
        /// viewer earns the reward.
        /// </summary>
        RewardBasedVideoAd() : base("rewarded video", null) { }
        public static RewardBasedVideoAd Instance => MobileAdsEventExecutor.Get().rewardBasedVideo;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unitId = adUnitId;
            LoadAd(request);
        }

        internal static RewardBasedVideoAd Create() => new RewardBasedVideoAd();
    }

    // Raises the SDK's events on the main thread, on the frame after they were queued.
    public class MobileAdsEventExecutor : MonoBehaviour
    {
        static MobileAdsEventExecutor instance;
        readonly List<(int frame, Action action)> queue = new List<(int, Action)>();
        internal readonly RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Create();

        internal static MobileAdsEventExecutor Get()
        {
            if (!instance)
            {
                instance = new GameObject("MobileAdsMainThreadExecuter").AddComponent<MobileAdsEventExecutor>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }

        internal static void Later(Action action) => Get().queue.Add((Time.frameCount, action));

        void Update()
        {
            var due = queue.Where(q => q.frame < Time.frameCount).ToArray();
            queue.RemoveAll(q => q.frame < Time.frameCount);
            foreach (var q in due)
                q.action();
        }
    }
}

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras
    {
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();
    }
}

namespace GoogleMobileAds.Api.Mediation.AdColony
{
    public class AdColonyMediationExtras : MediationExtras
    {
        public void SetGDPRRequired(bool required) => Extras["gdpr_required"] = required.ToString();
        public void SetGDPRConsentString(string consentString) => Extras["gdpr_consent_string"] = consentString;
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    using GoogleMobileAds.Common.Mediation.UnityAds;

    public class UnityAds
    {
        static readonly IUnityAdsClient client = new UnityAdsClient();
        public static void SetGDPRConsentMetaData(bool consent) => client.SetGDPRConsentMetaData(consent);
    }
}

namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    public class UnityAdsClient : IUnityAdsClient
    {
        /// <summary>
        /// In this stub this only logs, whereas the real client passes the consent to Unity Ads as
        /// metadata.
        /// </summary>
        public void SetGDPRConsentMetaData(bool consent) => Debug.Log("Ads: Unity Ads GDPR consent " + consent);
    }
}

namespace GoogleMobileAds.Api.Mediation.Chartboost
{
    using GoogleMobileAds.Common.Mediation.Chartboost;

    public class Chartboost
    {
        static readonly IChartboostClient client = new ChartboostClient();
        public static void RestrictDataCollection(bool shouldRestrict) => client.RestrictDataCollection(shouldRestrict);
    }
}

namespace GoogleMobileAds.Common.Mediation.Chartboost
{
    public class ChartboostClient : IChartboostClient
    {
        /// <summary>
        /// In this stub this only logs, whereas the real client tells Chartboost to restrict data
        /// collection.
        /// </summary>
        public void RestrictDataCollection(bool shouldRestrict) => Debug.Log("Ads: Chartboost restricts data collection " + shouldRestrict);
    }
}
