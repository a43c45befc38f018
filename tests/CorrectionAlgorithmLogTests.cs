/*
 * Exercises CorrectionAlgorithmLog through its static methods and checks the files it leaves under
 * the startup folder, with DatedPath rebuilding a day's file name. One test logs one line of each
 * level tagged with a fresh GUID and checks their stamps and order. The other fakes old daily
 * files and checks which are removed once a new day's file is started.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CorrectionAlgorithm.CommonHelp.Log;
using Xunit;

namespace CorrectionAlgorithm.Tests
{
    public class CorrectionAlgorithmLogTests
    {
        private static readonly string LogDir =
            Path.Combine(Application.StartupPath, "ZalranexLog", "Correction", "CorrectionAlgorithmLog");

        private static string DatedPath(DateTime day)
        {
            return Path.Combine(LogDir, day.ToString("yyyyMMdd") + ".log");
        }

        [Fact]
        public void Log_AppendsStampedLinesToTodaysFile()
        {
            // A unique marker lets the assertions find this run's lines in a file that other runs
            // and tests append to on the same day.
            string marker = Guid.NewGuid().ToString("N");
            Exception thrown;
            try { throw new InvalidOperationException("excep " + marker); }
            catch (Exception ex) { thrown = ex; }

            CorrectionAlgorithmLog.LogInfo("info " + marker);
            CorrectionAlgorithmLog.LogDebug("debug " + marker);
            CorrectionAlgorithmLog.LogWarning("warn " + marker);
            CorrectionAlgorithmLog.LogError("error " + marker);
            CorrectionAlgorithmLog.LogException(thrown);
            CorrectionAlgorithmLog.LogText("text " + marker);

            // Under Mono, Encoding.Default is UTF-8 and each write starts with a byte-order mark.
            string[] lines = File.ReadAllLines(DatedPath(DateTime.Now)).Select(l => l.Replace("\uFEFF", "")).ToArray();
            // Skips everything before this run's info line, so written[0] through written[5] are
            // the lines logged here, in call order.
            string[] written = lines.Skip(Array.FindIndex(lines, l => l.Contains("info " + marker))).ToArray();
            Assert.StartsWith("[Info  ", written[0]);
            Assert.EndsWith("] info " + marker + " ", written[0]);
            Assert.StartsWith("[Debug ", written[1]);
            Assert.StartsWith("[Warn  ", written[2]);
            Assert.StartsWith("[Error ", written[3]);
            Assert.StartsWith("[Excep ", written[4]);
            Assert.EndsWith("] excep " + marker + " ", written[4]);
            // The exception's line is followed by its stack trace, which names this method because
            // the exception was thrown here; LogText then adds its text with no stamp.
            Assert.Contains(nameof(Log_AppendsStampedLinesToTodaysFile), written[5]);
            Assert.Equal("text " + marker, written.Last());
        }

        [Fact]
        public void Log_NewDailyFile_DeletesFilesThirtyOrMoreDaysOld()
        {
            CorrectionAlgorithmLog.LogInfo("creates the folder");
            // Deleting today's file makes the next log call start a new daily file, which is when
            // the folder is expected to drop files thirty or more days old.
            File.Delete(DatedPath(DateTime.Now));
            string old = DatedPath(DateTime.Now.AddDays(-30));
            string young = DatedPath(DateTime.Now.AddDays(-29));
            File.WriteAllText(old, "");
            File.WriteAllText(young, "");

            CorrectionAlgorithmLog.LogInfo("new day");

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(young));
            Assert.True(File.Exists(DatedPath(DateTime.Now)));
            File.Delete(young);
        }
    }
}
