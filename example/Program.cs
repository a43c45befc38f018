/*
 * Runs each of the three compression schemes of CorrectionFactorDecompression on two points of
 * sample coefficients and prints every packed result as hex. It then writes one info line through
 * CorrectionAlgorithmLog and prints the path of today's log file. Each call takes the flat
 * coefficient array plus per-position base and shift arrays, and hands back bytes through its out
 * parameter, which the next call overwrites.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CorrectionAlgorithm;
using CorrectionAlgorithm.CommonHelp.Log;

namespace Example
{
    internal static class Program
    {
        private static void Main()
        {
            var decompression = new CorrectionFactorDecompression();
            byte[] packed;

            // Two points of nine 12-bit coefficients.
            decompression.CorrectionDataCompressCommon(
                new ushort[] { 265, 310, 469, 451, 890, 905, 721, 1014, 1512, 100, 200, 300, 400, 500, 600, 700, 800, 900 },
                out packed, new[] { 100, 200, 300, 400, 500, 600, 700, 800, 900 }, new[] { 0, 1, 2, 0, 1, 2, 0, 1, 2 });
            Console.WriteLine("Shared-block: " + BitConverter.ToString(packed));

            // Two points of three coefficients.
            decompression.CorrectionDataCompressPAM(new ushort[] { 2085, 2007, 2149, 2118, 1848, 2041 },
                out packed, new[] { 2048, 2048, 2048 }, new[] { 0, 1, 2 });
            Console.WriteLine("PAM:          " + BitConverter.ToString(packed));

            // Two points of two multi-layer and one dynamic layer.
            decompression.CorrectionDataCompressMultiLayerAndDynamic(
                new ushort[] { 1100, 1300, 1800, 1150, 1210, 1600, 2300, 2050, 2100,
                               1010, 1020, 1040, 1005, 1010, 1020, 2001, 2002, 2004 },
                out packed, new[] { 1000, 1000, 1000 }, new[] { 0, 1, 2 }, new[] { 2000, 2000, 2000 }, new[] { 0, 0, 1 }, 2, 1);
            Console.WriteLine("Multi-layer:  " + BitConverter.ToString(packed));

            CorrectionAlgorithmLog.LogInfo("Example compressed two points with each scheme.");
            // Rebuilds the dated path the logger writes to, the same folder the log tests read;
            // the yyyyMMdd name gives one file per day.
            Console.WriteLine("Log: " + Path.Combine(Application.StartupPath, "ZalranexLog", "Correction",
                              "CorrectionAlgorithmLog", DateTime.Now.ToString("yyyyMMdd") + ".log"));
        }
    }
}
