/*
 * Checks the graph window's saved GIF, its one-page and multiple-page prints, and the printer
 * setup preview, all on a P-Tester session of three insulators. Printed pages are caught as
 * preview pages by swapping the document's print controller. Images are compared by sampling every
 * second pixel in each direction and counting strongly red or blue ones. The last test sends a
 * real job to the default printer and waits for a new file in the user's PDF folder.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tester;
using Xunit;

public class PrintTests : Ui.ClosesWindows
{
    static FormGraphics showSession(out string folder)
    {
        folder = Ui.NewFolder();
        // Log tags 100, 200 and 300 equal the set tags, so all three insulators carry IDs.
        Sessions.Log(folder, "P.LOG", "  100 LINE TOWR A 01 UC.", "  200 L002 T002 B 02 U2.", "  300 L003 T003 C 03 U3.");
        return GraphTests.show(Sessions.Prn(folder, "P.PRN", "PTESTER", 20, 100, 200, 300));
    }

    static int count(Image image, Func<Color, bool> colour)
    {
        // Copying into a Bitmap lets GetPixel work on any Image; only a quarter of the pixels are
        // sampled, so counts come to about a quarter of the true area.
        var bitmap = new Bitmap(image);
        int n = 0;
        for (int x = 0; x < bitmap.Width; x += 2)
            for (int y = 0; y < bitmap.Height; y += 2)
                if (colour(bitmap.GetPixel(x, y)))
                    n++;
        return n;
    }

    /// <summary>
    /// These bounds keep only strong colours; the dark-blue axis has a blue value below 200 and is
    /// not counted as blue.
    /// </summary>
    static bool red(Color c) { return c.R > 200 && c.G < 80 && c.B < 80; }
    static bool blue(Color c) { return c.B > 200 && c.R < 80 && c.G < 80; }

    [Fact]
    public void SavedGraphicHoldsBothCurvesUnderTheInsulatorsName()
    {
        string folder;
        var graph = showSession(out folder);
        string gif = Path.Combine(folder, "graph.gif");
        string offered = null;
        Ui.Answer(() => Ui.Click(graph, "saveGraphicToolStripMenuItem_Click"), f =>
        {
            // The save dialog offers the insulator's ID, without its number prefix, as the file
            // name.
            offered = Ui.Get<FileDialog>(f, "owner").FileName;
            Ui.File(gif)(f);
        });
        Assert.Equal("LINE TOWR A 01 UC", offered);
        using (Image saved = Image.FromFile(gif))
        {
            // The GIF is a picture of the whole client area.
            Assert.Equal(graph.ClientSize, saved.Size);
            Assert.True(count(saved, red) > 50);
            Assert.True(count(saved, blue) > 20);
        }
    }

    /// <summary>
    /// Runs a print of the graph's document onto preview pages; a "Printing" window that the
    /// document's own controller shows still shows over the graph.
    /// </summary>
    static PreviewPageInfo[] print(FormGraphics graph, Action run)
    {
        var preview = new PreviewPrintController();
        var document = Ui.Get<PrintDocument>(graph, "printDoc");
        // The new status-dialog controller wraps the preview controller, so the pages still end up
        // in the preview.
        document.PrintController = document.PrintController is PrintControllerWithStatusDialog ? new PrintControllerWithStatusDialog(preview) : (PrintController)preview;
        run();
        return preview.GetPreviewPageInfo();
    }

    static int differ(Image a, Image b)
    {
        // b must be at least as large as a, since its pixels are read at a's coordinates.
        Bitmap first = new Bitmap(a), second = new Bitmap(b);
        int n = 0;
        for (int x = 0; x < first.Width; x += 2)
            for (int y = 0; y < first.Height; y += 2)
                if (first.GetPixel(x, y) != second.GetPixel(x, y))
                    n++;
        return n;
    }

    [Fact]
    public void PrintsTheGraphOnOnePageAndTicksOfMultiplePagesOnePageEach()
    {
        string folder;
        var graph = showSession(out folder);
        // bPrint prints only the selected insulator.
        PreviewPageInfo[] pages = print(graph, () => Ui.Click(graph, "bPrint_Click"));
        Assert.Single(pages);
        Assert.True(count(pages[0].Image, red) > 50);

        // The third and first insulators are ticked in that order, and OK prints one page each, in
        // list order.
        Func<PreviewPageInfo[]> multiplePages = () => print(graph, () => Ui.Answer(() => Ui.Click(graph, "multiplePagesToolStripMenuItem_Click"), f =>
        {
            var list = Ui.Get<CheckedListBox>(f, "clInsul");
            Assert.Equal(graph.cbInsul.Items.Cast<object>(), list.Items.Cast<object>());
            list.SetItemChecked(2, true);
            list.SetItemChecked(0, true);
            Ui.Get<Button>(f, "bOK").PerformClick();
        }));
        graph.cbInsul.SelectedIndex = 1;
        PreviewPageInfo[] multiple = multiplePages();
        Assert.Equal(2, multiple.Length);
        // Printing leaves the last printed insulator selected, index 2, not the one selected
        // before.
        Assert.Equal(2, graph.cbInsul.SelectedIndex);
        Assert.All(multiple, p => Assert.True(count(p.Image, red) > 50));
        // Each page holds its own insulator's curves, titles and combo: the first is the one-page
        // print of the first insulator.
        Assert.NotEqual(count(multiple[0].Image, red), count(multiple[1].Image, red));
        // The first page matches, pixel for pixel, the earlier one-page print made while the first
        // insulator was selected.
        Assert.Equal(0, differ(pages[0].Image, multiple[0].Image));

        // "Printer Setup/Preview" leaves the later pages as they were.
        Ui.Answer(() => Ui.Click(graph, "printGraphicToolStripMenuItem_Click"),
            f => Ui.Get<Button>(Ui.Get<PrintDialog>(f, "owner"), "accept_button").PerformClick(),
            Ui.Cancel);
        PreviewPageInfo[] afterPreview = multiplePages();
        Assert.Equal(0, differ(multiple[0].Image, afterPreview[0].Image));
        Assert.Equal(0, differ(multiple[1].Image, afterPreview[1].Image));
    }

    [Fact]
    public void PrinterSetupPreviewsThePageThatItPrints()
    {
        string folder;
        var graph = showSession(out folder);
        // cups-pdf, the default printer, writes each job into the user's PDF folder.
        string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
        // Files already in the folder are counted, so only a new job counts as printed.
        int printed = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs).Length : 0;
        Image page = null;
        Ui.Answer(() => Ui.Click(graph, "printGraphicToolStripMenuItem_Click"),
            f => Ui.Get<Button>(Ui.Get<PrintDialog>(f, "owner"), "accept_button").PerformClick(),
            f =>
            {
                // The preview picture is taken before printing, so the later checks are on the
                // page that was sent.
                page = Ui.Get<PictureBox>(f, "pbPage").Image;
                Ui.Get<Button>(f, "bPrint").PerformClick();
            });
        Assert.True(count(page, red) > 50);
        Assert.True(count(page, blue) > 20);
        // Waits up to 60 × 0.5 s = 30 s for the job's file to appear.
        for (int wait = 0; wait < 60 && !(Directory.Exists(pdfs) && Directory.GetFiles(pdfs).Length > printed); wait++)
            System.Threading.Thread.Sleep(500);
        Assert.True(Directory.GetFiles(pdfs).Length > printed);
    }
}
