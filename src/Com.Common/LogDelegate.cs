/*
 * A callback signature that receives a log type and a message.
 */
namespace Com.Common
{
    public delegate void LogDelegate(string type, string msg);
}
