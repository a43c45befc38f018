/*
 * Static logging entry points that all write through one shared instance, whose log folder sits
 * under the application's startup folder. Each method locks that instance, so writes from threads
 * in this process do not interleave. Each one appends to the current day's file and swallows any
 * exception thrown while writing.
 */
using System;
using System.Windows.Forms;

namespace CorrectionAlgorithm.CommonHelp.Log
{
    /// <summary>
    /// 校正算法日志
    /// </summary>
    public class CorrectionAlgorithmLog : BaseLog
    {
        public CorrectionAlgorithmLog(string rootPath)
            : base(rootPath, "CorrectionAlgorithmLog")
        {
        }

        public static void LogInfo(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Each level tag is five characters wide, padded with a space where needed, so
                    // the bracketed prefixes keep the same length.
                    s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                }
                catch {
                }
            }
        }

        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch {
                }
            }
        }

        public static void LogWarning(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteLine(s_instance.GetLogPath(), "Warn ", content);
                }
                catch
                {
                }
            }
        }

        public static void LogError(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteLine(s_instance.GetLogPath(), "Error", content);
                }
                catch { 
                }
            }
        }

        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                  // The path is read once, so the message and the stack trace land in the same
                  // file even if the date changes between the two writes. The trace is written as
                  // is on the lines after the message.
                  string  log = s_instance.GetLogPath();
                    s_instance.WriteLine(log, "Excep", ex.Message);
                    s_instance.WriteText(log, ex.StackTrace);
                }
                catch
                {
                }
            }
        }

        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Initialized before any static method reads it, which also creates the log folder. It
        /// also serves as the lock object for every method here.
        /// </summary>
        private static CorrectionAlgorithmLog s_instance = new CorrectionAlgorithmLog(Application.StartupPath + "\\ZalranexLog" + "\\Correction");
    }
}
