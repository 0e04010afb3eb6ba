/*
 * Sends messages written through Trace with a category to a log4net logger at the level that
 * category names. It also raises OnLog with the category and message so subscribers can display
 * them.
 */
using System.Diagnostics;

namespace Com.Common
{
    public class TraceListenerEx : TraceListener
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TraceListenerEx));

        public event LogDelegate OnLog;
        /// <summary>
        /// Writes without a category are dropped, and so are WriteLine calls.
        /// </summary>
        public override void Write(string message)
        {
           
        }

        public override void Write(string message, string category)
        {
            switch (category.ToLower())
            {
                case "info":
                    log.Info(message);
                    break;
                case "warn":
                    log.Warn(message);
                    break;
                case "error":
                    log.Error(message);
                    break;
                case "debug":
                    log.Debug(message);
                    break;
                default:
                    // An unknown category is logged at Info and reported to OnLog as "info".
                    category = "info";
                    log.Info(message);
                    break;
            }
            AddLog(category, message);
        }

        public override void WriteLine(string message)
        {
            
        }
        private void AddLog(string type, string msg)
        {
            if (OnLog != null)
            {
                OnLog(type, msg);
            }
        }
    }
}
