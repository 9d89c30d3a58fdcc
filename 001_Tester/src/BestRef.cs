using System;
using System.IO;

namespace Tester
{
    /// <summary>
    /// Finds, among the references (*.REF) of the session's folder, the one that a U-Tester scan
    /// deviates least from. The references are written by the Reference Generator.
    /// </summary>
    static class BestRef
    {
        /// <summary>
        /// Returns null when the folder holds no REF file and false when no REF has as many
        /// points as dataIn. Otherwise returns true with the best REF: its file name, its
        /// threshold in percent, its values in the scan's units and the deviation as a fraction.
        /// </summary>
        public static bool? getBestRef(float[] dataIn, out float[] dataOut, out string refName, out float deviation, out float threshold)
        {
            dataOut = null;
            refName = null;
            deviation = 0;
            threshold = 0;
            string[] refFiles = Directory.GetFiles(Persist.actualDirectory, "*.REF");
            if (refFiles.Length == 0)
            {
                return null;
            }
            bool found = false;
            foreach (string refFile in refFiles)
            {
                float[] refData = readRef(refFile);
                if (refData.Length != dataIn.Length)
                {
                    continue;
                }
                float refDeviation = computeDeviation(dataIn, refData);
                if (!found || refDeviation < deviation)
                {
                    found = true;
                    dataOut = refData;
                    refName = Path.GetFileName(refFile);
                    deviation = refDeviation;
                    threshold = Parser.getThreshold(refFile);
                }
            }
            return found;
        }

        /// <summary>
        /// The points start on the fifth line and end at a blank line. Each reading is divided
        /// by 5, as the graph divides the scan's readings.
        /// </summary>
        private static float[] readRef(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            Parser parser = new Parser();
            int count = 0;
            while (4 + count < lines.Length && lines[4 + count] != "")
            {
                count++;
            }
            float[] values = new float[count];
            for (int k = 0; k < count; k++)
            {
                parser.dataLine(lines[4 + k]);
                values[k] = parser.dataF / 5F;
            }
            return values;
        }

        /// <summary>
        /// Measured as the Reference Generator does: the scan is scaled by each factor from 0.80
        /// in 100 steps of 0.004, and the least sum of absolute differences is divided by the
        /// larger peak of the two curves times the number of points.
        /// </summary>
        private static float computeDeviation(float[] scan, float[] reference)
        {
            float minDiff = float.MaxValue;
            int minIndex = 0;
            float scaleGuess = 0.80f;
            for (int l = 0; l < 100; ++l)
            {
                float diff = 0;
                for (int k = 0; k < scan.Length; k++)
                {
                    diff += Math.Abs(reference[k] - scan[k] * scaleGuess);
                }
                if (diff < minDiff)
                {
                    minDiff = diff;
                    minIndex = l;
                }
                scaleGuess += 0.004f;
            }
            float scale = 0.80f + 0.004f * minIndex;
            float peak = 0;
            for (int k = 0; k < scan.Length; k++)
            {
                peak = Math.Max(peak, Math.Max(reference[k], scan[k] * scale));
            }
            return minDiff / (peak * scan.Length);
        }
    }
}
