/*
 * Splits a Notes mail database into destination databases that each stay under a chosen size in
 * megabytes, folder by folder, and writes a CompareNSF.csv report of the counts. splitBySize
 * stores the paths and size in fields and hands the folder list to WriteMailInDstFile, which walks
 * each folder's view on the calling thread and queues its documents to AddMailToDest on the thread
 * pool. The loop and the workers share the static m_Counter and the m_resetEvent signal, so a
 * document is queued only after the previous copy has finished. They also share m_objNotesDBDst,
 * which the loop swaps for a new file from RegisterDomino when the current file nears the limit.
 * Progress, label and count updates reach the SplitStatus control through events that the
 * constructor wires to the private handlers at the end of the class.
 */
using Domino;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PrinoVex.Gadgets;

namespace Split_NSF
{
    /// <summary>
    /// One instance keeps the state of a single split: the current destination database, the
    /// running counts and the progress values that the handlers below read when their events are
    /// raised. The in-flight copy counter and the file lock are static, so they are shared by every
    /// instance in the process.
    /// </summary>
    class SplitBySize
    {
        /// <summary>
        /// The delegates without arguments carry no data; their handlers read the current values
        /// from fields such as m_percent, m_NsfName, m_iFoldCnt and m_folderName, so those fields
        /// must be set before the matching event is raised.
        /// </summary>
        internal delegate void PercentIncrement();
        internal delegate void LabelUpdate();
        internal delegate void OnHideProgressBar();
        /// <summary>
        /// Carries the running item count, the plain name of the folder and the destination file
        /// name without extension; the constructor routes it to SplitStatus.UpdateItemCntByDate.
        /// </summary>
        internal delegate void UpdateItemCountByDate(long itemCount, string folderName, string nsfName);
        internal delegate void EnableHelp();
        /// <summary>
        /// Signature for eAddRowInCSV, which passes one row of values; the constructor attaches no
        /// handler to that event.
        /// </summary>
        internal delegate void CompareCSVEntry(ArrayList ArrRowValue);

        public NotesSession m_objNotesSession = null;
        /// <summary>
        /// The destination database that copies are written to. WriteMailInDstFile replaces it with
        /// the newly initialized database at each rollover, and AddMailToDest reads it from pool
        /// threads, so a copy queued after the swap lands in the new file.
        /// </summary>
        public NotesDatabase m_objNotesDBDst = null;
        /// <summary>
        /// The source database. The trash branch of WriteMailInDstFile reads its view from this
        /// field rather than from its parameter, so splitBySize must set it before the copy starts.
        /// </summary>
        public NotesDatabase m_objNotesDBsrc = null;
        public NotesDocument m_objNotesDocSrc = null;
        public NotesDocument m_objNotesDocDst = null;
        /// <summary>
        /// Filled by bgview_DoWork on a worker thread and read by WriteMailInDstFile once isdone is
        /// true; it holds null after a failed GetView.
        /// </summary>
        public NotesView m_objNotesVwSrc = null;

        public event PercentIncrement percentEvent;
        public event LabelUpdate labelEvent;
        public event OnHideProgressBar hideProgressBarEvent;
        public event UpdateItemCountByDate itemCntByDateEvent;
        /// <summary>
        /// Raised at the end of splitBySizeSingleThread only when a handler is attached; unlike the
        /// four events above it, nothing in the constructor subscribes to it.
        /// </summary>
        public event EnableHelp EnableHelpDelegate;
        public event CompareCSVEntry eAddRowInCSV;
        /// <summary>
        /// The destination path passed to splitBySize. It is assigned only there, so it keeps
        /// pointing at the first destination file after any rollover.
        /// </summary>
        private string m_destNsfPath;
        private string m_SrcNsfPath;
        private SplitStatus SplitStatusControl;
        /// <summary>
        /// Per-folder mail tally for progress reporting: reset at the start of each folder and on
        /// rollover, set from the running total in the copy loop, and raised by the pool workers in
        /// AddMailToDest.
        /// </summary>
        private int m_iflMails = 0;
        /// <summary>
        /// Copies saved into the current destination file for the current folder. Pool workers
        /// raise it with Interlocked.Increment after a successful save; WriteMailInDstFile writes
        /// it to the report, resets it per folder and on rollover, and allows a rollover only while
        /// it is above zero.
        /// </summary>
        private int f_ifileCnt;
        int i_folmail;

        /// <summary>
        /// Number of folders started by this instance; it is not reset between calls and is shown
        /// on the status label.
        /// </summary>
        int m_iFoldCnt = 0;
        /// <summary>
        /// Set by bgview_DoWork when its view lookup ends, whether or not it failed;
        /// WriteMailInDstFile clears it before starting the worker and pumps messages until it
        /// turns true.
        /// </summary>
        bool isdone = false;
        /// <summary>
        /// Progress value in whole percent, pushed to the status control by
        /// SplitBySize_percentEvent.
        /// </summary>
        int m_percent;
        /// <summary>
        /// Split size in megabytes as chosen by the caller; the copy loop converts it to bytes with
        /// * 1024 * 1024, so 500 becomes 524,288,000.
        /// </summary>
        int m_lSizeToSplit;
        /// <summary>
        /// Source folder being processed; bgview_DoWork reads it as the view name, and the label
        /// and count handlers show it through retFolName.
        /// </summary>
        string m_folderName;
        /// <summary>
        /// File name, without extension, of the destination database being written; updated on
        /// rollover and shown on the label.
        /// </summary>
        string m_NsfName;

        int flg = 0;
        /// <summary>
        /// Number of copies registered but not yet finished. The copy loop raises it before queuing
        /// a document and AddMailToDest lowers it in its finally block; being static, it counts the
        /// copies of every instance together.
        /// </summary>
        static int m_Counter = 0;
        public bool is_applylock = false;
        private object m_LockObject = new object();
        /// <summary>
        /// Static lock taken by the copy loop around the size check and rollover, so two loops in
        /// the process never run that step at the same time.
        /// </summary>
        private static readonly object m_file_object = new object();
        private static readonly object m_Mail_object = new object();
        /// <summary>
        /// Rebuilt for each document so that Length reflects the destination file on disk at that
        /// moment; after a rollover it points at the new file.
        /// </summary>
        FileInfo objfileinfo;

