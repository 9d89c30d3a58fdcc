using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

namespace Tester
{
    partial class FormGraphics
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && 
                (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGraphics));
            this.graphicDataDialog = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.sFile = new System.Windows.Forms.ToolStripStatusLabel();
            this.sNb = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveGraphicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printGraphicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.multiplePagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.logLinMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.lIsoNb = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cbInsul = new System.Windows.Forms.ComboBox();
            this.lScale = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lInvalid = new System.Windows.Forms.Label();
            this.saveGraphicDialog = new System.Windows.Forms.SaveFileDialog();
            this.printDoc = new System.Drawing.Printing.PrintDocument();
            this.bSave = new System.Windows.Forms.Button();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.bOpacity = new System.Windows.Forms.Button();
            this.bRef = new System.Windows.Forms.Button();
            this.lGo_NoGo = new System.Windows.Forms.Label();
            this.lRefName = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // graphicDataDialog
            // 
            this.graphicDataDialog.DefaultExt = "prn";
            resources.ApplyResources(this.graphicDataDialog, "graphicDataDialog");
            this.graphicDataDialog.InitialDirectory = ".";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sFile,
            this.sNb});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // sFile
            // 
            this.sFile.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.sFile.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.sFile.Name = "sFile";
            resources.ApplyResources(this.sFile, "sFile");
            // 
            // sNb
            // 
            this.sNb.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.sNb.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.sNb.Name = "sNb";
            resources.ApplyResources(this.sNb, "sNb");
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.logLinMenu});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveGraphicToolStripMenuItem,
            this.printGraphicToolStripMenuItem,
            this.multiplePagesToolStripMenuItem,
            this.closeToolStripMenuItem1});
            resources.ApplyResources(this.closeToolStripMenuItem, "closeToolStripMenuItem");
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            // 
            // saveGraphicToolStripMenuItem
            // 
            this.saveGraphicToolStripMenuItem.Name = "saveGraphicToolStripMenuItem";
            resources.ApplyResources(this.saveGraphicToolStripMenuItem, "saveGraphicToolStripMenuItem");
            this.saveGraphicToolStripMenuItem.Click += new System.EventHandler(this.saveGraphicToolStripMenuItem_Click);
            // 
            // printGraphicToolStripMenuItem
            // 
            this.printGraphicToolStripMenuItem.Name = "printGraphicToolStripMenuItem";
            resources.ApplyResources(this.printGraphicToolStripMenuItem, "printGraphicToolStripMenuItem");
            this.printGraphicToolStripMenuItem.Click += new System.EventHandler(this.printGraphicToolStripMenuItem_Click);
            // 
            // multiplePagesToolStripMenuItem
            // 
            this.multiplePagesToolStripMenuItem.Name = "multiplePagesToolStripMenuItem";
            resources.ApplyResources(this.multiplePagesToolStripMenuItem, "multiplePagesToolStripMenuItem");
            this.multiplePagesToolStripMenuItem.Click += new System.EventHandler(this.multiplePagesToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem1
            // 
            this.closeToolStripMenuItem1.Name = "closeToolStripMenuItem1";
            resources.ApplyResources(this.closeToolStripMenuItem1, "closeToolStripMenuItem1");
            this.closeToolStripMenuItem1.Click += new System.EventHandler(this.closeToolStripMenuItem1_Click);
            // 
            // logLinMenu
            // 
            resources.ApplyResources(this.logLinMenu, "logLinMenu");
            this.logLinMenu.Name = "logLinMenu";
            this.logLinMenu.Click += new System.EventHandler(this.logLinMenu_Click);
            // 
            // lIsoNb
            // 
            resources.ApplyResources(this.lIsoNb, "lIsoNb");
            this.lIsoNb.BackColor = System.Drawing.Color.White;
            this.lIsoNb.Name = "lIsoNb";
            // 
            // cbInsul
            // 
            resources.ApplyResources(this.cbInsul, "cbInsul");
            this.cbInsul.FormattingEnabled = true;
            this.cbInsul.Name = "cbInsul";
            this.toolTip1.SetToolTip(this.cbInsul, resources.GetString("cbInsul.ToolTip"));
            this.cbInsul.SelectedIndexChanged += new System.EventHandler(this.cbInsul_SelectedIndexChanged);
            // 
            // lScale
            // 
            resources.ApplyResources(this.lScale, "lScale");
            this.lScale.BackColor = System.Drawing.Color.White;
            this.lScale.Name = "lScale";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.Blue;
            this.label2.Name = "label2";
            // 
            // lInvalid
            // 
            resources.ApplyResources(this.lInvalid, "lInvalid");
            this.lInvalid.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lInvalid.Name = "lInvalid";
            // 
            // saveGraphicDialog
            // 
            this.saveGraphicDialog.DefaultExt = "GIF";
            resources.ApplyResources(this.saveGraphicDialog, "saveGraphicDialog");
            this.saveGraphicDialog.InitialDirectory = ".";
            // 
            // printDoc
            // 
            this.printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDoc_PrintPage);
            // 
            // bSave
            // 
            resources.ApplyResources(this.bSave, "bSave");
            this.bSave.Name = "bSave";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.closeToolStripMenuItem1_Click);
            // 
            // printDialog
            // 
            this.printDialog.AllowPrintToFile = false;
            this.printDialog.Document = this.printDoc;
            this.printDialog.UseEXDialog = true;
            // 
            // bOpacity
            // 
            resources.ApplyResources(this.bOpacity, "bOpacity");
            this.bOpacity.Name = "bOpacity";
            this.bOpacity.UseVisualStyleBackColor = true;
            this.bOpacity.Click += new System.EventHandler(this.bOpacity_Click);
            this.bOpacity.Paint += new System.Windows.Forms.PaintEventHandler(this.bOpacity_Paint);
            // 
            // bRef
            // 
            resources.ApplyResources(this.bRef, "bRef");
            this.bRef.Name = "bRef";
            this.bRef.UseVisualStyleBackColor = true;
            this.bRef.Click += new System.EventHandler(this.bRef_Click);
            // 
            // lGo_NoGo
            // 
            resources.ApplyResources(this.lGo_NoGo, "lGo_NoGo");
            this.lGo_NoGo.BackColor = System.Drawing.Color.Transparent;
            this.lGo_NoGo.ForeColor = System.Drawing.Color.Green;
            this.lGo_NoGo.Name = "lGo_NoGo";
            // 
            // lRefName
            // 
            resources.ApplyResources(this.lRefName, "lRefName");
            this.lRefName.BackColor = System.Drawing.Color.Transparent;
            this.lRefName.ForeColor = System.Drawing.Color.Blue;
            this.lRefName.Name = "lRefName";
            // 
            // FormGraphics
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lRefName);
            this.Controls.Add(this.lGo_NoGo);
            this.Controls.Add(this.bRef);
            this.Controls.Add(this.bOpacity);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.lInvalid);
            this.Controls.Add(this.cbInsul);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lScale);
            this.Controls.Add(this.lIsoNb);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormGraphics";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.Load += new System.EventHandler(this.FormGraphics_Load);
            this.ResizeEnd += new System.EventHandler(this.FormGraphics_ResizeEnd);
            this.Click += new System.EventHandler(this.FormGraphics_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.bOpacity_Paint);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private OpenFileDialog graphicDataDialog;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel sFile;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem closeToolStripMenuItem;
        private Label lIsoNb;
        private ToolTip toolTip1;
        private ToolStripMenuItem logLinMenu;
        private Label lScale;
        private Label label1;
        private Label label2;
        private Label lInvalid;
        private ToolStripStatusLabel sNb;
        private SaveFileDialog saveGraphicDialog;
        private System.Drawing.Printing.PrintDocument printDoc;
        private ToolStripMenuItem saveGraphicToolStripMenuItem;
        private ToolStripMenuItem printGraphicToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem1;
        private Button bSave;
        private PrintDialog printDialog;
        private ToolStripMenuItem multiplePagesToolStripMenuItem;
        public ComboBox cbInsul;

        private Button bOpacity;
        private Button bRef;
        private Label lGo_NoGo;
        private Label lRefName;
    }
}
