using System;
using System.Windows.Forms;

namespace ElmeZa
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any window is created, or controls keep the classic look.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new JalviBex.ActivationForm());
        }
    }
}
