using System;
using System.Windows.Forms;
using PrinoVex.Gadgets;
using log4net.Repository;
using log4net;
using log4net.Core;
namespace Split_NSF
{
    /// <summary>
    /// Program Entry Point.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Main Function the Tool Gets Launched From.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Runs only with exactly two arguments, the destination path and then the source path;
            // any other count exits at once with no window.
            if (args.Length == 2)
            {
                string destPath = args[0];
                string srcPath = args[1];

                // Only one instance may run; a second one shows an alert and exits before any UI
                // starts.
                if (Util.checkPrevInstance())
                {
                    Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "Anather instance of PrinoVex NSF Split is already running. Please close the previous instance and try it again.", Choice.OK, IconType.Information);
                    return;

                }
                //To enable visual styles
                Application.EnableVisualStyles();
                // Must run before any window is created, or the call throws.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMainForm(destPath, srcPath));

                //Start With Command Line Argument.
            }
        }
    }
}
