/*
 * Builds Notes mail databases for split tests through one shared session, reads them back as
 * folder-to-subject maps, and drives the main window as a user would. A test makes a folder with
 * NewFolder, a database in it with CreateDatabase, fills it with AddMail, then calls Split;
 * afterwards Contents reopens an output file and Report reads the comparison CSV. During Split a
 * timer closes every other open form and records its text, so modal alerts do not stop the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domino;

namespace Split_NSF.Tests
{
    /// <summary>
    /// Databases made through the Notes stand-in's own calls, and the main window stepped through
    /// as a user does, with each alert read and closed as it opens.
    /// </summary>
    internal static class TestNotes
    {
        /// <summary>
        /// Built once by the static initializer; every helper below opens databases through this
        /// one session.
        /// </summary>
        internal static readonly NotesSession Session = NewSession();

        /// <summary>
        /// Fifteen documents of 2.5 MB in the Inbox: past 30 MB within the demo cap.
        /// </summary>
        internal static readonly Lazy<string> LargeSource = new Lazy<string>(delegate
        {
            // Lazy runs this only on the first read of Value, so later tests reuse the same file.
            string path = Path.Combine(NewFolder(), "Large.nsf");
            NotesDatabase db = CreateDatabase(path);
            for (int i = 0; i < 15; i++)
                AddMail(db, "($Inbox)", "Large " + i, new DateTime(2024, 1, 1), new DateTime(2024, 1, 1), 2621440);
            return path;
        });

        private static NotesSession NewSession()
        {
            NotesSession session = new NotesSessionClass();
            session.Initialize(null);
            return session;
        }

        internal static string NewFolder()
        {
            // The N format gives 32 hex digits with no hyphens, so each call gets its own empty
            // folder under the temp directory.
            string path = Path.Combine(Path.GetTempPath(), "Split_NSF.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        internal static NotesDatabase CreateDatabase(string path)
        {
            return Session.GetDatabase("", path, true);
        }

        internal static void AddMail(NotesDatabase db, string folder, string subject, DateTime? posted, DateTime? delivered, int bodyLength = 10)
        {
            NotesDocument doc = db.CreateDocument();
            doc.ReplaceItemValue("Form", "Memo");
            doc.ReplaceItemValue("Subject", subject);
            // A null date leaves that item out entirely, so tests can make mail with no posted or
            // delivered date.
            if (posted.HasValue)
                doc.ReplaceItemValue("PostedDate", posted.Value);
            if (delivered.HasValue)
                doc.ReplaceItemValue("DeliveredDate", delivered.Value);
            doc.ReplaceItemValue("Body", new string('x', bodyLength));
            doc.Save(true, false, true);
            doc.PutInFolder(folder, true);
        }

        /// <summary>
        /// The subjects in each folder of the database file, opened anew.
        /// </summary>
        internal static Dictionary<string, List<string>> Contents(string path)
        {
            Dictionary<string, List<string>> contents = new Dictionary<string, List<string>>();
            // Passes false rather than true, so the file is only opened, not created; views
            // sharing a name would overwrite one entry.
            foreach (NotesView view in Session.GetDatabase("", path, false).Views)
            {
                List<string> subjects = new List<string>();
                for (NotesDocument doc = view.GetFirstDocument(); doc != null; doc = view.GetNextDocument(doc))
                    subjects.Add((string)((object[])doc.GetItemValue("Subject"))[0]);
                contents[view.Name] = subjects;
            }
            return contents;
        }

        internal static string[] Report(string folder)
        {
            return File.ReadAllLines(Path.Combine(folder, "CompareNSF.csv"));
        }

        /// <summary>
        /// Shows the window, checks the option, clicks Next, sets the input and clicks Start.
        /// Returns the texts of the alerts shown.
        /// </summary>
        internal static List<string> Split(frmMainForm form, Func<SelectSplitOption, RadioButton> option, Action input)
        {
            List<string> alerts = new List<string>();
            form.Show();
            option(form.SelectSplitOptionControl).Checked = true;
            form.SelectSplitOptionControl.btnNext.PerformClick();
            input();
            // While the Start click runs, each modal alert pumps its own message loop, which still
            // fires this timer every 100 ms so CloseAlerts can dismiss it; disposing the timer
            // afterwards stops the ticks.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate { CloseAlerts(form, alerts); };
                timer.Start();
                form.btnStart.PerformClick();
            }
            return alerts;
        }

        private static void CloseAlerts(Form mainForm, List<string> alerts)
        {
            // ToArray takes a snapshot first, because closing a form removes it from
            // Application.OpenForms during the loop.
            foreach (Form alert in Application.OpenForms.Cast<Form>().Where(open => open != mainForm).ToArray())
            {
                FieldInfo text = alert.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                // Forms with a private msgbox_text field report that text; any other form reports
                // its caption.
                alerts.Add(text != null ? (string)text.GetValue(alert) : alert.Text);
                alert.Close();
            }
        }
    }
}
