using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Tester
{
    /// <summary>
    /// Preview of the graph's print document, from which the user prints it on the printer chosen
    /// in the print dialog.
    /// </summary>
    public class FormPrint : Form
    {
        private PrintDocument document;
        private PreviewPageInfo[] pages;
        private int pageNumber;
        private System.Windows.Forms.PictureBox pbPage;
        private System.Windows.Forms.Button bPrint;
        private System.Windows.Forms.Button bClose;

        /// <summary>
        /// The pages copy the graph window from the screen, so they are made once, before this
        /// window shows, and the pages shown are the ones printed.
        /// </summary>
        public FormPrint(PrintDocument document)
        {
            InitializeComponent();
            this.document = document;
            PreviewPrintController preview = new PreviewPrintController();
            document.PrintController = preview;
            document.Print();
            // Mono's print dialog gives the document a controller that shows a "Printing" window
            // over the graph window, which the graph's next pages would copy as stray pixels. The
            // document goes back to a plain controller.
            document.PrintController = new StandardPrintController();
            pages = preview.GetPreviewPageInfo();
            pbPage.Image = pages[0].Image;
        }

        private void bPrint_Click(object sender, EventArgs e)
        {
            PrintDocument shownPages = new PrintDocument();
            shownPages.DocumentName = document.DocumentName;
            shownPages.PrinterSettings = document.PrinterSettings;
            shownPages.DefaultPageSettings = document.DefaultPageSettings;
            shownPages.PrintPage += new PrintPageEventHandler(printShownPage);
            pageNumber = 0;
            shownPages.Print();
            Close();
        }

        private void printShownPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.DrawImage(pages[pageNumber].Image, e.PageBounds);
            e.HasMorePages = ++pageNumber < pages.Length;
        }

        private void InitializeComponent()
        {
            this.pbPage = new System.Windows.Forms.PictureBox();
            this.bPrint = new System.Windows.Forms.Button();
            this.bClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pbPage
            // 
            this.pbPage.BackColor = System.Drawing.Color.White;
            this.pbPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbPage.Location = new System.Drawing.Point(12, 12);
            this.pbPage.Name = "pbPage";
            this.pbPage.Size = new System.Drawing.Size(425, 550);
            this.pbPage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // bPrint
            // 
            this.bPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPrint.Location = new System.Drawing.Point(12, 572);
            this.bPrint.Name = "bPrint";
            this.bPrint.Size = new System.Drawing.Size(100, 35);
            this.bPrint.Text = "Print";
            this.bPrint.Click += new System.EventHandler(this.bPrint_Click);
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bClose.Location = new System.Drawing.Point(337, 572);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(100, 35);
            this.bClose.Text = "Close";
            // 
            // FormPrint
            // 
            this.CancelButton = this.bClose;
            this.ClientSize = new System.Drawing.Size(449, 619);
            this.Controls.Add(this.pbPage);
            this.Controls.Add(this.bPrint);
            this.Controls.Add(this.bClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "FormPrint";
            this.Text = "Print Preview";
            this.ResumeLayout(false);
        }
    }
}
