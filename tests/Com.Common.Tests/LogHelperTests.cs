/*
 * Checks that each LogHelper level, and a plain Trace.Write with a category, reaches both log4net
 * and the OnLog event of a TraceListenerEx at the matching level. A MemoryAppender collects the
 * log4net events so they can be compared in order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Com.Common.Tests
{
    /// <summary>
    /// In the "Trace" collection with DatabaseTests, which adds its own listener to Trace.Listeners: the two never run at the same time.
    /// </summary>
    [Collection("Trace")]
    public class LogHelperTests
    {
        [Fact]
        public void EachLevelReachesLog4netAndOnLog()
        {
            var memory = new MemoryAppender();
            // Configures the log4net repository of TraceListenerEx's assembly, which the
            // assertions show receives LogHelper's messages.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(TraceListenerEx).Assembly), memory);
            var listener = new TraceListenerEx();
            var seen = new List<string>();
            listener.OnLog += (type, msg) => { lock (seen) { seen.Add(type + ":" + msg); } };
            Trace.Listeners.Add(listener);
            try
            {
                LogHelper.Info("log-i");
                LogHelper.Warning("log-w");
                LogHelper.Debug("log-d");
                LogHelper.Error("log-e");
                // The category "other" is no level name, and both checks expect it to be logged as
                // info.
                Trace.Write("log-o", "other");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            var logged = memory.GetEvents().Where(e => e.RenderedMessage.StartsWith("log-")).Select(e => e.Level.Name + ":" + e.RenderedMessage);
            Assert.Equal(new[] { "INFO:log-i", "WARN:log-w", "DEBUG:log-d", "ERROR:log-e", "INFO:log-o" }, logged);
            // OnLog gets lower-case level names while log4net's are upper-case, e.g. "warn"
            // against "WARN".
            Assert.Equal(new[] { "info:log-i", "warn:log-w", "debug:log-d", "error:log-e", "info:log-o" }, seen.Where(s => s.Contains(":log-")));
        }
    }
}
