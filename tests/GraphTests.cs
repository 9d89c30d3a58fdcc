/*
 * Opens PRN sessions in the graph window, either alone or through the main window. It checks the
 * titles, insulator list, plotted data, scale cycling, invalid-input handling, log fallback, and
 * the deviation check against .REF files. Each reading appears in data divided by five, with
 * forward readings in row 0, backward readings in row 1 and one column per point. A set's tag
 * counts seconds, and a set takes the ID of a log entry whose tag is close enough; otherwise it
 * gets underscores. FormGraphics.yScale is static, so the scale left by one window carries into
 * the next window a test opens.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tester;
using Xunit;

public class GraphTests : Ui.ClosesWindows
{
    static string pTesterSession(string folder)
    {
        // Log tags 36000 and 36061 match the first two sets, while the third set's 36120 is 80
        // away from 36200 and gets no ID.
        Sessions.Log(folder, "P.LOG", "36000 LINE TOWR A 01 UC.", "36061 L002 T002 B 02 U2.", "36200 L003 T003 C 03 U3.");
        return Sessions.Prn(folder, "P.PRN", "PTESTER", 20, 36000, 36061, 36120);
    }

    internal static FormGraphics show(string prn)
    {
        var graph = new FormGraphics(prn);
        graph.Show();
        // Lets the window finish loading and painting before the test reads its fields.
        Application.DoEvents();
        return graph;
    }

    /// <summary>The colour of a point of the vertical axis in a copy of the window's pixels.</summary>
    static Color axis(FormGraphics graph)
    {
        Application.DoEvents();
        // Draws the window into a bitmap through its own drawing routine; (50, 100) lies on the
        // vertical axis, which is dark blue when the graph is drawn whole.
        return ((Bitmap)Ui.Call(graph, "createFormGraphicsBitmap", graph.CreateGraphics())).GetPixel(50, 100);
    }

    [Fact]
    public void MainWindowGraphsAPTesterSessionWithItsLog()
    {
        string prn = pTesterSession(Ui.NewFolder());
        var main = new FormMain();
        main.Show();
        Ui.Answer(() => Ui.Click(main, "bGraphics_Click"), Ui.File(prn));
        FormGraphics graph = Application.OpenForms.OfType<FormGraphics>().Single();

        Assert.Equal(new object[] { "1= LINE TOWR A 01 UC", "2= L002 T002 B 02 U2", "3= ____ ____ _ __ __" }, graph.cbInsul.Items.Cast<object>());
        // Tag 36000 seconds is 10 hours, hence 10:00:00 after the date.
        Assert.Equal("2026/12/14  10:00:00  P-Tester ", Ui.Get<string>(graph, "title1"));
        Assert.Equal("Line: LINE Tower: TOWR Phase: A Insulator: 01 User code: UC", Ui.Get<string>(graph, "title2"));
        Assert.Equal("3 insulators", Ui.Get<ToolStripStatusLabel>(graph, "sNb").Text);
        // Opening a session records its folder in Persist.actualDirectory.
        Assert.Equal(Path.GetDirectoryName(prn), Persist.actualDirectory);
        float[,] data = Ui.Get<float[,]>(graph, "data");
        Assert.Equal(20, data.GetLength(1));
        Assert.Equal(Sessions.Forward(0, 3) / 5F, data[0, 3]);
        Assert.Equal(Sessions.Backward(0, 3, 20) / 5F, data[1, 3]);

        // A closed popup leaves the graph under it whole.
        var file = Ui.Get<ToolStripMenuItem>(graph, "closeToolStripMenuItem");
        file.ShowDropDown();
        Application.DoEvents();
        file.HideDropDown();
        Assert.Equal(Color.DarkBlue.ToArgb(), axis(graph).ToArgb());

        // A click on the graph shows the next insulator.
        Ui.Click(graph, "FormGraphics_Click");
        // The click moves the selection to index 1 and reloads titles and data for that insulator;
        // tag 36061 shows as 10:01:01.
        Assert.Equal(1, graph.cbInsul.SelectedIndex);
        Assert.Equal("2026/12/14  10:01:01  P-Tester ", Ui.Get<string>(graph, "title1"));
        Assert.Equal("Line: L002 Tower: T002 Phase: B Insulator: 02 User code: U2", Ui.Get<string>(graph, "title2"));
        Assert.Equal(Sessions.Forward(1, 0) / 5F, Ui.Get<float[,]>(graph, "data")[0, 0]);
        graph.Close();

        // A cancelled open dialog leaves no graph window.
        Ui.Answer(() => Ui.Click(main, "bGraphics_Click"), Ui.Cancel);
        // Cancelling the file dialog opens no graph window.
        Assert.Empty(Application.OpenForms.OfType<FormGraphics>());
        main.Close();
    }

    [Fact]
    public void ScaleMenuCyclesLogLinearFilterForPTesterOnly()
    {
        string folder = Ui.NewFolder();
        var graph = show(Sessions.Prn(folder, "P.PRN", "PTESTER", 20, 100));
        Label scale = Ui.Get<Label>(graph, "lScale");
        // A 20-point P-Tester session starts on the log scale.
        Assert.Equal("Log", scale.Text);
        Ui.Click(graph, "logLinMenu_Click");
        Assert.Equal("Linear", scale.Text);
        // On the linear scale, data holds the plain readings divided by five.
        Assert.Equal(Sessions.Forward(0, 5) / 5F, Ui.Get<float[,]>(graph, "data")[0, 5]);
        Ui.Click(graph, "logLinMenu_Click");
        Assert.Equal("Filter", scale.Text);
        // Filtered readings keep their scale: on a straight rise of v/4 = 25 + 5k the filter
        // gives (85 - 76) * (25 + 5k) / 10, 45 at point 5, lifted by the lowest (negative) output.
        float lowest = Ui.Get<float>(graph, "treshold");
        Assert.True(lowest < 0);
        Assert.Equal(45F - lowest, Ui.Get<float[,]>(graph, "data")[0, 5]);
        Ui.Click(graph, "logLinMenu_Click");
        // A third click closes the P-Tester cycle of Log, Linear and Filter.
        Assert.Equal("Log", scale.Text);
        graph.Close();

        // A C-Tester goes from Linear back to Log.
        graph = show(Sessions.Prn(folder, "C.PRN", "CTESTER", 20, 100));
        Ui.Click(graph, "logLinMenu_Click");
        Ui.Click(graph, "logLinMenu_Click");
        Assert.Equal("Log", Ui.Get<Label>(graph, "lScale").Text);
        graph.Close();

        // Fewer than 12 points are drawn linear, whatever the scale.
        graph = show(Sessions.Prn(folder, "S.PRN", "PTESTER", 11, 100));
        Assert.Equal("Linear", Ui.Get<Label>(graph, "lScale").Text);
        // The label says Linear while the shared yScale stays at Log, as the C-Tester window left
        // it; the short session only changes how the curve is drawn.
        Assert.Equal(FormGraphics.ScaleMode.Log, FormGraphics.yScale);
        graph.Close();

        // A U-Tester stays linear.
        graph = show(Sessions.Prn(folder, "U.PRN", "UTESTER", 20, 100));
        Ui.Click(graph, "logLinMenu_Click");
        // After a click, the shared yScale is Linear and the label still reads Linear.
        Assert.Equal(FormGraphics.ScaleMode.Linear, FormGraphics.yScale);
        Assert.Equal("Linear", Ui.Get<Label>(graph, "lScale").Text);
        graph.Close();
    }

    [Fact]
    public void EmptyOrMalformedSessionsShowInvalidAndASingleColumnSplitsInHalves()
    {
        string folder = Ui.NewFolder();
        // The three texts fail in turn: an empty file, a first line whose token count matches no
        // header layout, and a data line of two fields.
        foreach (string text in new[] { "", "2 only two fields here\r\n", "     1             2026/12/14    PTESTER\r\n\r\n   100\r\n\r\n     1 oops\r\n\r\n" })
        {
            // A rejected session still opens a window: the invalid label shows, data stays null
            // and the axes are still drawn.
            var graph = show(Sessions.Write(folder, "bad.PRN", text));
            Assert.True(Ui.Get<Label>(graph, "lInvalid").Visible);
            Assert.Null(Ui.Get<float[,]>(graph, "data"));
            Assert.Equal(Color.DarkBlue.ToArgb(), axis(graph).ToArgb());
            graph.Close();
        }

        // A session cut inside its second block: the third insulator is invalid.
        var cut = show(Sessions.Write(folder, "cut.PRN", "     3             2026/12/14    CTESTER\r\n\r\n   100\r\n\r\n10\r\n20\r\n30\r\n40\r\n\r\n   200\r\n\r\n50\r\n60\r\n"));
        Assert.False(Ui.Get<Label>(cut, "lInvalid").Visible);
        cut.cbInsul.SelectedIndex = 2;
        // The invalid label follows the selected insulator, not the file as a whole.
        Assert.True(Ui.Get<Label>(cut, "lInvalid").Visible);
        cut.Close();

        // One value a line: the first half of the block is forward, the rest backward.
        var single = show(Sessions.Write(folder, "single.PRN", "     1             2026/12/14    CTESTER\r\n\r\n   100\r\n\r\n10\r\n20\r\n30\r\n40\r\n\r\n   105\r\n"));
        float[,] data = Ui.Get<float[,]>(single, "data");
        // The four values split into forward 10, 20 and backward 30, 40, which become {2, 4} and
        // {6, 8} after dividing by five.
        Assert.Equal(new float[,] { { 2, 4 }, { 6, 8 } }, data);
        Assert.False(Ui.Get<Label>(single, "lInvalid").Visible);
    }

    [Fact]
    public void AnEmptiedOrMalformedLogFallsBackToNumberedInsulators()
    {
        string folder = Ui.NewFolder();
        string emptied = Sessions.Write(folder, "E.LOG", "0\r\n");
        var graph = show(Sessions.Prn(folder, "E.PRN", "PTESTER", 12, 100, 200));
        Assert.Equal(new[] { "1 of 2", "2 of 2" }, graph.cbInsul.Items.Cast<string>());
        // Opening the session deletes a log that holds no entry.
        Assert.False(File.Exists(emptied));
        // Without a log ID, the second title falls back to the set's tag in seconds.
        Assert.Equal("t = 100 seconds", Ui.Get<string>(graph, "title2"));

        Sessions.Log(folder, "M.LOG", "100 SHORT.");
        var messages = new List<string>();
        // "100 SHORT." is 10 characters, neither 24 nor 41, so one message appears and the list
        // falls back to numbered names.
        Ui.Answer(() => graph = show(Sessions.Prn(folder, "M.PRN", "PTESTER", 12, 100, 200)), Ui.Message(messages));
        Assert.Equal(new[] { "Invalid LOG file format!" }, messages);
        Assert.Equal(new[] { "1 of 2", "2 of 2" }, graph.cbInsul.Items.Cast<string>());
    }

    static void writeRef(string folder, string name, string threshold, int[] values)
    {
        // The threshold goes on the tag line, the third line of the file, which is where the
        // threshold is read from.
        string text = "     1             2026/12/14    UTESTER\r\n\r\n     " + threshold + "\r\n\r\n";
        for (int i = 0; i < values.Length; i++)
            text += string.Format("{0,6}{1,6}{2,6}\r\n", i + 1, values[i], values[i]);
        Sessions.Write(folder, name, text + "\r\n     1\r\n");
    }

    [Fact]
    public void DeviationCheckOfAUTesterScanAgainstTheFolderReferences()
    {
        string folder = Ui.NewFolder();
        var graph = show(Sessions.Prn(folder, "U.PRN", "UTESTER", 20, 100, 200));
        Label verdict = Ui.Get<Label>(graph, "lGo_NoGo");
        Button deviation = Ui.Get<Button>(graph, "bRef");
        // The U-Tester session shows the deviation button.
        Assert.True(deviation.Visible);
        var messages = new List<string>();

        // With no .REF file in the folder, the verdict says so and a message names the pattern.
        Ui.Answer(() => Ui.Click(graph, "bRef_Click"), Ui.Message(messages));
        Assert.Equal("No reference found", verdict.Text);
        Assert.StartsWith("No reference file (*.REF)", messages[0]);

        // A 10-point reference cannot serve a 20-point scan.
        writeRef(folder, "short.REF", "15", new int[10]);
        Ui.Answer(() => Ui.Click(graph, "bRef_Click"), Ui.Message(messages));
        Assert.Equal("No reference has 20 skirts", messages[1]);

        // A.REF holds the first scan's readings; B.REF is flat and far from both scans.
        writeRef(folder, "A.REF", "5", Enumerable.Range(0, 20).Select(i => Sessions.Forward(0, i)).ToArray());
        writeRef(folder, "B.REF", "50", Enumerable.Repeat(300, 20).ToArray());
        // A.REF matches scan 0 exactly, so it is chosen over B.REF. Its 5 % threshold then shows
        // in the scale menu, and row 1 of data takes the reference readings, which equal scan 0's
        // forward readings.
        Ui.Click(graph, "bRef_Click");
        Assert.Equal("This scan deviation is acceptable", verdict.Text);
        Assert.Equal(Color.DarkGreen, deviation.ForeColor);
        Assert.Equal("A.REF", Ui.Get<Label>(graph, "lRefName").Text);
        Assert.Equal("5 %", Ui.Get<ToolStripMenuItem>(graph, "logLinMenu").Text);
        Assert.Equal(Sessions.Forward(0, 7) / 5F, Ui.Get<float[,]>(graph, "data")[1, 7]);

        // The second scan, scaled by 0.80 at best, deviates from A.REF by 5.4 %, above its 5 %.
        graph.cbInsul.SelectedIndex = 1;
        // Selecting another insulator clears the verdict until the check runs again.
        Assert.Equal("", verdict.Text);
        Ui.Click(graph, "bRef_Click");
        Assert.Equal("Deviation above acceptable threshold", verdict.Text);
        Assert.Equal(Color.Red, deviation.ForeColor);
        // The button shows the deviation as a percentage: 0.054166 formatted with P2.
        Assert.Equal((0.054166F).ToString("P2"), deviation.Text);
    }

    [Fact]
    public void SessionOpensAtTheGivenInsulatorWithLongIds()
    {
        string folder = Ui.NewFolder();
        Sessions.Log(folder, "M.LOG", "  100 LINE-NAME-01 TOWER-000001 A1 01 UC.", "  200 LINE-NAME-01 TOWER-000012 B2 07 U2.");
        // The second constructor argument opens the session at index 1, and the 41-character log
        // lines carry the long IDs.
        var graph = new FormGraphics(Sessions.Prn(folder, "M.PRN", "PTESTER", 15, 100, 200), 1);
        graph.Show();
        Assert.Equal(1, graph.cbInsul.SelectedIndex);
        Assert.Equal("2= LINE-NAME-01 TOWER-000012 B2 07 U2", graph.cbInsul.Text);
        Assert.Equal("Line: LINE-NAME-01 Tower: TOWER-000012 Phase: B2 Insulator: 07 User code: U2", Ui.Get<string>(graph, "title2"));
        Assert.Equal(Sessions.Forward(1, 0) / 5F, Ui.Get<float[,]>(graph, "data")[0, 0]);
    }
}
