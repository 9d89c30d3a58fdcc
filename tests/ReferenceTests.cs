/*
 * Tests the reference generator's window, and that the Tester accepts its saved reference, by
 * driving private controls and handlers through Ui. Each test builds a fresh temporary folder of
 * session reports and logs, opens it through the folder dialog, and selects files in the list. It
 * then runs the compute handler and checks the grid rows and result label, the error messages, or
 * the saved reference file.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Reference_Generator;
using Tester;
using Xunit;

/// <summary>
/// Ui.ClosesWindows disposes every open form after each test, so one test's windows and dialogs
/// never reach the next.
/// </summary>
public class ReferenceTests : Ui.ClosesWindows
{
    static readonly int[] A = { 100, 200, 300, 400, 500, 400, 300, 200, 100, 50 };
    // B differs from A at one point; C is A scaled by 1.1 with a larger bump at the same point.
    static readonly int[] B = { 100, 200, 300, 440, 500, 400, 300, 200, 100, 50 };
    static readonly int[] C = { 110, 220, 330, 550, 550, 440, 330, 220, 110, 55 };

    static string scans(string folder, string name, params int[][] values)
    {
        // Each set gets tag 100 times its position, and its values serve as both forward and
        // backward readings. For example, scans(folder, "U1.PRN", A, B) tags A as 100 and B as
        // 200, the tags that U1.LOG names.
        return Sessions.Prn(folder, name, "UTESTER", values.Select((v, s) => 100 * (s + 1)).ToArray(), values, values);
    }

    static Form1 openFolder(string folder)
    {
        var form = new Form1();
        form.Show();
        // The path is set before the click so that pressing OK in the dialog returns this folder;
        // Answer fails if the handler opens no modal dialog.
        Ui.Get<FolderBrowserDialog>(form, "folderDialog").SelectedPath = folder;
        Ui.Answer(() => Ui.Click(form, "bFolder_Click"), f => Ui.Get<Button>(Ui.Get<FolderBrowserDialog>(f, "owner"), "okButton").PerformClick());
        return form;
    }

    static ListBox select(Form1 form, params string[] files)
    {
        var list = Ui.Get<ListBox>(form, "lbFiles");
        list.ClearSelected();
        foreach (string file in files)
            list.SetSelected(list.Items.IndexOf(file), true);
        return list;
    }

    static string[] row(Form1 form, int r)
    {
        return Ui.Get<DataGridView>(form, "dgScans").Rows[r].Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()).ToArray();
    }

    static string folderWithSessions()
    {
        string folder = Ui.NewFolder();
        // U1 has a LOG for both sets; U2 has none, so its row shows zeroed ids; P.PRN comes from
        // another device and must stay out of the list.
        scans(folder, "U1.PRN", A, B);
        Sessions.Log(folder, "U1.LOG", "  100 AAAA 0001 A 01 U1.", "  200 BBBB 0002 B 02 U2.");
        scans(folder, "U2.PRN", C);
        Sessions.Prn(folder, "P.PRN", "PTESTER", 10, 100);
        return folder;
    }

    [Fact]
    public void ListsTheUTesterReportsAndFindsTheScanThatDeviatesLeast()
    {
        var form = openFolder(folderWithSessions());
        ListBox list = select(form, "U1.PRN", "U2.PRN");
        Assert.Equal(new[] { "U1.PRN", "U2.PRN" }, list.Items.Cast<string>().OrderBy(f => f));
        // Expected numbers are built with ToString so that they follow the current culture's
        // decimal separator.
        Ui.Click(form, "bCompute_Click");

        // The files come in the folder's order.
        Assert.Equal(new[] {
            "U1.PRN 1 AAAA 0001 A 01 U1 " + 1F.ToString("F3"),
            "U1.PRN 2 BBBB 0002 B 02 U2 " + 1F.ToString("F3"),
            "U2.PRN 1 0000 0000 0 00 00 " + 1.1F.ToString("F3") }, Enumerable.Range(0, 3).Select(r => string.Join(" ", row(form, r))).OrderBy(r => r));
        // From B, A deviates by 0.8 % and C by 1.2 %; the comparison with itself counts as 0.
        Assert.Equal("Best scan: U1.PRN #2 (BBBB 0002 B 02 U2)\r\n"
            + "Deviating most from it: U2.PRN #1\r\n"
            + "Maximum deviation: " + 1.2F.ToString("F2") + " %\r\n"
            + "Average deviation: " + 0.67F.ToString("F2") + " %\r\n"
            + "Standard deviation: " + 0.5F.ToString("F2") + " %", Ui.Get<Label>(form, "lResult").Text);
    }

    /// <summary>Fails while a reader still holds the file open.</summary>
    static void closed(string folder, string name)
    {
        File.Open(Path.Combine(folder, name), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }

    [Fact]
    public void ReadsLongIdsAndRejectsABadLogOrNoSelection()
    {
        string folder = folderWithSessions();
        scans(folder, "U3.PRN", A);
        Sessions.Log(folder, "U3.LOG", "  100 LINE-NAME-01 TOWER-000001 A1 01 UC.");
        scans(folder, "U4.PRN", A);
        Sessions.Log(folder, "U4.LOG", "  100 TOO SHORT.");
        var form = openFolder(folder);
        var messages = new List<string>();

        // The messages list is shared by every Answer, so each check reads its last entry.
        Ui.Answer(() => Ui.Click(form, "bCompute_Click"), Ui.Message(messages));
        Assert.Equal("Select one or more files.", messages.Last());

        select(form, "U4.PRN");
        Ui.Answer(() => Ui.Click(form, "bCompute_Click"), Ui.Message(messages));
        Assert.StartsWith("Invalid LOG file format!", messages.Last());
        Assert.Empty(Ui.Get<DataGridView>(form, "dgScans").Rows.Cast<DataGridViewRow>());
        // Checking after a rejected log shows that the files are released even when reading fails.
        closed(folder, "U4.PRN");
        closed(folder, "U4.LOG");

        select(form, "U3.PRN");
        Ui.Click(form, "bCompute_Click");
        // Cell 2 holds the whole id, so ids longer than the four-character ones still read as one
        // value.
        Assert.Equal("LINE-NAME-01 TOWER-000001 A1 01 UC", row(form, 0)[2]);
        closed(folder, "U3.PRN");
        closed(folder, "U3.LOG");
    }

    [Fact]
    public void TheSavedReferenceIsTheOneTheTesterChecksAgainst()
    {
        string folder = folderWithSessions();
        var form = openFolder(folder);
        select(form, "U1.PRN", "U2.PRN");
        Ui.Click(form, "bCompute_Click");
        var messages = new List<string>();
        Ui.Get<TextBox>(form, "tbThreshold").Text = "fifteen";
        Ui.Answer(() => Ui.Click(form, "bSave_Click"), Ui.Message(messages));
        Assert.Equal("The threshold must be a number (percent).", messages.Single());
        // No .REF file may be written when the threshold does not parse.
        Assert.Empty(Directory.GetFiles(folder, "*.REF"));

        Ui.Get<TextBox>(form, "tbThreshold").Text = "15";
        Ui.Click(form, "bSave_Click");
        Assert.Equal("Saved U1-2.REF", Ui.Get<Label>(form, "lRef").Text);

        // The Tester's deviation check of scan A finds that reference: 0.8 % from B, within 15 %.
        var graph = new FormGraphics(Path.Combine(folder, "U1.PRN"));
        graph.Show();
        Ui.Click(graph, "bRef_Click");
        Assert.Equal("U1-2.REF", Ui.Get<Label>(graph, "lRefName").Text);
        Assert.Equal("15 %", Ui.Get<ToolStripMenuItem>(graph, "logLinMenu").Text);
        Assert.Equal(0.008F.ToString("P2"), Ui.Get<Button>(graph, "bRef").Text);
        Assert.Equal(Color.DarkGreen, Ui.Get<Label>(graph, "lGo_NoGo").ForeColor);
        // B's point 3 is 440, so the graph's data at [1, 3] must hold 440 / 5 = 88.
        Assert.Equal(B[3] / 5F, Ui.Get<float[,]>(graph, "data")[1, 3]);
    }
}
