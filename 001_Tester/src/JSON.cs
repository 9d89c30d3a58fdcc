/*
 * Serializes test records to JSON with DataContractJsonSerializer and keeps them in a UTF-16 .json
 * file beside a given destination path. appendJson either writes a fresh {"insulators":[...]}
 * document or, when the file exists, seeks back to its closing ']' and splices new Insulator
 * elements in before rewriting the closing bracket and brace. DataTemplate, Insulator and GPS are
 * the data contracts whose [DataMember] fields become the JSON members.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Tester
{
    public class Json
    {
        /// <summary>
        /// Serializes by the runtime type of obj, so a null obj fails at GetType; the stream is
        /// rewound to 0 so the reader returns the whole serializer output as one string.
        /// </summary>
        public static string toJson(object obj)
        {
            DataContractJsonSerializer s = new DataContractJsonSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream();
            s.WriteObject(stream, obj);
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        public static void appendJson(DataTemplate root, string destFile)
        {
            // The .json file sits in the same folder as destFile with the same base name, so
            // "dir/run.csv" maps to "dir/run.json".
            string baseFile = Path.GetFileNameWithoutExtension(destFile);
            string jsonFile = Path.Combine(Path.GetDirectoryName(destFile), baseFile + ".json");
            string jsonInsul;
            if (!File.Exists(jsonFile))
            {
                jsonInsul = Json.toJson(root);
                // A new file gets the whole root object in UTF-16, so later appends can work in
                // two-byte characters.
                File.WriteAllText(jsonFile, jsonInsul, Encoding.Unicode);
            }
            else
            {
                FileStream fs = File.Open(jsonFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // The last 12 bytes are the last six UTF-16 characters, searched for the array's
                // closing ']' that must lie within them.
                fs.Position = fs.Length - 12;
                byte[] buff = new byte[12];
                fs.Read(buff, 0, 12);
                string end = Encoding.Unicode.GetString(buff);
                int idx = end.LastIndexOf(']');

                // After the read the position is at the end, so stepping back 12 - 2*idx bytes
                // lands on the ']' itself; for idx 4 that is Length - 4, and new elements
                // overwrite from there.
                fs.Position -= 12 - 2 * idx;
                int nb = root.insulators.Length;
                for (int i = 0; i < nb; i++)
                {
                    // Six bytes are the three UTF-16 chars of ",\r\n" separating each appended
                    // element; an empty array gets none before its first element.
                    if (i > 0 || end[idx - 1] != '[')
                        fs.Write(Encoding.Unicode.GetBytes(",\r\n"), 0, 6);
                    jsonInsul = Json.toJson(root.insulators[i]);
                    byte[] buffer = Encoding.Unicode.GetBytes(jsonInsul);
                    fs.Write(buffer, 0, buffer.Length);
                }
                // The closing "]\r\n}" is four characters, hence 8 bytes.
                buff = Encoding.Unicode.GetBytes("]\r\n}");
                fs.Write(buff, 0, 8);
                fs.Close();
            }
        }
    }

    [DataContract]
    public class DataTemplate
    {
        [DataMember]
        public Insulator[] insulators;
    }

    [DataContract]
    public class Insulator
    {
        [DataMember]
        public char tester;

        [DataMember]
        public string lineId;

        [DataMember]
        public string towerId;

        [DataMember]
        public GPS gps;

        [DataMember]
        public string phase;

        [DataMember]
        public string insulId;

        [DataMember]
        public string note;

        [DataMember]
        public string dateTime;

        [DataMember]
        public int[] dataF;

        [DataMember]
        public int[] dataB;
    }

    [DataContract]
    public class GPS
    {
        [DataMember]
        public int alt;

        [DataMember]
        public float lat;

        [DataMember]
        public float lon;
    }
}
