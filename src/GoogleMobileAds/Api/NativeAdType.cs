namespace GoogleMobileAds.Api
{
    // Native ad types.
    public enum NativeAdType
    {
        // Describes a native ad format that is implemented in your app code.
        CustomTemplate
    }
}
