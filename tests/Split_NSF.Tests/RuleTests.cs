/*
 * Calls the parts the four splits are built from directly, without the main window. Covered are
 * CSVReport's blanks, sums and totals, RegisterDomino's output file naming, folder mapping and
 * folder list, and each split class's folder display name. The folder split is also run by itself
 * for its size rollover and for its copy of a meeting with an attachment. Tests that open
 * databases call LoadDLLOnce first and build sources through TestNotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Domino;
using Xunit;

namespace Split_NSF.Tests
{
    /// <summary>
    /// The rules that the four splits rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// For the size, date and year layouts, blank counts become 0 and "%2F" becomes "/". Sum
        /// adds the per-file columns and Difference is Total minus Sum. Inbox gives 6 + 0 = 6 and
        /// 10 - 6 = 4, while Q1/Q2 gives 4 + 1 = 5 and 4 - 5 = -1. An empty row and a Total row
        /// follow: 14, 10, 1, 11, 3.
        /// </summary>
        [Fact]
        public void SizeDateAndYearReportsFillBlanksAndAddSumDifferenceAndTotal()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "Folder Name", "Folder Path", "Total Mails", "A", "B" })
                table.Columns.Add(column);
            table.Rows.Add("Inbox", "\\\\Inbox", "10", "6", "");
            table.Rows.Add("Q1%2FQ2", "\\\\Q1%2FQ2", "4", "4", "1");
            // Sum and Difference are added after the rows and left empty for CreateCSVfile to
            // fill.
            table.Columns.Add("Sum");
            table.Columns.Add("Difference");
            string path = Path.Combine(TestNotes.NewFolder(), "CompareNSF.csv");

            new CSVReport().CreateCSVfile(table, path, "BySize");

            Assert.Equal(new[]
            {
                "Folder Name,Folder Path,Total Mails,A,B,Sum,Difference",
                "Inbox,\\\\Inbox,10,6,0,6,4",
                "Q1/Q2,\\\\Q1/Q2,4,4,1,5,-1",
                ",,,,,,",
                "Total,,14,10,1,11,3"
            }, File.ReadAllLines(path));
        }

        /// <summary>
        /// Source Total counts Mail\Inbox once even though it spans two rows, so 20 + 5 = 25.
        /// Destination Total adds every Added Mails value, 12 + 3 + 0 = 15, with the blank written
        /// as 0.
        /// </summary>
        [Fact]
        public void FolderReportCountsEachSourceFolderOnceAndEveryDestinationRow()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "Source Folder Name", "Total Mails", "Destination Folder Name", "Added Mails" })
                table.Columns.Add(column);
            table.Rows.Add("Mail\\Inbox", "20", "Inbox\\Inbox", "12");
            table.Rows.Add("Mail\\Inbox", "20", "Inbox(1)\\Inbox", "3");
            table.Rows.Add("Mail\\Sent", "5", "-", "");
            string path = Path.Combine(TestNotes.NewFolder(), "CompareNSF.csv");

            new CSVReport().CreateCSVfile(table, path, "ByFolder");

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("Mail\\Sent,5,-,0", lines[3]);
            Assert.Equal("Source Total,25,Destination Total,15", lines.Last());
        }

        /// <summary>
        /// Each call returns the full path of a new file in dest. A repeated name gets (1), then
        /// (2), and a backslash in the name becomes an underscore with ".nsf" appended.
        /// </summary>
        [Fact]
        public void EmptyDestinationFilesGetUniqueNamesFromTheirTemplate()
        {
            RegisterDomino regDom = new RegisterDomino();
            Assert.True(regDom.LoadDLLOnce());
            string dest = TestNotes.NewFolder();

            string first = regDom.createEmptyNSFfile("Mail.nsf", dest, "DefaultMailTemplate");
            string second = regDom.createEmptyNSFfile("Mail.nsf", dest, "DefaultMailTemplate");
            string third = regDom.createEmptyNSFfile("Mail.nsf", dest, "DefaultMailTemplate");
            string names = regDom.createEmptyNSFfile("Contacts\\Work", dest, "Names");

            Assert.Equal(new[] { "Mail.nsf", "Mail(1).nsf", "Mail(2).nsf", "Contacts_Work.nsf" }, new[] { first, second, third, names }.Select(Path.GetFileName));
            // Here the path of an existing file is passed as the destination folder, and the call
            // returns null.
            Assert.Null(regDom.createEmptyNSFfile("Mail.nsf", first, "DefaultMailTemplate"));
            // The template decides the kind of database: only the one made from "Names" is a
            // private address book. The title is the file name without ".nsf".
            Assert.False(regDom.initializeDB(third).IsPrivateAddressBook);
            Assert.True(regDom.initializeDB(names).IsPrivateAddressBook);
            Assert.Equal("Mail(1)", regDom.initializeDB(second).Title);
        }

        /// <summary>
        /// Each case gives the input folder, the expected mapped name and the expected system flag.
        /// ($...) folders and "My Contacts" count as system folders and keep their name, while
        /// Projects\Alpha is a user folder.
        /// </summary>
        [Fact]
        public void SystemFoldersMapToTheirConfiguredFolderAndUserFoldersKeepTheirName()
        {
            RegisterDomino regDom = new RegisterDomino();
            string[][] cases =
            {
                new[] { "($Inbox)", "($Inbox)", "True" },
                new[] { "($Sent)", "($Sent)", "True" },
                new[] { "($Meetings)", "($Meetings)", "True" },
                new[] { "My Contacts", "My Contacts", "True" },
                new[] { "Projects\\Alpha", "Projects\\Alpha", "False" }
            };
            foreach (string[] folder in cases)
            {
                ThreadParam param = new ThreadParam();
                param.t_PutInFolder = folder[0];
                string putInFolder = null;
                regDom.InitFolderProperties(ref param, ref putInFolder);
                Assert.Equal(folder[1], putInFolder);
                Assert.Equal(folder[2], param.t_isSystemFolder.ToString());
            }
        }

        /// <summary>
        /// ($All), ($Sent) and ($Inbox) come first in that order, whatever order they were created
        /// in, and appear once each. User folders follow in creation order, and ($Alarms) is left
        /// out.
        /// </summary>
        [Fact]
        public void FolderListStartsWithTheSystemFoldersAndSkipsAlarmsAndRepeats()
        {
            RegisterDomino regDom = new RegisterDomino();
            Assert.True(regDom.LoadDLLOnce());
            string path = Path.Combine(TestNotes.NewFolder(), "Mail.nsf");
            NotesDatabase db = TestNotes.CreateDatabase(path);
            foreach (string folder in new[] { "Projects", "($Alarms)", "($Inbox)", "Archive\\2023", "($All)", "($Sent)" })
                db.EnableFolder(folder);

            ArrayList folders = regDom.GetALLFolders(regDom.initializeDB(path));

            Assert.Equal(new[] { "($All)", "($Sent)", "($Inbox)", "Projects", "Archive\\2023" }, folders.Cast<string>());
        }

        /// <summary>
        /// All four split classes turn "($Name)" into "Name" for display and leave user folder
        /// paths unchanged.
        /// </summary>
        [Fact]
        public void EverySplitShowsSystemFoldersByTheirPlainName()
        {
            SplitStatus status = new SplitStatus();
            List<Func<string, string>> retFolNames = new List<Func<string, string>>
            {
                new SplitBySize(status).retFolName,
                new SplitByDate(status).retFolName,
                new SplitByYear(status).retFolName,
                new SplitByFolder(status).retFolName
            };
            foreach (Func<string, string> retFolName in retFolNames)
            {
                Assert.Equal("Inbox", retFolName("($Inbox)"));
                Assert.Equal("ToDo", retFolName("($ToDo)"));
                Assert.Equal("Projects\\Alpha", retFolName("Projects\\Alpha"));
            }
        }

        /// <summary>
        /// With a 30 MB limit, the 15 Inbox mails of the large source spill from Inbox.nsf into
        /// Inbox(1).nsf. Each output file gets its own report row, and the source total still
        /// counts 15 once.
        /// </summary>
        [Fact]
        public void SplitByFolderRollsAFolderOverIntoANewFilePastTheSize()
        {
            string source = TestNotes.LargeSource.Value;
            RegisterDomino regDom = new RegisterDomino();
            Assert.True(regDom.LoadDLLOnce());
            NotesDatabase srcDB = regDom.initializeDB(source);
            string dest = TestNotes.NewFolder();

            new SplitByFolder(new SplitStatus()).splitByFolder(srcDB, dest, source, 30, regDom.GetALLFolders(srcDB), regDom);

            int first = TestNotes.Contents(Path.Combine(dest, "Inbox.nsf"))["($Inbox)"].Count;
            int second = TestNotes.Contents(Path.Combine(dest, "Inbox(1).nsf"))["($Inbox)"].Count;
            Assert.True(first > 0 && second > 0);
            string[] report = TestNotes.Report(dest);
            Assert.Equal("Large\\Inbox,15,Inbox\\Inbox," + first, report[1]);
            Assert.Equal("Large\\Inbox,15,Inbox(1)\\Inbox," + second, report[2]);
            Assert.Equal("Source Total,15,Destination Total,15", report.Last());
        }

        /// <summary>
        /// A meeting filed in ($Meetings) must come out in Meetings.nsf with the same UniversalID.
        /// It must hold exactly one Subject and one $FILE item, so nothing was copied twice, and
        /// its attachment must extract with its original text.
        /// </summary>
        [Fact]
        public void AMeetingKeepsItsUniversalIDAndAttachmentInTheSplitFile()
        {
            string folder = TestNotes.NewFolder();
            string source = Path.Combine(folder, "Mail.nsf");
            string agenda = Path.Combine(folder, "agenda.txt");
            File.WriteAllText(agenda, "1. Budget");
            NotesDatabase db = TestNotes.CreateDatabase(source);
            NotesDocument meeting = db.CreateDocument();
            meeting.ReplaceItemValue("Subject", "Planning");
            meeting.ReplaceItemValue("StartDate", new DateTime(2024, 3, 1));
            meeting.CreateRichTextItem("Body").EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", agenda, "agenda.txt");
            // The document is saved before PutInFolder, so it exists in the database when it is
            // filed.
            meeting.Save(true, false, true);
            meeting.PutInFolder("($Meetings)", true);
            RegisterDomino regDom = new RegisterDomino();
            Assert.True(regDom.LoadDLLOnce());
            NotesDatabase srcDB = regDom.initializeDB(source);
            string dest = TestNotes.NewFolder();

            new SplitByFolder(new SplitStatus()).splitByFolder(srcDB, dest, source, 30, regDom.GetALLFolders(srcDB), regDom);

            NotesView copied = TestNotes.Session.GetDatabase("", Path.Combine(dest, "Meetings.nsf"), false).GetView("($Meetings)");
            NotesDocument copy = copied.GetFirstDocument();
            Assert.Equal(meeting.UniversalID, copy.UniversalID);
            string[] names = ((object[])copy.Items).Cast<NotesItem>().Select(item => item.Name).ToArray();
            Assert.Equal(1, names.Count(name => name == "Subject"));
            Assert.Equal(1, names.Count(name => name == "$FILE"));
            string extracted = Path.Combine(folder, "extracted.txt");
            copy.GetAttachment("agenda.txt").ExtractFile(extracted);
            Assert.Equal("1. Budget", File.ReadAllText(extracted));
        }
    }
}
