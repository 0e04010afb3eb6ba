/*
 * Three color channels, named by one letter each, numbered 0 to 2.
 */
namespace Com.Common
{
    public enum BaseColorType
    {
        R = 0,
        G = 1,
        B = 2
    }
}
