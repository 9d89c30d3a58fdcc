//Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Reference_Generator
{
    class Util
    {
        /// <summary>
        /// The first line of the file holds space-separated fields: scan count, date and tester
        /// type. Any missing field throws.
        /// </summary>
        public static Header getFileHeader(string fileName)
        {
            using (StreamReader reader = File.OpenText(fileName))
            {
                //Read test header
                string[] testParams = reader.ReadLine().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                return new Header() { file = fileName, scanQty = int.Parse(testParams[0]), date = testParams[1], testerType = testParams[2] };
            }
        }

        /// <summary>
        /// Returns one ScanInfo per scan declared in the header. Any parse failure is rethrown as
        /// an ApplicationException.
        /// </summary>
        public static Form1.ScanInfo[] readOneFile(string file)
        {
            StreamReader dLOGFileStreamReader = null;
            StreamReader reader = null;
            try
            {
                //
                //Open the LOG file
                //
                string dLOGFileName = Path.ChangeExtension(file, "LOG"); //C/c? I don't want to mess this up because I don't understand it, but Path.ChangeExtension() changes, e.g. a file called "Foo" witn no extension (tehcnically the extension "" is not valid) to "Foo.LOG", just as I thought was needed for consistency. 
               
                if(File.Exists(dLOGFileName))
                {
                    // The reader is only opened when a LOG file exists; without one, every scan
                    // receives the placeholder ID.
                    dLOGFileStreamReader = File.OpenText(dLOGFileName);

                    //Read first bwll DUT info header
                    dLOGFileStreamReader.ReadLine();
                    // The two header lines of the LOG file are skipped so that each following line
                    // lines up with one scan.
                    dLOGFileStreamReader.ReadLine();
                }

                //Read head
                Header fileHeader = getFileHeader(file);

                //Prepare results
                Form1.ScanInfo[] scanInfo = new Form1.ScanInfo[fileHeader.scanQty];

                //Read file again
                reader = File.OpenText(file);

                //Read head
                reader.ReadLine(); reader.ReadLine();

                //Parse prn file
                for (int i = 0; i < fileHeader.scanQty; ++i)
                {
                    scanInfo[i] = new Form1.ScanInfo();

                    //Store current scan info
                    scanInfo[i].fileName = file;
                    scanInfo[i].scanNdx = i;

                    // The test count is read only to move past its line; the number of picks comes
                    // from the blank-line terminator instead.
                    int testCnt = int.Parse(reader.ReadLine());

                    //
                    // Extract DUT ID
                    //

                    if (dLOGFileStreamReader == null)
                    {
                        scanInfo[i].id = "0000 0000 0 00 00";
                    }
                    else 
                    {
                        //Look in LOG file for DUT ID 
                        string dLOGFileLine = dLOGFileStreamReader.ReadLine();

                        // Only two fixed line layouts are accepted; the ID begins at column 6 and
                        // runs to the character before the last.
                        if (dLOGFileLine.Length == 24)
                        {
                            scanInfo[i].id = dLOGFileLine.Substring(6, 17);
                        }
                        else if(dLOGFileLine.Length == 41)
                        {
                            scanInfo[i].id = dLOGFileLine.Substring(6, 34);
                        }
                        else
                        {
                            throw new ApplicationException("Invalid LOG file format: Line length must be 24 or 41 characters long");
                        }
                    }

                    //skip the pick index "0 4096"
                    reader.ReadLine();

                    //read the first pick line "1:1";
                    string picksLine = reader.ReadLine();

                    List<int> picks = new List<int>();

                    //parse the pick values
                    do
                    {
                        string[] tmp = picksLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        picks.Add(int.Parse(tmp[1]));

                        picksLine = reader.ReadLine();
                    }
                    while (picksLine.Length != 0);

                    scanInfo[i].val = picks.ToArray();
                }

                return scanInfo;
            }
            catch (Exception x)
            {
                throw new ApplicationException("Invalid LOG file format!" + x.ToString());
            }
            finally
            {
                if (dLOGFileStreamReader != null)
                    dLOGFileStreamReader.Close();
                if (reader != null)
                    reader.Close();
            }
        }

        //WARNING! This function have side effects!
        //If the current working directory has changed while running the software, this function WILL NOT WORK!!
        public static IEnumerable<string> setWorkingFolder(string selectedPath)
        {
            // Relative file names returned below, and later opened by getFileHeader, resolve
            // against this directory.
            Environment.CurrentDirectory = selectedPath;

            var files = (from file in Directory.EnumerateFiles(selectedPath, "*.PRN") select Path.GetFileName(file));

            // Every PRN header is read during enumeration, and the query is lazy, so it runs again
            // each time the result is enumerated.
            return from fileU in files where getFileHeader(fileU).testerType == "UTESTER" select fileU;
        }


        public static void createAndSaveRef(Form1.ScanInfo info, string threshold)
        {

            int[] values = info.val;

            string date = getFileHeader(info.fileName).date;

            // Scan numbers in the file name are 1-based.
            StreamWriter writer = new StreamWriter(genRefFileName(info.fileName, (info.scanNdx + 1).ToString()), false, Encoding.ASCII);

            writer.WriteLine("{0,6}             {1}    UTESTER\r\n", 1, date);

            writer.WriteLine("     " + threshold + "\r\n");

            int i = 0;

            foreach (int val in values)
            {
                // The index is 1-based and the value is written twice in fixed 6-wide columns.
                writer.WriteLine("{0,6}{1,6}{2,6}", i++ + 1, val, val);
            }

            writer.WriteLine("\r\n{0,6}", 1);

            writer.Flush();
            writer.Close();
        }

        private static float computeDiff(Form1.ScanInfo[] infos, int i, int j, out float scalingFactor)
        { 
            scalingFactor = 1.0f;

            // Comparing a scan with itself counts as a perfect match with scale 1.0. This
            // self-entry of zero still enters the average and the standard deviation in
            // computeMaxDeviation.
            if (i == j) { return 0; }

            // One slot per candidate scale: 100 steps of 0.004 starting at 0.80 cover scales 0.80
            // to 1.196.
            float[] diff = new float[100];

            //Retrieve the value to test
            int[] curScanInfo = infos[i].val;
            int[] curFileInfo = infos[j].val;

            float scaleGuess = 0.80f;
            float scaleDiff = 0.004f;

            for (int l = 0; l < 100; ++l)
            {
                // Scan i is scaled toward scan j; the result is the summed absolute difference at
                // this scale. Zip stops at the shorter array, so extra picks in the longer scan
                // are ignored.
                float[] scaledInfo = curScanInfo.Select(x => x * scaleGuess).ToArray();
                diff[l] = curFileInfo.Zip(scaledInfo, (v1, v2) => Math.Abs(v1 - v2)).Sum();
                scaleGuess += scaleDiff;
            }
                            
            //Find index for min diff
            int minScaleFactorIndex = diff.Select((n, k) => new { n, k }).First(p => p.n == diff.Min()).k;

            //Compute scale factor
            scalingFactor = 0.80f + scaleDiff * minScaleFactorIndex;
            // Copied into a local because an out parameter cannot be captured by the lambda below.
            float scaleFactor = scalingFactor;

            float[] scaledData = curScanInfo.Select<int, float>(x => x * scaleFactor).ToArray();

            //Compute max bitmap numbers
            var maxTestedInfo = curFileInfo.Max();
            var maxScaledInfo = scaledData.Max();

            // The larger peak of the two curves is used so that the norm does not depend on which
            // scan was scaled.
            float peak = maxTestedInfo > maxScaledInfo ? maxTestedInfo : maxScaledInfo; //Same as Math.Max(maxTestedInfo, maxScaledInfo);

            //Compute norm
            var divisor = peak * curFileInfo.Count();

            return diff[minScaleFactorIndex] / divisor; 
        }

        public static float computeMaxDeviation(Form1.ScanInfo[] scans, int i, out float average, out float stdDev, out int maxIndex) 
        {
            // n must be greater than zero, otherwise the average divides by zero.
            int n = scans.Length;

            float scoreSum = 0.0f;
            float maxDiff = 0.0f;
            // If every score is zero or NaN, maxIndex stays 0 and maxDiff stays 0.
            maxIndex = 0;

            float[] scanScore = new float[n];

            //Compute a score for each scan, compared to the ith scan
            for (int j = 0; j < n; ++j )
            {
                float scale;
                var thisScore = computeDiff(scans, i, j, out scale);
                scanScore[j] = thisScore;

                scoreSum += thisScore;

                if (thisScore > maxDiff)
                {
                    //More deviation encountered, need to store this value
                    maxDiff = thisScore;

                    //store the maximum index. 
                    maxIndex = j;
                }
            }

            //average deviation of all scans, compared to scan i
            float avg = scoreSum / n;
            // Returned values are percentages, which is why they are multiplied by 100. The raw
            // avg is kept for the standard-deviation loop, which works on unscaled scores.
            average = avg * 100.0f;

            //Compute std dev
            float tmpStdDev = 0.0f;

            for (int j = 0; j < n; ++j)
            {
                float diff = scanScore[j] - avg;
                tmpStdDev += diff * diff;
            }

            // Population standard deviation: it divides by n, not n-1.
            tmpStdDev /= n;     

            //store stddev
            stdDev = (float)Math.Sqrt(tmpStdDev) * 100.0f;

            //return the max deviation
            return maxDiff * 100.0f;
        }

        /// <summary>
        /// Picks the scan whose worst-case deviation from all the others is smallest. This is an
        /// O(n^2) comparison of scans, each with a 100-step scale search.
        /// </summary>
        public static int findBestDeviation(Form1.ScanInfo[] scans, out float average, out float stdDeviation, out float maxDiff, out int bestMaxIndex, out float[] scaleFactors) 
        {
            int n = scans.Length;

            // Starting at MaxValue makes the first scan with a finite max deviation win. A strict
            // < keeps the lowest index on ties.
            maxDiff = System.Single.MaxValue;

            average = 0.0f;
            stdDeviation = 0.0f;

            float curMaxDiff;
            int bestIndex = 0;

            int indexOfMaxIndex = 0;

            scaleFactors = new float[n];

            //Compute the max deviation for each scan
            for (int i = 0; i < n; ++i)
            {
                float curAverage;
                float curStdDev;
                int curIndexOfMaxIndex;

                curMaxDiff = computeMaxDeviation(scans, i, out curAverage, out curStdDev, out curIndexOfMaxIndex);

                //Store the index of the max diff, its avg, its standard dev and its average dev.
                if (curMaxDiff < maxDiff)
                {
                    maxDiff = curMaxDiff;
                    indexOfMaxIndex = curIndexOfMaxIndex;
                    bestIndex = i;

                    average = curAverage;
                    stdDeviation = curStdDev;
                }
            }

            // Scale factors are computed for every scan relative to the chosen reference, so they
            // can be reported alongside it.
            for (int i = 0; i < n; ++i)
            {
                float tmpScale;
                computeDiff(scans, bestIndex, i, out tmpScale);
                scaleFactors[i] = tmpScale;
            }

            //Return the index witn the best max diff
            bestMaxIndex = indexOfMaxIndex;

            return bestIndex; 
        }

        public static Func<string, string, string> genRefFileName = (filePRN, scanNb) => Path.GetFileNameWithoutExtension(filePRN) + '-' + scanNb + ".REF";
    }

    public class Header
    {
        public string file;
        public int scanQty;
        public string date;
        public string testerType;
    }
}
