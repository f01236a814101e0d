/*
 * Splits the mail of one source Notes database into new NSF files, one for each year of the
 * documents' dates, and writes per-folder counts to CompareNSF.csv. SplitbyYear stores the paths
 * and the year range. WriteMailInDstFile then walks the folder list on the calling thread, opens
 * each folder's view and queues one AddMailToDest work item per document on the thread pool. Each
 * work item, serialized by m_LockObject, gets the year's database from ReturnDatabase, copies the
 * document there and counts it. The static m_Counter and m_resetEvent let the folder loop wait
 * while too many items are outstanding and before it finishes a folder.
 */
namespace Split_NSF
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Domino;

    /// <summary>
    /// One instance serves one run. objDataTable gets its fixed columns in WriteMailInDstFile, and
    /// it gets one more column each time a destination file is created, either for a new year or on
    /// a size rollover.
    /// </summary>
    internal class SplitByYear
    {
        #region class level variable declaration
        /// <summary>
        /// Maps a year string such as "2009" to the open destination database for that year. After
        /// a size rollover, the entry points to the newest file's database.
        /// </summary>
        public Dictionary<string, NotesDatabase> m_yearandNotesObjDict = new Dictionary<string, NotesDatabase>();
        /// <summary>
        /// Number of documents put into each year's current file while the current folder runs.
        /// WriteMailInDstFile copies these counts into the folder's report row and then sets them
        /// back to 0. A rollover also resets the year's entry.
        /// </summary>
        public Dictionary<string, int> m_yearandCountDict = new Dictionary<string, int>();
        /// <summary>
        /// Maps a year to the path of that year's current destination file. Its keys decide which
        /// report columns are filled for each folder, and AddMailToDest reads the file's length
        /// from this path.
        /// </summary>
        public Dictionary<string, string> m_yearandFileName = new Dictionary<string, string>();
        /// <summary>
        /// Report table written to CompareNSF.csv. It has one row per folder, fixed columns for the
        /// folder name, path and source count, and one column per destination file, named after the
        /// file without its extension.
        /// </summary>
        private DataTable objDataTable = new DataTable();
        DataTable m_objCompareTable = new DataTable();
        /// <summary>
        /// Row of the folder being processed. Work items also write to it when a year's file is
        /// replaced, so it is shared across threads.
        /// </summary>
        DataRow objDataRow;
        private string m_NSFName;
        /// <summary>
        /// Set by bgview_DoWork when the view lookup ends, whether it succeeded or not.
        /// WriteMailInDstFile clears it before the lookup and polls it.
        /// </summary>
        private bool isdone = false;
        /// <summary>
        /// Documents added to the destination for the current folder. Work items raise it, the
        /// folder loop reads it for the demo limit, and it is reset to 0 at the start of each
        /// folder.
        /// </summary>
        private int m_addedmails = 0;
        /// <summary>
        /// Folder that receives every new NSF file. Unlike m_destNsfPath, it is never replaced.
        /// </summary>
        private string m_DestinationPath;
        private string m_NSfPath="";
        private string m_SrcNsfPath = "";
        /// <summary>
        /// Path of the most recently created destination file. ReturnDatabase and the rollover in
        /// AddMailToDest overwrite it.
        /// </summary>
        private string m_destNsfPath = "";
        private NotesDatabase m_objNotesDBsrc = null;
        private SplitStatus SplitStatusControl;
        /// <summary>
        /// Whole-number percentage for the progress bar, set per folder in WriteMailInDstFile
        /// before updateProgressBarValue reads it.
        /// </summary>
        private int m_percent;
        private int m_ifileMailCnt;
        /// <summary>
        /// Inclusive year bounds, parsed from the strings passed to SplitbyYear. ReturnDatabase
        /// compares each document's year against them.
        /// </summary>
        private int m_MinYear;
        private int m_MaxYear;
        private string m_folderName = "";
        /// <summary>
        /// Work items queued but not yet finished. It is static, so every instance in the process
        /// shares the same count and the same queue limit.
        /// </summary>
        private static int m_Counter = 0;
        /// <summary>
        /// One-based index of the folder being processed, shown on the status labels.
        /// </summary>
        private int m_FolderCounter = 0;
        /// <summary>
        /// Full folder name as given in the folder list. bgview_DoWork opens the view by this name,
        /// and the labels show its display form.
        /// </summary>
        private string m_FolderName = "";
        /// <summary>
        /// Helper that sets up target folder names and creates and opens destination files. It is
        /// stored so that work items can create files during a rollover.
        /// </summary>
        private RegisterDomino m_objregDom;
        /// <summary>
        /// View of the current source folder, assigned either on this thread or by bgview_DoWork.
        /// It is released and set to null after a folder's last document.
        /// </summary>
        private NotesView m_objnoteViewsSrc;
        private NotesDocument m_objNotesDoc = null;
        /// <summary>
        /// Signalled by every work item when it ends, which wakes the folder loop waiting on
        /// m_Counter.
        /// </summary>
        private ManualResetEvent m_resetEvent;
        /// <summary>
        /// Held for the whole body of AddMailToDest. Because of it, the dictionaries, objDataTable
        /// and the destination databases are changed by one work item at a time, even when several
        /// items are queued.
        /// </summary>
        private Object m_LockObject = new Object();
        #endregion

        #region Delegate/Events declaration

        /// <summary>
        /// The constructor ties each event below to the method of this class with the matching
        /// signature.
        /// </summary>
        internal delegate void PercentIncrement();
        public event PercentIncrement percentEvent;

        internal delegate void LabelUpdate();
        public event LabelUpdate labelUpdate;

        internal delegate void OnHideProgressBar();
        public event OnHideProgressBar HideProgressBarEvent;

        /// <summary>
        /// Carries a running document count, the display folder name and the destination file name
        /// to the status control.
        /// </summary>
        internal delegate void UpdateItemCountByYear(long itemCount, string folderName, string nsfName);
        public event UpdateItemCountByYear itemCountByYearEvent;

        internal delegate void EnableHelp();
        public event EnableHelp EnableHelpDelegate;
        #endregion

        #region Constructor Declaration

        /// <summary>
        /// Configures log4net from the application configuration file, keeps the status control
        /// that receives every progress, label and count update, and subscribes this class's own
        /// handlers to its events.
        /// </summary>
        public SplitByYear(SplitStatus f_SplitStatusControl)
        {
            log4net.Config.XmlConfigurator.Configure();
            SplitStatusControl = f_SplitStatusControl;
            percentEvent += new PercentIncrement(updateProgressBarValue);
            labelUpdate += new LabelUpdate(updateLabels);
            HideProgressBarEvent += new OnHideProgressBar(SplitByYear_hideProgressBarEvent);
            itemCountByYearEvent += new UpdateItemCountByYear(incrementItemCountByYear);
        }

        #endregion

        #region function declaration

        #region Split by Year

        /// <summary>
        /// Entry point for a run. f_destNSFPath is used as a folder: the new NSF files and
        /// CompareNSF.csv are placed in it. The year strings go through Convert.ToInt32, so a null
        /// string becomes 0, while non-numeric text throws FormatException, which is logged and
        /// ends the run with nothing copied. The finally block runs on every path, including the
        /// early return when the source database is null.
        /// </summary>
        internal void SplitbyYear(NotesDatabase p_objNotesDBSrc, string f_destNSFPath, string f_SrcNSFPath, string p_MinYear, string p_MaxYear, ArrayList FolderList, RegisterDomino objregDom)
        {
            try
            {
                m_objregDom = objregDom;
                m_SrcNsfPath = f_SrcNSFPath;
                m_destNsfPath = f_destNSFPath;
                m_DestinationPath = f_destNSFPath;
                m_objNotesDBsrc = p_objNotesDBSrc;
                m_MaxYear = Convert.ToInt32(p_MaxYear);
                m_MinYear = Convert.ToInt32(p_MinYear);
                Message.objLogFile.Debug("splitByYear");
                if(p_objNotesDBSrc!=null)
                {
                    // WriteMailInDstFile writes the CSV in its own finally block, so an empty
                    // folder list produces no report file.
                    if (FolderList.Count != 0)
                    {
                        WriteMailInDstFile(FolderList, m_SrcNsfPath, m_destNsfPath, objregDom);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception excError)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear--> SplitbyYear" + excError.StackTrace + System.Environment.NewLine + excError.Message);
            }
            finally
            {
                // The temporary attachment folder is removed at the end, with anything left in it.
                string strAttachment = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Attachments";
                // Directory.Delete with recursive set to true removes any extracted attachment
                // files that were left behind as well.
                if (Directory.Exists(strAttachment))
                {
                    Directory.Delete(strAttachment, true);
                }

            }
        }
        /// <summary>
        /// Maps Notes system folder names such as "($Inbox)" to plain display names by exact match.
        /// Any other string comes back unchanged, including a path that ends in one of them.
        /// Example: "($Sent)" gives "Sent", while "Archive\\($Sent)" is returned as is.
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

                return f_foldername;
            }
            catch (System.Exception excError)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  retFolName()    ->  " + excError.Message);
                Message.objLogFile.Error(excError.StackTrace);
            }
            return f_foldername;
        }


        /// <summary>
        /// Handles the folders in list order on the calling thread. For each folder it builds a
        /// report row, opens the view, queues every document to AddMailToDest, waits for all of
        /// them, and copies the per-year counts into the row. The CSV is written in finally, even
        /// after an error. Clear removes rows but not columns, and the fixed columns are added
        /// here, so the method is meant to run once per instance.
        /// </summary>
        internal void WriteMailInDstFile(ArrayList FolderList, string p_SrcNsfPath, string p_destNsfPath, RegisterDomino objregDom)
        {
            // Target folder name for the current folder's documents. It is decided on the folder's
            // first document and reused for the rest.
            string strPutFolName = "";
            // Running count of documents queued across every folder of the run. It is not reset
            // per folder, and it is the number the status control shows.
            int iMaildCnt = 0;
            try
            {

                // Also kept in m_resetEvent so that work items on thread pool threads can signal
                // the same event this loop waits on.
                ManualResetEvent resetEvent = new ManualResetEvent(false);
                m_resetEvent = resetEvent;
                double totalprog = 0;
                objDataTable.Clear();
                // Target folder names already used in this run, so that two source folders never
                // map to the same destination folder.
                ArrayList arrFolNames = new ArrayList();
                objDataTable.Columns.Add("Folder Name");
                objDataTable.Columns.Add("Folder Path");
                objDataTable.Columns.Add("Source Total Mails");

                // A failure inside one folder is caught per folder, so the remaining folders are
                // still processed.
                foreach (string FolderName in FolderList)
                {
                    try
                    {
                        m_addedmails = 0;
                        objDataRow = objDataTable.NewRow();
                        // The part after the last backslash is the folder's own name. Example:
                        // "Projects\\2009" gives "2009" for the Folder Name column.
                        string[] folpath = FolderName.Split('\\');
                        objDataRow["Folder Name"] = retFolName(folpath[folpath.Length - 1]);
                        objDataRow["Folder Path"] = "\\\\" + retFolName(FolderName);
                        // Progress step per folder is 99 / folder count, so the last folder brings
                        // the bar to 99. totalprog is truncated before it is shown.
                        double val = 99.0 / FolderList.Count;
                        // Example with 4 folders: the step is 24.75, so the bar shows 24, 49, 74
                        // and then 99.
                        totalprog += val;
                        m_percent = Convert.ToInt32(Math.Truncate(totalprog));
                        updateProgressBarValue();
                        m_FolderCounter += 1;
                        m_FolderName = FolderName;
                        folpath = FolderName.Split('\\');
                        objDataRow["Folder Name"] = retFolName(folpath[folpath.Length - 1]);
                        objDataRow["Folder Path"] = "\\\\" + retFolName(FolderName);
                        m_folderName = folpath[folpath.Length - 1];
                        updateLabels();
                        // i counts the documents taken from this folder's view and stops the loop
                        // at the view's entry count.
                        int i = 0;
                        NotesDocument objNotesDoc = null;
                        if (m_objNotesDBsrc != null)
                        {
                            Message.objLogFile.Debug("Getting view of " + FolderName);
                            try
                            {
                                // The trash folder is opened through the $SoftDeletions view,
                                // directly on this thread, with no background worker.
                                if (FolderName == "($Trash)")
                                {
                                    m_objnoteViewsSrc = m_objNotesDBsrc.GetView("$SoftDeletions");
                                }
                                else
                                {
                                    // Other views are opened on a BackgroundWorker by
                                    // bgview_DoWork, which reads m_FolderName. This thread spins
                                    // on isdone and calls Application.DoEvents so the window keeps
                                    // painting and handling input. bgview_DoWork sets isdone in
                                    // finally, so the wait ends even when GetView throws, and the
                                    // view is then null.
                                    isdone = false;
                                    System.ComponentModel.BackgroundWorker bg = new System.ComponentModel.BackgroundWorker();
                                    bg.DoWork += new System.ComponentModel.DoWorkEventHandler(bgview_DoWork);

                                    bg.RunWorkerAsync();
                                    while (isdone == false)
                                    {
                                        Application.DoEvents();
                                        if (isdone == true)
                                        {
                                            break;
                                        }
                                        Application.DoEvents();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear    ->  GetView()     ->  " + ex.Message);
                                Message.objLogFile.Error(ex.StackTrace);

                            }

                            // A null view means the lookup failed, and the folder is reported with
                            // 0 source mails.
                            if (m_objnoteViewsSrc != null)
                            {
                                int iMaildCount = 0;
                                try
                                {
                                    // AllEntries.Count fixes how many documents the loop takes. If
                                    // reading it fails, the count is 0, no document is fetched,
                                    // and the row shows 0.
                                    iMaildCount = m_objnoteViewsSrc.AllEntries.Count;

                                }
                                catch (Exception ex)
                                {
                                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear    ->  GetView()     ->  " + ex.Message);
                                    Message.objLogFile.Error(ex.StackTrace);
                                    iMaildCount = 0;
                                }

                                Message.objLogFile.Debug("Mails in  " + FolderName + " = " + iMaildCount);
                                objDataRow["Source Total Mails"] = iMaildCount.ToString();
                                if (iMaildCount > 0)
                                {
                                    objNotesDoc = m_objnoteViewsSrc.GetFirstDocument();
                                }
                                // The loop stops after that many documents or when the view
                                // returns no next document, whichever comes first.
                                while (i < iMaildCount && objNotesDoc != null)
                                {
                                    try
                                    {
                                        // In the demo version a folder stops once more than 13
                                        // documents have been added, which means 14. m_addedmails
                                        // rises only as work items finish, so items that are
                                        // already queued still run.
                                        if ((m_addedmails > 13) && Message.IsDemoVersion)
                                        {
                                            break;
                                        }
                                        // Throttle: Interlocked.Increment counts this document
                                        // before it is queued. The limit is 1 outstanding item in
                                        // the demo version and 4 otherwise. Example with the limit
                                        // of 4: four items are outstanding, so the increment gives
                                        // 5; the event is reset, and this thread waits until a
                                        // finishing item lowers the count to 4 and sets the event.
                                        // The while loop rechecks after each wake, because every
                                        // finishing item calls Set.
                                        if (Message.IsDemoVersion)
                                        {
                                            if (Interlocked.Increment(ref m_Counter) > 1)
                                            {
                                                resetEvent.Reset();

                                                while (m_Counter > 1)
                                                {
                                                    resetEvent.WaitOne();
                                                }

                                            }
                                        }
                                        else
                                        {
                                            if (Interlocked.Increment(ref m_Counter) > 4)
                                            {
                                                resetEvent.Reset();

                                                while (m_Counter > 4)
                                                {
                                                    resetEvent.WaitOne();
                                                }

                                            }
                                        }

                                        // ThreadParam carries the document, its note ID, its
                                        // position and its target folder to the work item. The
                                        // work item locks the document while copying it.
                                        NotesDocument objNotesDoc1 = objNotesDoc;
                                        ThreadParam objThread = new ThreadParam();
                                        objThread.t_NoteID = objNotesDoc.NoteID;
                                        objThread.t_Cnt = i;
                                        objThread.t_CurrentDoc = objNotesDoc1;
                                        // The target folder is decided once per folder, on its
                                        // first document. InitFolderProperties fills strPutFolName
                                        // from the source folder, and the loop below makes the
                                        // name unique against arrFolNames.
                                        if (i == 0)
                                        {
                                            objThread.t_PutInFolder = FolderName;
                                            objregDom.InitFolderProperties(ref objThread, ref strPutFolName);
                                            string tempFolName = strPutFolName;
                                            int iCounter = 1;
                                            try
                                            {
                                                while (true)
                                                {
                                                    // The first folder of the run keeps the name
                                                    // InitFolderProperties gave it.
                                                    if (arrFolNames.Count == 0)
                                                    {
                                                        break;
                                                    }
                                                    // Sent, Drafts and Calendar become "Name(1)"
                                                    // whenever some folder came before them, even if the
                                                    // plain name was never used. iCounter moves to 2 so
                                                    // that a further clash gives "Name(2)".
                                                    if (tempFolName == "Sent")
                                                    {
                                                        tempFolName = "Sent(1)";
                                                        iCounter += 1;
                                                    }
                                                    if (tempFolName == "Drafts")
                                                    {
                                                        tempFolName = "Drafts(1)";
                                                        iCounter += 1;
                                                    }
                                                    if (tempFolName == "Calendar")
                                                    {
                                                        tempFolName = "Calendar(1)";
                                                        iCounter += 1;
                                                    }
                                                    if (!arrFolNames.Contains(tempFolName))
                                                    {
                                                        break;
                                                    }
                                                    // An existing "(n)" suffix is cut off before the
                                                    // next number is added. For a name without '(',
                                                    // LastIndexOf returns -1, Substring throws, and the
                                                    // name is kept whole. Example: "Work" is already
                                                    // used, so the cut throws and the name becomes
                                                    // "Work(1)" with iCounter at 2; if "Work(1)" is also
                                                    // used, it is cut back to "Work" and becomes
                                                    // "Work(2)".
                                                    try
                                                    {
                                                        tempFolName = tempFolName.Substring(0, tempFolName.LastIndexOf('('));
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                    tempFolName = tempFolName + "(" + iCounter + ")";
                                                    iCounter += 1;
                                                }
                                                arrFolNames.Add(tempFolName);
                                                strPutFolName = tempFolName;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            finally
                                            {
                                                // The report row shows the final, possibly numbered
                                                // target name. Because this runs in finally, it is
                                                // set even if the renaming threw.
                                                objDataRow["Folder Path"] = "\\\\" + retFolName(strPutFolName);
                                            }
                                        }
                                        // Every document of the folder carries the same target
                                        // name. ReturnDatabase chooses the dating rule by this
                                        // name, not by the source folder name.
                                        objThread.t_PutInFolder = strPutFolName;
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(AddMailToDest), objThread);
                                        // The next document is read from the view right after
                                        // queuing, with the document just handed to the work item
                                        // as the position.
                                        objNotesDoc = m_objnoteViewsSrc.GetNextDocument(objNotesDoc1);
                                        i++;
                                        iMaildCnt++;

                                        // File name, without extension, of the destination folder
                                        // path, shown on the labels and with the running count.
                                        m_NSfPath = Path.GetFileNameWithoutExtension(p_destNsfPath);
                                        // Each document starts its own BackgroundWorker, which
                                        // sends the running total to the status control through
                                        // bgUpdateCnt_DoWork, so the count update does not hold up
                                        // this loop.
                                        System.ComponentModel.BackgroundWorker bgUpdateCnt = new System.ComponentModel.BackgroundWorker();
                                        bgUpdateCnt.DoWork += new System.ComponentModel.DoWorkEventHandler(bgUpdateCnt_DoWork);

                                        bgUpdateCnt.RunWorkerAsync(iMaildCnt);

                                        // After the last document is queued, the loop waits until
                                        // every work item has finished. It then releases the COM
                                        // objects for the documents and the view and forces a
                                        // collection, so their runtime wrappers are freed before
                                        // the next folder opens a view.
                                        if (iMaildCount == i)
                                        {
                                            while (m_Counter != 0)
                                            {
                                                resetEvent.WaitOne();
                                            }
                                            if (objThread.t_CurrentDoc != null)
                                            {
                                                Marshal.ReleaseComObject(objThread.t_CurrentDoc);
                                                objThread.t_CurrentDoc = null;
                                            }
                                            if (objNotesDoc1 != null)
                                            {
                                                Marshal.ReleaseComObject(objNotesDoc1);
                                                objNotesDoc1 = null;
                                            }
                                            if (objNotesDoc != null)
                                            {
                                                Marshal.ReleaseComObject(objNotesDoc);
                                                objNotesDoc = null;
                                            }
                                            if (m_objnoteViewsSrc != null)
                                            {
                                                Marshal.ReleaseComObject(m_objnoteViewsSrc);
                                                m_objnoteViewsSrc = null;
                                            }
                                            GC.Collect();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Message.objLogFile.Error("WriteMailToDest()-> Inside While " + ex.Message);
                                        // The next document cannot be reached from here, so the
                                        // folder ends instead of queuing the same one again.
                                        break;
                                    }
                                }
                                // Second wait for the folder. It covers loop exits by break, where
                                // the block above did not run, so the counts below are read only
                                // after every item of the folder is done. The reset comes before
                                // the recheck, so a Set that arrives after the reset still wakes
                                // WaitOne, and a count already at 0 skips the wait.
                                while (m_Counter > 0)
                                {
                                    resetEvent.Reset();
                                    if (m_Counter > 0)
                                    {
                                        resetEvent.WaitOne();
                                    }
                                }
                                // Each year's count for this folder goes into the column of that
                                // year's current file. Example: 3 documents from 2009 and 5 from
                                // 2010 put 3 and 5 into the two files' columns of this row.
                                if (iMaildCount > 0)
                                {
                                    if (m_yearandFileName.Keys.Count > 0)
                                    {
                                        foreach (KeyValuePair<string, string> entry in m_yearandFileName)
                                        {
                                            if (m_yearandCountDict.ContainsKey(entry.Key))
                                                objDataRow[Path.GetFileNameWithoutExtension(m_yearandFileName[entry.Key])] = m_yearandCountDict[entry.Key];
                                        }

                                    }
                                    // Every count goes back to 0, so the next folder's row shows
                                    // only its own documents.
                                    foreach (KeyValuePair<string, string> entry in m_yearandFileName)
                                    {
                                        m_yearandCountDict[entry.Key] = 0;
                                    }
                                }
                            }
                            else
                            {
                                Message.objLogFile.Debug("\n\n **********************  Destination NotesView is null  ************************  \n\n");
                                objDataRow["Source Total Mails"] = 0;
                            }
                        }
                        else
                        {
                            Message.objLogFile.Debug("\n\n **********************  Source Database is null  ************************  \n\n");
                            objDataRow["Source Total Mails"] = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> WriteMailInDstFile[foreach] - " + ex.Message);
                        Message.objLogFile.Debug(ex.StackTrace);
                    }
                    // The row is added after the folder's try block, so a folder that fails part
                    // way still appears with whatever was filled in.
                    objDataTable.Rows.Add(objDataRow);
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> WriteMailInDstFile() " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                // Sum and Difference are added empty here, after all per-file columns, so they
                // come last in the table passed to CSVReport.
                objDataTable.Columns.Add("Sum");
                objDataTable.Columns.Add("Difference");
                // The CSV is written into the destination folder as CompareNSF.csv, with "ByDate"
                // as the report kind.
                string strCSVPath = p_destNsfPath;
                strCSVPath = strCSVPath + "\\CompareNSF.csv";
                CSVReport csvReport1 = new CSVReport();
                csvReport1.CreateCSVfile(objDataTable, strCSVPath, "ByDate");
            }
        }

        /// <summary>
        /// Runs on a worker thread for each queued document. e.Argument holds the running total as
        /// a boxed int. The folder and file names are read from the fields at the moment the
        /// handler runs.
        /// </summary>
        private void bgUpdateCnt_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                int iMaild = (int)e.Argument;
                incrementItemCountByYear(iMaild, retFolName(m_FolderName), m_NSfPath);

            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> bgUpdateCnt_DoWork() " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Looks up the view named m_FolderName on the worker thread. On failure the view is set to
        /// null, so the caller sees no view rather than the previous folder's view. isdone is set
        /// in finally, so the caller's wait loop always ends.
        /// </summary>
        private void bgview_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                GC.Collect();
                Application.DoEvents();
                m_objnoteViewsSrc = m_objNotesDBsrc.GetView(m_FolderName);
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                m_objnoteViewsSrc = null;
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> WriteMailInDstFile() " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                isdone = true;
            }
        }

        /// <summary>
        /// Copies a task's subject, body text, form, start and due dates, sender and importance
        /// into TaskDoc. It then saves with force off, createResponse off and markRead on. A null
        /// TaskDoc does nothing, and the rich text item's COM object is released in finally.
        /// </summary>
        private void assigningPropertiesToTaskDoc(ref NotesDocument TaskDoc, NotesDocument p_srcobjnotesdoc)
        {
            NotesRichTextItem objRich = null;
            try
            {
                if (TaskDoc != null)
                {
                    TaskDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));
                    // GetItemValue returns an array. Its first element becomes the body text, or
                    // null if that element is not a string. A failure while building the rich text
                    // Body is ignored, so the remaining items are still copied.
                    string body = (((object[])p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body))[0] as string);
                    try
                    {
                        objRich = TaskDoc.CreateRichTextItem(CommonItemLiterals.Body);
                        objRich.AppendText(body);
                    }
                    catch (Exception)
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
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> assigningPropertiesToTaskDoc()->" + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                if (objRich != null)
                {
                    Marshal.ReleaseComObject(objRich);
                    objRich = null;
                }
            }
        }

        /// <summary>
        /// Fills CalDoc with a calendar entry's items from the source: chair and attendee lists,
        /// dates and times, alarm and repeat settings, then the file attachments. It then runs the
        /// form's formulas and saves. The same CalDoc is returned, and an error before the final
        /// save leaves it unsaved.
        /// </summary>
        public NotesDocument assignallproperties(ref NotesDocument CalDoc, NotesDocument p_srcobjnotesdoc)
        {
            try
            {
                CalDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));
                // Only the first value of Body is used, as plain text in a new rich text item.
                // Rich formatting from the source is not carried over by this step.
                string body = (((object[])p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body))[0] as string);
                NotesRichTextItem objRich;
                try
                {
                    objRich = CalDoc.CreateRichTextItem(CommonItemLiterals.Body);
                    objRich.AppendText(body);
                }
                catch (Exception)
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
                // Attachments are found by scanning every item for those named $FILE, whose values
                // are attachment names.
                object[] objItems = p_srcobjnotesdoc.Items as object[];
                NotesRichTextItem objRichItem = null;
                NotesEmbeddedObject notesEmbattachFile = null;
                string[] strTemFilePath = null;
                // Every attachment of the document is embedded into this single new rich text
                // item, named "Attachment".
                objRichItem = CalDoc.CreateRichTextItem("Attachment");
                foreach (NotesItem objNotesItem in objItems)
                {
                    try
                    {
                        if (objNotesItem.Name == "$FILE")
                        {
                            object objAttach = ((object[])objNotesItem.Values)[0];
                            foreach (object obj in (object[])objNotesItem.Values)
                            {
                                // Processing stops at the first null value in the item.
                                if (obj == null)
                                    break;

                                NotesEmbeddedObject objNotesEmbAttachfile = p_srcobjnotesdoc.GetAttachment(
                                    obj.ToString());

                                string strfilename = obj.ToString();

                                // Each source document extracts into its own folder, named after
                                // its NoteID, under Attachments next to the executable.
                                // SplitbyYear deletes the whole Attachments folder at the end of
                                // the run.
                                string dirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Attachments\\" + p_srcobjnotesdoc.NoteID;

                                if (strfilename != null && strfilename != "")
                                {
                                    // For a comma-separated name, only the last part is kept, and
                                    // then every character listed by Path.GetInvalidFileNameChars
                                    // is replaced with '_'. Example: "old,new:1.txt" becomes
                                    // "new_1.txt".
                                    if (strfilename.Contains(","))
                                    {
                                        strTemFilePath = strfilename.Split(new char[] { ',' });
                                        strfilename = strTemFilePath[strTemFilePath.Length - 1];
                                    }

                                    char[] invalidChar = Path.GetInvalidFileNameChars();
                                    foreach (char C in invalidChar)
                                    {
                                        strfilename = strfilename.Replace(C, '_');
                                    }

                                    string pathDir = dirPath;
                                    if (!Directory.Exists(pathDir))
                                    {
                                        Directory.CreateDirectory(pathDir);
                                    }

                                    // The extracted file's full path, which is both the
                                    // ExtractFile target and the EmbedObject source.
                                    pathDir = Path.Combine(pathDir, strfilename);

                                    try
                                    {
                                        // Failures are handled per attachment: one that cannot be
                                        // extracted or embedded is logged, and the remaining ones
                                        // are still processed.
                                        objNotesEmbAttachfile.ExtractFile(pathDir);
                                        notesEmbattachFile = objRichItem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", pathDir, CommonItemLiterals.Attachment);
                                        if (File.Exists(pathDir))
                                        {
                                            // The temp copy is deleted straight after embedding,
                                            // so the document's attachment folder stays empty.
                                            File.Delete(pathDir);
                                        }
                                        Marshal.ReleaseComObject(objNotesEmbAttachfile);

                                    }
                                    catch (Exception excError)
                                    {
                                        Message.objLogFile.Error(" getAttachment()[f_objNotesEmbAttachfile.ExtractFile() in Dup Folder] :: " + excError.Message);
                                        Message.objLogFile.Debug(excError.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties()-> Assign Attachments -> " + ex.Message);
                        Message.objLogFile.Debug(ex.StackTrace);
                    }
                }
                if (notesEmbattachFile != null)
                {
                    Marshal.ReleaseComObject(notesEmbattachFile);
                    notesEmbattachFile = null;
                }

                // ComputeWithForm(true, false) runs the form's formulas with data-type checks and
                // without raising errors. The source's last-modified time is then stored as text
                // in "Modified", and the document is saved with force and createResponse set.
                CalDoc.ComputeWithForm(true, false);
                {
                    string LastModifiedDate = p_srcobjnotesdoc.LastModified.ToString();
                    CalDoc.AppendItemValue("Modified", LastModifiedDate);
                    CalDoc.Save(true, true, false);
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties() -> " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }

            return CalDoc;
        }
        /// <summary>
        /// Work item for one document, run on a thread pool thread with a ThreadParam. Its steps
        /// are: choose the year database, replace the year's file if it is near the size limit,
        /// copy the document, flag it, save it, file it and count it. The finally block always
        /// records the count, refreshes the labels, lowers m_Counter and sets m_resetEvent, because
        /// the folder loop waits for exactly this.
        /// </summary>
        public void AddMailToDest(object objThread)
        {
            int iCount = 0;
            string f_year = null;
            NotesDocument m_objDstDoc = null;
            NotesDatabase objNotesDBdst = null;
            try
            {
                ThreadParam objTParam = (ThreadParam)objThread;
                lock (m_LockObject)
                {
                    // Picks, or creates, the destination database for the document's year and
                    // returns the year key in f_year. It returns null when the year falls outside
                    // the chosen range, and the document is then skipped.
                    objNotesDBdst = ReturnDatabase(objThread, ref iCount, ref f_year);
                    if (objNotesDBdst != null)
                    {
                        if (objTParam.t_CurrentDoc != null)
                        {
                            if (objNotesDBdst != null)
                            {
                                lock (objTParam.t_CurrentDoc)
                                {
                                    try
                                    {
                                        // FileInfo reads the length of the year's current file
                                        // from its path in m_yearandFileName. A missing key or
                                        // file ends up in the catch below, and the copy goes ahead
                                        // without a rollover.
                                        FileInfo fi = new FileInfo(m_yearandFileName[f_year]);
                                        lock (fi)
                                        {
                                            try
                                            {
                                                // Size rollover. 52613349376 bytes is 49 GiB and
                                                // 53687091200 is 50 GiB. The document's size is
                                                // added only when the file is already above the
                                                // first value; if the sum reaches the second, a new
                                                // file for the same year is used from this document
                                                // on. Example: a file of 53,000,000,000 bytes plus a
                                                // 700,000,000-byte document gives 53,700,000,000, so
                                                // a new file starts.
                                                if (fi.Length > 52613349376)
                                                {
                                                    long ifileSize = fi.Length + objTParam.t_CurrentDoc.Size;
                                                    if (ifileSize >= 53687091200 && m_objregDom != null)
                                                    {
                                                        // Before the switch, the outgoing file's count for
                                                        // this folder is written into its report column,
                                                        // because the dictionary entries are about to point
                                                        // at the new file.
                                                        objDataRow[Path.GetFileNameWithoutExtension(m_yearandFileName[f_year])] = m_yearandCountDict[f_year];
                                                        m_ifileMailCnt = 0;
                                                        // The new file uses the "Names" template for a
                                                        // private address book source and
                                                        // "DefaultMailTemplate" otherwise, the same choice
                                                        // ReturnDatabase makes.
                                                        bool isPrivateAddressBook = m_objNotesDBsrc.IsPrivateAddressBook;
                                                        string strTemplateType = "";
                                                        if (isPrivateAddressBook)
                                                        {
                                                            strTemplateType = "Names";
                                                        }
                                                        else
                                                        {
                                                            strTemplateType = "DefaultMailTemplate";
                                                        }

                                                        // The file is created in m_DestinationPath with the
                                                        // same "NSF_" and year base name. Its own report
                                                        // column and all three dictionary entries are then
                                                        // switched to it.
                                                        m_destNsfPath = m_objregDom.createEmptyNSFfile("NSF_" + f_year, m_DestinationPath, strTemplateType);
                                                        objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_destNsfPath));
                                                        objNotesDBdst = m_objregDom.initializeDB(m_destNsfPath);
                                                        m_yearandFileName[f_year] = m_destNsfPath;
                                                        m_yearandNotesObjDict[f_year] = objNotesDBdst;
                                                        m_yearandCountDict[f_year] = 0;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> WriteMailInDstFile()->FileInfo1 " + ex.Message);
                                                Message.objLogFile.Debug(ex.StackTrace);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> WriteMailInDstFile()->FileInfo2 " + ex.Message);
                                        Message.objLogFile.Debug(ex.StackTrace);
                                    }
                                    // Documents bound for these sent, people, contact, draft and
                                    // meeting folders are copied without the ExcludeFromView flag
                                    // that the other branch sets.
                                    if (objTParam.t_PutInFolder == "($Sent)" || objTParam.t_PutInFolder == "($People)" || objTParam.t_PutInFolder == "My Contacts" || objTParam.t_PutInFolder == "Sent Mail" || objTParam.t_PutInFolder == "($Drafts)" || (objTParam.t_PutInFolder == "($Meetings)") || objTParam.t_PutInFolder == "My Contacts")
                                    {
                                        try
                                        {
                                            // A meeting gets a new document with the source's
                                            // UniversalID. assignallproperties fills and saves it,
                                            // and the copy of every source item follows.
                                            if (objTParam.t_PutInFolder == "($Meetings)")
                                            {
                                                m_objDstDoc = objNotesDBdst.CreateDocument();
                                                m_objDstDoc.UniversalID = objTParam.t_CurrentDoc.UniversalID;
                                                assignallproperties(ref m_objDstDoc, objTParam.t_CurrentDoc);
                                                // Copied last, so the source's items replace the ones
                                                // just appended instead of standing beside them.
                                                objTParam.t_CurrentDoc.CopyAllItems(m_objDstDoc, true);
                                            }
                                            else
                                            {
                                                m_objDstDoc = objTParam.t_CurrentDoc.CopyToDatabase(objNotesDBdst);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // When a copy fails, a blank document in the
                                            // destination receives every source item instead, so
                                            // the document is still carried over.
                                            m_objDstDoc = objNotesDBdst.CreateDocument();
                                            objTParam.t_CurrentDoc.CopyAllItems(m_objDstDoc, true);

                                        }
                                    }
                                    else
                                    {
                                        if (objNotesDBdst != null)
                                        {
                                            // For the to-do folder, a failing CopyToDatabase is
                                            // not retried. Its exception goes to the outer catch,
                                            // and the document is not counted.
                                            if ((objTParam.t_PutInFolder == "($ToDo)"))
                                            {
                                                m_objDstDoc = objTParam.t_CurrentDoc.CopyToDatabase(objNotesDBdst);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    m_objDstDoc = objTParam.t_CurrentDoc.CopyToDatabase(objNotesDBdst);
                                                }
                                                catch (Exception)
                                                {
                                                    m_objDstDoc = objNotesDBdst.CreateDocument();
                                                    objTParam.t_CurrentDoc.CopyAllItems(m_objDstDoc, true);
                                                }
                                            }
                                        }
                                        // Same classification as ReturnDatabase. "S" marks a
                                        // document that was posted but not delivered. "D" marks
                                        // one with nothing posted, no message type, no stationery
                                        // flag and a form other than Group or Person. Other
                                        // documents keep the item as copied.
                                        if (m_objDstDoc != null)
                                        {
                                            string PostedDate = ((object[])m_objDstDoc.GetItemValue("PostedDate"))[0].ToString();
                                            string DeliveredDate = ((object[])m_objDstDoc.GetItemValue("DeliveredDate"))[0].ToString();
                                            string MessageType = ((object[])m_objDstDoc.GetItemValue("$MessageType"))[0].ToString();
                                            string isStationaryFlag = ((object[])m_objDstDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                                            string form = ((object[])m_objDstDoc.GetItemValue("Form"))[0].ToString();

                                            if (PostedDate != "" && DeliveredDate == "")
                                            {
                                                m_objDstDoc.ReplaceItemValue("ExcludeFromView", "S");
                                            }
                                            else if (PostedDate == "" && MessageType == "" && isStationaryFlag != "1" && form != "Group" && form != "Person")
                                            {
                                                m_objDstDoc.ReplaceItemValue("ExcludeFromView", "D");
                                            }
                                        }
                                        else
                                        {
                                            Message.objLogFile.Debug("\n\n **********************  Destination Document is null  ************************  \n\n");
                                        }
                                    }
                                    // Save(true, false, true) forces the save, makes no response
                                    // and marks the document read. A null document throws here,
                                    // the error is logged, and the null check below skips the
                                    // remaining steps.
                                    try
                                    {
                                        m_objDstDoc.Save(true, false, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> AddMailToDest() " + ex.Message);
                                    }
                                    if (m_objDstDoc != null)
                                    {
                                        try
                                        {                                            
                                            try
                                            {
                                                // PutInFolder with createOnFail set creates the
                                                // target folder when it is missing. m_addedmails
                                                // counts the document whether or not filing
                                                // succeeds.
                                                m_objDstDoc.PutInFolder(objTParam.t_PutInFolder, true);
                                                Interlocked.Increment(ref m_addedmails);
                                            }
                                            catch (Exception)
                                            {
                                                Interlocked.Increment(ref m_addedmails);
                                            }                                            
                                            // Trash documents are saved again and then deleted
                                            // from the destination with Remove(true), which
                                            // deletes even if the document was changed after it
                                            // was opened.
                                            if ((objTParam.t_PutInFolder == "($Trash)"))
                                            {
                                                m_objDstDoc.Save(true, false, false);
                                                m_objDstDoc.Remove(true);

                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        // The count rises whenever a destination document exists,
                                        // even if its save or filing step failed above.
                                        iCount = m_yearandCountDict[f_year];
                                        iCount = iCount + 1;
                                        m_yearandCountDict[f_year] = iCount;
                                    }
                                    else
                                    {
                                        Message.objLogFile.Debug("\n\n **********************  Destination Document is null  ************************  \n\n");
                                    }
                                }
                            }
                        }
                        else
                        {
                            Message.objLogFile.Debug("\n\n **********************  Source Document is null  ************************  \n\n");
                        }
                    }
                    else
                    {
                        Message.objLogFile.Debug("\n\n **********************  Destination Database is null  ************************  \n\n");
                    }
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear 123--> WriteMailInDstFile() " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                // The year's count after this item, or 0 when the item was skipped before it was
                // counted.
                m_ifileMailCnt = iCount;
                updateLabels();
                // The decrement comes before Set, so a waiting loop that wakes sees the lowered
                // count when it rereads m_Counter.
                Interlocked.Decrement(ref m_Counter);
                m_resetEvent.Set();
            }
        }
        /// <summary>
        /// Chooses the date that decides a document's year, based on the target folder name. It
        /// maps that year to an open destination database and creates one the first time a year
        /// inside the range appears. It returns null for years outside the range. f_year is set
        /// even then, and p_iMailCnt is filled only when the year's database already exists. Only
        /// AddMailToDest calls it, under m_LockObject.
        /// </summary>
        public NotesDatabase ReturnDatabase(object objThread, ref int p_iMailCnt, ref string f_year)
        {
            ThreadParam objTParam = (ThreadParam)objThread;
            string strtPutFolder = objTParam.t_PutInFolder;
            NotesDocument notesCurrentDoc = objTParam.t_CurrentDoc;
            NotesDatabase notesDBdst = null;
            // Stays at the default, year 1, if reading the document's date fails. Example: with a
            // range of 2005 to 2010, such a document gets year 1 and a null database, so it is
            // skipped.
            DateTime date = new DateTime();
            DateTime ldate = new DateTime();
            string PostedDate = "";
            string DeliveredDate = "";
            string MessageType = "";
            string isStationaryFlag = "";
            string form = "";
            try
            {
                switch (strtPutFolder)
                {
                    // Sent documents use PostedDate, and fall back to the creation time when that
                    // cannot be read as a date.
                    case "($Sent)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("PostedDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;

                    // Inbox documents, and junk mail below, use DeliveredDate with the same
                    // fallback to the creation time.
                    case "($Inbox)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;

                    // Trash uses the same three-way classification as the default case. These five
                    // reads are outside any inner try, so a failure jumps to the outer catch with
                    // date still at its default.
                    case "($Trash)":
                        PostedDate = ((object[])notesCurrentDoc.GetItemValue("PostedDate"))[0].ToString();
                        DeliveredDate = ((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0].ToString();
                        MessageType = ((object[])notesCurrentDoc.GetItemValue("$MessageType"))[0].ToString();
                        isStationaryFlag = ((object[])notesCurrentDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                        form = ((object[])notesCurrentDoc.GetItemValue("Form"))[0].ToString();
                        if (PostedDate != "" && DeliveredDate == "")
                        {
                            try
                            {
                                date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("PostedDate"))[0]);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }
                        else if (PostedDate == "" && MessageType == "" && isStationaryFlag != "1" && form != "Group" && form != "Person")
                        {
                            try
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }
                        else
                        {
                            try
                            {
                                date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0]);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }
                        break;

                    // Journal entries, drafts and contacts are dated by creation time only.
                    case "($Journal)":
                        date = Convert.ToDateTime(notesCurrentDoc.Created);
                        break;

                    case "($JunkMail)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;

                    case "($Drafts)":
                        date = Convert.ToDateTime(notesCurrentDoc.Created);
                        break;

                    // Meetings, to-dos and alarms are dated by StartDate, falling back to the
                    // creation time.
                    case "($Meetings)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("StartDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;

                    case "($ToDo)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("StartDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;

                    case "($Alarms)":
                        try
                        {
                            date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("StartDate"))[0]);
                        }
                        catch (Exception)
                        {
                            date = Convert.ToDateTime(notesCurrentDoc.Created);
                        }
                        break;


                    case "($People)":
                    case "My Contacts":
                        date = Convert.ToDateTime(notesCurrentDoc.Created);
                        break;

                    // Any other folder: a document posted but not delivered uses PostedDate, a
                    // draft-like document uses its creation time, and everything else uses
                    // DeliveredDate. Example: a received mail with both dates set falls to the
                    // last branch and is filed under its DeliveredDate.
                    default:
                        PostedDate = ((object[])notesCurrentDoc.GetItemValue("PostedDate"))[0].ToString();
                        DeliveredDate = ((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0].ToString();
                        MessageType = ((object[])notesCurrentDoc.GetItemValue("$MessageType"))[0].ToString();
                        isStationaryFlag = ((object[])notesCurrentDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                        form = ((object[])notesCurrentDoc.GetItemValue("Form"))[0].ToString();
                        if (PostedDate != "" && DeliveredDate == "")
                        {
                            try
                            {
                                date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("PostedDate"))[0]);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }

                        else if (PostedDate == "" && MessageType == "" && isStationaryFlag != "1" && form != "Group" && form != "Person")
                        {
                            try
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }
                        else
                        {
                            try
                            {
                                date = Convert.ToDateTime(((object[])notesCurrentDoc.GetItemValue("DeliveredDate"))[0]);
                            }
                            catch (Exception)
                            {
                                date = Convert.ToDateTime(notesCurrentDoc.Created);
                            }
                        }
                        break;
                }

                ldate = date;
            }
            catch (Exception ex)
            {
                // On failure, ldate takes whatever date holds at that point, usually the default.
                ldate = date;
                Message.objLogFile.Debug(ldate + "           " + date);
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear   ->  ReturnDatabase--    ->  " + ex.Message);
                Message.objLogFile.Debug(ex.StackTrace);
            }
            try
            {
                // The year as text is both the dictionary key and part of the new file name, which
                // starts with "NSF_" followed by the year.
                f_year = Convert.ToString(ldate.Year);

                int year = ldate.Year;
                if (f_year != "" || f_year!=null)
                {
                    // The range is inclusive. Example: with 2008 to 2010, years 2008, 2009 and
                    // 2010 are accepted, and 2011 returns null.
                    if (year <= m_MaxYear && year >= m_MinYear)
                    {
                        // A year seen before reuses its database, so every document of that year,
                        // from every folder, goes to the same current file.
                        if (m_yearandNotesObjDict.ContainsKey(f_year))
                        {
                            notesDBdst = m_yearandNotesObjDict[f_year];
                            p_iMailCnt = m_yearandCountDict[f_year];
                        }
                        else
                        {
                            bool isPrivateAddressBook = m_objNotesDBsrc.IsPrivateAddressBook;
                            string strTemplateType = "";
                            if (isPrivateAddressBook)
                            {
                                strTemplateType = "Names";
                            }
                            else
                            {
                                strTemplateType = "DefaultMailTemplate";
                            }
                            
                            // A new year's file is created in m_DestinationPath, opened,
                            // registered in all three dictionaries with a count of 0, and given
                            // its own report column.
                            m_destNsfPath = m_objregDom.createEmptyNSFfile("NSF_" + f_year, m_DestinationPath, strTemplateType);
                            notesDBdst = m_objregDom.initializeDB(m_destNsfPath);
                            m_yearandNotesObjDict[f_year] = notesDBdst;
                            m_yearandCountDict[f_year] = 0;
                            objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_destNsfPath));
                            m_yearandFileName[f_year] = m_destNsfPath;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Errors in the lookup are swallowed, and whatever notesDBdst holds is returned, or
            // null if it was never assigned.
            return notesDBdst;
        }
        #endregion

        #region Event Methods with Delegate function

        /// <summary>
        /// Forwards the running count, the display folder name and the destination file name to the
        /// status control. It is called from BackgroundWorker threads as well as through the event.
        /// </summary>
        public void incrementItemCountByYear(long itemCount, string folderName, string nsfName)
        {
            SplitStatusControl.UpdateItemCntByDate(itemCount, folderName, nsfName);
        }


        /// <summary>
        /// Passes m_objCompareTable and the CompareNSF.csv path in the destination folder to the
        /// status control's HideProgressBar. Errors are logged, not rethrown.
        /// </summary>
        public void SplitByYear_hideProgressBarEvent()
        {
            try
            {

                SplitStatusControl.HideProgressBar(m_objCompareTable, m_DestinationPath + "\\CompareNSF.csv");
            }
            catch (Exception excError)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear    ->  SplitBySize_hideProgressBarEvent    ->  " + excError.StackTrace + System.Environment.NewLine + excError.Message);
            }
        }

        /// <summary>
        /// Called from both the folder loop and the work items. m_NSfPath stays empty until the
        /// first document of the run has been queued.
        /// </summary>
        public void updateLabels()
        {
            try
            {
                SplitStatusControl.UpdateLabelText(m_NSfPath, m_FolderCounter, retFolName(m_FolderName));
            }
            catch (Exception excError)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear    ->  updateLabels    ->  " + excError.StackTrace + System.Environment.NewLine + excError.Message);
            }
        }

        /// <summary>
        /// lock(this) keeps calls from different threads from reaching the control at the same
        /// moment. WriteMailInDstFile sets m_percent before each call.
        /// </summary>
        public void updateProgressBarValue()
        {
            try
            {
                lock (this)
                {
                    SplitStatusControl.UpdateProgressBarValue(m_percent);
                }
            }
            catch (Exception excError)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByYear   -> updateProgressBarValue   -> " + excError.StackTrace + System.Environment.NewLine + excError.Message);
            }
        }

        #endregion

        #endregion
    }
}
