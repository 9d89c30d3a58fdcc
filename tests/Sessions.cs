using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Writes session reports (.PRN) and logger files (.LOG) in the layout that the probe's dump
/// converts to: a header, a skipped line, then for each set a tag line, a blank line, one
/// "index forward backward" line a point and a blank line; the closing stamp last.
/// </summary>
static class Sessions
{
    /// <summary>Forward readings of set s: a rise; backward: a fall.</summary>
    public static int Forward(int s, int i) { return 100 * (s + 1) + 20 * i; }
    public static int Backward(int s, int i, int points) { return 80 * (s + 1) + 10 * (points - i); }

    public static string Prn(string folder, string name, string device, int points, params int[] tags)
    {
        int[][] forward = tags.Select((tag, s) => Enumerable.Range(0, points).Select(i => Forward(s, i)).ToArray()).ToArray();
        int[][] backward = tags.Select((tag, s) => Enumerable.Range(0, points).Select(i => Backward(s, i, points)).ToArray()).ToArray();
        return Prn(folder, name, device, tags, forward, backward);
    }

    public static string Prn(string folder, string name, string device, int[] tags, int[][] forward, int[][] backward)
    {
        var text = new StringBuilder();
        text.AppendFormat("{0,6}             2026/12/14    {1}\r\n\r\n", tags.Length, device);
        for (int s = 0; s < tags.Length; s++)
        {
            text.AppendFormat("{0,6}{1}\r\n\r\n", tags[s], device == "PTESTER" ? "   IR1" : "");
            for (int i = 0; i < forward[s].Length; i++)
            {
                text.AppendFormat("{0,6}{1,6}{2,6}\r\n", i + 1, forward[s][i], backward[s][i]);
            }
            text.Append("\r\n");
        }
        text.AppendFormat("{0,6}\r\n", tags.Last() + 5);
        return Write(folder, name, text.ToString());
    }

    /// <summary>A LOG: the count, a skipped line, then "tag id." lines.</summary>
    public static string Log(string folder, string name, params string[] lines)
    {
        return Write(folder, name, lines.Length + "\r\n\r\n" + string.Join("\r\n", lines) + "\r\n");
    }

    public static string Write(string folder, string name, string text)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }
}
