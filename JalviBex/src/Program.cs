using System;
using System.Windows.Forms;

namespace JalviBex
{
    /// <summary>
    /// Windows Forms entry point that opens the summary window.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SummaryForm());
        }
    }
}
