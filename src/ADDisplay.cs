/*
 * Runs banner, interstitial and rewarded video ads through Google Mobile Ads with AdColony, Unity
 * Ads and Chartboost mediation, and persists across scene loads. Start picks the platform's IDs,
 * reads the consent and ad-removal flags from PlayerPrefs, initializes the SDK and then requests
 * all three ads. Each request method rebuilds its ad with the same consent-based request and
 * attaches handlers, so a failed load is retried and a closed ad is reloaded. Showing a
 * full-screen ad pauses time and mutes audio, and the close handlers undo both. Once adsStopped is
 * set, every request and show call returns early.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System;
using GoogleMobileAds.Api.Mediation.AdColony;
using GoogleMobileAds.Api.Mediation.UnityAds;

using GoogleMobileAds.Api.Mediation.Chartboost;

public class ADDisplay : MonoBehaviour
{
    public BannerView bannerView;
    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;
    /// <summary>
    /// Set from the "ADsRemoved" preference or by StopAds, and never cleared here, so ads stay off
    /// for the rest of the session.
    /// </summary>
    private bool adsStopped;
    public string bannerPlacementID;
    public string interstitialPlacementID;
    public string rewardPlacementID;
    public string appId;
    public string android_BannerPlacementID;
    public string android_InterstitialPlacementID;
    public string android_RewardPlacementID;
    public string android_AppId;
    /// <summary>
    /// Sent as the "npa" extra on every request: 0 when consent is given, 1 when it is not, which
    /// asks for non-personalized ads.
    /// </summary>
    int consentValue;
    AdColonyMediationExtras myAdColonyExtras;
    bool wasIsCustom;
    /// <summary>
    /// Menu and mode saved by ShowInterstitial, so HandleInterClosed can start the game after the
    /// ad closes.
    /// </summary>
    MainMenu wasMenu;
    /// <summary>
    /// Audio volume saved just before an ad mutes the game, restored when the ad closes.
    /// </summary>
    private float lastVolume = 1f;
    // Start is called before the first frame update
    void Start()
    {
        // The Android IDs overwrite the default fields, so the defaults only apply on other
        // platforms.
        if (Application.platform == RuntimePlatform.Android)
        {
            appId = android_AppId;
            bannerPlacementID = android_BannerPlacementID;
            interstitialPlacementID = android_InterstitialPlacementID;
            rewardPlacementID = android_RewardPlacementID;
        }
        bool isTargeting = false;
    
            // A missing "Consent" key reads as 1, so targeting is assumed until some other value
            // is stored.
            if (PlayerPrefs.GetInt("Consent", 1) == 1)
            {
                isTargeting = true;
            }

        if (isTargeting)
        {
            consentValue = 0;
        }
        else
        {
            consentValue = 1;
        }
        if (PlayerPrefs.GetInt("ADsRemoved", 0) == 1)
        {
            adsStopped = true;
        }
        // The SDK is initialized before any request is built; the AdColony extras must exist
        // before the Request methods run, because every request adds them.
        MobileAds.Initialize(appId);
        Chartboost.RestrictDataCollection(!isTargeting);
        UnityAds.SetGDPRConsentMetaData(isTargeting);
        myAdColonyExtras = new AdColonyMediationExtras();
        myAdColonyExtras.SetGDPRRequired(true);
        // AdColony receives the stored consent number as text, for example "1" when consent is
        // given, rather than the inverted npa value.
        myAdColonyExtras.SetGDPRConsentString(PlayerPrefs.GetInt("Consent", 1).ToString());

        this.RequestBanner();
        this.RequestInterstitial();
        this.RequestReward();
        SetUpHandles();
        DontDestroyOnLoad(gameObject);
    }

    void SetUpHandles()
    {
        if (rewardBasedVideo == null || interstitial == null || bannerView == null)
        {
            return;
        }
    }
    /// <summary>
    /// On a failed load the reward is requested again straight away, with no delay or retry limit.
    /// </summary>
    public void HandleReward(object sender, AdFailedToLoadEventArgs args) //GoogleMobileAds.Api.AdFailedToLoadEventArgs
    {
        this.RequestReward();
    }

    /// <summary>
    /// Runs whenever the rewarded video closes, restoring time and volume and loading the next
    /// video.
    /// </summary>
    public void HandleRewardClosed(object sender, EventArgs args)
    {
        Time.timeScale = 1f;
        AudioListener.volume = lastVolume;
        this.RequestReward();
    }

    public void HandleInter(object sender, AdFailedToLoadEventArgs args) //GoogleMobileAds.Api.AdFailedToLoadEventArgs
    {
        this.RequestInterstitial();
    }
    public void HandleInterClosed(object sender, EventArgs args)
    {
        Time.timeScale = 1f;
        AudioListener.volume = lastVolume;
        // Resumes the flow ShowInterstitial deferred, using the menu and flag it stored before
        // showing the ad.
        wasMenu.QuickPlay(wasIsCustom);
        this.RequestInterstitial();
    }
    public void HandleBanner(object sender, AdFailedToLoadEventArgs args) //GoogleMobileAds.Api.AdFailedToLoadEventArgs
    {
        this.RequestBanner();
    }

    public void HandleBannerLoaded(object sender, EventArgs args)
    {
        // The banner only becomes visible once its load succeeds.
        bannerView.Show();
    }

    void RequestReward()
    {
        if (adsStopped)
        {
            return;
        }
        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        var request = new AdRequest.Builder().AddExtra("npa", consentValue.ToString()).AddMediationExtras(myAdColonyExtras).Build();
        // Loads into the shared singleton, so the same object is reused on every call.
        this.rewardBasedVideo.LoadAd(request, this.rewardPlacementID);
        // Removing before adding keeps exactly one subscription per handler, even though this
        // method runs again after every close or failure.
        this.rewardBasedVideo.OnAdFailedToLoad -= new System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(this.HandleReward);
        this.rewardBasedVideo.OnAdFailedToLoad += new System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(this.HandleReward);
        this.rewardBasedVideo.OnAdClosed -= new System.EventHandler<System.EventArgs>(this.HandleRewardClosed);
        this.rewardBasedVideo.OnAdClosed += new System.EventHandler<System.EventArgs>(this.HandleRewardClosed);
    }

    public void ShowAD30sNonSkippable()
    {
        if (adsStopped)
        {
            return;
        }
        // If no video is loaded, nothing is shown and the game is not paused.
        if (rewardBasedVideo.IsLoaded())
        {
            Time.timeScale = 0f;
            // The volume is saved before muting so the close handler can restore the player's
            // level.
            lastVolume = AudioListener.volume;
            AudioListener.volume = 0f;
            rewardBasedVideo.Show();
        }
    }
    private void RequestBanner()
    {
        if (adsStopped)
        {
            return;
        }

        // Any previous banner is destroyed before it is replaced, so only one is ever live.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(bannerPlacementID, AdSize.SmartBanner, AdPosition.Bottom);

        var request = new AdRequest.Builder().AddExtra("npa", consentValue.ToString()).AddMediationExtras(myAdColonyExtras).Build();
        bannerView.LoadAd(request);
        // Handlers are attached to the new instance only; the destroyed banner keeps its own.
        bannerView.OnAdFailedToLoad += new System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(this.HandleBanner);

        bannerView.OnAdLoaded += new System.EventHandler<System.EventArgs>(this.HandleBannerLoaded);
    }


    void RequestInterstitial()
    {
        if (adsStopped)
        {
            return;
        }
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(interstitialPlacementID);
        var request = new AdRequest.Builder().AddExtra("npa", consentValue.ToString()).AddMediationExtras(myAdColonyExtras).Build();
        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
        
        this.interstitial.OnAdFailedToLoad += new System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(this.HandleInter);
        this.interstitial.OnAdClosed += new System.EventHandler<System.EventArgs>(this.HandleInterClosed);
    }

    /// <summary>
    /// In every path QuickPlay runs exactly once: at once when ads are stopped or no interstitial
    /// is loaded, otherwise from HandleInterClosed after the ad closes.
    /// </summary>
    public void ShowInterstitial(MainMenu menu, bool isCustom)
    {
        if (adsStopped)
        {
            menu.QuickPlay(isCustom);
            return;
        }
        if (interstitial.IsLoaded())
        {
            Time.timeScale = 0f;
            lastVolume = AudioListener.volume;
            AudioListener.volume = 0f;
            wasIsCustom = isCustom;
            wasMenu = menu;
            interstitial.Show();
        }
        else
        {
            menu.QuickPlay(isCustom);
        }
    }

    /// <summary>
    /// Setting the flag blocks all later requests and shows; only the banner is torn down here.
    /// </summary>
    public void StopAds()
    {
        if (adsStopped)
        {
            return;
        }
        adsStopped = true;
        if (interstitial != null && bannerView != null)
        {
            bannerView.Destroy();
        }
    }
    /// <summary>
    /// Recomputes consent the same way Start does. Only requests built later use the new value.
    /// Must run after Start, because myAdColonyExtras is created there.
    /// </summary>
    public void SetGDPR()
    {
        bool isTargeting = false;

        if (PlayerPrefs.GetInt("Consent", 1) == 1)
        {
            isTargeting = true;
        }

        if (isTargeting)
        {
            consentValue = 0;
        }
        else
        {
            consentValue = 1;
        }
        Chartboost.RestrictDataCollection(!isTargeting);
        UnityAds.SetGDPRConsentMetaData(isTargeting);
        myAdColonyExtras.SetGDPRConsentString(PlayerPrefs.GetInt("Consent", 1).ToString());
    }
}
