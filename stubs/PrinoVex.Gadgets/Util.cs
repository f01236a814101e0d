// Stand-in for PrinoVex.Gadgets, the maker's shared library of alerts and the single-instance
// check, which is not served anywhere. It holds only the members that Split_NSF calls.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace PrinoVex.Gadgets
{
    public enum Choice
    {
        OK
    }

    public enum IconType
    {
        Information
    }

    public static class Util
    {
        /// <summary>
        /// True when another instance of this program is running. The running instance keeps its
        /// process ID in a file named after the program in the temporary folder.
        /// </summary>
        public static bool checkPrevInstance()
        {
            Process current = Process.GetCurrentProcess();
            string pidFile = Path.Combine(Path.GetTempPath(), Assembly.GetEntryAssembly().GetName().Name + ".pid");
            int pid;
            if (File.Exists(pidFile) && int.TryParse(File.ReadAllText(pidFile), out pid) && pid != current.Id)
            {
                try
                {
                    if (!Process.GetProcessById(pid).HasExited)
                        return true;
                }
                catch (ArgumentException)
                {
                    // No process has that ID any more.
                }
            }
            File.WriteAllText(pidFile, current.Id.ToString());
            return false;
        }

        /// <summary>
        /// A modal message box with the caption, the text, an OK button and the information icon.
        /// </summary>
        public static void ShowAlert(string title, string caption, string text, Choice choice, IconType icon)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
