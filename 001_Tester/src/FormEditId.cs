/*
 * Edits an identification list as a five-column grid. Loading opens a .id file and fills one row
 * per line through Parser. Duplicate copies the last committed row. Save and Close writes every
 * committed row as a fixed-width Unicode line ending in a period, then stores the chosen path in
 * Persist.fileIdName. The constructor first makes sure Default.id exists in the current directory,
 * and nbIds tracks the row count throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Tester
{
    public class FormEditId : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bDuplicate;
        private System.Windows.Forms.Button bClose;
        private System.Windows.Forms.ToolStripStatusLabel tsUserDir;
        private System.Windows.Forms.DataGridView dgId;
        private System.Windows.Forms.OpenFileDialog openFileId;
        private System.Windows.Forms.SaveFileDialog saveFileId;
        private System.Windows.Forms.Label nbIds;
        /// <summary>
        /// These columns are indexed 0 to 4 by bDuplicate_Click and bClose_Click, so their order
        /// must match the widthChar array in bClose_Click.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn line;
        private System.Windows.Forms.DataGridViewTextBoxColumn tower;
        private System.Windows.Forms.DataGridViewTextBoxColumn phase;
        private System.Windows.Forms.DataGridViewTextBoxColumn insulator;
        private System.Windows.Forms.DataGridViewTextBoxColumn userCode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsUserDir = new System.Windows.Forms.ToolStripStatusLabel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bDuplicate = new System.Windows.Forms.Button();
            this.bClose = new System.Windows.Forms.Button();
            this.dgId = new System.Windows.Forms.DataGridView();
            this.openFileId = new System.Windows.Forms.OpenFileDialog();
            this.saveFileId = new System.Windows.Forms.SaveFileDialog();
            this.nbIds = new System.Windows.Forms.Label();
            this.line = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tower = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.phase = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.insulator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.userCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgId)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsUserDir});
            this.statusStrip1.Location = new System.Drawing.Point(0, 527);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 21, 0);
            this.statusStrip1.Size = new System.Drawing.Size(557, 24);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsUserDir
            // 
            this.tsUserDir.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.tsUserDir.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.tsUserDir.Name = "tsUserDir";
            this.tsUserDir.Size = new System.Drawing.Size(122, 19);
            this.tsUserDir.Text = "toolStripStatusLabel1";
            // 
            // bCancel
            // 
            this.bCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCancel.Location = new System.Drawing.Point(9, 455);
            this.bCancel.Margin = new System.Windows.Forms.Padding(4);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(106, 53);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bDuplicate
            // 
            this.bDuplicate.Location = new System.Drawing.Point(181, 456);
            this.bDuplicate.Margin = new System.Windows.Forms.Padding(4);
            this.bDuplicate.Name = "bDuplicate";
            this.bDuplicate.Size = new System.Drawing.Size(127, 53);
            this.bDuplicate.TabIndex = 2;
            this.bDuplicate.Text = "Duplicate";
            this.bDuplicate.UseVisualStyleBackColor = true;
            this.bDuplicate.Click += new System.EventHandler(this.bDuplicate_Click);
            // 
            // bClose
            // 
            this.bClose.Location = new System.Drawing.Point(385, 455);
            this.bClose.Margin = new System.Windows.Forms.Padding(4);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(149, 53);
            this.bClose.TabIndex = 3;
            this.bClose.Text = "Save and Close ...";
            this.bClose.UseVisualStyleBackColor = true;
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // dgId
            // 
            this.dgId.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgId.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            this.dgId.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgId.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.line,
            this.tower,
            this.phase,
            this.insulator,
            this.userCode});
            this.dgId.Location = new System.Drawing.Point(0, 0);
            this.dgId.Margin = new System.Windows.Forms.Padding(4);
            this.dgId.Name = "dgId";
            this.dgId.RowHeadersWidth = 40;
            this.dgId.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgId.Size = new System.Drawing.Size(557, 450);
            this.dgId.TabIndex = 4;
            this.dgId.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgId_RowsAdded);
            this.dgId.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgId_RowsRemoved);
            this.dgId.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgId_EditingControlShowing);
            // 
            // openFileId
            // 
            this.openFileId.DefaultExt = "Id";
            this.openFileId.Filter = "Identification List (*.id)|*.id";
            this.openFileId.Title = "Open an Identification list";
            this.openFileId.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileId_FileOk);
            // 
            // saveFileId
            // 
            this.saveFileId.DefaultExt = "id";
            this.saveFileId.Filter = "Identification List|*.id";
            this.saveFileId.Title = "Save this list of identification";
            // 
            // nbIds
            // 
            this.nbIds.AutoSize = true;
            this.nbIds.Location = new System.Drawing.Point(-3, 9);
            this.nbIds.Name = "nbIds";
            this.nbIds.Size = new System.Drawing.Size(17, 17);
            this.nbIds.TabIndex = 5;
            this.nbIds.Text = "0";
            // 
            // line
            // 
            this.line.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.line.DefaultCellStyle = dataGridViewCellStyle1;
            this.line.DividerWidth = 2;
            this.line.HeaderText = "Line or Substation";
            this.line.MaxInputLength = 12;
            this.line.MinimumWidth = 10;
            this.line.Name = "line";
            this.line.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.line.Width = 153;
            // 
            // tower
            // 
            this.tower.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.tower.DefaultCellStyle = dataGridViewCellStyle2;
            this.tower.DividerWidth = 2;
            this.tower.HeaderText = "Tower or Apparatus";
            this.tower.MaxInputLength = 12;
            this.tower.MinimumWidth = 10;
            this.tower.Name = "tower";
            this.tower.Width = 162;
            // 
            // phase
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.phase.DefaultCellStyle = dataGridViewCellStyle3;
            this.phase.DividerWidth = 2;
            this.phase.HeaderText = "Phase";
            this.phase.MaxInputLength = 2;
            this.phase.MinimumWidth = 10;
            this.phase.Name = "phase";
            this.phase.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.phase.Width = 60;
            // 
            // insulator
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.insulator.DefaultCellStyle = dataGridViewCellStyle4;
            this.insulator.DividerWidth = 2;
            this.insulator.HeaderText = "Insulator or Stack";
            this.insulator.MaxInputLength = 2;
            this.insulator.MinimumWidth = 10;
            this.insulator.Name = "insulator";
            this.insulator.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.insulator.Width = 80;
            // 
            // userCode
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.userCode.DefaultCellStyle = dataGridViewCellStyle5;
            this.userCode.HeaderText = "User Code";
            this.userCode.MaxInputLength = 2;
            this.userCode.Name = "userCode";
            this.userCode.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.userCode.ToolTipText = "Two characters user code";
            this.userCode.Width = 45;
            // 
            // FormEditId
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 551);
            this.Controls.Add(this.nbIds);
            this.Controls.Add(this.dgId);
            this.Controls.Add(this.bClose);
            this.Controls.Add(this.bDuplicate);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.statusStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormEditId";
            this.Text = "Identification List Editor";
            this.Load += new System.EventHandler(this.FormEditId_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgId)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public FormEditId()
        {
            InitializeComponent();
            // creates a file named "Default.id" if it does not exist
            if (!File.Exists("Default.id"))
            {
                // Counting its fields, the line written here has the layout bClose_Click produces:
                // 12 + 13 + 3 + 3 + 3 characters plus the final period, 35 in all.
                StreamWriter swidid = new StreamWriter("Default.id", false, Encoding.Unicode);
                swidid.Write("000000000000 000000000000 00 00 00.\r\n");
                swidid.Flush();
                swidid.Close();
            }
        }

        private void FormEditId_Load(object sender, EventArgs e)
        {
            // The dialog starts in the same current directory where the constructor placed
            // Default.id.
            openFileId.InitialDirectory = Directory.GetCurrentDirectory();
            if (DialogResult.Cancel == openFileId.ShowDialog())
            {
                // Cancelling the open dialog closes the editor at once, with no rows loaded.
                Close();
                return;
            }
            StreamReader sridid = new StreamReader(openFileId.FileName);
            do
            {
                String ligne = sridid.ReadLine();
                // A result of -1 aborts with a message, and 0 stops reading quietly; in both cases
                // rows added before that line stay in the grid. Any other value is handed on to
                // get1Row4Datagrid as the line's format.
                int format = Parser.checkLineFormat(ligne);
                if (format == -1) 
                {
                    sridid.Close();
                    MessageBox.Show("Invalid file format!");
                    return;
                }
                else if (format == 0)
                {
                    sridid.Close();
                    return;
                }
                string[] s = Parser.get1Row4Datagrid(ligne, format);
                dgId.Rows.Add(s);
            } while (sridid.EndOfStream != true);
            sridid.Close();
        }

        private void openFileId_FileOk(object sender, CancelEventArgs e)
        {
            tsUserDir.Text = Path.GetFileName(openFileId.FileName);
        }

        private void dgId_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Rows.Count includes the blank new-row line at the bottom of the grid, hence the
            // minus one; three entered rows give a Count of 4 and show 3.
            nbIds.Text = (dgId.Rows.Count -1).ToString();
        }

        private void dgId_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            nbIds.Text = (dgId.Rows.Count -1).ToString();
        }

        /// <summary>
        /// The editing box takes its column's MaxInputLength, which Mono does not hand on to it.
        /// </summary>
        private void dgId_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ((TextBox)e.Control).MaxLength = ((DataGridViewTextBoxColumn)dgId.CurrentCell.OwningColumn).MaxInputLength;
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bDuplicate_Click(object sender, EventArgs e)
        {
            int ligneFin;
            // Count - 2 is the last committed row, skipping the new-row line; with a Count of 5
            // row 3 is copied. With only the new row present, row 0 is copied instead.
            if (dgId.Rows.Count < 2)
                ligneFin = 0;
            else
                ligneFin = dgId.Rows.Count - 2;
            DataGridViewCellCollection lastCells = dgId.Rows[ligneFin].Cells;
            string[] rowCopy = new string[5];
            for(int i=0; i<5; i++)
            {
                // Cells never filled hold null and are copied as null.
                rowCopy[i] = (string)lastCells[i].Value;
            }
            dgId.Rows.Add(rowCopy);
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == saveFileId.ShowDialog())
            {
                StreamWriter swfid = new StreamWriter(saveFileId.FileName,
                    false, Encoding.Unicode);
                // The bound stops before the trailing new-row line, so it is never written.
                for (int l = 0; l < dgId.Rows.Count -1; l++)
                {
                    DataGridViewCellCollection cells =
                    dgId.Rows[l].Cells;
                    string[] sortie = new string[6];
                    // Each width is one more than the column limit after the first, so padding
                    // leaves a separating space; a tower of "T5" becomes 11 spaces then "T5".
                    int[] widthChar = {12,13,3,3,3};
                    for (int c = 0; c < 5; c++)
                    {
                        String cellValue = (string)cells[c].Value;
                        if (cellValue == null)
                            cellValue = "";
                        sortie[c] = cellValue.Trim().PadLeft(widthChar[c]);
                    }
                    sortie[5] = ".";
                    String ligne = String.Concat(sortie);
                    swfid.WriteLine(ligne);
                }
                // This only runs when the save dialog returns OK; cancelling it leaves the editor
                // open with its rows intact.
                Persist.fileIdName = saveFileId.FileName;
                swfid.Flush();
                swfid.Close();
                Close();
            }
        }
    }
}
