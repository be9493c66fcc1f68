/*
 * Process-wide logging. SetupFileLogging adds a logger that writes into files of one folder: a new
 * file per interval, files older than the given number of days removed. Messages below a logger's
 * level are dropped. Log never throws and may be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public static class LoggingService
    {
        private class FileLogger
        {
            public string Dir, AppName;
            public LogLevelEnum MinLevel;
            public TimeSpan Interval;
            public int KeepDays;

            public string CurrentFile(DateTime now)
            {
                // The current time is rounded down to a multiple of Interval, so a one-hour
                // interval and a time of 14:37 give the slot 14:00:00, and every message in that
                // hour goes to one file; a zero or negative interval falls back to midnight,
                // giving one file per day.
                long slot = Interval.Ticks > 0 ? now.Ticks / Interval.Ticks * Interval.Ticks : now.Date.Ticks;
                return Path.Combine(Dir, string.Format("{0}_{1:yyyyMMdd_HHmmss}.log", AppName, new DateTime(slot)));
            }

            public void RemoveOldFiles(DateTime now)
            {
                // Age is judged by last write time, not by the name's timestamp, so with KeepDays
                // 7 a file last written eight days ago is deleted.
                foreach (string file in Directory.GetFiles(Dir, AppName + "_*.log"))
                    if (File.GetLastWriteTime(file) < now.AddDays(-KeepDays))
                        File.Delete(file);
            }
        }

        private static readonly object _lock = new object();
        private static readonly List<FileLogger> _loggers = new List<FileLogger>();

        public static void Log(LogLevelEnum level, string message)
        {
            try
            {
                lock (_lock)
                {
                    // One timestamp picks the file and stamps the line, so a line always lands in
                    // the file for its own slot.
                    DateTime now = DateTime.Now;
                    // The catch sits outside the loop, so an exception from one logger skips the
                    // loggers after it.
                    foreach (FileLogger logger in _loggers)
                    {
                        // Levels compare by enum value: with MinLevel Warn (5), Info (3) is
                        // dropped.
                        if (level == LogLevelEnum.NoLog || level < logger.MinLevel)
                            continue;
                        string file = logger.CurrentFile(now);
                        // Checked before appending, so cleanup runs once per new file rather than
                        // on every message.
                        bool newFile = !File.Exists(file);
                        File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", now, level, message, Environment.NewLine));
                        if (newFile)
                            logger.RemoveOldFiles(now);
                    }
                }
            }
            catch
            {
                // logging must never break the caller
            }
        }

        public static void RemoveAllLoggers()
        {
            lock (_lock)
                _loggers.Clear();
        }

        public static Result SetupFileLogging(string logDir, string appName, LogLevelEnum minLevel, TimeSpan interval, int keepDays)
        {
            try
            {
                Directory.CreateDirectory(logDir);
                var logger = new FileLogger { Dir = logDir, AppName = appName, MinLevel = minLevel, Interval = interval, KeepDays = keepDays };
                logger.RemoveOldFiles(DateTime.Now);
                // Adding under the lock keeps the list from changing while Log enumerates it.
                lock (_lock)
                    _loggers.Add(logger);
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return new Result(false, ex.Message);
            }
        }
    }
}
