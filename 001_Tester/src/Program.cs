using System;
using System.IO;
using System.Windows.Forms;

namespace Tester
{
    static class Program
    {
        /// <summary>
        /// A session file given on the command line, as when one is dropped on the program, opens
        /// its graph; otherwise the main window opens.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0)
            {
                Application.Run(new FormGraphics(Path.GetFullPath(args[0])));
            }
            else
            {
                Application.Run(new FormMain());
            }
        }
    }
}
