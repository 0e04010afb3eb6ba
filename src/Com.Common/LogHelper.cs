/*
 * Thin wrappers that send a message to the Trace listeners under a fixed category (info, warn,
 * debug or error), using Write so no line break is added.
 */
namespace Com.Common
{
    using System.Diagnostics;

    public static class LogHelper
    {
        public static void Info(string msg)
        {
            Trace.Write(msg, "info");
        }

        public static void Warning(string msg)
        {
            Trace.Write(msg, "warn");
        }

        public static void Debug(string msg)
        {
            Trace.Write(msg, "debug");
        }

        public static void Error(string msg)
        {
            Trace.Write(msg, "error");
        }
    }
}
