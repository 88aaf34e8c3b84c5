/*
 * Contract for a platform ad loader: callers subscribe to both events, then call LoadAd, and the
 * result arrives through an event.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        // Occurs when an ad loader has successfully created a custom native ad.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Occurs when ad loader has failed to receive an ad.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Loads a new ad with the specified ad request.
        void LoadAd(AdRequest request);
    }
}
