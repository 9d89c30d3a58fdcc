/*
 * Converts a binary buffer of test record sets into a fixed-width text report written to the given
 * writer, and returns the set count, 0 when there are none, or a negative error code. The buffer
 * starts with a tester type byte and a 16-bit set count. Each set has a four-byte header followed
 * by two arrays of 16-bit values. The report is stamped with today's date, and each set gets a
 * time tag based on the current time of day.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace Tester
{
    class BinToPrn
    {
        public static int convertAndStore(byte[] bin, out int[] timeTags, StreamWriter swr)
        {
            String data;
            int numOfSets;
            String[] testType = { "PTESTER\r\n", "CTESTER\r\n", "UTESTER\r\n" };

            // Bytes 1 and 2 form the set count high byte first, so 0x01,0x02 gives 258.
            numOfSets = (256 * bin[1]) + bin[2];
            timeTags = new int[numOfSets];

            if (numOfSets == 0)
            {
                swr.Close();
                return 0;
            }

            data = String.Format("{0,6}             ", numOfSets);
            data += getDate('/') + "    ";
            if ((bin[0] < 1) || (bin[0] > 3)) return -1;
            data += testType[bin[0] - 1] + "\r\n";
            swr.Write(data);

            DateTime time = DateTime.Now;
            // Seconds since midnight, so 14:05:09 gives 50709; set k is tagged with this value
            // plus k.
            int fileTimeTag = time.Hour * 3600 + time.Minute * 60 + time.Second;
            int toRead = 3;

            for (int k = 0; k < numOfSets; k++)
            {
                String zoneType;
                // Bit 0x10 clear marks a one-way zone; bit 0x01 picks IR1 over IR2, which is
                // printed only for type 1.
                if ((bin[toRead] & 0x10) != 0x10)
                {
                    zoneType = "     One way\r\n\r\n";
                }
                else
                {
                    zoneType = "\r\n\r\n";
                }

                String ir;
                if ((bin[toRead] & 0x01) == 0x01)
                    ir = "   IR1";
                else
                    ir = "   IR2";

                int time_tag = fileTimeTag + k;
                timeTags[k] = time_tag;

                int numOfPoints;
                // The fourth header byte holds the point count, and type 3 halves it, so 9 becomes
                // 4.
                numOfPoints = bin[toRead + 3];
                if (testType[bin[0] - 1] == "UTESTER\r\n")
                    numOfPoints /= 2;

                data = String.Format("{0,6}", time_tag);
                if (bin[0] == 1)
                {
                    data += ir;
                }
                else
                {
                    data += "      ";
                }

                data += zoneType;
                swr.Write(data);

                toRead += 4;

                for (int i = 0; i < numOfPoints; i++)
                {
                    StringBuilder builder = new StringBuilder(25);
                    builder.Append(String.Format("{0,6}", i + 1));
                    int int_time;
                    int_time = (256 * bin[toRead]) + bin[toRead + 1];
                    builder.Append(String.Format("{0,6}", int_time));

                    // The second array starts 2*numOfPoints bytes after the first, so point i's
                    // pair is printed on one line.
                    int_time = (256 * bin[toRead + (2 * numOfPoints)]) + bin[toRead + (2 * numOfPoints) + 1];
                    builder.Append(String.Format("{0,6}\r\n", int_time));

                    swr.Write(builder.ToString());
                    toRead += 2;
                }

                swr.Write("\r\n");
                // Skips the second array so toRead lands on the next set header.
                toRead += 2 * numOfPoints;
            }

            int last_time_stamp = (256 * bin[toRead]) + bin[toRead + 1];
            last_time_stamp += fileTimeTag;
            data = String.Format("{0,6}\r\n", last_time_stamp);
            swr.Write(data);
            swr.Flush();
            swr.Close();

            toRead += 2;
            // The buffer must end with 0x55; otherwise -2 is returned, even though the report has
            // already been written.
            if (bin[toRead] != 0x55)
                return -2;

            return numOfSets;
        }

        public static String getDateTime()
        {
            return string.Format("{0:yyyy}_{0:MM}_{0:dd} {0:HH}_{0:mm}_{0:ss}", DateTime.Now);
        }

        public static String getDate(char sep)
        {
            String str;
            str = string.Format("{0:yyyy}_{0:MM}_{0:dd}", DateTime.Now);
            return str.Replace('_', sep);
        }
    }

}
