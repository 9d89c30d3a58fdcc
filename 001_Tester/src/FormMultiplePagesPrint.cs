using System;
using System.Windows.Forms;

namespace Tester
{
    /// <summary>
    /// Lists the insulators of the graph's combo; selected holds the 0-based indices of the
    /// ticked ones, in order, after OK.
    /// </summary>
    public class FormMultiplePagesPrint : Form
    {
        public int[] selected = new int[0];
        private CheckedListBox clInsul;
        private Label lScale;
        private Button bOK;
        private Button bCancel;

        public FormMultiplePagesPrint(ComboBox insulators, FormGraphics.ScaleMode scale)
        {
            InitializeComponent();
            foreach (object item in insulators.Items)
            {
                clInsul.Items.Add(item);
            }
            lScale.Text = "Tick the insulators to print, one page each (" + scale + " scale)";
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            selected = new int[clInsul.CheckedIndices.Count];
            clInsul.CheckedIndices.CopyTo(selected, 0);
            Array.Sort(selected);
        }

        private void InitializeComponent()
        {
            this.clInsul = new System.Windows.Forms.CheckedListBox();
            this.lScale = new System.Windows.Forms.Label();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lScale
            // 
            this.lScale.AutoSize = true;
            this.lScale.Location = new System.Drawing.Point(12, 9);
            this.lScale.Name = "lScale";
            // 
            // clInsul
            // 
            this.clInsul.CheckOnClick = true;
            this.clInsul.Location = new System.Drawing.Point(12, 30);
            this.clInsul.Name = "clInsul";
            this.clInsul.Size = new System.Drawing.Size(300, 274);
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(12, 315);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(100, 35);
            this.bOK.Text = "Print";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(212, 315);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(100, 35);
            this.bCancel.Text = "Cancel";
            // 
            // FormMultiplePagesPrint
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(324, 362);
            this.Controls.Add(this.lScale);
            this.Controls.Add(this.clInsul);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "FormMultiplePagesPrint";
            this.Text = "Print multiple pages";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
