/*
 * Wraps LoggerHelper's debug, info and warn calls as Indicator extension methods that return early
 * when the enabled flag is false. Callers can then pass a per-feature switch instead of branching
 * themselves.
 */
using ATAS.Indicators;
using Utils.Common.Logging;

namespace ATAS_Indikator
{
    public static class LoggingExtensions
    {
        // Debug-Log – wird nur geschrieben, wenn enabled == true
        public static void LogDebugIf(this Indicator ind, bool enabled, string msg, params object[] args)
        {
            if (!enabled) return;
            // string.Format runs only when arguments are given, so a message with literal braces
            // and no arguments, such as "{x}", is logged unchanged.
            LoggerHelper.LogDebug(ind, args.Length > 0 ? string.Format(msg, args) : msg);
        }

        // Info-Log
        public static void LogInfoIf(this Indicator ind, bool enabled, string msg, params object[] args)
        {
            if (!enabled) return;
            LoggerHelper.LogInfo(ind, args.Length > 0 ? string.Format(msg, args) : msg);
        }

        // Warn-Log
        public static void LogWarnIf(this Indicator ind, bool enabled, string msg, params object[] args)
        {
            if (!enabled) return;
            LoggerHelper.LogWarn(ind, args.Length > 0 ? string.Format(msg, args) : msg);
        }
    }
}
