/*
 * Contract for passing a data-collection restriction flag to Chartboost mediation.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common.Mediation.Chartboost
{
    public interface IChartboostClient
    {
        // Sets whether or not the ad should restrict data collection in the SDK.
        void RestrictDataCollection(bool shouldRestrict);
    }
}
