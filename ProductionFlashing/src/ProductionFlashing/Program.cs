/*
 * Starts the Windows Forms application and runs MainForm until that form closes.
 */
using System;
using System.Windows.Forms;

namespace ProductionFlashing
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            // This must run before any control is created, or controls keep the classic look.
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
