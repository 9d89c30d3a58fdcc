using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Tester
{
    /// <summary>
    /// Main window: opens the probe check, the identification list editor and the graph of a
    /// session, and converts a dump of the probe into a session report.
    /// </summary>
    public class FormMain : Form
    {
        private System.Windows.Forms.Button bCheckProbe;
        private System.Windows.Forms.Button bEditId;
        private System.Windows.Forms.Button bGraphics;
        private System.Windows.Forms.Button bConvert;
        private System.Windows.Forms.OpenFileDialog openDump;

        public FormMain()
        {
            InitializeComponent();
        }

        private void bCheckProbe_Click(object sender, EventArgs e)
        {
            FormCheckProbe F = new FormCheckProbe();
            F.ShowDialog();
        }

        private void bEditId_Click(object sender, EventArgs e)
        {
            FormEditId F = new FormEditId();
            F.ShowDialog();
        }

        private void bGraphics_Click(object sender, EventArgs e)
        {
            FormGraphics F = new FormGraphics("");
            F.Show();
            // The open dialog runs on load; without a session there is nothing to show.
            if (F.cancelled)
            {
                F.Close();
            }
        }

        /// <summary>
        /// Writes the report beside the dump with the extension .PRN, and appends its sets to the
        /// session's JSON.
        /// </summary>
        private void bConvert_Click(object sender, EventArgs e)
        {
            if (openDump.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string report = Path.ChangeExtension(openDump.FileName, "PRN");
            StreamWriter writer = new StreamWriter(report);
            int[] timeTags;
            int sets = BinToPrn.convertAndStore(File.ReadAllBytes(openDump.FileName), out timeTags, writer);
            if (sets == 0)
            {
                MessageBox.Show("The dump holds no set.");
                return;
            }
            if (sets == -1)
            {
                // The only path on which the writer is left open.
                writer.Close();
                MessageBox.Show("Unknown tester type: the dump cannot be converted.");
                return;
            }
            int written = appendJson(report);
            if (sets == -2)
            {
                MessageBox.Show("The end marker is missing. " + written + " sets are written all the same to " + Path.GetFileName(report) + ".");
                return;
            }
            MessageBox.Show(written + " sets written to " + Path.GetFileName(report) + ".");
        }

        /// <summary>
        /// Reads the sets back from the report as the graph does and appends one insulator a set
        /// to the session's JSON. Returns the number of sets.
        /// </summary>
        private static int appendJson(string report)
        {
            Parser parser = new Parser();
            StreamReader sr = new StreamReader(report);
            parser.firstLine(sr.ReadLine());
            sr.ReadLine();
            DataTemplate root = new DataTemplate();
            root.insulators = new Insulator[parser.nbStrings];
            for (int s = 0; s < parser.nbStrings; s++)
            {
                parser.tagLine(sr.ReadLine());
                sr.ReadLine();
                List<int> forward = new List<int>();
                List<int> backward = new List<int>();
                string line;
                while ((line = sr.ReadLine()) != "")
                {
                    parser.dataLine(line);
                    forward.Add(parser.dataF);
                    backward.Add(parser.dataB);
                }
                Insulator insulator = new Insulator();
                insulator.tester = parser.device[0];
                insulator.dateTime = BinToPrn.getDateTime();
                insulator.dataF = forward.ToArray();
                insulator.dataB = backward.ToArray();
                root.insulators[s] = insulator;
            }
            sr.Close();
            Json.appendJson(root, report);
            return root.insulators.Length;
        }

        private void InitializeComponent()
        {
            this.bCheckProbe = new System.Windows.Forms.Button();
            this.bEditId = new System.Windows.Forms.Button();
            this.bGraphics = new System.Windows.Forms.Button();
            this.bConvert = new System.Windows.Forms.Button();
            this.openDump = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // bCheckProbe
            // 
            this.bCheckProbe.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCheckProbe.Location = new System.Drawing.Point(20, 20);
            this.bCheckProbe.Name = "bCheckProbe";
            this.bCheckProbe.Size = new System.Drawing.Size(220, 50);
            this.bCheckProbe.TabIndex = 0;
            this.bCheckProbe.Text = "Check Probe";
            this.bCheckProbe.UseVisualStyleBackColor = true;
            this.bCheckProbe.Click += new System.EventHandler(this.bCheckProbe_Click);
            // 
            // bEditId
            // 
            this.bEditId.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bEditId.Location = new System.Drawing.Point(20, 80);
            this.bEditId.Name = "bEditId";
            this.bEditId.Size = new System.Drawing.Size(220, 50);
            this.bEditId.TabIndex = 1;
            this.bEditId.Text = "Identification List";
            this.bEditId.UseVisualStyleBackColor = true;
            this.bEditId.Click += new System.EventHandler(this.bEditId_Click);
            // 
            // bGraphics
            // 
            this.bGraphics.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bGraphics.Location = new System.Drawing.Point(20, 140);
            this.bGraphics.Name = "bGraphics";
            this.bGraphics.Size = new System.Drawing.Size(220, 50);
            this.bGraphics.TabIndex = 2;
            this.bGraphics.Text = "Graphics";
            this.bGraphics.UseVisualStyleBackColor = true;
            this.bGraphics.Click += new System.EventHandler(this.bGraphics_Click);
            // 
            // bConvert
            // 
            this.bConvert.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bConvert.Location = new System.Drawing.Point(20, 200);
            this.bConvert.Name = "bConvert";
            this.bConvert.Size = new System.Drawing.Size(220, 50);
            this.bConvert.TabIndex = 3;
            this.bConvert.Text = "Convert dump";
            this.bConvert.UseVisualStyleBackColor = true;
            this.bConvert.Click += new System.EventHandler(this.bConvert_Click);
            // 
            // openDump
            // 
            this.openDump.DefaultExt = "bin";
            this.openDump.Filter = "Probe dump (*.bin)|*.bin;*.BIN";
            this.openDump.Title = "Convert a dump of the probe";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 270);
            this.Controls.Add(this.bCheckProbe);
            this.Controls.Add(this.bEditId);
            this.Controls.Add(this.bGraphics);
            this.Controls.Add(this.bConvert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "Tester";
            this.ResumeLayout(false);
        }
    }
}