        /// <summary>
        /// Handed to SplitStatus.HideProgressBar together with the report path when the progress
        /// bar is hidden.
        /// </summary>
        internal DataTable m_objCompareTable = new DataTable();
        /// <summary>
        /// Signalled by every finished copy in AddMailToDest and reset by the copy loop before it
        /// waits, so each WaitOne returns after at least one copy has ended, and the loop then
        /// checks m_Counter again.
        /// </summary>
        ManualResetEvent m_resetEvent = null;
        /// <summary>
        /// Wires the four progress events to the private handlers at the end of this class, each of
        /// which forwards to the given SplitStatus control; the handlers use that control without a
        /// null check.
        /// </summary>
        public SplitBySize(SplitStatus f_SplitStatusControl)
        {
            this.SplitStatusControl = f_SplitStatusControl;
            this.percentEvent += new PercentIncrement(SplitBySize_percentEvent);
            this.labelEvent += new LabelUpdate(SplitBySize_labelEvent);
            this.hideProgressBarEvent += new OnHideProgressBar(SplitBySize_hideProgressBarEvent);
            this.itemCntByDateEvent += new UpdateItemCountByDate(SplitBySize_itemCntByDateEvent);

        }
        /// <summary>
        /// Entry point for one split. It stores its arguments in the fields that the copy loop and
        /// its workers read, runs the copy only when at least one folder is given, and afterwards
        /// warns the user when no file exists at the first destination path. f_selSize is in
        /// megabytes. Exceptions are logged rather than thrown, and the Attachments folder is
        /// removed in every case.
        /// </summary>
        internal void splitBySize(NotesDatabase p_objNotesDBsrc, NotesDatabase p_objNotesDBDst, string f_destNSFPath, int f_selSize, string p_srcPath, ArrayList FolderList, RegisterDomino objregDom)
        {
            try
            {
                this.m_SrcNsfPath = p_srcPath;
                this.m_destNsfPath = f_destNSFPath;
                this.m_lSizeToSplit = f_selSize;
                this.m_objNotesDBDst = p_objNotesDBDst;
                this.m_objNotesDBsrc = p_objNotesDBsrc;

                // With an empty list nothing is copied and no report is written, but the existence
                // check below still runs.
                if (FolderList.Count != 0)
                {
                    WriteMailInDstFile(this.m_objNotesDBsrc, this.m_objNotesDBDst, this.m_lSizeToSplit, FolderList, this.m_SrcNsfPath, this.m_destNsfPath, objregDom);
                }

                // Checks only the first destination path, since m_destNsfPath is not changed by
                // rollovers.
                if (!File.Exists(this.m_destNsfPath))
                {
                    Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "Unable to create file on destination path.", Choice.OK, IconType.Information);
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("SplitBySize-> splitBySize() -> " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                // Delete attachment folder after split /migration
                String filepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Attachments";
                // Deleted with anything left in it, so a leftover file cannot throw from here.
                if (Directory.Exists(filepath))
                {
                    // The folder sits beside the running assembly, not beside the destination
                    // files.
                    Directory.Delete(filepath, true);
                }
            }
        }
        /// <summary>
        /// Completion step for a split run on its own thread. The argument must be a
        /// ThreadDataSingleThread, and a wrong type is logged as an exception. Whatever happens,
        /// the finally block sets progress to 100, hides the progress bar, tells the user the split
        /// has finished and, when a handler is attached, raises EnableHelpDelegate.
        /// </summary>
        void splitBySizeSingleThread(Object obj)
        {
            try
            {
                ThreadDataSingleThread td = (ThreadDataSingleThread)obj;               
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error((System.DateTime.Now.ToString() + "SplitBySize    ->  splitBySize    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message));
            }
            finally
            {
                System.Windows.Forms.Application.DoEvents();
                // The folder loop stops the bar at 99, so this is the step that shows 100.
                m_percent = 100;
                // Both events carry the constructor's handlers, so they are invoked here without a
                // null check.
                percentEvent();
                hideProgressBarEvent();
                Message.objLogFile.Debug("Split Done.................." + System.DateTime.Now);
                PrinoVex.Gadgets.Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "The splitting process is completed.", PrinoVex.Gadgets.Choice.OK, PrinoVex.Gadgets.IconType.Information);

                if (this.EnableHelpDelegate != null)
                    this.EnableHelpDelegate();

            }
        }
        /// <summary>
        /// Sets one column of a report row. A column name the table lacks makes the DataRow indexer
        /// throw; that is logged and the row is left as it was, so a missing column never stops the
        /// split.
        /// </summary>
        public void AddDataRow(ref DataRow p_Row, string p_ColName, string p_ColValue)
        {
            try
            {
                p_Row[p_ColName] = p_ColValue;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("AddDataRow" + ex.Message);
                Message.objLogFile.Debug("AddDataRow" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Maps the Notes system folder names written as "($Name)" to their plain names, for
        /// example "($Inbox)" to "Inbox" and "($JunkMail)" to "JunkMail". Any other string,
        /// including a nested path such as "Projects\Alpha", comes back unchanged; a null argument
        /// matches no case and is returned as null.
        /// </summary>
        public string retFolName(string f_foldername)
        {
            try
            {

                switch (f_foldername)
                {
                    case "($Sent)":
                        f_foldername = "Sent";
                        break;

                    case "($All)":
                        f_foldername = "All";
                        break;

                    case "($Inbox)":
                        f_foldername = "Inbox";
                        break;

                    case "($Trash)":
                        f_foldername = "Trash";
                        break;

                    case "($Journal)":
                        f_foldername = "Journal";
                        break;

                    case "($JunkMail)":
                        f_foldername = "JunkMail";
                        break;

                    case "($Drafts)":
                        f_foldername = "Drafts";
                        break;

                    case "($Meetings)":
                        f_foldername = "Meetings";
                        break;

                    case "($ToDo)":
                        f_foldername = "ToDo";
                        break;

                    case "($Alarms)":
                        f_foldername = "Alarms";
                        break;
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitByDate    ->  retFolName()    ->  " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }
            return f_foldername;

        }
        /// <summary>
        /// Copies every listed folder of the source into the destination, starting a new
        /// destination file whenever the current one nears the size limit, and records counts in a
        /// report table written as CompareNSF.csv. Documents are walked in view order on this
        /// thread and copied by AddMailToDest on the thread pool, one at a time. p_lSizeToSplit is
        /// overwritten inside the loop from m_lSizeToSplit, and p_strDstNSFPath moves to each new
        /// file. A failure in one folder is logged and the next folder is tried.
        /// </summary>
        public void WriteMailInDstFile(NotesDatabase p_objNotesDBsrc, NotesDatabase p_objNotesDBDst, long p_lSizeToSplit, ArrayList p_ArrFolList, string p_srcNSFPath, string p_strDstNSFPath, RegisterDomino objregDom)
        {
            Message.objLogFile.Debug("\n\n total folders= " + p_ArrFolList.Count + "\n\n");
            NotesView objNotesView = null;
            NotesDocument objNotesDocSrc = null;
            // Destination file length plus the next document's size, in bytes, recomputed for each
            // document.
            long fileLength = 0;
            int docSize = 0;
            // Running count of documents queued across all folders of this call; it is not reset
            // per folder.
            int f_ifolcnt = 0;
            // Destination folder name for the current source folder, filled by
            // InitFolderProperties on the first document and then made unique; every document of
            // the folder is filed under it.
            String folderpath = "";
            System.Data.DataTable objTableResult = new System.Data.DataTable();
            objTableResult.Clear();
            System.Data.DataRow objRow = null;
            // Three fixed columns, then one column per destination file, named after that file
            // without extension; each rollover adds another such column, so the table widens as
            // files are created.
            objTableResult.Columns.Add("Folder Name");
            objTableResult.Columns.Add("Folder Path");
            objTableResult.Columns.Add("Total Mails");
            objTableResult.Columns.Add(Path.GetFileNameWithoutExtension(p_strDstNSFPath));
            m_NsfName = Path.GetFileNameWithoutExtension(p_strDstNSFPath);
            try
            {
                // Starts signalled, so the size check's wait on the first document does not block
                // before any copy has finished.
                m_resetEvent = new ManualResetEvent(true);
                double percentDifference = 0;

                // Destination folder names already used in this call; a name found here gets a
                // "(n)" suffix before it is used again.
                ArrayList arrMailExist = new ArrayList();

                foreach (String objFolder in p_ArrFolList)
                {
                    try
                    {
                        // Both counts start from zero for each folder, so a file's column in a row
                        // holds the copies of that folder only.
                        m_iflMails = 0;
                        f_ifileCnt = 0;
                        // Shows the running total before any copy of this folder, with the
                        // folder's plain name.
                        SplitBySize_itemCntByDateEvent(f_ifolcnt, this.retFolName(objFolder), Path.GetFileNameWithoutExtension(p_strDstNSFPath));
                        double dDifference = 0;

                        // Each folder moves the progress bar by 99 / folder count, so the last
                        // folder brings it to 99. The final jump to 100 is made elsewhere.
                        dDifference = (99d / p_ArrFolList.Count);

                        percentDifference = percentDifference + dDifference;

                        // Truncation keeps the bar from passing 99: with 3 folders the steps are
                        // 33, 66, 99, and with 4 folders 24, 49, 74, 99. The value is set when a
                        // folder starts, not when it ends.
                        this.m_percent = System.Convert.ToInt32(Math.Truncate(percentDifference));

                        SplitBySize_percentEvent();
                        m_iFoldCnt++;

                        m_folderName = objFolder;

                        objRow = objTableResult.NewRow();

                        // Folder Name holds only the part after the last backslash, while Folder
                        // Path keeps the whole name with two leading backslashes; for
                        // "Projects\Alpha" these are "Alpha" and "\\Projects\Alpha". Folder Path
                        // is overwritten later with the destination name actually used.
                        String[] folNameArray = objFolder.Split('\\');
                        string folderName = retFolName(folNameArray[folNameArray.Length - 1]);
                        AddDataRow(ref objRow, "Folder Name", folderName);
                        AddDataRow(ref objRow, "Folder Path", "\\\\" + retFolName(objFolder));

                        folderpath = "";
                        int cnt = 0;
                        // Updates the label with the current file, the folder count and this
                        // folder's name before its view is opened.
                        SplitBySize_labelEvent();

                        if (p_objNotesDBsrc != null)
                        {
                            Message.objLogFile.Debug("Getting view of " + objFolder);
                            try
                            {
                                // Trash is read from the $SoftDeletions view of the source
                                // database in the field, not from a view named after the folder.
                                if (objFolder == "($Trash)")
                                {
                                    objNotesView = this.m_objNotesDBsrc.GetView("$SoftDeletions");
                                }
                                else
                                {
                                    // isdone is cleared before the worker starts; otherwise the
                                    // wait below could end at once on the value left by the
                                    // previous folder.
                                    isdone = false;
                                    // GetView runs on a BackgroundWorker while this thread keeps
                                    // pumping window messages with DoEvents, so the form stays
                                    // responsive; the worker takes the view name from
                                    // m_folderName, set above.
                                    BackgroundWorker bgview = new BackgroundWorker();
                                    bgview.DoWork += new DoWorkEventHandler(bgview_DoWork);
                                    bgview.RunWorkerAsync(p_objNotesDBsrc);

                                    while (!isdone)
                                    {
                                        System.Windows.Forms.Application.DoEvents();
                                        if (isdone)
                                        {
                                            break;
                                        }
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    // This is what the worker stored; null if GetView threw.
                                    objNotesView = m_objNotesVwSrc;
                                }
                            }
                            catch (Exception Ex)
                            {
                                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize   ->  GetView()     ->  " + Ex.Message);
                                Message.objLogFile.Error(Ex.StackTrace);
                            }

                            // Without a view the folder is still reported, by the else branch near
                            // the end, with a count of 0.
                            if (objNotesView != null)
                            {
                                int iCount = 0;


                                try
                                {
                                    // A failure to count entries is logged and treated as an empty
                                    // folder, which then takes the empty-folder branch after the
                                    // loop.
                                    iCount = objNotesView.AllEntries.Count;
                                }
                                catch (Exception ex)
                                {
                                    Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitByYear    ->  GetView()     ->  " + ex.Message);
                                    Message.objLogFile.Error(ex.StackTrace);
                                    iCount = 0;
                                }
                                Message.objLogFile.Debug("Mails in  " + objFolder + " = " + iCount.ToString());
                                // Total Mails is the number of view entries; the copies made can
                                // be fewer when the demo limit stops the loop or a step fails.
                                AddDataRow(ref objRow, "Total Mails", iCount.ToString());

                                // The first document is fetched only for a non-empty view; each
                                // later one comes from GetNextDocument at the end of the loop
                                // body.
                                if (iCount > 0)
                                    objNotesDocSrc = objNotesView.GetFirstDocument();

                                NotesDocument objNotesDocDst = null;

                                while (cnt < iCount)
                                {
                                    try
                                    {
                                        // In the demo build at most 15 documents are copied per
                                        // folder: cnt runs from 0 to 14, and the loop breaks when
                                        // it reaches 15.
                                        if (cnt > 14 && Message.IsDemoVersion)
                                        {
                                            break;
                                        }
                                        objfileinfo = new FileInfo(p_strDstNSFPath);
                                        objfileinfo.Refresh();
                                        // Length is read from disk, so it grows as copies are
                                        // written out. A destination file that does not exist
                                        // makes Length throw, which ends this folder through the
                                        // catch below.
                                        fileLength = objfileinfo.Length;
                                        // Adding the source document's size before the copy lets
                                        // the check look one document ahead.
                                        docSize = objNotesDocSrc.Size;
                                        fileLength += docSize;
                                        // With m_lSizeToSplit = 500 the limit is 524,288,000
                                        // bytes; the test below compares against 30 MB under that,
                                        // 492,830,720, and the rollover check compares against 2
                                        // MB under it, 522,190,848.
                                        p_lSizeToSplit = this.m_lSizeToSplit * 1024 * 1024;
                                        long DefaultSize = (30 * 1024 * 1024);
                                        // Either branch registers this document in m_Counter. If
                                        // the result is above 1, a previous copy is still running,
                                        // so the loop resets the event and waits until that copy's
                                        // finally block brings the count back to 1; the document
                                        // is then queued alone.
                                        if ((fileLength >= (p_lSizeToSplit - DefaultSize)) || (m_lSizeToSplit - 30) <= 30)
                                        {
                                            if (System.Threading.Interlocked.Increment(ref m_Counter) > 1)
                                            {
                                                m_resetEvent.Reset();
                                                while (m_Counter > 1)
                                                {
                                                    m_resetEvent.WaitOne();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (System.Threading.Interlocked.Increment(ref m_Counter) > 1)
                                            {
                                                m_resetEvent.Reset();
                                                while (m_Counter > 1)
                                                {
                                                    m_resetEvent.WaitOne();
                                                }
                                            }
                                        }

                                        // The static file lock keeps this size check and a
                                        // possible rollover from overlapping the same step in
                                        // another loop.
                                        lock (m_file_object)
                                        {
                                            try
                                            {
                                                lock (objfileinfo)
                                                {
                                                    try
                                                    {
                                                        // Rollover is considered once this file plus the
                                                        // next document reaches 2 MB under the limit: for a
                                                        // 500 MB split, 521,000,000 bytes on disk and a
                                                        // 1,500,000-byte document give 522,500,000, which
                                                        // passes 522,190,848.
                                                        if ((fileLength >= (p_lSizeToSplit - (2 * 1024 * 1024))))
                                                        {
                                                            Message.objLogFile.Debug("\n\nFile size is gretter");
                                                            long newLength = objfileinfo.Length + objNotesDocSrc.Size;
                                                            long sizeLimit = m_lSizeToSplit - (2 * 1024 * 1024);

                                                            if (newLength >= sizeLimit)
                                                            {
                                                                // Waits until no other copy is in flight; the count
                                                                // may be 1 because this document has already
                                                                // registered itself above.
                                                                while (true)
                                                                {
                                                                    m_resetEvent.WaitOne();
                                                                    if (m_Counter == 0 || m_Counter == 1)
                                                                    {
                                                                        break;
                                                                    }
                                                                    Message.objLogFile.Debug("\nWriteMailToDest()-> Inside While-> check file size-> Waiting counter reach to zero but counter= " + m_Counter);
                                                                }

                                                                // Fills the current file's column for this row with
                                                                // the copies made into it from this folder so far.
                                                                AddDataRow(ref objRow, Path.GetFileNameWithoutExtension(p_strDstNSFPath), f_ifileCnt.ToString());

                                                                // A new file is created only when a RegisterDomino
                                                                // object was passed and at least one copy of this
                                                                // folder has gone into the current file; otherwise
                                                                // the document is written to the current file
                                                                // although it is over the threshold.
                                                                if (objregDom != null && f_ifileCnt != 0)
                                                                {
                                                                    Message.objLogFile.Debug("Mails Added in " + Path.GetFileNameWithoutExtension(p_strDstNSFPath) + " file= " + f_ifileCnt);

                                                                    string nsfFolderPath = Path.GetDirectoryName(p_strDstNSFPath);
                                                                    // A private address book gets the "Names" design
                                                                    // template for the new file; any other source gets
                                                                    // "DefaultMailTemplate".
                                                                    bool isPrivateAddressBook = p_objNotesDBsrc.IsPrivateAddressBook;
                                                                    string DesignTemplate = "";
                                                                    if (isPrivateAddressBook)
                                                                    {
                                                                        DesignTemplate = "Names";
                                                                    }
                                                                    else
                                                                    {
                                                                        DesignTemplate = "DefaultMailTemplate";
                                                                    }
                                                                    // The source is opened here if it is closed, before
                                                                    // the new file is created.
                                                                    if (!p_objNotesDBsrc.IsOpen)
                                                                    {
                                                                        p_objNotesDBsrc.Open();
                                                                    }

                                                                    // The new file is named from the source file's base
                                                                    // name and placed in the folder of the current
                                                                    // destination; the returned path becomes the file
                                                                    // that later size checks measure.
                                                                    p_strDstNSFPath = objregDom.createEmptyNSFfile(Path.GetFileNameWithoutExtension(p_srcNSFPath), nsfFolderPath, DesignTemplate);

                                                                    Message.objLogFile.Debug("\n\n *************  " + p_strDstNSFPath + " Created   **********************\n\n");

                                                                    // Rows added after this point can fill the new
                                                                    // column; rows already in the table leave it empty.
                                                                    objTableResult.Columns.Add(Path.GetFileNameWithoutExtension(p_strDstNSFPath));

                                                                   
                                                                    // The label and the next count update name the new
                                                                    // file from here on.
                                                                    m_NsfName = Path.GetFileNameWithoutExtension(p_strDstNSFPath);
                                                                    // Both counts restart for the new file, so the next
                                                                    // rollover needs at least one copy in it first.
                                                                    f_ifileCnt = 0;
                                                                    m_iflMails = 0;

                                                                    // From here every queued copy reads the new database
                                                                    // from m_objNotesDBDst; the earlier copies have
                                                                    // ended, since the wait above let the count fall to
                                                                    // 1.
                                                                    m_objNotesDBDst = objregDom.initializeDB(p_strDstNSFPath);
                                                                }

                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Message.objLogFile.Error("WriteMailToDest()-> Inside While->Check File Size " + ex.Message);
                                                        Message.objLogFile.Debug("WriteMailToDest()-> Inside While " + ex.StackTrace);
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Message.objLogFile.Error("WriteMailToDest()-> Inside While->Check File Size " + ex.Message);
                                                Message.objLogFile.Debug("WriteMailToDest()-> Inside While " + ex.StackTrace);
                                            }
                                        }
                                        // The destination reference is the source document itself;
                                        // AddMailToDest copies it into the current destination
                                        // database.
                                        objNotesDocDst = objNotesDocSrc;
                                       
                                        // Each queued copy gets its own ThreadParam, so a worker
                                        // keeps the document and folder it was given while the
                                        // loop moves on.
                                        ThreadParam objTParam = new ThreadParam();
                                        objTParam.t_NoteID = objNotesDocSrc.NoteID;
                                        objTParam.t_Cnt = cnt;
                                        objTParam.t_CurrentDoc = objNotesDocDst;
                                        // The destination folder name is worked out once per
                                        // folder, on its first document, and reused for the rest.
                                        if (cnt == 0)
                                        {
                                            objTParam.t_PutInFolder = objFolder;
                                            // Fills folderpath from the source folder given in
                                            // t_PutInFolder.
                                            objregDom.InitFolderProperties(ref objTParam, ref folderpath);
                                            string tempFolName = folderpath;
                                            int folderNumber = 1;
                                            try
                                            {
                                                // Makes the destination name unique within this
                                                // call. The first name recorded is kept as is. Sent,
                                                // Drafts and Calendar are renamed to "Sent(1)",
                                                // "Drafts(1)" or "Calendar(1)" even when the plain
                                                // name is free, then count on from 2. Any other
                                                // taken name loses its part from the last "(" and
                                                // gets "(n)": "Projects" becomes "Projects(1)", then
                                                // "Projects(2)" if that is taken too.
                                                while (true)
                                                {
                                                    if (arrMailExist.Count == 0)
                                                    {
                                                        arrMailExist.Add(folderpath);
                                                        break;
                                                    }
                                                    if (tempFolName == "Sent")
                                                    {
                                                        tempFolName = "Sent(1)";
                                                        folderNumber++;
                                                    }
                                                    if (tempFolName == "Drafts")
                                                    {
                                                        tempFolName = "Drafts(1)";
                                                        folderNumber++;
                                                    }
                                                    if (tempFolName == "Calendar")
                                                    {
                                                        tempFolName = "Calendar(1)";
                                                        folderNumber++;
                                                    }
                                                    if (arrMailExist.Contains(tempFolName))
                                                    {
                                                        try
                                                        {
                                                            // A name without "(" makes Substring throw; the
                                                            // empty catch then leaves the whole name as the
                                                            // base.
                                                            tempFolName = tempFolName.Substring(0, tempFolName.LastIndexOf('('));
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                        }
                                                        tempFolName = tempFolName + "(" + folderNumber + ")";
                                                        folderNumber++;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        arrMailExist.Add(tempFolName);
                                                        break;
                                                    }
                                                }
                                                
                                                folderpath = tempFolName;
                                               
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                            finally
                                            {
                                                // Runs even if the naming loop failed, so the report
                                                // shows the name used for filing.
                                                AddDataRow(ref objRow, "Folder Path", "\\\\" + retFolName(folderpath));
                                            }
                                        }
                                        // For every document after the first, folderpath still
                                        // holds the name chosen on the first one.
                                        objTParam.t_PutInFolder = folderpath;
                                        // The copy runs on the thread pool; its finally block
                                        // lowers m_Counter and signals the event, which is what
                                        // releases the waits in this loop.
                                        System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AddMailToDest), objTParam);
                                        // The next document is fetched from the view while the
                                        // pool copy of the current one may still be running on the
                                        // same document object.
                                        objNotesDocSrc = objNotesView.GetNextDocument(objNotesDocDst);

                                        cnt++;

                                        // Post-increment: m_iflMails gets the total before this
                                        // document and f_ifolcnt the total including it; with 10
                                        // queued before, m_iflMails becomes 10 and f_ifolcnt 11.
                                        m_iflMails = f_ifolcnt++;

                                        SplitBySize_itemCntByDateEvent(f_ifolcnt, retFolName(m_folderName), Path.GetFileNameWithoutExtension(p_strDstNSFPath));
                                        // On the last document of the folder the loop waits for
                                        // every copy to end before it releases the COM objects
                                        // that it and the workers used.
                                        if (iCount == cnt)
                                        {
                                            while (m_Counter != 0)
                                            {
                                                m_resetEvent.WaitOne();
                                            }

                                            if (objTParam.t_CurrentDoc != null)
                                            {
                                                Marshal.ReleaseComObject(objTParam.t_CurrentDoc);
                                                objTParam.t_CurrentDoc = null;
                                            }

                                            if (objNotesDocDst != null)
                                            {
                                                Marshal.ReleaseComObject(objNotesDocDst);
                                                objNotesDocDst = null;
                                            }

                                            if (objNotesDocSrc != null)
                                            {
                                                Marshal.ReleaseComObject(objNotesDocSrc);
                                                objNotesDocSrc = null;
                                            }

                                            if (objNotesView != null)
                                            {
                                                Marshal.ReleaseComObject(objNotesView);
                                                objNotesView = null;
                                            }
                                            GC.Collect();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Message.objLogFile.Error("WriteMailToDest()-> Inside While " + ex.Message);
                                        Message.objLogFile.Debug("WriteMailToDest()-> Inside While " + ex.StackTrace);
                                        // The next document cannot be reached from here, so the
                                        // folder ends instead of retrying the same step forever.
                                        break;
                                    }
                                }
                                //obligating the condition that every thread completed its task first. If not, then wait for some time.
                                while (m_Counter > 0)
                                {
                                    m_resetEvent.Reset();
                                    if (m_Counter > 0)
                                        m_resetEvent.WaitOne();
                                }
                                // An empty folder is still created in the destination under an
                                // unused name, so the folder list of the split file matches the
                                // source. If the name is taken, the loop tries "(1)", "(2)" and so
                                // on, after the last "(" when the name has one.
                                if (iCount == 0)
                                {
                                    int j = 1;
                                    string sortedFol = objFolder;
                                    while (true)
                                    {
                                        if (!(arrMailExist.Contains(sortedFol)))
                                        {
                                            break;
                                        }
                                        sortedFol = objFolder;
                                        if (objFolder.Contains("("))
                                        {
                                            try
                                            {
                                                sortedFol = objFolder.Substring(0, objFolder.LastIndexOf('('));
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                        }
                                        sortedFol = sortedFol + "(" + j + ")";
                                        j++;
                                    }
                                    // The chosen name is recorded so later folders cannot reuse
                                    // it.
                                    arrMailExist.Add(sortedFol);
                                    AddDataRow(ref objRow, "Folder Path", "\\\\" + retFolName(sortedFol));
                                    try
                                    {
                                        // Creates the folder in the current destination database;
                                        // a failure is ignored and the row keeps the name anyway.
                                        m_objNotesDBDst.EnableFolder(sortedFol);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                // Records this folder's copies in the column of the destination
                                // file that is current at the end of the folder.
                                AddDataRow(ref objRow, Path.GetFileNameWithoutExtension(p_strDstNSFPath), f_ifileCnt.ToString());
                                
                                objTableResult.Rows.Add(objRow);
                            }
                            else
                            {
                                // Without a view the folder's own name is still marked as used,
                                // and the row shows 0 copies and no mail total.
                                arrMailExist.Add(objFolder);
                                AddDataRow(ref objRow, Path.GetFileNameWithoutExtension(p_strDstNSFPath), "0");
                                objTableResult.Rows.Add(objRow);
                                Message.objLogFile.Debug("Foldre name=" + objFolder);
                                Message.objLogFile.Debug(" ******************************* NotesView of Source file is null ****************************\n\n");

                            }

                        }
                        else
                        {
                            Message.objLogFile.Debug(" ******************************* NotesDatabse of Source file is null ****************************\n\n");
                            // The row is added before its Total Mails cell is set to "-"; it is
                            // the same DataRow object, so the dash still shows in the table.
                            AddDataRow(ref objRow, Path.GetFileNameWithoutExtension(p_strDstNSFPath), f_ifileCnt.ToString());
                            objTableResult.Rows.Add(objRow);
                            AddDataRow(ref objRow, "Total Mails", "-");
                            // Ends the whole folder loop, since every later folder would meet the
                            // same null source database.
                            break;
                        }

                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error("WriteMailToDest()-> Inside for " + ex.Message);
                    }

                    // Refreshes the label after each folder, also after one that failed.
                    SplitBySize_labelEvent();

                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  WriteMailInDstFile    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }
            finally
            {
                // CreateDifference To 'Difference' Column
                objTableResult.Columns.Add("Sum");
                objTableResult.Columns.Add("Difference");
                // Call The Function Of CSV COmpare and Create Report
            
                string strCSVPath = Path.GetDirectoryName(p_strDstNSFPath);
                strCSVPath = strCSVPath + "\\" + "CompareNSF.csv";
                CSVReport objCsvReport = new CSVReport();
                objCsvReport.CreateCSVfile(objTableResult, strCSVPath, "BySize");

            }
        }
        /// <summary>
        /// Pushes m_iflMails and the current folder's plain name to the status control, taking the
        /// destination file name from the worker argument, which must be a string.
        /// </summary>
        private void bgUpdateCnt_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                System.GC.Collect();
                SplitBySize_itemCntByDateEvent(m_iflMails, retFolName(m_folderName), (string)e.Argument);
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error((System.DateTime.Now.ToString() + "SplitBySize    ->  bgUpdateCnt_DoWork()    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message));
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker started in WriteMailInDstFile. It opens the view named by
        /// m_folderName in the database passed as the argument and stores it in m_objNotesVwSrc,
        /// leaving null there on failure; the finally block sets isdone in every case, which ends
        /// the message loop waiting on it.
        /// </summary>
        private void bgview_DoWork(object sender, DoWorkEventArgs e)
        {
            NotesDatabase objDB = (NotesDatabase)e.Argument;
            try
            {
                System.Windows.Forms.Application.DoEvents();
                System.GC.Collect();
                m_objNotesVwSrc = objDB.GetView(m_folderName);
            }
            catch (Exception ex)
            {
                m_objNotesVwSrc = null;
                Message.objLogFile.Error((System.DateTime.Now.ToString() + "SplitBySize    ->  bgview_DoWork()    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message));
            }
            finally
            {
                isdone = true;
            }
        }

        /// <summary>
        /// Fills a new calendar document from a source meeting: it appends the subject, the body as
        /// plain text in a new rich text item, and the people, time, alarm and repeat items, then
        /// has the form compute the document, adds the source's modification time and saves. Any
        /// failure is logged and the same CalDoc is returned, so the result does not show whether
        /// the save worked.
        /// </summary>
        public NotesDocument assignallproperties(ref NotesDocument CalDoc, NotesDocument p_srcobjnotesdoc)
        {
            try
            {
                Message.objLogFile.Debug(p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject).ToString() + "     " + f_ifileCnt + "\n\n");
                CalDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));

                // Only the first value of Body is used, and only if it is a string; any other
                // value gives null text.
                string calbody = ((object[])p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body))[0] as string;
                try
                {
                    // A failure to create or fill the body is ignored, so the other items are
                    // still copied.
                    NotesRichTextItem richbody = CalDoc.CreateRichTextItem(CommonItemLiterals.Body);
                    richbody.AppendText(calbody);
                }
                catch (Exception ex)
                {

                }
                CalDoc.AppendItemValue(CommonItemLiterals.From, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.From));
                CalDoc.AppendItemValue(CommonCalLiterals.AltChair, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AltChair));

                CalDoc.AppendItemValue(CommonCalLiterals.Chair, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Chair));
                CalDoc.AppendItemValue(CommonCalLiterals.CopyTo, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.CopyTo));
                CalDoc.AppendItemValue(CommonCalLiterals.BlindCopyTo, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.BlindCopyTo));
                CalDoc.AppendItemValue(CommonItemLiterals.Form, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Form));
                CalDoc.AppendItemValue(CommonItemLiterals.Type, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Type));
                CalDoc.AppendItemValue(CommonCalLiterals.AltFYINames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AltFYINames));
                CalDoc.AppendItemValue(CommonCalLiterals.FYIAttendees, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.FYIAttendees));
                CalDoc.AppendItemValue(CommonCalLiterals.INetFYINames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.INetFYINames));
                CalDoc.AppendItemValue(CommonCalLiterals.tmpFYIAttendees, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.tmpFYIAttendees));
                CalDoc.AppendItemValue(CommonCalLiterals.RequiredAttendees, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RequiredAttendees));
                CalDoc.AppendItemValue(CommonCalLiterals.AltRequiredNames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AltRequiredNames));
                CalDoc.AppendItemValue(CommonCalLiterals.INetRequiredNames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.INetRequiredNames));
                CalDoc.AppendItemValue(CommonCalLiterals.tmpRequiredAttendees, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.tmpRequiredAttendees));
                CalDoc.AppendItemValue(CommonCalLiterals.AltOptionalNames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AltOptionalNames));
                CalDoc.AppendItemValue(CommonCalLiterals.INetOptionalNames, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.INetOptionalNames));
                CalDoc.AppendItemValue(CommonCalLiterals.tmpOptionalAttendees, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.tmpOptionalAttendees));
                CalDoc.AppendItemValue(CommonCalLiterals.AppointmentType, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AppointmentType));
                CalDoc.AppendItemValue(CommonCalLiterals.Location, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Location));
                CalDoc.AppendItemValue(CommonItemLiterals.Categories, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Categories));
                CalDoc.AppendItemValue(CommonItemLiterals.CalendarDateTime, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.CalendarDateTime));
                CalDoc.AppendItemValue(CommonItemLiterals.STARTDATETIME, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.STARTDATETIME));
                CalDoc.AppendItemValue(CommonItemLiterals.EndDateTime, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.EndDateTime));

                CalDoc.AppendItemValue(CommonItemLiterals.STARTDATE, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.STARTDATE));
                CalDoc.AppendItemValue(CommonItemLiterals.EndDate, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.EndDate));

                CalDoc.AppendItemValue(CommonItemLiterals.StartTime, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.StartTime));
                CalDoc.AppendItemValue(CommonItemLiterals.EndTime, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.EndTime));
                CalDoc.AppendItemValue(CommonCalLiterals.Alarm, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Alarm));
                CalDoc.AppendItemValue(CommonCalLiterals.AlarmOffset, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AlarmOffset));
                CalDoc.AppendItemValue(CommonCalLiterals.AlarmUnit, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.AlarmUnit));
                CalDoc.AppendItemValue(CommonCalLiterals.Repeats, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Repeats));
                CalDoc.AppendItemValue(CommonCalLiterals.OrgRepeats, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.OrgRepeats));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatFor, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatFor));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatUnit, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatUnit));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatInterval, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatInterval));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatForUnit, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatForUnit));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatHow, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatHow));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatAdjust, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatAdjust));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatWeekends, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatWeekends));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatStartDate, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatStartDate));

                CalDoc.AppendItemValue(CommonCalLiterals.RepeatEndDates, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatEndDates));
                CalDoc.AppendItemValue(CommonCalLiterals.RepeatUntil, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.RepeatUntil));


                // Compute The Notes Document To Include These Item Values
                CalDoc.ComputeWithForm(true, false);
                // The source's LastModified is stored as text in an "@Modified" item, added after
                // ComputeWithForm has run.
                string modified = p_srcobjnotesdoc.LastModified.ToString();
                CalDoc.AppendItemValue("@Modified", modified);

                CalDoc.Save(true, true,false);
                
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties() -> " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            return CalDoc;
        }
        /// <summary>
        /// Fills a task document from a source: subject, body text, form, start and due dates,
        /// sender and importance are appended, then the document is saved. A null TaskDoc is
        /// skipped, and the rich text item is released in the finally block whether or not the save
        /// worked.
        /// </summary>
        private void assigningPropertiesToTaskDoc(ref NotesDocument TaskDoc, NotesDocument p_srcobjnotesdoc)
        {

            NotesRichTextItem richbody = null;
            try
            {
                if (TaskDoc != null)
                {
                    TaskDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));
                    // As for meetings, only a string first value of Body is copied, and a failure
                    // to write it is ignored.
                    string ttaskbody = ((object[])p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body))[0] as string;
                    try
                    {
                        richbody = TaskDoc.CreateRichTextItem(CommonItemLiterals.Body);
                        richbody.AppendText(ttaskbody);
                    }
                    catch (Exception ex)
                    {

                    }
                    TaskDoc.AppendItemValue(CommonItemLiterals.Form, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Form));
                    TaskDoc.AppendItemValue(CommonItemLiterals.STARTDATE, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.STARTDATE));
                    TaskDoc.AppendItemValue(CommonCalLiterals.DueDate, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.DueDate));
                    TaskDoc.AppendItemValue(CommonItemLiterals.From, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.From));
                    TaskDoc.AppendItemValue(CommonCalLiterals.Importance, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Importance));
                    TaskDoc.Save(false, false, true);
                }
            }
            catch (Exception ex)
            {
               Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitByrear--> assigningPropertiesToTaskDoc()->" + ex.Message);
               Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                if (richbody != null)
                {
                    Marshal.ReleaseComObject(richbody);
                    richbody = null;
                }
            }

        }

        /// <summary>
        /// Thread-pool worker that copies one queued document into the destination database current
        /// at that moment, saves it, files it in t_PutInFolder and counts it. Meetings are rebuilt
        /// as a new document with the source's UniversalID; other documents are copied with
        /// CopyToDatabase, falling back to a new document with all items copied. Whatever happens,
        /// the finally block lowers m_Counter and signals m_resetEvent, which WriteMailInDstFile
        /// waits on.
        /// </summary>
        public void AddMailToDest(Object objThread)
        {

            NotesDocument m_objMigDoc = null;
            ThreadParam objTParam = (ThreadParam)objThread;
            try
            {
                flg++;
                //Write to destination file
                if (m_objNotesDBDst != null)
                {
                    if (objTParam.t_CurrentDoc != null)
                    {
                        // retFolName returns "Sent Mail" unchanged, so the first test compares
                        // against that literal name.
                        if (objTParam.t_PutInFolder == retFolName("Sent Mail") || objTParam.t_PutInFolder == "($Sent)" || objTParam.t_PutInFolder == "($Drafts)" || objTParam.t_PutInFolder == "($Meetings)" || objTParam.t_PutInFolder == "My Contacts")
                        {
                            try
                            {
                                if (objTParam.t_PutInFolder == "($Meetings)")
                                {
                                    try
                                    {
                                        m_objMigDoc = m_objNotesDBDst.CreateDocument();
                                        // The rebuilt meeting carries the same UniversalID as its
                                        // source.
                                        m_objMigDoc.UniversalID = objTParam.t_CurrentDoc.UniversalID;
                                        this.assignallproperties(ref m_objMigDoc, objTParam.t_CurrentDoc);
                                        // Copied last, so the source's items replace the ones just
                                        // appended instead of standing beside them.
                                        objTParam.t_CurrentDoc.CopyAllItems(m_objMigDoc, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        // If rebuilding fails at any step, the meeting is copied
                                        // as is instead.
                                        m_objMigDoc = objTParam.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                    }
                                }
                                else
                                {
                                    m_objMigDoc = objTParam.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                }

                            }
                            catch (Exception ex)
                            {
                                // Fallback for a copy failure in this group: a blank document
                                // receives all of the source's items.
                                m_objMigDoc = m_objNotesDBDst.CreateDocument();
                                objTParam.t_CurrentDoc.CopyAllItems(m_objMigDoc, true);
                            }

                        }
                        else
                        {
                            if (m_objNotesDBDst != null)
                            {
                                if (objTParam.t_PutInFolder == "($ToDo)")
                                {
                                    try
                                    {
                                        m_objMigDoc = objTParam.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objMigDoc = m_objNotesDBDst.CreateDocument();
                                        objTParam.t_CurrentDoc.CopyAllItems(m_objMigDoc, true);
                                    }
                                }

                                else
                                {
                                    try
                                    {
                                        m_objMigDoc = objTParam.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objMigDoc = m_objNotesDBDst.CreateDocument();
                                        objTParam.t_CurrentDoc.CopyAllItems(m_objMigDoc, true);
                                    }
                                }



                                // Each item is read as its first value in text form; an exception
                                // here skips the save and the count through the outer catch.
                                string postDate = ((object[])m_objMigDoc.GetItemValue("PostedDate"))[0].ToString();
                                string deliverDate = ((object[])m_objMigDoc.GetItemValue("DeliveredDate"))[0].ToString();
                                string messageType = ((object[])m_objMigDoc.GetItemValue("$MessageType"))[0].ToString();
                                string isMailStationery = ((object[])m_objMigDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                                string form = ((object[])m_objMigDoc.GetItemValue("Form"))[0].ToString();
                                // A posted but undelivered message gets ExcludeFromView "S"; a
                                // document with no posted date, no message type, not marked as
                                // stationery and not of form Group or Person gets "D". Anything
                                // else is left unmarked.
                                if (postDate != "" && deliverDate == "")
                                {
                                    m_objMigDoc.ReplaceItemValue("ExcludeFromView", "S");

                                }
                                else if (postDate == "" && messageType == "" && isMailStationery != "1" && form != "Group" && form != "Person")
                                {
                                    m_objMigDoc.ReplaceItemValue("ExcludeFromView", "D");
                                }

                            }

                        }

                        // A failed save goes to the outer catch, so an unsaved copy is neither
                        // filed nor counted.
                        m_objMigDoc.Save(true, false, true);

                        try
                        {
                            try
                            {
                                // m_iflMails is raised before the filing attempt, so it also
                                // counts a document whose PutInFolder fails.
                                m_iflMails++;
                                // The second argument lets PutInFolder create the folder when it
                                // does not exist yet.
                                m_objMigDoc.PutInFolder(objTParam.t_PutInFolder, true);
                            }
                            catch (Exception ex)
                            {
                                // The "already exists" error is not logged, any other filing error
                                // is, and in both cases the copy still counts as saved.
                                if (ex.Message.Contains("Notes error: A folder or view with this name already exists.") == false)
                                {
                                    Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  AddMailToDest    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }


                        // A document bound for the trash is saved again after filing and then
                        // removed with Remove(true); a failed removal is ignored. This path raises
                        // m_iflMails a second time.
                        if (objTParam.t_PutInFolder == "($Trash)")
                        {
                            m_iflMails++;
                            m_objMigDoc.Save(true, false, true);

                            try
                            {
                                m_objMigDoc.Remove(true);
                            }
                            catch (Exception ex)
                            {
                            }

                        }
                        // Reached only when the copy and the first save succeeded; this is the
                        // count WriteMailInDstFile writes to the report and uses to allow a
                        // rollover.
                        System.Threading.Interlocked.Increment(ref f_ifileCnt);
                    }
                }
                else
                {
                    // With no destination database nothing is copied or counted, but the finally
                    // block still releases the loop.
                    Message.objLogFile.Debug("\n\n **********************  Destination Database is null  ************************  \n\n");
                }

            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  AddMailToDest    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }
            finally
            {
                flg--;

                // This runs whether or not the copy succeeded. It releases the waits in
                // WriteMailInDstFile; f_ifileCnt was raised above only for a saved copy.
                System.Threading.Interlocked.Decrement(ref m_Counter);
                m_resetEvent.Set();
            }
        }
        /// <summary>
        /// Replaces each character that Path.GetInvalidPathChars reports with '_'. A null argument
        /// throws inside the try, is logged, and null is returned.
        /// </summary>
        public string ValidFolderPath(string folpath)
        {
            try
            {
                char[] Chars = Path.GetInvalidPathChars();
                foreach (char ch in Chars)
                {
                    folpath = folpath.Replace(ch, '_');
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  ValidFolderPath    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }

            return folpath;
        }

        /// <summary>
        /// Same for file names, using Path.GetInvalidFileNameChars, which also covers separators
        /// such as '\' and ':' on Windows; "Q1: Plan\Draft" becomes "Q1_ Plan_Draft".
        /// </summary>
        public string ValidFilePath(string p_filepath)
        {
            try
            {
                char[] Chars = Path.GetInvalidFileNameChars();
                foreach (char ch in Chars)
                {
                    p_filepath = p_filepath.Replace(ch, '_');
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  ValidFolderPath    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }

            return p_filepath;
        }

        /// <summary>
        /// Forwards the count update to the status control; it has no try block, so an exception
        /// here goes back to the caller.
        /// </summary>
        private void SplitBySize_itemCntByDateEvent(long itemCount, string folderName, string NSFName)
        {
            SplitStatusControl.UpdateItemCntByDate(itemCount, folderName, NSFName);
        }
        /// <summary>
        /// Hides the progress bar and hands the comparison table and the report path to the status
        /// control.
        /// </summary>
        private void SplitBySize_hideProgressBarEvent()
        {
            try
            {

                // The report is written beside the first destination file.
                this.SplitStatusControl.HideProgressBar(m_objCompareTable, Path.Combine(Path.GetDirectoryName(m_destNsfPath), "CompareNSF.csv"));
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  SplitBySize_hideProgressBarEvent    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }
        }
        /// <summary>
        /// Shows the current destination file, the number of folders started and the current
        /// folder's plain name.
        /// </summary>
        private void SplitBySize_labelEvent()
        {
            try
            {

                SplitStatusControl.UpdateLabelText(m_NsfName, m_iFoldCnt, retFolName(m_folderName));
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  SplitBySize_labelEvent    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }
        }
        /// <summary>
        /// Sends m_percent to the progress bar while holding the lock on this instance.
        /// </summary>
        private void SplitBySize_percentEvent()
        {
            try
            {
                lock (this)
                {
                    SplitStatusControl.UpdateProgressBarValue(this.m_percent);
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(System.DateTime.Now.ToString() + "SplitBySize    ->  updateProgressBarValue    ->  " + ex.StackTrace + System.Environment.NewLine + ex.Message);
            }
        }
        public void CreateDstFile(string p_DstFilePath)
        {
        }
    }
}
