/*
 * Reads one measurement string from a session file and draws its forward and backward curves on
 * the form, with a log, linear or filtered vertical scale. getString walks the file to the chosen
 * string and returns a 2-row float array: row 0 is forward and row 1 is backward, either divided
 * by 5 or passed through filter and fir. draw turns that array into axes, labels and polylines,
 * and keeps the window Graphics in grB. The combo box, menu clicks, form click, resize and paint
 * handlers all reload through getString and redraw through draw, so data and the static yScale are
 * shared state. Save and print redraw first, then copy the window pixels with BitBlt; bRef_Click
 * replaces row 1 with a reference curve from BestRef.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace Tester
{
    public partial class FormGraphics : Form
    {
        /// <summary>
        /// Set in FormGraphics_Load when the open dialog is not confirmed; it is public, so code
        /// outside the form can read it.
        /// </summary>
        public bool cancelled = false;
        /// <summary>
        /// Used both as the string number passed to getString, which counts from 1, and as the
        /// combo index, which counts from 0.
        /// </summary>
        private int insulatorIndex;
        /// <summary>
        /// Path of the session file; when it is null, FormGraphics_Load has to obtain one from a
        /// drop or the open dialog.
        /// </summary>
        private string prnFile;
        /// <summary>
        /// Row 0 holds forward values and row 1 backward values, one column per point; it is null
        /// after an empty or unparsable file.
        /// </summary>
        private float[,] data;
        /// <summary>
        /// The empty string means nothing was dropped, so FormGraphics_Load shows the open dialog.
        /// </summary>
        private string fileNameDragDrop = "";

        /// <summary>
        /// Page size for printing: bPrint_Click and printGraphicToolStripMenuItem_Click resize the
        /// form to it, and printDoc_PrintPage draws the capture into a rectangle of this size.
        /// Inside draw, locals of the same names shadow these fields.
        /// </summary>
        public static int width = 640;
        public static int height = 480;


        /// <summary>
        /// Cleared on an empty file, a parse failure or a cancelled dialog; draw then renders only
        /// the axes and moves lInvalid.
        /// </summary>
        private bool prnFileOK = true;

        /// <summary>
        /// Filter differs from Linear in how the data is loaded: getString passes it through filter
        /// instead of dividing by 5.
        /// </summary>
        public enum ScaleMode
        {
            Log,
            Linear,
            Filter
        }

        /// <summary>
        /// Static, so it is shared by every open FormGraphics; FormGraphics_Load resets it to Log.
        /// </summary>
        public static ScaleMode yScale = ScaleMode.Log;

        /// <summary>
        /// Used only by createFormGraphicsBitmap, with SourceCopy as dwRop, to copy window pixels
        /// into a bitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
        /// <summary>
        /// When true, getString builds title2 from parser.logfromCombo on the combo text; when
        /// false, title2 shows the tag in seconds.
        /// </summary>
        private bool loggerUsed;
        private string title1;
        private string title2;
        /// <summary>
        /// Number of strings in the file, taken from the header line; it sizes the numbered combo
        /// list when no log is used.
        /// </summary>
        private int nbStrings;
        /// <summary>
        /// Compared against "PTESTER", "CTESTER" and "UTESTER"; getString titles any other value as
        /// U-Tester.
        /// </summary>
        public static string device;

        // FIR low pass filter coefficients centered at 0.16 = 100/640
        // cutt off frequency is the 5th harmonics = 440 Hz (F. samp. = 25600 Hz)
        // To apply at each point: new_yi = (coeff[3]* yi -(yi-3+yi-2+yi-1+yi+yi+1+yi+2+yi+3))/10
        private int[] coeff = { 10,13,15,85,15,13,10 };

        /// <summary>
        /// Set by filter to the smallest filtered value, so it is 0 or negative; draw uses it only
        /// in Filter mode.
        /// </summary>
        private float treshold;

        /// <summary>
        /// Window Graphics from the last draw, disposed and replaced on each draw, so captures copy
        /// whatever was last rendered.
        /// </summary>
        private System.Drawing.Graphics grB;

        /// <summary>
        /// The empty string means no dropped file; otherwise the file's folder becomes
        /// Persist.actualDirectory.
        /// </summary>
        public FormGraphics(string fileNameFromDragDrop)
        {
            InitializeComponent();
            fileNameDragDrop = fileNameFromDragDrop;
            if (fileNameFromDragDrop != "")
            {
                Persist.actualDirectory = Path.GetDirectoryName(fileNameFromDragDrop);
            }
        }

        /// <summary>
        /// With a file name given, FormGraphics_Load skips the dialog and opens string index of
        /// that file.
        /// </summary>
        public FormGraphics(string fileName, int index)
        {
            InitializeComponent();
            this.prnFile = fileName;
            this.insulatorIndex = index;
        }


        /// <summary>
        /// Has two paths: with prnFile already set it loads that string and labels the combo from
        /// the .LOG ids; otherwise it picks a file, loads string 1, and uses the log only when one
        /// exists and is not a lone "0".
        /// </summary>
        private void FormGraphics_Load(object sender, EventArgs e)
        {
            // Reset before reading, so the first load in either path is never filtered.
            yScale = ScaleMode.Log;

            if (prnFile != null)
            {
                sFile.Text = prnFile;
                this.Text = Path.GetFileNameWithoutExtension(prnFile);
                bool filtered = (FormGraphics.yScale == FormGraphics.ScaleMode.Filter);
                this.data = getString(insulatorIndex, filtered);
                // U-Tester files are linear only; logLinMenu's text is reused here to show a
                // percentage, which bRef_Click later overwrites with the reference threshold.
                if (device == "UTESTER")
                {
                    FormGraphics.yScale = ScaleMode.Linear;
                    lScale.Text = "Linear";
                    logLinMenu.Text = "0 %";
                    bRef.ForeColor = Color.Black;
                    bRef.Visible = true;
                    label2.Text = "Reference";
                }
                sNb.Text = nbStrings.ToString() + " insulators";
                // The log file shares the session file's name with the extension LOG.
                string logPathTag = Path.ChangeExtension(prnFile, "LOG");


                // Set only after getString has run, so that read titled the string from its tag;
                // changing SelectedIndex below raises cbInsul_SelectedIndexChanged, which rereads
                // with loggerUsed true.
                loggerUsed = true;
                StringTaging st = new StringTaging(prnFile, logPathTag);

                cbInsul.Items.AddRange(st.getIds());

                cbInsul.SelectedIndex = insulatorIndex;
                cbInsul.SelectionStart = 0;

                return;
            }
            
            
            // prn is null -> need to open one
            this.graphicDataDialog.InitialDirectory = Directory.GetCurrentDirectory();
            

            if (fileNameDragDrop == "")
            {
                if (this.graphicDataDialog.ShowDialog() != DialogResult.OK)
                {
                    // draw shows only the axes and lInvalid while prnFileOK is false.
                    prnFileOK = false;
                    cancelled = true;
                    return;
                }
                prnFile = this.graphicDataDialog.FileName;
                Persist.actualDirectory = Path.GetDirectoryName(prnFile);
            }
            else
            {
                prnFile = fileNameDragDrop;
            }
            sFile.Text = "Session : " + Path.GetFileName(prnFile);
            this.Text = Path.GetFileNameWithoutExtension(prnFile);
            // The first string is shown first; getString counts strings from 1.
            data = getString(1, (FormGraphics.yScale == FormGraphics.ScaleMode.Filter));

            // getString has already shown lInvalid; the combo stays empty.
            if (data == null)
            {
                return;
            }
            if (device == "UTESTER")
            {
                FormGraphics.yScale = ScaleMode.Linear;
                lScale.Text = "Linear";
                bRef.Visible = true;
                bRef.ForeColor = Color.Black;
                logLinMenu.Text = "0 %";
                label1.Text = "Scan";
                label2.Text = "Reference";
            }
            sNb.Text = nbStrings.ToString() + " insulators";
           
 // reading log file
            string logPath = Path.ChangeExtension(prnFile, "LOG");
            if (File.Exists(logPath)) // delete the log file if null (oneway utilty)
            {
                string[] lines = File.ReadAllLines(logPath);
                // A log whose first line is exactly "0" is removed, so the branch below treats the
                // session as having no log.
                if (lines.Length > 0 && lines[0] == "0")
                {
                    File.Delete(logPath);
                }
            }
            // Without a log, items are numbered, e.g. nbStrings 3 gives "1 of 3", "2 of 3", "3 of
            // 3".
            if (!File.Exists(logPath))
            {
                for (int i = 1; i < nbStrings + 1; i++)
                {
                    cbInsul.Items.Add(i.ToString() + " of " + nbStrings.ToString());
                }
                cbInsul.Width = 100;


                // Selecting index 0 raises cbInsul_SelectedIndexChanged, which reloads string 1
                // and redraws.
                cbInsul.SelectedIndex = 0;
                loggerUsed = false;
            }

            else
            {

                loggerUsed = true;
                StringTaging st = new StringTaging(prnFile, logPath);
                try
                {
                    // The log's ids become the combo items; item i names string i + 1.
                    cbInsul.Items.AddRange(st.getIds());

                    cbInsul.SelectedIndex = 0;
                    cbInsul.SelectionStart = 0;
                }
                catch (Exception ex)
                {
                    // If the ids cannot be read, the error is shown and the numbered list is used,
                    // as when no log exists.
                    MessageBox.Show(ex.Message);
                    for (int i = 1; i < nbStrings + 1; i++)
                    {
                        cbInsul.Items.Add(i.ToString() + " of " + nbStrings.ToString());
                    }
                    cbInsul.Width = 100;
                    loggerUsed = false;
                    cbInsul.SelectedIndex = 0;
                    // closeFiles is called here only, in the failure path.
                    st.closeFiles();
                }
            }
        }

        /// <summary>
        /// The file starts with a header line and one more line, then blocks of a tag line, one
        /// skipped line, data lines and an empty line. Blocks before stringNo are skipped; the
        /// target block fills the result. Returns null, with prnFileOK false and lInvalid shown, on
        /// an empty file or any exception. It also sets nbStrings, device, title1 and title2.
        /// </summary>
        private float[,] getString(int stringNo, bool filtered)
        {
            // Stays 0 if the target block is never reached, so the 2 x 1 placeholder below is
            // returned unscaled.
            int nb = 0;
            float[,] result;
            StreamReader sr = new StreamReader(prnFile);
            Parser parser = new Parser();
            string line = sr.ReadLine();
            if (line == null)
            {
                prnFileOK = false;
                lInvalid.Visible = true;
                sr.Close();
                return null;
            }
            try
            {
                // firstLine supplies nbStrings and device.
                parser.firstLine(line);
                nbStrings = parser.nbStrings;
                device = parser.device;
                if (device == "PTESTER")
                {
                    // Only P-Tester gets this three-way text, and logLinMenu_Click tests for it to
                    // allow the Filter mode.
                    logLinMenu.Text = "&Log/Lin/Fil";
                }
                sr.ReadLine();
                result = new float[2, 1];
                for (int s = 0; s < stringNo; s++)
                {
                    line = sr.ReadLine();
                    // tagLine supplies the tag in seconds and the one-way flag used in title1.
                    parser.tagLine(line);
                    int tag = parser.tag;
                    bool oneWay = parser.oneWay;
                    string deviceName;
                    if (device == "PTESTER")
                    {
                        deviceName = "P-Tester";
                    }
                    else if (device == "CTESTER")
                    {
                        deviceName = "C-Tester";
                    }
                    else
                    {
                        deviceName = "U-Tester";
                    }
                    // For example, a tag of 3725 shows as "1:02:05" after the date.
                    title1 = parser.date + "  " + sec2hhmm(tag) + "  " + deviceName;
                    if (device == "PTESTER")
                    {
                        title1 += oneWay ? " One way " : " ";
                    }
                    if (!loggerUsed)
                    {
                        title2 = "t = " + tag + " seconds";
                    }
                    // One line after each tag line is skipped.
                    sr.ReadLine();
                    if (s + 1 == stringNo)
                    {
                        List<float> forward = new List<float>();
                        List<float> backward = new List<float>();
                        line = sr.ReadLine();
                        parser.dataLine(line);
                        // dataB of -1 marks a file with one value per line.
                        if (parser.dataB == -1)
                        {
                            // single column: first half is forward, second half is backward
                            List<float> all = new List<float>();
                            all.Add(parser.dataF);
                            // Reads up to the empty line that ends the block.
                            while ((line = sr.ReadLine()) != "")
                            {
                                parser.dataLine(line);
                                all.Add(parser.dataF);
                            }
                            int count = all.Count;
                            int n = 0;
                            foreach (float f in all)
                            {
                                // For 10 values, the first 5 are forward and the last 5 backward;
                                // for 11, count / 2 is 5, so backward gets 6 but only 5 columns
                                // are kept.
                                if (n++ < count / 2)
                                {
                                    forward.Add(f);
                                }
                                else
                                {
                                    backward.Add(f);
                                }
                            }
                        }
                        else
                        {
                            forward.Add(parser.dataF);
                            backward.Add(parser.dataB);
                            while ((line = sr.ReadLine()) != "")
                            {
                                parser.dataLine(line);
                                forward.Add(parser.dataF);
                                backward.Add(parser.dataB);
                            }
                        }
                        // The column count comes from forward; in the two-column case both lists
                        // grow together.
                        nb = forward.Count;
                        result = new float[2, nb];
                        for (int k = 0; k < nb; k++)
                        {
                            result[0, k] = forward[k];
                            result[1, k] = backward[k];
                        }
                        if (!loggerUsed)
                        {
                            break;
                        }
                        // The combo text for this string is parsed into line, tower, phase,
                        // stringNo and userCode; U-Tester labels them as substation, apparatus and
                        // stack.
                        parser.logfromCombo((string)cbInsul.Items[stringNo - 1]);
                        if (device == "UTESTER")
                        {
                            title2 = "Substation: " + parser.line;
                            title2 = title2 + " Apparatus: " + parser.tower;
                            title2 = title2 + " Phase: " + parser.phase;
                            title2 = title2 + " Stack: " + parser.stringNo;
                            title2 = title2 + " Code: " + parser.userCode;
                            break;
                        }
                        title2 = "Line: " + parser.line;
                        title2 = title2 + " Tower: " + parser.tower;
                        title2 = title2 + " Phase: " + parser.phase;
                        title2 = title2 + " Insulator: " + parser.stringNo;
                        title2 = title2 + " User code: " + parser.userCode;
                        break;
                    }
                    // skip the data block of this string; at the end of the file the next tag
                    // line is missing and the file is invalid
                    while (!string.IsNullOrEmpty(sr.ReadLine()))
                    {
                    }
                }
            }
            catch (Exception)
            {
                // Any parse or read error makes the whole file invalid; the reader is closed on
                // this path as well as at the end.
                prnFileOK = false;
                lInvalid.Visible = true;
                sr.Close();
                return null;
            }
            if (!filtered)
            {
                for (int k = 0; k < nb; k++)
                {
                    // Unfiltered values are divided by 5, e.g. a raw 12.5 is drawn as 2.5.
                    result[0, k] = result[0, k] / 5;
                    result[1, k] = result[1, k] / 5;
                }
            }
            else
            {
                // The filtered path skips the division by 5 and also sets treshold.
                result = filter(result);
            }
            sr.Close();
            return result;
        }



        /// <summary>
        /// Renders into an off-screen buffer and copies it to the window in one step. The scale
        /// argument chooses log or linear plotting, while lScale first follows the static yScale,
        /// so bRef_Click's Linear call does not change yScale.
        /// </summary>
        private void draw(float[,] dataFB, ScaleMode scale , float ltZero)
        {
            // Filter data is plotted on the linear axis.
            bool displayLinear = (scale != ScaleMode.Log);

            if (FormGraphics.yScale == ScaleMode.Log)
            {
                lScale.Text = "Log";
            }
            else if (FormGraphics.yScale == ScaleMode.Linear)
            {
                lScale.Text = "Linear";
            }
            else
            {
                lScale.Text = "Filter";
            }

            // The buffer is allocated over DisplayRectangle for the window, all drawing goes to
            // bg.Graphics, and bg.Render copies it at once.
            BufferedGraphicsContext context = new BufferedGraphicsContext();
            Graphics window = this.CreateGraphics();
            BufferedGraphics bg = context.Allocate(window, this.DisplayRectangle);
            System.Drawing.Graphics g = bg.Graphics;

            RectangleF r = g.VisibleClipBounds;
            float height = r.Height;
            float width = r.Width;
            Pen pen = new Pen(Color.DarkBlue, 3);
            g.Clear(Color.White);

            // The plot band runs from y = 50 down to the x-axis at height - 60, a span of height -
            // 110; the y-axis is at x = 50.
            g.DrawLine(pen, 50, height - 60, width - 20, height - 60);
            g.DrawLine(pen, 50, 50, 50, height - 60); // epaisseur 3

            if (device == "UTESTER")
            {
                lIsoNb.Text = "Point number";
            }
            else if (device == "CTESTER")
            {
                lIsoNb.Text = "Skirt number";
            }
            lIsoNb.Location = new Point((int)(width / 2 - 40), (int)(height - 40));
            


            // For an invalid file only the axes are rendered; the window Graphics is disposed here
            // because grB is not updated.
            if (!prnFileOK)
            {
                lInvalid.Location = new Point(2, (int)(height - 40));
                bg.Render();
                context.Dispose();
                window.Dispose();
                return;
            }

            Font smallFont;
            SolidBrush blackBrush;

            // Vertical axis. First get min and max value of data 
            int nb = dataFB.GetLength(1);
            // determine min and max values for all dataPoints

            float maxData = 0;
            // maxData starts at 0, so it never falls below 0; minLog starts at 100000 so the first
            // log value replaces it.
            float minValue = dataFB[0,0];

            float maxLog = 0;
            float minLog = 100000;
            float[,] logValue = new float[2,nb];
            for (int k = 0; k < nb; k++)  // determine the min or max over the whole set
            {
                if (!displayLinear)
                {
                    // 0.2 is added before the log so zero readings stay finite: log(0.2) is about
                    // -1.61.
                    logValue[0, k] = (float)(Math.Log(dataFB[0, k]+0.2));
                    if (minLog > logValue[0, k])
                        minLog = logValue[0, k];
                    if (maxLog < logValue[0, k])
                        maxLog = logValue[0, k];
                    logValue[1, k] = (float)(Math.Log(dataFB[1, k] + 0.2));
                    if (minLog > logValue[1, k])
                        minLog = logValue[1, k];
                    if (maxLog < logValue[1, k])
                        maxLog = logValue[1, k];
                }
                if (minValue > dataFB[0, k])
                    minValue = dataFB[0, k];
                if (maxData < dataFB[0, k])
                    maxData = dataFB[0, k];

                if (minValue > dataFB[1, k])
                    minValue = dataFB[1, k];
                if (maxData < dataFB[1, k])
                    maxData = dataFB[1, k];
                
            }
            // Falls back to linear when the peak is below 1, the data is flat, or there are fewer
            // than 12 points; then the scale menu is visible only for U-Tester.
            if (maxData < 1 || minValue == maxData || nb < 12)
            {
                lScale.Text = "Linear";
                logLinMenu.Visible = device == "UTESTER";
                displayLinear = true;
            }
            if (nb >= 12)
            {
                logLinMenu.Visible = true;
            }

            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.DirectionVertical;
            smallFont = new Font("Arial Black", 8);
            blackBrush = new SolidBrush(Color.Black);
            // The axis title is drawn vertically and is omitted in Filter mode.
            if (scale != ScaleMode.Filter)
            g.DrawString("E field (kV/m)", smallFont, blackBrush, 0, height / 2 - 40, format);


            // Points are spread from x = 55 to width - 30; for width 600 and 11 points the step is
            // 515 / 10 = 51.5, ending at 570.
            float[] vertSkirt = new float[nb];
            for (int k = 0; k < nb; k++)
                vertSkirt[k] = 55 + k * (width - 85) / (nb - 1);

            float intervalWidth = width / nb;

            // Label spacing comes from the pixels per point, with a different power law from 40
            // points up. For width 600 and 100 points, 6 pixels give about 7.96, which rounds down
            // to 5, so every fifth point is labelled.
            double interval = (nb >= 40) ? (56.194 * Math.Pow(intervalWidth, -1.0906)) : (23.282 * Math.Pow(intervalWidth, -0.8372));
            if (interval >= 5) interval -= interval % 5;

            int intervalInt = (int)interval;
            // Spacings of 3 or 4 become 5, and 0 becomes 1, so every point is labelled.
            intervalInt = (intervalInt == 3 || intervalInt == 4) ? 5 : intervalInt;
            intervalInt = intervalInt == 0 ? 1 : intervalInt;

            smallFont = new Font("Arial", 9);
            blackBrush = new SolidBrush(Color.Black);

            g.DrawString(1.ToString(), smallFont, blackBrush, vertSkirt[0] - 5, height - 55);
            // Starting at index intervalInt - 1 labels points intervalInt, 2 * intervalInt and so
            // on; point 1 and the last point are drawn separately.
            int i = intervalInt - 1;
            while (i < nb)
            {
                float drawDistance = (nb > 99) ? 9 : 7;
                // Stops when a label would fall within 7 pixels (9 from 100 points) of the last
                // point, so it does not overlap the final label.
                if (vertSkirt[nb - 1] - vertSkirt[i] < drawDistance)
                {
                    break;
                }
                g.DrawString((i + 1).ToString(), smallFont, blackBrush, vertSkirt[i] - 5, height - 55);
                i += intervalInt;
            }
            g.DrawString(nb.ToString(), smallFont, blackBrush, vertSkirt[nb - 1], height - 55);

            pen = new Pen(Color.LightGray, 1);
            pen.DashStyle = DashStyle.Dash;
            for (int k = 0; k < nb; k++)
            {
                g.DrawLine(pen, vertSkirt[k], 50, vertSkirt[k], height - 60);
            }
            int step;
            // calcMax is the data peak rounded up to a multiple of step and is used for both the
            // linear ticks and the linear mapping.
            float calcMax = maxValue(dataFB, out step);
            if (!displayLinear)
            {
                string format2;
                // Label precision follows the magnitude: no decimals from 100, one from 10, two
                // below.
                if (maxData >= 100) format2 = "###"; 
                else if (maxData >= 10) format2 = "##.#";
                else format2 = "#.00";

                g.DrawString((maxData.ToString(format2) + "-"), smallFont, blackBrush, 25,41);
                g.DrawString((minValue + 0.2F).ToString(format2), smallFont, blackBrush, 25,height - 68);

                // The middle labels are exponentials of log values at 25, 50 and 75 percent of the
                // log range; the 25 percent value sits 75 percent down the band, so smaller values
                // stay lower.
                float midLog = (float)Math.Exp(minLog + (maxLog - minLog) * 0.5);
                g.DrawString((midLog.ToString(format2) + "-"), smallFont, blackBrush, 25, (height - 10) / 2 - 8);
                float upLog = (float)Math.Exp(minLog + (maxLog - minLog) * 0.25);
                g.DrawString((upLog.ToString(format2) + "-"), smallFont, blackBrush, 25, (float)((height - 110) * 0.75 + 42));
                float downLog = (float)Math.Exp((maxLog - minLog) * 0.75 + minLog);
                g.DrawString((downLog.ToString(format2) + "-"), smallFont, blackBrush, 25, (float)((height - 110) * 0.25 + 42));
            }
            else
            {
                g.DrawString("0", smallFont, blackBrush, 28, height - 68);
                
                // Each tick is placed at height - 69 minus its share of the band, e.g. tick 10 of
                // calcMax 20 is halfway up.
                for (int tick = step; tick <= calcMax; tick += step)
                {
                    g.DrawString(tick.ToString() + "-", smallFont, blackBrush, 28, height - 69 - tick * (height - 110) / calcMax );
                }
            }
            Point[] forwardPoints = new Point[nb];
            Point[] backwardPoints = new Point[nb];

            // a and b map log values linearly onto pixels: maxLog goes to y = 50 and minLog to y =
            // height - 60.
            float a = (maxLog * (height - 60) - 50 * minLog) / (maxLog - minLog);
            float b = (50 - a) / maxLog;
            if (!displayLinear)
            {
                for (int k = 0; k < nb; k++)
                {
                    float vertScale = b * logValue[0, k] + a;
                    
                    forwardPoints[k] = new Point((int)vertSkirt[k], (int)vertScale);
                    vertScale = b * logValue[1, k] + a;
                    backwardPoints[k] = new Point((int)vertSkirt[k], (int)vertScale);

                }
            }
            else

            {
                 // b is negative so values rise upward: 0 sits on the axis at height - 60 and
                 // calcMax at 50; with height 400 and calcMax 20, a value of 10 lands at y = 195.
                 b = (110 - height) / calcMax;

                for (int k = 0; k < nb; k++)
                {
                    float vertScale = b * dataFB[0, k] + height - 60;
                    forwardPoints[k] = new Point((int)vertSkirt[k], (int)vertScale);
                    vertScale = b * dataFB[1, k] + height - 60;
                    backwardPoints[k] = new Point((int)vertSkirt[k], (int)vertScale);
                }
                
            }

            // The backward row is dashed blue, with a legend stub beside label2 for P- and
            // U-Tester; C-Tester hides label2.
            pen.Color = Color.Blue;
            pen.DashStyle = DashStyle.Dash;
            g.DrawLines(pen, backwardPoints);
            if (device == "PTESTER" || device == "UTESTER")
            {
                g.DrawLine(pen, 50, 56, 100, 56);
            }
            else
            {
                this.label2.Visible = false;
            }
            label2.ForeColor = pen.Color;
            // The forward row is solid red, 2 pixels wide, with a legend stub at y = 43 beside
            // label1.
            pen = new Pen(Color.Red, 2);
            g.DrawLines(pen, forwardPoints);
            g.DrawLine(pen, 50, 43, 100, 43);
            label1.ForeColor = pen.Color;



            // draw measured zeroLevel line
            if (treshold < 0 && scale == ScaleMode.Filter)
            {
                // filter shifted the curves up by -treshold, so this line marks where the original
                // zero now sits. For treshold -2, maxData 20 and height 400 it is drawn at y = 340
                // - 0.1 * 290 = 311.
                pen.Color = Color.DarkBlue;
                pen.DashStyle = DashStyle.Solid;
                float meanLine = (height - 60) + treshold / maxData * (height - 110);


                g.DrawLine(pen, new Point(50, (int)(meanLine)), new Point((int)(width - 20), (int)(meanLine)));


            }
            g.DrawString(title1, smallFont, blackBrush, 118, 35);
            g.DrawString(title2, smallFont, blackBrush, 165, 48);


            bg.Render();
            // Kept for createFormGraphicsBitmap, which copies the window pixels just rendered. The
            // clip keeps its bounds to the client area, which Mono's would exceed.
            if (grB != null)
                grB.Dispose();
            grB = window;
            grB.SetClip(ClientRectangle);
            context.Dispose();
        }

        /// <summary>
        /// Returns the largest value rounded up to a multiple of a step from 1, 2, 5, 10, 20, 50
        /// and so on, with at most 10 ticks. Negative values are ignored and peaks up to 1 give 1.
        /// For example, 7.3 gives 8 with step 1, and 37 gives 40 with step 5.
        /// </summary>
        private float maxValue (float[,] val, out int step)
        {
            float max = 0;
            foreach (float f in val)
            {
                if (max < f)
                {
                    max = f;
                }
            }

            max = (float)Math.Ceiling(max <= 1.0F ? 1.0F : max);
            if (max <= 10.0F)
            {
                step = 1;
                return max;
            }

            else
            {
                int i = 1;
                int [] interval = { 2, 5, 10 };
                while (true)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        step = interval[j] * i;
                        if (max <= 10 * step)
                        {
                            // Rounds up to the next multiple of step: for 37 and step 5, (37 + 4)
                            // - 36 % 5 = 41 - 1 = 40; 40 stays 40.
                            return (max + step - 1.0F) - (max - 1.0F) % step;
                        }
                    }
                    // Scales the candidates 2, 5, 10 by 10 each round: 20, 50, 100, then 200 and
                    // so on.
                    i *= 10;
                }
            }
        }

        /// <summary>
        /// Runs both rows through fir and then lifts both by the same amount so the lowest value is
        /// 0; that amount, negated, is kept in treshold for the zero line in draw.
        /// </summary>
        private float[,] filter ( float[,] data)
        {
            float[,]result = new float[2, data.Length / 2];
            int nb = data.Length / 2;
            int[] d = new int[nb];
            int[] d2 = new int[nb];

            for (int k = 0; k < nb; k++)
            {
                // The cast truncates toward zero, so any fractions are lost before filtering.
                d[k] = (int)data[0, k];
                d2[k] = (int)data[1, k];
            }
            float[] r = fir(d);
            float[] r2 = fir(d2);
            // determine the treshold 
            treshold = 0;
            for (int k = 0; k < nb; k++)
            {

                if (treshold > r[k])
                    treshold = r[k];
                if (treshold > r2[k])
                    treshold = r2[k];

            }
            // Both rows are shifted by the same amount, which keeps forward and backward
            // comparable.
            if (treshold < 0)
            { // above the zero line for filtered curve
                for (int k = 0; k < nb; k++)
                {
                    r[k] -= treshold;
                    r2[k] -= treshold;
                }
            }
            for (int k = 0; k < nb; k++)
            {

                result[0, k] = r[k];
                result[1, k] = r2[k];

            }
            return result;
        }
        /// <summary>
        /// All arithmetic is integer. Each sample is divided by 4, the center is weighted by 85,
        /// and neighbours at distances 1 to 3 are subtracted with weights 15, 13 and 10, then the
        /// total is divided by 10. A constant 40 gives (850 - 760) / 10 = 9, and any sample below 4
        /// counts as 0.
        /// </summary>
        private float [] fir ( int [] input)
        {
            // for 640 fir with fourier approx for 440 lp cutt off
            // suppose vector end and beginning are constants
            // because cble load varies along it (capacitive short coupling)
            // to apply at each point: new_yi = (c[3]* yi -(yi-3+yi-2+yi-1+yi+yi+1+yi+2+yi+3))/10
            // so temp poins new_yi-3 to end +3 are created 
            int nb = input.Length;
            float[] output = new float[nb];
            // Three padding slots on each side let the seven-tap window run at k = 0 and at k = nb
            // - 1; the loops below fill them with the first and the last sample.
            int [] inputTemp = new int[nb + 6];
            for (int i = 0; i < nb; i++)
            {
                inputTemp[i + 3] = input[i];
            }
            // The left padding repeats the first sample, inputTemp[3], which is input[0].
            for (int i = 0; i < 3; i++)
            {
                inputTemp[i] = inputTemp[3];
            }
            // The right padding, slots nb + 3 to nb + 5, repeats inputTemp[nb + 2], which is the
            // last sample.
            for (int i = 3; i < 6; i++)
            {
                inputTemp[nb + i] = inputTemp[nb + 2];
            }
            for (int k = 0; k < nb; k++)
            {
                int sum = 0;
                for (int i = 0; i <= 2; i++)
                {
                    // The window for output k is inputTemp[k] to inputTemp[k + 6], centered on
                    // inputTemp[k + 3], which is input[k].
                    sum += coeff[i] * (inputTemp[k + i] / 4);
                }
                for (int i = 4; i <= 6; i++)
                {
                    sum += coeff[i] * (inputTemp[k + i] / 4);
                }
                output[k] = (coeff[3] * (inputTemp[k + 3] / 4) - sum) / 10;

            }
            return output;
        }

        /// <summary>
        /// Windows redraws the child controls at once with the form, and bOpacity's paint draws
        /// the graph that the captures copy. Mono redraws only the form, so the paints still
        /// pending, the combo's inner text box among them, are let through here too.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Application.DoEvents();
        }

        private void bOpacity_Click(object sender, EventArgs e)
        {
            // Toggles between full opacity and half opacity.
            this.Opacity = this.Opacity == 1 ? 0.5 : 1;
        }

        /// <summary>
        /// The graph is drawn straight onto the window, so each repaint of this button, or of the
        /// form under a closed popup, redraws it.
        /// </summary>
        private void bOpacity_Paint(object sender, PaintEventArgs e)
        {
            draw(data, yScale, treshold);
        }

        void FormGraphics_Click(object sender, EventArgs e)
        {
            // Clicking the form moves to the next string and wraps around, e.g. from index 2 of 3
            // back to 0; the index change reloads data through cbInsul_SelectedIndexChanged before
            // this draw.
            cbInsul.SelectedIndex = (cbInsul.SelectedIndex + 1) % cbInsul.Items.Count;
            draw(data, yScale,treshold);

        }

        private void printGraphicToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form is resized to the print size and refreshed, so the graph is redrawn at that
            // size before FormPrint uses printDoc. remainingPagesToBePrinted is not set here, so
            // PrintPage captures the current graph.
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                this.Width = width;
                this.Height = height;
                this.Refresh();
                FormPrint F = new FormPrint(printDoc);
                F.ShowDialog();
            }
        }

        /// <summary>
        /// pagesSelected holds combo indexes counted from 0, remainingPagesToBePrinted counts pages
        /// still to print, and pageNumber is the next position in pagesSelected.
        /// </summary>
        int[] pagesSelected;
        int remainingPagesToBePrinted;
        int pageNumber;

        private void multiplePagesToolStripMenuItem_Click(object sender, EventArgs e)
        {
               
            FormMultiplePagesPrint F = new FormMultiplePagesPrint(cbInsul, yScale);
            F.ShowDialog();
            if(F.DialogResult == DialogResult.Cancel)
                return;
            // The chosen strings and their count are stored before printing, because
            // printDoc_PrintPage consumes them one page at a time.
            pagesSelected = F.selected;
            remainingPagesToBePrinted = F.selected.Length;
            
            pageNumber = 0;

            this.bPrint_Click(sender, e);
        }

        private void bPrint_Click(object sender, EventArgs e)
        {
            try
            {

                this.Width = width;
                this.Height = height;
                this.Refresh();
                // Print raises printDoc_PrintPage once per page until HasMorePages is false; any
                // error is reported and nothing more is printed.
                printDoc.Print();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\nSelect \"Printer Setup/Preview\" from \"File\" ");
            }            
        }

        /// <summary>
        /// In a multi-page run, each page loads the next selected string, selects it, draws and
        /// refreshes, then captures grB. For selected {0, 2}, page 1 shows string 1 with
        /// HasMorePages true and page 2 shows string 3 with HasMorePages false. Outside a run, it
        /// captures the graph as it is.
        /// </summary>
        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            
            if (remainingPagesToBePrinted != 0)
            {
                int no = pagesSelected[pageNumber++];
                // getString counts strings from 1, and the combo counts from 0.
                data = getString(no + 1, FormGraphics.yScale == ScaleMode.Filter);
                cbInsul.SelectedIndex = no;
                draw(data, yScale, treshold);
                this.Refresh();
                e.HasMorePages =  ((--remainingPagesToBePrinted) != 0);    
 
            }
            
            
            // The capture is scaled into width x height at the top-left corner of the page.
            Bitmap bmap = createFormGraphicsBitmap(grB);

            e.Graphics.DrawImage(bmap,
            new Rectangle(0, 0, width, height));
            bmap.Dispose();
        }

        private void saveGraphicToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Forces a 4:3 shape before the capture, e.g. width 800 gives height 600.
            this.Height = (int)(this.Width * 0.75F);
            this.Refresh();
            Bitmap bmap = createFormGraphicsBitmap(grB);

            try
            {
                // create a default filename
                string fileName;
                if (loggerUsed)
                {
                    fileName = this.cbInsul.Text;
                    // Keeps the text two characters after '=', e.g. "Tower = 12A" gives "12A";
                    // empty combo text makes Substring throw ArgumentOutOfRangeException, which is
                    // reported as "Select an insulator".
                    fileName = fileName.Substring(fileName.IndexOf('=')+2);
                }
                else
                {
                    // Without a log, the name is the session name plus the combo label, e.g. "S1
                    // (2 of 5)".
                    fileName = Path.GetFileNameWithoutExtension(prnFile) + 
                        " ("+cbInsul.Text+")";
                }
                this.saveGraphicDialog.FileName = fileName;
                if (DialogResult.OK == saveGraphicDialog.ShowDialog())
                {
                    bmap.Save(saveGraphicDialog.FileName, System.Drawing.Imaging.ImageFormat.Gif);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                MessageBox.Show("Select an insulator");
            }
            catch (Exception ex)
            {
                MessageBox.Show("The graphic could not be saved: " + ex.Message);
            }
            // The capture is disposed whether saving succeeded, failed or was cancelled.
            bmap.Dispose();
        }

        /// <summary>
        /// A null Graphics, before any successful draw, gives a blank 10 x 10 bitmap. Otherwise the
        /// clip area of the window is copied pixel for pixel into a new bitmap through the two
        /// device contexts, which are released before the bitmap Graphics is disposed.
        /// </summary>
        private Bitmap createFormGraphicsBitmap(Graphics graphic)
        {
            if (graphic == null)
            {
                return new Bitmap(10,10);
            }

            RectangleF r = graphic.VisibleClipBounds;
            int width = (int)(r.Width);
            int height = (int)(graphic.VisibleClipBounds.Height);

            Bitmap bitmap = new Bitmap(width, height);
            Graphics screenG = Graphics.FromImage(bitmap);

            IntPtr dc1 = graphic.GetHdc();
            IntPtr dc2 = screenG.GetHdc();

            int rop = (int)CopyPixelOperation.SourceCopy;
            BitBlt(dc2, 0, 0, width, height, dc1, 0, 0, rop);
            graphic.ReleaseHdc(dc1);
            screenG.ReleaseHdc(dc2);
            screenG.Dispose();
            return bitmap;
        }

        /// <summary>
        /// U-Tester ignores this menu. P-Tester cycles Log, Linear, Filter, Log; other devices
        /// switch between Log and Linear. The string is reread because Filter mode changes how
        /// getString scales the data.
        /// </summary>
        private void logLinMenu_Click(object sender, EventArgs e)
        {
            if (device == "UTESTER")
            {
                return;
            }
            switch (yScale)
            {
                case (ScaleMode.Log):
                    yScale = ScaleMode.Linear;
                    lScale.Text = "Linear";
                    break;
                case (ScaleMode.Linear):
                    if (logLinMenu.Text == "&Log/Lin/Fil")
                    {
                        yScale = ScaleMode.Filter;
                        lScale.Text = "Filter";
                    }
                    else
                    {
                        yScale = ScaleMode.Log;
                        lScale.Text = "Log";
                    }
                    break;
                case (ScaleMode.Filter):
                    yScale = ScaleMode.Log;
                    lScale.Text = "Log";
                    break;
            }

            data = getString(cbInsul.SelectedIndex + 1, FormGraphics.yScale == ScaleMode.Filter);
            draw(data,yScale, treshold);
        }

        private void cbInsul_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rereading restores row 1 from the file, so the reference result and its labels are
            // cleared.
            data = getString(cbInsul.SelectedIndex + 1, FormGraphics.yScale == ScaleMode.Filter);
            bRef.ForeColor = Color.Black;
            bRef.Text = "Deviation?";
            lGo_NoGo.Text = "";
            lRefName.Text = "";
            draw(data, yScale, treshold);
        }

        private void FormGraphics_ResizeEnd(object sender, EventArgs e)
        {
            // draw sizes everything from the current client area, so a resize needs a full redraw.
            draw(data, yScale, treshold);
        }

        private void closeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hours are not padded: 3725 gives "1:02:05" and 36000 gives "10:00:00".
        /// </summary>
        private string sec2hhmm(int sec)
        {
            return String.Format("{0}:{1:D2}:{2:D2}", sec / 3600, sec / 60 % 60, sec % 60);
        }

     

        /// <summary>
        /// Sends the forward row to BestRef.getBestRef. A null result is reported as no reference
        /// file and false as no reference with this many points. Otherwise row 1 becomes the
        /// reference curve, and the deviation is shown and judged against the returned threshold.
        /// </summary>
        private void bRef_Click(object sender, EventArgs e)
        {
            int arrayLength = data.GetLength(1);
            float[] dataIn = new float[arrayLength];
            for (int i = 0; i < arrayLength; i++)
            {
                dataIn[i] = data[0, i];
            }
            float[] dataOut;
            string refName;
            float deviation;
            float threshold;
            bool? thresholdOverrun = BestRef.getBestRef(dataIn, out dataOut, out refName, out deviation, out threshold);
            if (!thresholdOverrun.HasValue)
            {
                lGo_NoGo.ForeColor = Color.Blue;
                lGo_NoGo.Text = "No reference found";
                lGo_NoGo.Visible = true;
                MessageBox.Show("No reference file (*.REF)\u00a0found in the current folder.  Create references using the Reference Generator program.");
                return;
            }
            if (!thresholdOverrun.Value)
            {
                lGo_NoGo.ForeColor = Color.Blue;
                lGo_NoGo.Text = "No reference found";
                lGo_NoGo.Visible = true;
                MessageBox.Show("No reference has " + arrayLength + " skirts");
                return;
            }
            lRefName.Text = refName;
            bRef.Text = deviation.ToString("P2");
            // logLinMenu shows the threshold percentage for U-Tester, whose menu click does
            // nothing.
            logLinMenu.Text = threshold.ToString() + " %";
            for (int i = 0; i < arrayLength; i++)
            {
                // The reference replaces the backward curve, so it is drawn as the dashed blue
                // line labelled "Reference".
                this.data[1, i] = dataOut[i];
            }
            // deviation is a fraction shown with P2, while threshold is in percent: a deviation of
            // 0.035 shows "3.50%" and passes a threshold of 5, which becomes 0.05.
            if (deviation > threshold / 100F)
            {
                lGo_NoGo.ForeColor = Color.Red;
                lGo_NoGo.Text = "Deviation above acceptable threshold";
                bRef.ForeColor = Color.Red;
            }
            else
            {
                lGo_NoGo.ForeColor = Color.DarkGreen;
                lGo_NoGo.Text = "This scan deviation is acceptable";
                bRef.ForeColor = Color.DarkGreen;
            }

            lGo_NoGo.Visible = true;


            // Draws linearly without changing yScale; a later reload through the combo or a menu
            // click restores the backward row from the file.
            draw(data, ScaleMode.Linear, 0);

        }
    }
}
