// Stand-in of the charting platform's SDK (not the real one): logging to the console; written from the plug-in's calls.
using System;

namespace Utils.Common.Logging
{
    public static class LoggerHelper
    {
        public static void LogDebug(object source, string message) => Console.WriteLine($"[DEBUG] {message}");

        public static void LogInfo(object source, string message) => Console.WriteLine($"[INFO] {message}");

        public static void LogWarn(object source, string message) => Console.WriteLine($"[WARN] {message}");

        public static void LogError(object source, string message, Exception ex)
            => Console.WriteLine(ex == null ? $"[ERROR] {message}" : $"[ERROR] {message}: {ex.Message}");
    }
}
