using System.Drawing.Printing;
using System.Windows.Forms;

namespace Tester
{
    /// <summary>
    /// Preview of the graph's print document; its Print button sends the document to the printer
    /// chosen in the print dialog.
    /// </summary>
    public class FormPrint : PrintPreviewDialog
    {
        public FormPrint(PrintDocument document)
        {
            Document = document;
            Width = 700;
            Height = 600;
        }
    }
}
