/*
 * Contract for reading one loaded custom native ad. Names from GetAvailableAssetNames serve as
 * keys for GetText and GetImageByteArray. Clicks are reported by asset name and impressions by a
 * separate call.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        // Returns the template id of a custom native ad.
        string GetTemplateId();

        // Gets the custom template image asset with the given name.
        byte[] GetImageByteArray(string key);

        // Gets a list of available asset names of the ad.
        List<string> GetAvailableAssetNames();
    
        // Gets the text value for the given asset name.
        string GetText(string key);

        // Notifies the SDK about the asset of the native ad which was clicked.
        void PerformClick(string assetName);

        // Records an impression event.
        void RecordImpression();
    }
}
