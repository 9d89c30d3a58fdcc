/*
 * Drives the insulator ID editor through loading, duplicating, editing and saving ID lists in a
 * fresh folder. Showing the editor opens the chosen list and also leaves a Default.id in the
 * current folder. Short lines of 18 characters and long lines of 35 both load into five columns,
 * and a line of any other length stops the load with a message. Saving writes the long layout in
 * UTF-16 and records the file in Persist.fileIdName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tester;
using Xunit;

public class EditIdTests : Ui.ClosesWindows
{
    /// <summary>
    /// Shows a new editor that opens list; more lets a test handle the dialogs that follow the file
    /// choice.
    /// </summary>
    static FormEditId open(string list, params Action<Form>[] more)
    {
        var editor = new FormEditId();
        Ui.Answer(() => editor.Show(), new[] { Ui.File(list) }.Concat(more).ToArray());
        return editor;
    }

    static string[] row(DataGridView grid, int r)
    {
        // Trimming lets values loaded from either layout compare equal to the bare IDs.
        return grid.Rows[r].Cells.Cast<DataGridViewCell>().Select(c => ((string)c.Value).Trim()).ToArray();
    }

    [Fact]
    public void EditorLoadsShortAndLongListsDuplicatesAndSavesTheLongLayout()
    {
        Environment.CurrentDirectory = Ui.NewFolder();
        string shortList = Sessions.Write(Environment.CurrentDirectory, "short.id", "LINE TOWR A 01 UC.\r\nL002 T002 B 02 U2.\r\n");
        var editor = open(shortList);
        Assert.True(File.Exists("Default.id"));
        var grid = Ui.Get<DataGridView>(editor, "dgId");
        Assert.Equal("2", Ui.Get<Label>(editor, "nbIds").Text);
        Assert.Equal(new[] { "L002", "T002", "B", "02", "U2" }, row(grid, 1));

        // Duplicating appends a third row equal to the second.
        Ui.Click(editor, "bDuplicate_Click");
        Assert.Equal("3", Ui.Get<Label>(editor, "nbIds").Text);
        Assert.Equal(row(grid, 1), row(grid, 2));

        // The editing box of a tower and of a phase takes no more than its column allows.
        foreach (int[] column in new[] { new[] { 1, 12 }, new[] { 2, 2 } })
        {
            grid.CurrentCell = grid.Rows[0].Cells[column[0]];
            grid.BeginEdit(true);
            Assert.Equal(column[1], ((TextBox)grid.EditingControl).MaxLength);
            grid.EndEdit();
        }

        string saved = Path.Combine(Environment.CurrentDirectory, "saved.id");
        Ui.Answer(() => Ui.Click(editor, "bClose_Click"), Ui.File(saved));
        Assert.Equal(saved, Persist.fileIdName);
        // Each row becomes one 35-character line with its fields right-aligned in fixed widths,
        // twelve for the line and for the tower.
        string[] lines = File.ReadAllLines(saved, Encoding.Unicode);
        Assert.Equal(3, lines.Length);
        Assert.Equal("        LINE         TOWR  A 01 UC.", lines[0]);
        Assert.All(lines, l => Assert.Equal(12, Parser.checkLineFormat(l)));

        // The saved list and Default.id load again in the long layout.
        Assert.Equal(new[] { "LINE", "TOWR", "A", "01", "UC" }, row(Ui.Get<DataGridView>(open(saved), "dgId"), 0));
        // Default.id loads as a row of zero-filled fields at the long widths.
        Assert.Equal(new[] { "000000000000", "000000000000", "00", "00", "00" }, row(Ui.Get<DataGridView>(open("Default.id"), "dgId"), 0));

        // A line of neither length stops the load with a message.
        var messages = new List<string>();
        // "TOO SHORT." has 10 characters, which is neither layout.
        open(Sessions.Write(Environment.CurrentDirectory, "bad.id", "LINE TOWR A 01 UC.\r\nTOO SHORT.\r\n"), Ui.Message(messages));
        Assert.Equal(new[] { "Invalid file format!" }, messages);
    }
}
