/*
 * Reads the tester's text data and log files one line per call, leaving results in public fields
 * that the caller reads before the next call overwrites them. Data files start with a header for
 * firstLine, then tag and data lines; log files start with a count for logFirstLine, then logLine
 * entries. Two layouts recur, a short one with 4-character line and tower fields and a
 * 35-character one with 12-character fields, shared by logfromCombo, checkLineFormat and
 * get1Row4Datagrid.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Tester
{
    class Parser
    {
        public int nbStrings;
        public string date;
        public string device;

        public int tag;
        public string ir;
        public bool oneWay;

        public int dataF;
        public int dataB;

        public int nbLogs;
        public int logTag;
        public string log;

        public string line;
        public string tower;
        public string phase;
        public string stringNo;
        public string userCode;

        public void firstLine(string line)
        {
            if (line == null) 
            {
                // A null line means reading went past the end of the file; a non-numeric first
                // token fails in int.Parse instead.
                throw new ApplicationException("File is empty!");
            }
            char[] sep = { ' ' };
            string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            nbStrings = int.Parse(split[0]);
            switch (split.Length)
            {
                case 3:
                    date = split[1];
                    device = split[2];
                    break;
                case 6: // fr
                    // With six tokens the date is rebuilt from tokens 4, 3 and 5, so "N x y A B C"
                    // gives "B A, C".
                    date = split[4] + " " + split[3] + ", " + split[5];
                    device = "";
                    break;
                case 7:
                    date = split[3] + " " + split[4] + " " + split[5];
                    device = split[6];
                    break;
                default:
                    throw new ApplicationException("Invalid file format!");
            }
        }

        public void tagLine(string line)
        {
            // Reset first so an ir value or one-way flag from the previous tag line never carries
            // over.
            ir = "";
            oneWay = false; 
            char[] sep = { ' ' };
            string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            // A non-digit start means a label comes first and the tag second; with four tokens a
            // third token starting with 'O' makes the fourth the ir value, anything else means
            // one-way.
            if (!char.IsDigit(split[0][0]))
            {
                tag = int.Parse(split[1]);
                switch (split.Length)
                {
                    case 2:
                        break;
                    case 3:
                        ir = split[2];
                        break;
                    case 4:
                        if (split[2][0] == 'O')
                            ir = split[3];
                        else
                            oneWay = true;
                        break;
                    case 5: case 6:
                        ir = split[3];
                        break;
                    case 7:
                        ir = split[3];
                        oneWay = true;
                        break;
                    default:
                        throw new ApplicationException("Invalid file format!");
                }
            }
            else // military format
            {
                // Two or four tokens carry ir in the second token; three or four mean one-way.
                tag = int.Parse(split[0]);
                switch (split.Length)
                {
                    case 1:
                        break;
                    case 2:
                        ir = split[1];
                        break;
                    case 3:
                        oneWay = true;
                        break;
                    case 4:
                        ir = split[1];
                        oneWay = true;
                        break;
                    default:
                        throw new ApplicationException("Invalid file format!");
                }
            }
        }

        public void dataLine(string line)
        {
            char[] sep = { ' ' };
            string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            // Three tokens skip the first; a single token gives dataF alone and dataB becomes -1
            // to mark it absent.
            if (split.Length ==3)
            {
                dataF = int.Parse(split[1]);
                dataB = int.Parse(split[2]);
            }
            else if (split.Length ==1)
            {
                dataF = int.Parse(split[0]);
                dataB = -1;
            }
            else
                throw new ApplicationException("Invalid file format!");

        }

        public void logFirstLine(string line)
        {
            try
            {
                char[] sep = { ' ' };
                string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                nbLogs = int.Parse(split[0]);
            }
            catch (Exception)
            {
                // Any failure, a null line included, becomes this same exception.
                throw new ApplicationException("Invalid LOG file format!");
            }
        }

        public void logLine(string line)
        {
            try
            {
                char[] sep = { ' ' };
                string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                logTag = int.Parse(split[0]);
                if (line.Length == 24)
                {   // fr
                    log = line.Substring(6, 17);
                }
                else if (line.Length == 41) // military (35)
                    log = line.Substring(6, 34);
                else
                    throw new ApplicationException("Invalid LOG file format!");
            }
            catch (Exception)
            {
                throw new ApplicationException("Invalid LOG file format!");
            }
        }

        public static System.Text.Encoding getEncoding(string fileName)
        {
            System.Text.Encoding encoding;            
            // Reads the first character as UTF-16 after any byte-order mark: ASCII "12" forms
            // 0x3231, high byte non-zero, so ASCII; UTF-16 "1" is 0x0031, giving Unicode. An empty
            // file reads -1, which also gives ASCII.
            StreamReader file = new StreamReader(fileName, Encoding.Unicode);
            int ch0 = file.Read();
            encoding = (ch0 >> 8) == 0 ? System.Text.Encoding.Unicode : System.Text.Encoding.ASCII;
            file.Close();
            return encoding;
        }

        public void logfromCombo(string log)
        {
            // Fields start two chars past '='; with no '=' index becomes 1. Entries under 25 chars
            // use widths 4, 4, 1, 2, 2, longer ones trimmed 12-char line and tower.
            int index = log.IndexOf('=') + 2;
            if (log.Length < 25)
            {
                line = log.Substring(index, 4);
                tower = log.Substring(index + 5, 4);
                phase = log.Substring(index + 10, 1);
                stringNo = log.Substring(index + 12, 2);
                userCode = log.Substring(index + 15, 2);
            }
            else
            {
                line = log.Substring(index , 12).Trim();
                tower = log.Substring(index + 13, 12).Trim();
                phase = log.Substring(index + 26, 2);
                stringNo = log.Substring(index + 29, 2);
                userCode = log.Substring(index + 32, 2);
            }
        }

        public static int checkLineFormat(string lineId)
        {
            if (lineId == null)
                return 0;
            // The result is the line-field width that get1Row4Datagrid takes as format: 4 for 18
            // chars ending in '.', 12 for 35 chars ending in '.', 0 for null, else -1.
            if (lineId.Length == 18 && lineId[17] == '.')
                return 4; // fr
            else if (lineId.Length == 35 && lineId[34] == '.')
                return 12; // military
            else
                return -1;
        }
        
        public static string[] get1Row4Datagrid(string lineId, int format) 
        {
            string[] str = new string[5];
            // Only 4 picks the short layout; every other format, 0 and -1 included, takes the
            // 35-char offsets. "AAAA BBBB C DD EE." gives AAAA, BBBB, C, DD, EE; long fields keep
            // their padding here.
            if (format == 4)
            {
                str[0] = lineId.Substring(0, 4);
                str[1] = lineId.Substring(5, 4);
                str[2] = lineId.Substring(10, 1);
                str[3] = lineId.Substring(12, 2);
                str[4] = lineId.Substring(15, 2);
            }
            else
            {
                str[0] = lineId.Substring(0, 12);
                str[1] = lineId.Substring(13, 12);
                str[2] = lineId.Substring(26, 2);
                str[3] = lineId.Substring(29, 2);
                str[4] = lineId.Substring(32, 2);
            }
            return str;
        }

        public static float getThreshold(string fileName)
        {
            using (StreamReader file = File.OpenText(fileName))
            {
                file.ReadLine();
                file.ReadLine();
                // The threshold is on the third line; commas become dots so "0,75" parses as 0.75
                // under the invariant culture. With fewer than three lines nextLine is null and
                // Replace throws.
                string nextLine = file.ReadLine();
                nextLine = nextLine.Replace(',', '.');
                return float.Parse(nextLine, CultureInfo.InvariantCulture);
            }
        }
    }
}
