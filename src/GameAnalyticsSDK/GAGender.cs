/*
 * Gender values, where 0 is undefined, 1 male and 2 female.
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
