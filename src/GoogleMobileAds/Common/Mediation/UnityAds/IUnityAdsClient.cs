/*
 * Contract for passing a GDPR consent flag to Unity Ads mediation.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    public interface IUnityAdsClient
    {
        // Sets GDPR meta data for the Unity Hybrid request.
        void SetGDPRConsentMetaData(bool consent);
    }
}
