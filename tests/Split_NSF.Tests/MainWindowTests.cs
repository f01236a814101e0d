/*
 * Drives the splitter through its main window against real Domino databases, the way a user would.
 * Most tests build a source NSF in a fresh folder with TestNotes, then create frmMainForm with a
 * destination folder and the source path. They pick an option in step 1 and set that option's
 * input through TestNotes.Split. Finally they check the returned alert texts, the documents in
 * each output file and the rows of the CompareNSF report. One test instead starts the built
 * program under mono as its own process. The tests share only the Completed text, and each one
 * uses its own folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Domino;
using Xunit;

namespace Split_NSF.Tests
{
    /// <summary>
    /// The start, step 1, the four splits, the status and the demo limit, each run through the
    /// main window the way a user runs it.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// The only alert a finished run should show; whole alert lists are compared with it, so
        /// any extra alert fails the test.
        /// </summary>
        private const string Completed = "The splitting process is completed.";

        /// <summary>
        /// With one argument instead of the expected count, the program must end by itself; the
        /// test only checks that it exits within 30 seconds.
        /// </summary>
        [Fact]
        public void StartWithAWrongArgumentCountExitsWithoutAWindow()
        {
            // The quotes keep a base directory with spaces as one argument to mono, and "onlyone"
            // is the single argument the program receives.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Split_NSF.exe") + "\" onlyone");
            // Starts mono directly instead of through the shell.
            start.UseShellExecute = false;
            using (Process program = Process.Start(start))
            {
                // WaitForExit returns false after 30000 ms if the program still runs; it is then
                // killed before the assertion fails, so no window outlives the test run.
                bool exited = program.WaitForExit(30000);
                if (!exited)
                    program.Kill();
                Assert.True(exited);
            }
        }

        [Fact]
        public void StepOneShowsEachOptionsNoteAndNextShowsThatOptionsInput()
        {
            using (frmMainForm form = new frmMainForm(TestNotes.NewFolder(), "Source.nsf"))
            {
                form.Show();
                SelectSplitOption step1 = form.SelectSplitOptionControl;
                // Each radio button replaces the note text, and the size note's leading space is
                // part of the expected text. The year option is checked last, so Next has to show
                // the year inputs.
                step1.rdbSplitByDate.Checked = true;
                Assert.Equal("Note: Allows user to split the NSF file by specified date.", step1.lblSplitMessage.Text);
                step1.rdbSplitByFolder.Checked = true;
                Assert.Equal("Note: Splits NSF file by folder. Each folder is converted to a new NSF file.", step1.lblSplitMessage.Text);
                step1.rdbSplitBySize.Checked = true;
                Assert.Equal(" Note: Allows user to split the NSF file by size(30 MB to 50 GB).", step1.lblSplitMessage.Text);
                step1.rdbSplitByYear.Checked = true;
                Assert.Equal("Note: Allows user to split the NSF file by specified year.", step1.lblSplitMessage.Text);

                // After Next, step 1 is hidden, both year boxes show, and neither the size box nor
                // the date picker shows.
                step1.btnNext.PerformClick();
                Assert.False(step1.Visible);
                Assert.True(form.nudFromYear.Visible && form.nudToYear.Visible);
                Assert.False(form.nudSize.Visible || form.dtpDate.Visible);
            }
            // A second form is needed because the first one has already left step 1.
            using (frmMainForm form = new frmMainForm(TestNotes.NewFolder(), "Source.nsf"))
            {
                form.Show();
                // Cancel in step 1 closes the whole main window, which leaves it disposed.
                form.SelectSplitOptionControl.btnCancel.PerformClick();
                Assert.True(form.IsDisposed);
            }
        }

        /// <summary>
        /// LargeSource holds 15 Inbox mails, enough that a 30 MB limit needs two files. The first
        /// is named after the source and the second gets "(1)".
        /// </summary>
        [Fact]
        public void SplitBySizeStartsANewFileAsTheCurrentOneNearsTheSize()
        {
            string dest = TestNotes.NewFolder();
            using (frmMainForm form = new frmMainForm(dest, TestNotes.LargeSource.Value))
            {
                // 30 is the lowest size the step 1 note allows (30 MB to 50 GB).
                List<string> alerts = TestNotes.Split(form, step1 => step1.rdbSplitBySize, delegate { form.nudSize.Value = 30; });
                Assert.Equal(new[] { Completed }, alerts);
            }
            // Where the cut falls depends on document sizes, so only checks that both files got
            // mail and that 15 mails were copied in all.
            int first = TestNotes.Contents(Path.Combine(dest, "Large.nsf"))["($Inbox)"].Count;
            int second = TestNotes.Contents(Path.Combine(dest, "Large(1).nsf"))["($Inbox)"].Count;
            Assert.True(first > 0 && second > 0);
            Assert.Equal(15, first + second);
            string[] report = TestNotes.Report(dest);
            // The size report has one column per output file between Total Mails and Sum.
            // Difference is Total minus Sum, here 15 - 15 = 0.
            Assert.Equal("Folder Name,Folder Path,Total Mails,Large,Large(1),Sum,Difference", report[0]);
            Assert.Equal("Inbox,\\\\Inbox,15," + first + "," + second + ",15,0", report[1]);

            // A first document near the size, and a destination that cannot take the file, end
            // with their alerts instead of hanging.
            using (new System.Threading.Timer(delegate { Environment.FailFast("Split by size hung."); }, null, 120000, System.Threading.Timeout.Infinite))
            {
                // The timer set above calls FailFast after 120000 ms, so a hang in either run ends
                // the whole test process instead of blocking it.
                string big = Path.Combine(TestNotes.NewFolder(), "Big.nsf");
                // A single 29 MB document (29 * 1024 * 1024 bytes) against a 30 MB limit must
                // still be copied into Big.nsf by itself, and the run must complete.
                TestNotes.AddMail(TestNotes.CreateDatabase(big), "($Inbox)", "Big", new DateTime(2024, 1, 1), new DateTime(2024, 1, 1), 29 * 1024 * 1024);
                string bigDest = TestNotes.NewFolder();
                using (frmMainForm form = new frmMainForm(bigDest, big))
                    Assert.Equal(new[] { Completed }, TestNotes.Split(form, step1 => step1.rdbSplitBySize, delegate { form.nudSize.Value = 30; }));
                Assert.Equal(new[] { "Big" }, TestNotes.Contents(Path.Combine(bigDest, "Big.nsf"))["($Inbox)"]);

                // An ordinary file at the destination path means no output file can be created
                // there. The run must show the creation alert and then still reach Completed.
                string notAFolder = Path.Combine(TestNotes.NewFolder(), "NotAFolder");
                File.WriteAllText(notAFolder, "");
                using (frmMainForm form = new frmMainForm(notAFolder, TestNotes.LargeSource.Value))
                {
                    List<string> alerts = TestNotes.Split(form, step1 => step1.rdbSplitBySize, delegate { form.nudSize.Value = 30; });
                    Assert.Equal(new[] { "Unable to create file on destination path.", Completed }, alerts);
                }
            }
        }

        /// <summary>
        /// Inbox mails are filed by their second date and Sent mails by their first, since the
        /// second date is null for them.
        /// </summary>
        [Fact]
        public void SplitByDateFilesEachDocumentByItsFoldersDateItem()
        {
            string source = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            // The two Inbox mails have first dates on the opposite side of the cut, so only the
            // second date can place them where the asserts expect.
            TestNotes.AddMail(db, "($Inbox)", "Delivered 2023", new DateTime(2024, 6, 1), new DateTime(2023, 12, 31));
            TestNotes.AddMail(db, "($Inbox)", "Delivered 2024", new DateTime(2023, 6, 1), new DateTime(2024, 1, 1));
            // These Sent mails fall one minute before and one minute after midnight at the cut
            // date.
            TestNotes.AddMail(db, "($Sent)", "Posted 2023", new DateTime(2023, 12, 31, 23, 59, 0), null);
            TestNotes.AddMail(db, "($Sent)", "Posted 2024", new DateTime(2024, 1, 1, 0, 1, 0), null);
            string dest = TestNotes.NewFolder();

            using (frmMainForm form = new frmMainForm(dest, source))
            {
                // With the cut at 1 Jan 2024, "Delivered 2024", dated exactly on that day, goes to
                // the After file, so the cut date itself counts as after.
                List<string> alerts = TestNotes.Split(form, step1 => step1.rdbSplitByDate, delegate { form.dtpDate.Value = new DateTime(2024, 1, 1); });
                Assert.Equal(new[] { Completed }, alerts);
            }
            Dictionary<string, List<string>> before = TestNotes.Contents(Path.Combine(dest, "Before_01-01-2024.nsf"));
            Dictionary<string, List<string>> after = TestNotes.Contents(Path.Combine(dest, "After_01-01-2024.nsf"));
            Assert.Equal(new[] { "Delivered 2023" }, before["($Inbox)"]);
            Assert.Equal(new[] { "Posted 2023" }, before["($Sent)"]);
            Assert.Equal(new[] { "Delivered 2024" }, after["($Inbox)"]);
            Assert.Equal(new[] { "Posted 2024" }, after["($Sent)"]);
            string[] report = TestNotes.Report(dest);
            // The date report lists After before Before. Its Inbox path has a single backslash,
            // unlike the size report. The Total row adds up all 4 source mails.
            Assert.Equal("Folder Name,Folder Path,Source Total Mails,After_01-01-2024,Before_01-01-2024,Sum,Difference", report[0]);
            Assert.Contains("Inbox,\\Inbox,2,1,1,2,0", report);
            Assert.Contains("Total,,4,2,2,4,0", report);
        }

        /// <summary>
        /// The year range 2023 to 2024 includes both ends, and each year gets its own NSF_year
        /// file. The 2022 mail is copied nowhere, so no NSF_2022.nsf exists.
        /// </summary>
        [Fact]
        public void SplitByYearWritesOneFilePerYearInTheRangeAndLeavesTheRestOut()
        {
            string source = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            TestNotes.AddMail(db, "($Inbox)", "2022", new DateTime(2022, 5, 1), new DateTime(2022, 5, 1));
            TestNotes.AddMail(db, "($Inbox)", "2023", new DateTime(2023, 5, 1), new DateTime(2023, 5, 1));
            TestNotes.AddMail(db, "($Inbox)", "2024 a", new DateTime(2024, 5, 1), new DateTime(2024, 5, 1));
            TestNotes.AddMail(db, "($Inbox)", "2024 b", new DateTime(2024, 6, 1), new DateTime(2024, 6, 1));
            string dest = TestNotes.NewFolder();

            using (frmMainForm form = new frmMainForm(dest, source))
            {
                List<string> alerts = TestNotes.Split(form, step1 => step1.rdbSplitByYear, delegate
                {
                    form.nudFromYear.Value = 2023;
                    form.nudToYear.Value = 2024;
                });
                Assert.Equal(new[] { Completed }, alerts);
            }
            Assert.Equal(new[] { "2023" }, TestNotes.Contents(Path.Combine(dest, "NSF_2023.nsf"))["($Inbox)"]);
            Assert.Equal(new[] { "2024 a", "2024 b" }, TestNotes.Contents(Path.Combine(dest, "NSF_2024.nsf"))["($Inbox)"]);
            Assert.False(File.Exists(Path.Combine(dest, "NSF_2022.nsf")));
            string[] report = TestNotes.Report(dest);
            Assert.Equal("Folder Name,Folder Path,Source Total Mails,NSF_2023,NSF_2024,Sum,Difference", report[0]);
            // The per-year counts are 1 and 2, so Sum is 3 and Difference is 4 - 3 = 1: the one
            // 2022 mail left out.
            Assert.Equal("Inbox,\\\\Inbox,4,1,2,3,1", report[1]);
        }

        /// <summary>
        /// Each folder becomes a file named by its plain name. A nested folder such as
        /// Projects\Alpha becomes Alpha.nsf inside a Projects subfolder.
        /// </summary>
        [Fact]
        public void SplitByFolderWritesOneFilePerFolder()
        {
            string source = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            TestNotes.AddMail(db, "($Inbox)", "In", new DateTime(2024, 1, 1), new DateTime(2024, 1, 1));
            TestNotes.AddMail(db, "($Sent)", "Out 1", new DateTime(2024, 1, 2), null);
            TestNotes.AddMail(db, "($Sent)", "Out 2", new DateTime(2024, 1, 3), null);
            TestNotes.AddMail(db, "Projects\\Alpha", "Alpha", new DateTime(2024, 1, 4), new DateTime(2024, 1, 4));
            string dest = TestNotes.NewFolder();

            using (frmMainForm form = new frmMainForm(dest, source))
            {
                // The size value is set here too; RuleTests shows the folder split taking 30 as
                // its limit for rolling over into a new file.
                List<string> alerts = TestNotes.Split(form, step1 => step1.rdbSplitByFolder, delegate { form.nudSize.Value = 30; });
                Assert.Equal(new[] { Completed }, alerts);
            }
            Assert.Equal(new[] { "Out 1", "Out 2" }, TestNotes.Contents(Path.Combine(dest, "Sent.nsf"))["($Sent)"]);
            Assert.Equal(new[] { "In" }, TestNotes.Contents(Path.Combine(dest, "Inbox.nsf"))["($Inbox)"]);
            Assert.Equal(new[] { "Alpha" }, TestNotes.Contents(Path.Combine(dest, "Projects", "Alpha.nsf"))["Projects\\Alpha"]);
            // In the folder report, source folders are prefixed with the source file's name and
            // destinations with the output file's name. Rows follow the folder list order, where
            // system folders precede user folders, and a blank row comes before the totals.
            Assert.Equal(new[]
            {
                "Source Folder Name,Total Mails,Destination Folder Name,Added Mails",
                "Mail\\Sent,2,Sent\\Sent,2",
                "Mail\\Inbox,1,Inbox\\Inbox,1",
                "Mail\\Projects\\Alpha,1,Alpha\\Projects\\Alpha,1",
                ",,,",
                "Source Total,4,Destination Total,4"
            }, TestNotes.Report(dest));
        }

        /// <summary>
        /// Records every text set on three status labels during a run, then checks the final state.
        /// The panel stays visible, the progress bar is hidden at 100, and the status text names
        /// the report path.
        /// </summary>
        [Fact]
        public void StatusMovesDuringARunAndShowsTheReportAtTheEnd()
        {
            string source = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            TestNotes.AddMail(db, "($Inbox)", "In 1", new DateTime(2024, 1, 1), new DateTime(2024, 1, 1));
            TestNotes.AddMail(db, "($Inbox)", "In 2", new DateTime(2024, 1, 2), new DateTime(2024, 1, 2));
            TestNotes.AddMail(db, "Projects", "Project", new DateTime(2024, 1, 3), new DateTime(2024, 1, 3));
            string dest = TestNotes.NewFolder();
            List<string> shown = new List<string>();

            using (frmMainForm form = new frmMainForm(dest, source))
            {
                SplitStatus status = form.SplitStatusControl;
                // Each handler appends the new text, so shown keeps the order of updates across
                // all three labels.
                foreach (Label label in new[] { status.lblFolderNumber, status.lblFolderName, status.lblItemCount })
                    label.TextChanged += delegate(object sender, EventArgs e) { shown.Add(((Label)sender).Text); };
                TestNotes.Split(form, step1 => step1.rdbSplitBySize, delegate { form.nudSize.Value = 30; });

                Assert.True(status.Visible);
                Assert.False(status.pbSplit.Visible);
                Assert.Equal(100, status.pbSplit.Value);
                Assert.Contains(Path.Combine(dest, "CompareNSF.csv"), status.lblStatus.Text);
            }
            // Folder numbers reach 2 for the two folders that hold mail.
            Assert.Contains("Folder Number: 1", shown);
            Assert.Contains("Folder Number: 2", shown);
            Assert.Contains("Folder Name: Inbox", shown);
            Assert.Contains("Folder Name: Projects", shown);
            // IndexOf returns -1 for a missing text, so these checks also need "Documents: 3" to
            // appear. That shows the count runs across folders (2 in Inbox + 1 in Projects) rather
            // than restarting per folder.
            Assert.True(shown.IndexOf("Documents: 1") < shown.IndexOf("Documents: 2"));
            Assert.True(shown.IndexOf("Documents: 2") < shown.IndexOf("Documents: 3"));
        }

        /// <summary>
        /// Of 20 Inbox mails only the first 15 are copied. The report row gives Total 20, the
        /// single file 15, Sum 15 and Difference 20 - 15 = 5.
        /// </summary>
        [Fact]
        public void DemoCopiesOnlyFifteenDocumentsOfAFolder()
        {
            string source = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            for (int i = 0; i < 20; i++)
                TestNotes.AddMail(db, "($Inbox)", "Mail " + i, new DateTime(2024, 1, 1), new DateTime(2024, 1, 1));
            string dest = TestNotes.NewFolder();

            using (frmMainForm form = new frmMainForm(dest, source))
                TestNotes.Split(form, step1 => step1.rdbSplitBySize, delegate { form.nudSize.Value = 30; });

            Assert.Equal(Enumerable.Range(0, 15).Select(i => "Mail " + i), TestNotes.Contents(Path.Combine(dest, "Mail.nsf"))["($Inbox)"]);
            Assert.Equal("Inbox,\\\\Inbox,20,15,15,5", TestNotes.Report(dest)[1]);
        }
    }
}
