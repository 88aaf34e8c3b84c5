/*
 * Ad targeting gender; implicit values start with Unknown at zero.
 */
namespace GoogleMobileAds.Api
{
    // Gender for use in ad targeting.
    public enum Gender
    {
        Unknown, Male, Female
    }
}
