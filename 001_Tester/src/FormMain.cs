using System;
using System.Windows.Forms;

namespace Tester
{
    /// <summary>
    /// Main window: opens the probe check, the identification list editor and the graph of a
    /// session.
    /// </summary>
    public class FormMain : Form
    {
        private System.Windows.Forms.Button bCheckProbe;
        private System.Windows.Forms.Button bEditId;
        private System.Windows.Forms.Button bGraphics;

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

        private void InitializeComponent()
        {
            this.bCheckProbe = new System.Windows.Forms.Button();
            this.bEditId = new System.Windows.Forms.Button();
            this.bGraphics = new System.Windows.Forms.Button();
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
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 210);
            this.Controls.Add(this.bCheckProbe);
            this.Controls.Add(this.bEditId);
            this.Controls.Add(this.bGraphics);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "Tester";
            this.ResumeLayout(false);
        }
    }
}
