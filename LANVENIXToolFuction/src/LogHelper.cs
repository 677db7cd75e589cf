using System;
using System.Diagnostics;
using System.IO;

namespace LANVENIXToolFuction
{
    /// <summary>
    /// Appends timestamped lines to %AppData%\WelmeVan\Log\{process}_{date}.log.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lock = new object();

        public static void LogError(string message)
        {
            Write("ERROR", message);
        }

        public static void LogInfo(string message)
        {
            Write("INFO", message);
        }

        private static void Write(string level, string message)
        {
            // Any failure, including creating the folder, is swallowed, so logging never throws to
            // the caller.
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelmeVan", "Log");
                Directory.CreateDirectory(folder);
                // The file name uses the local date at the moment of writing, so a new file starts
                // at local midnight.
                string file = Path.Combine(folder, $"{Process.GetCurrentProcess().ProcessName}_{DateTime.Now:yyyyMMdd}.log");
                // This serializes writes from threads in this process only. Other processes that
                // write the same file are not covered.
                lock (_lock)
                {
                    File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
