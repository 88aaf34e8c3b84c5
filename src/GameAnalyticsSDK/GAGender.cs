/*
 * Gender values for analytics, with zero meaning undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined = 0,
        male = 1,
        female = 2
    }
}
