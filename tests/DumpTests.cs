/*
 * Builds binary tester dumps in memory and converts each one through the main window's Convert
 * button in a fresh folder. It then checks the PRN report, the graph window that reads the report,
 * the JSON file written beside it, and the single message each conversion shows. The static main
 * field is set again by each test's constructor, so every conversion runs against that test's own
 * window and current folder. Readings show on the graph divided by five. Kind bytes 1, 2 and 3
 * come out as testers P, C and U.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using Tester;
using Xunit;

public class DumpTests : Ui.ClosesWindows
{
    /// <summary>
    /// A probe dump: the kind byte, the set count, then for each set its flags, its point count
    /// and two blocks of big-endian words; the closing stamp (10) and the end marker last.
    /// Set s reads 256 + 10s + i forward and 100 + 10s + i backward at point i.
    /// </summary>
    static byte[] dump(byte kind, int sets, int points, byte marker)
    {
        var bytes = new List<byte> { kind, 0, (byte)sets };
        for (int s = 0; s < sets; s++)
        {
            // A kind-3 dump stores twice the point count, which the converter halves: a 5-point
            // set carries 10 in this byte.
            bytes.AddRange(new byte[] { (byte)(s == 0 ? 0x11 : 0x00), 0, 0, (byte)(kind == 3 ? 2 * points : points) });
            // Each word is big-endian, so {1, 10s + i} reads 256 + 10s + i: set 1, point 11 gives
            // 256 + 21 = 277.
            for (int i = 0; i < points; i++)
                bytes.AddRange(new byte[] { 1, (byte)(10 * s + i) });
            for (int i = 0; i < points; i++)
                bytes.AddRange(new byte[] { 0, (byte)(100 + 10 * s + i) });
        }
        // The closing stamp 10 is what the report's last tag line adds to the first set's tag.
        bytes.AddRange(new byte[] { 0, 10, marker });
        return bytes.ToArray();
    }

    static FormMain main;

    /// <summary>
    /// Writes the dump into the current folder, clicks Convert and returns the one message the
    /// conversion shows; Single fails the test when there are none or several.
    /// </summary>
    static string convert(string name, byte[] bin)
    {
        string path = Path.Combine(Environment.CurrentDirectory, name);
        File.WriteAllBytes(path, bin);
        var messages = new List<string>();
        Ui.Answer(() => Ui.Click(main, "bConvert_Click"), Ui.File(path), Ui.Message(messages));
        return messages.Single();
    }

    /// <summary>
    /// Reads the JSON file written beside the report and returns its insulator records in file
    /// order.
    /// </summary>
    static Insulator[] json(string name)
    {
        var serializer = new DataContractJsonSerializer(typeof(DataTemplate));
        byte[] text = Encoding.UTF8.GetBytes(File.ReadAllText(name));
        return ((DataTemplate)serializer.ReadObject(new MemoryStream(text))).insulators;
    }

    /// <summary>
    /// Each test gets a new current folder, so relative names such as P.PRN and P.json resolve
    /// inside it.
    /// </summary>
    public DumpTests()
    {
        Environment.CurrentDirectory = Ui.NewFolder();
        main = new FormMain();
        main.Show();
    }

    [Fact]
    public void ConvertsAPTesterDumpIntoTheReportThatTheGraphReadsAndItsJson()
    {
        Assert.Equal("2 sets written to P.PRN.", convert("P.bin", dump(1, 2, 12, 0x55)));
        string[] lines = File.ReadAllLines("P.PRN");
        // The first set's tag is read from the report rather than predicted, and the later tag
        // lines are checked against it.
        int tag = int.Parse(lines[2].Substring(0, 6));
        Assert.Equal("     2             " + BinToPrn.getDate('/') + "    PTESTER", lines[0]);
        Assert.Equal(string.Format("{0,6}   IR1", tag), lines[2]);
        // The first reading of set 0 comes two lines after its tag line: 256 forward and 100
        // backward.
        Assert.Equal("     1   256   100", lines[4]);
        Assert.Equal(string.Format("{0,6}   IR2     One way", tag + 1), lines[17]);
        // Point 12 of set 1 is 256 + 21 = 277 forward and 100 + 21 = 121 backward.
        Assert.Equal("    12   277   121", lines[30]);
        Assert.Equal(string.Format("{0,6}", tag + 10), lines.Last());

        var graph = new FormGraphics(Path.GetFullPath("P.PRN"));
        graph.Show();
        Assert.Equal(new[] { "1 of 2", "2 of 2" }, graph.cbInsul.Items.Cast<string>());
        Ui.Click(graph, "FormGraphics_Click");
        Assert.EndsWith("P-Tester One way ", Ui.Get<string>(graph, "title1"));
        // The twelfth forward reading of the second set, 277, appears divided by five.
        Assert.Equal(277 / 5F, Ui.Get<float[,]>(graph, "data")[0, 11]);

        Insulator[] insulators = json("P.json");
        Assert.Equal(2, insulators.Length);
        Assert.All(insulators, i => Assert.Equal('P', i.tester));
        // Set 1's forward words run from 256 + 10 to 256 + 21, that is 266 to 277, and its
        // backward words run from 110 to 121.
        Assert.Equal(Enumerable.Range(266, 12), insulators[1].dataF);
        Assert.Equal(Enumerable.Range(110, 12), insulators[1].dataB);

        // A second conversion appends its sets to the same JSON.
        convert("P.bin", dump(1, 2, 12, 0x55));
        Assert.Equal(new[] { 'P', 'P', 'P', 'P' }, json("P.json").Select(i => i.tester));
    }

    [Fact]
    public void UTesterDumpsHalveTheirPointCountAndBadDumpsSaySo()
    {
        // The count byte holds 10, yet the record keeps 5 forward readings.
        Assert.Equal("1 sets written to U.PRN.", convert("U.bin", dump(3, 1, 5, 0x55)));
        Assert.Equal(5, json("U.json")[0].dataF.Length);
        Assert.Equal('U', json("U.json")[0].tester);

        Assert.Equal("Unknown tester type: the dump cannot be converted.", convert("K.bin", dump(4, 1, 5, 0x55)));
        // Kind 4 still creates K.PRN, but leaves it empty.
        Assert.Equal("", File.ReadAllText("K.PRN"));
        // A zero end marker still writes the sets and reports how many; kind 2 is stored as tester
        // C.
        Assert.Equal("The end marker is missing. 1 sets are written all the same to M.PRN.", convert("M.bin", dump(2, 1, 5, 0)));
        Assert.Equal('C', json("M.json")[0].tester);
        // With no set, no JSON file is created at all.
        Assert.Equal("The dump holds no set.", convert("Z.bin", dump(1, 0, 0, 0x55)));
        Assert.False(File.Exists("Z.json"));
    }
}
