/*
 * Four HTTP request verbs, numbered 0 to 3 in declaration order.
 */
namespace Com.Common
{
    public enum RequestMethodEm
    {
        GET=0,
        POST=1,
        PUT=2,
        DELETE=3
    }
}
