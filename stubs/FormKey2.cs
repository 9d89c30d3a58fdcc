// Stand-in for the Tester's pass-key (licence) check, whose key and check are not in this
// source. It always refuses: chkKey2() returns false and the dialog says that the key is missing.
using System.Windows.Forms;

namespace Tester
{
    public class FormKey2 : Form
    {
        public FormKey2()
        {
            Label lMissing = new Label();
            lMissing.AutoSize = true;
            lMissing.Location = new System.Drawing.Point(20, 20);
            lMissing.Text = "The pass key is missing.\r\nThe serial port cannot be opened.";
            Button bOk = new Button();
            bOk.Location = new System.Drawing.Point(95, 70);
            bOk.Text = "OK";
            bOk.DialogResult = DialogResult.OK;
            Controls.Add(lMissing);
            Controls.Add(bOk);
            AcceptButton = bOk;
            ClientSize = new System.Drawing.Size(260, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = "Pass key";
        }

        public bool chkKey2()
        {
            return false;
        }
    }
}
