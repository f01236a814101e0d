/*
 * Splits the documents of a Domino source database into two new NSF files by a chosen date:
 * documents dated on or after it go to an "After_" file, earlier ones to a "Before_" file.
 * splitByDate creates and opens both files, then WriteMailInFile walks each folder's view on the
 * calling thread and queues its documents to the thread pool. There AddMailToDest asks
 * ReturnDatabase which file to use, starts a fresh file when the current one grows too large,
 * copies the document and files it. The static counter m_Counter with m_resetEvent caps workers in
 * flight, and per-folder counts end up in CompareNSF.csv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Domino;
using System.Collections;
using System.IO;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

namespace Split_NSF
{
    /// <summary>
    /// Instance state is shared between the calling thread and the pool workers: splitByDate sets
    /// the source, both destination databases and their paths, and workers read them and may
    /// replace a path and database during a rollover. Counters such as m_FolderCounter and
    /// f_iTotalCnt are only ever increased, so they keep running across calls on the same instance.
    /// </summary>
    class SplitByDate
    {
        # region "local variable"

        /// <summary>
        /// Parameterless callback type; the constructor subscribes updateProgressBarValue to
        /// percentEvent, and the other events below get matching handlers the same way.
        /// </summary>
        internal delegate void PercentIncrement();
        public event PercentIncrement percentEvent;

        internal delegate void LabelUpdate();
        public event LabelUpdate labelEvent;

        internal delegate void OnHideProgressBar();
        public event OnHideProgressBar hideProgressBarEvent;
        
        /// <summary>
        /// Number of AddMailToDest workers queued and not yet finished. The folder loop increments
        /// it before queuing and each worker decrements it in its finally block. It is static, so
        /// every SplitByDate instance in the process shares one count.
        /// </summary>
        private static int m_Counter = 0;
        /// <summary>
        /// Per-folder tallies of documents routed to the After and Before files. ReturnDatabase
        /// bumps them from workers with Interlocked, and WriteMailInFile copies them into the
        /// folder's row once all workers are done, then zeroes them. Both are static, like
        /// m_Counter.
        /// </summary>
        private static int m_aftercnt = 0;
        private static int m_beforcnt = 0;
        /// <summary>
        /// Documents handled in the current folder. Workers increment it after PutInFolder whether
        /// that call succeeds or throws, and the folder loop reads it only for the demo cap.
        /// </summary>
        private int m_addedmail = 0;

        /// <summary>
        /// Completion flag for the background view fetch. bgview_DoWork sets it in its finally
        /// block, so WriteMailInFile's wait loop ends even when GetView fails.
        /// </summary>
        private bool isdone;
        /// <summary>
        /// Full paths of the current Before and After files. They start as the files made by
        /// splitByDate and are replaced during a size rollover, and their base names double as CSV
        /// column names.
        /// </summary>
        private string m_strDstNSFBeforPath = "";
        private string m_strDstNSFAfterPath = "";
        /// <summary>
        /// Last backslash segment of the folder being processed, used for label text; m_folderName
        /// below holds the full folder path that GetView needs.
        /// </summary>
        private string m_FolderName;
        private int m_iFoldCnt = 0;
        /// <summary>
        /// Progress value between 0 and 99, computed per folder in WriteMailInFile and pushed by
        /// updateProgressBarValue.
        /// </summary>
        private int m_percent;
        /// <summary>
        /// Running count of folders started, shown in the label; it is not reset between calls.
        /// </summary>
        private long m_FolderCounter = 0;
        private string m_NsfName;
        private string m_folderName;

        /// <summary>
        /// Destination directory: rollover files are created in it, and
        /// SplitByDate_hideProgressBarEvent builds the CSV path from it.
        /// </summary>
        private string m_DestinationPath = "";
        /// <summary>
        /// Running total of documents queued across all folders, reported to the status control
        /// after each queue; it is never reset per folder.
        /// </summary>
        private int f_iTotalCnt;

        /// <summary>
        /// Status control that receives progress, label and item-count updates from both the
        /// calling thread and pool workers.
        /// </summary>
        private SplitStatus SplitStatusControl;
        /// <summary>
        /// Row of the folder being processed. Workers write the old file's count into it during a
        /// rollover, so it must stay the current folder's row while that folder's workers run.
        /// </summary>
        DataRow objdtRow;
        /// <summary>
        /// Table handed to the status control when the progress bar is hidden; objDataTable below
        /// is the one written to CompareNSF.csv.
        /// </summary>
        internal DataTable m_objCompareTable = new DataTable();
        private DataTable objDataTable = new DataTable();

        /// <summary>
        /// Helper passed to splitByDate, used to create and open destination NSF files, including
        /// rollover files made by workers.
        /// </summary>
        RegisterDomino m_objregDom;

        NotesDatabase m_objNotesDBSrc;
        NotesDatabase m_objNotesDBDstBeforDt;
        NotesDatabase m_objNotesDBDstAfterDt;
        NotesView m_objnoteViewsSrc;
        NotesDocument m_objNotesDoc;
        /// <summary>
        /// Cut-off date; only its Date part is compared, so the time of day it carries plays no
        /// role.
        /// </summary>
        DateTime m_UserSelectedDate;

        /// <summary>
        /// Signalled by each finishing worker; the folder loop resets it before waiting so that it
        /// wakes only after a later completion and then rechecks m_Counter.
        /// </summary>
        private ManualResetEvent m_resetEvent;
        /// <summary>
        /// Serialises size checks and file rollovers across workers.
        /// </summary>
        private Object m_LockObject = new Object();


        /// <summary>
        /// Callback type for reporting the running item count together with folder and file names.
        /// </summary>
        internal delegate void UpdateItemCountByDate(long itemCount, string folderName, string nsfName);
        public event UpdateItemCountByDate itemCntByDateEvent;

        internal delegate void EnableHelp();
        public event EnableHelp EnableHelpDelegate;

        # endregion

        # region "Constructor"

        /// <summary>
        /// Configures log4net from the application's XML configuration and subscribes this
        /// instance's own handlers to its events, so raising an event forwards straight to the
        /// status control.
        /// </summary>
        public SplitByDate(SplitStatus f_SplitStatusControl)
        {
            log4net.Config.XmlConfigurator.Configure();
            SplitStatusControl = f_SplitStatusControl;
            percentEvent += new PercentIncrement(updateProgressBarValue);
           labelEvent   += new LabelUpdate(updateLabels);
            hideProgressBarEvent += new OnHideProgressBar(SplitByDate_hideProgressBarEvent);
            itemCntByDateEvent += new UpdateItemCountByDate(incrementItemCountByDate);
        }

        #endregion

        # region "Public Methods"

        /// <summary>
        /// Maps the built-in Notes folder names such as "($Inbox)" to display names such as
        /// "Inbox". The whole string is compared, so any other name, including one like
        /// "Projects\($Sent)" or "($People)", comes back unchanged.
        /// </summary>
        public string retFolName(string f_foldername)
        {
            try
            {                
                switch (f_foldername)
                {                   
                    case "($Sent)": f_foldername = "Sent";
                        break;
                    case "($All)": f_foldername = "All";
                        break;
                    case "($Inbox)": f_foldername = "Inbox";
                        break;
                    case "($Trash)": f_foldername = "Trash";
                        break;
                    case "($Journal)": f_foldername = "Journal";
                        break;
                    case "($JunkMail)": f_foldername = "JunkMail";
                        break;
                    case "($Drafts)": f_foldername = "Drafts";
                        break;
                    case "($Meetings)": f_foldername = "Meetings";
                        break;
                    case "($ToDo)": f_foldername = "ToDo";
                        break;
                    case "($Alarms)": f_foldername = "Alarms";
                        break;

                }
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  retFolName()    ->  " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            }
            return f_foldername;
        }

        /// <summary>
        /// Processes the folders one after another. For each folder it fetches the view, queues
        /// every document to AddMailToDest, waits until all queued workers finish, and then adds
        /// one row of counts. It reads m_strDstNSFAfterPath and m_strDstNSFBeforPath for the column
        /// names, so splitByDate must set them first. The finally block writes the table out even
        /// if the loop fails.
        /// </summary>
        internal void WriteMailInFile(ArrayList FolderList, string p_srcNSFPath,string p_strDstNSFPath, RegisterDomino objregDom)
        {
            string strPutInFolder = "";
             objDataTable.Clear();

            objDataTable.Columns.Add("Folder Name");
            objDataTable.Columns.Add("Folder Path");
            objDataTable.Columns.Add("Source Total Mails");
            objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath));
            objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath));

            try
            {                
                // this is for listing folders which has been already created.
                ArrayList objFolderList = new ArrayList();

                // Created unsignalled; workers Set it in their finally blocks to wake the waits
                // below.
                m_resetEvent = new ManualResetEvent(false);
                double iCounter = 0;
                
                // Label text naming both destination files, taken from the initial file names.
                m_NsfName = Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath) +" , " + Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath) ;

               // Each folder is isolated by its own try block: a failure is logged and the loop
               // moves on to the next folder, possibly without a row for the failed one.
               foreach (String strFolder in FolderList)
               {
                   try
                   {
                       // Per-folder tallies start from zero, because the workers of the previous
                       // folder have all been awaited before its row was written.
                       m_addedmail = 0;
                       m_FolderCounter += 1;
                       m_aftercnt = 0;
                       m_beforcnt = 0;
                       objdtRow = objDataTable.NewRow();

                       // Takes the last backslash segment of the folder path, e.g.
                       // "Work\Projects\Q1" gives "Q1"; both cells are overwritten a few lines
                       // below with display names.
                       objdtRow["Folder Name"] = strFolder.Split(new char[] {'\\'})[strFolder.Split(new char[] {'\\'}).Length - 1];
                       objdtRow["Folder Path"] = "\\" + strFolder;

                       // Progress step per folder is 99 / folderCount, so the bar reaches 99 after
                       // the last folder.
                       double dSrcDesFoldCounter = (99d / FolderList.Count);

                       // Progress is reported at the start of each folder and truncated downwards.
                       // With 3 folders the step is 33, so the bar shows 33, 66 and then 99 as the
                       // third folder starts.
                       iCounter += dSrcDesFoldCounter;
                       m_percent = Convert.ToInt32(Math.Truncate(iCounter));

                       updateProgressBarValue();
                       m_iFoldCnt++;
                       m_folderName = strFolder;

                       // Replaces the raw names with display names. The path cell is set again
                       // after the first document, from the folder name actually used in the
                       // destination.
                       objdtRow["Folder Name"] = retFolName(strFolder.Split(new char[] { '\\' })[strFolder.Split(new char[] { '\\' }).Length - 1]);
                       objdtRow["Folder Path"] = "\\\\" + retFolName(strFolder);
                       
                       // Kept raw; updateLabels maps it through retFolName when it builds the
                       // label.
                       m_FolderName = strFolder.Split(new char[] { '\\' })[strFolder.Split(new char[] { '\\' }).Length - 1];
                       updateLabels();

                        // Index of the next document within this folder; it is compared with the
                        // view's entry count to detect the last document.
                        int iCntr = 0;
                        NotesDocument objnotesdoccurrent = null;

                        #region Out Put To Destination
                        {

                            if (m_objNotesDBSrc != null)
                            {
                                Message.objLogFile.Debug("Getting view of " + strFolder);
                                try
                                {
                                    // Trash has no ordinary folder view here. Deleted items are
                                    // read from the "$SoftDeletions" view.
                                    if (strFolder == "($Trash)")
                                    {
                                        m_objnoteViewsSrc = m_objNotesDBSrc.GetView("$SoftDeletions");
                                    }
                                    else
                                    {
                                        // Cleared before the worker starts; otherwise the wait
                                        // loop would exit at once on the previous folder's true
                                        // value.
                                        isdone = false;

                                        // The view is fetched on a BackgroundWorker while this
                                        // thread keeps pumping window messages with DoEvents, so
                                        // the form stays responsive during a slow GetView.
                                        // bgview_DoWork reads m_folderName, which was set above.
                                        BackgroundWorker bgview = new BackgroundWorker();
                                        bgview.DoWork += new DoWorkEventHandler(bgview_DoWork);
                                        bgview.RunWorkerAsync();
                                        while (!isdone)
                                        {
                                            System.Windows.Forms.Application.DoEvents();
                                            if (isdone)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                System.Windows.Forms.Application.DoEvents();
                                                continue;
                                            }
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  GetView()    ->  " + exc.Message);
                                    Message.objLogFile.Error(exc.StackTrace);
                                }
                                #region Count
                                int iCount = 0;
                                // A null view, whether from a failed fetch or a missing folder,
                                // falls through to the else branch, which adds a row with a source
                                // count of zero.
                                if (m_objnoteViewsSrc != null)
                                {
                                    try
                                    {
                                        // If the entry count cannot be read it is taken as zero,
                                        // so the folder is reported as empty and the document loop
                                        // does not run.
                                        iCount = m_objnoteViewsSrc.AllEntries.Count;
                                    }
                                    catch (Exception)
                                    {
                                        iCount = 0;
                                    }
                                    Message.objLogFile.Debug("Mails in  " + strFolder + " = " + iCount);
                                    objdtRow["Source Total Mails"] = iCount.ToString();
                                    if (iCount > 0)
                                    {
                                        m_objNotesDoc = m_objnoteViewsSrc.GetFirstDocument();
                                    }
                                    // The loop ends when the view's count is reached or when
                                    // GetNextDocument returns null, whichever comes first.
                                    while (iCntr < iCount && m_objNotesDoc != null)
                                    {
                                        try
                                        {
                                            // In demo mode the folder stops once more than 13
                                            // documents have been handled; the check sees
                                            // m_addedmail only as far as workers have updated it
                                            // so far.
                                            if (m_addedmail > 13 && Message.IsDemoVersion)
                                            {
                                                break;
                                            }

                                           if (Message.IsDemoVersion)
                                            {
                                                // Throttle: the counter is raised for the worker
                                                // about to be queued, with a limit of 1 in demo mode
                                                // and 4 otherwise. For example, with 4 workers
                                                // running the increment gives 5, so the thread
                                                // resets the event and waits; a finishing worker
                                                // drops the counter to 4 and signals, the recheck of
                                                // 4 > 4 fails, and queuing goes on.
                                                if (Interlocked.Increment(ref m_Counter) > 1)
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
                                                if (Interlocked.Increment(ref m_Counter) > 4)
                                                {
                                                    m_resetEvent.Reset();
                                                   
                                                    while (m_Counter > 4)
                                                    {
                                                        m_resetEvent.WaitOne();
                                                    }
                                                }
                                            }
                                               

                                            // The worker gets the current document object itself,
                                            // not a copy, along with its NoteID and its index in
                                            // the folder.
                                            objnotesdoccurrent = m_objNotesDoc;
                                            ThreadParam objTParam = new ThreadParam();
                                            objTParam.t_NoteID = m_objNotesDoc.NoteID;
                                            objTParam.t_Cnt = iCntr;
                                            objTParam.t_CurrentDoc = objnotesdoccurrent;

                                            // Only the first document of a folder works out the
                                            // destination folder name, and every later document
                                            // reuses strPutInFolder. InitFolderProperties receives
                                            // the source folder in t_PutInFolder and returns the
                                            // target name through strPutInFolder.
                                            if (iCntr == 0)
                                            {
                                                objTParam.t_PutInFolder = strFolder;
                                                objregDom.InitFolderProperties(ref objTParam, ref strPutInFolder);

                                               try
                                                {
                                                    // Makes the target folder name unique among the
                                                    // names used so far in this call. For example, if
                                                    // "Sent" was used before, the name becomes
                                                    // "Sent(1)"; if that is listed too, the text before
                                                    // the last "(" plus the next number gives "Sent(2)",
                                                    // which is then added. The first name in an empty
                                                    // list is taken as it is.
                                                    string _tmpPutInFolderName = strPutInFolder;
                                                    int folderNumber = 1;
                                                    while (true)
                                                    {
                                                        if (objFolderList.Count == 0)
                                                        {
                                                            objFolderList.Add(_tmpPutInFolderName);
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            if (_tmpPutInFolderName == "Sent")
                                                            {
                                                                _tmpPutInFolderName = "Sent(1)";
                                                                folderNumber += 1;
                                                            }

                                                            if (_tmpPutInFolderName == "Drafts")
                                                            {
                                                                _tmpPutInFolderName = "Drafts(1)";
                                                                folderNumber += 1;
                                                            }

                                                            if (_tmpPutInFolderName == "Calendar")
                                                            {
                                                                _tmpPutInFolderName = "Calendar(1)";
                                                                folderNumber += 1;
                                                            }

                                                            if (objFolderList.Contains(_tmpPutInFolderName))
                                                            {
                                                                _tmpPutInFolderName = _tmpPutInFolderName.Substring(0, _tmpPutInFolderName.LastIndexOf('('));
                                                                _tmpPutInFolderName = _tmpPutInFolderName + "(" + folderNumber + ")";
                                                                folderNumber += 1;
                                                            }
                                                            else
                                                            {
                                                                objFolderList.Add(_tmpPutInFolderName);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    strPutInFolder = _tmpPutInFolderName;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                finally 
                                                {
                                                    // Runs even if the naming fails, so the row's path
                                                    // shows whatever strPutInFolder holds.
                                                    objdtRow["Folder Path"] = "\\" + retFolName(strPutInFolder);
                                                }
                                            }

                                            objTParam.t_PutInFolder = strPutInFolder;

                                            // m_Counter was already raised for this worker above,
                                            // so the worker's own decrement balances it.
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(AddMailToDest), objTParam);
                                            // The next document is fetched from the current one
                                            // while the worker may already be using that same
                                            // object on a pool thread.
                                            m_objNotesDoc = m_objnoteViewsSrc.GetNextDocument(objnotesdoccurrent);
                                            iCntr += 1;
                                            // The total runs across folders and is reported with
                                            // the folder's display name and the last segment of
                                            // the destination directory path.
                                            f_iTotalCnt = f_iTotalCnt + 1;

                                            incrementItemCountByDate(f_iTotalCnt, retFolName(m_folderName), Path.GetFileNameWithoutExtension(p_strDstNSFPath));

                                            // After the last document is queued, this waits until
                                            // m_Counter reaches 0, rechecking after each wake. It
                                            // then releases the document and view COM objects and
                                            // nulls them, so the next folder starts with no view
                                            // left over.
                                            if (iCount == iCntr)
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
                                                if (objnotesdoccurrent != null)
                                                {
                                                    Marshal.ReleaseComObject(objnotesdoccurrent);
                                                    objnotesdoccurrent = null;
                                                }
                                                if (m_objNotesDoc != null)
                                                {
                                                    Marshal.ReleaseComObject(m_objNotesDoc);
                                                    m_objNotesDoc = null;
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
                                    // Covers loops that end early, such as the demo cap, a null
                                    // next document or an exception: the row is written only after
                                    // every queued worker has finished, so the tallies are final.
                                    while (m_Counter > 0)
                                    {
                                        m_resetEvent.Reset();
                                        if (m_Counter > 0)
                                            m_resetEvent.WaitOne();
                                    }

                                    // Columns are looked up by the current file names. After a
                                    // rollover these name the newest file; the older file's count
                                    // was already written to its own column during the rollover in
                                    // AddMailToDest.
                                    objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath)] = m_aftercnt ;
                                    objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath)] = m_beforcnt  ;
                                    objDataTable.Rows.Add(objdtRow);
                                    m_aftercnt = 0;
                                    m_beforcnt = 0;
                                }
                                #endregion
                                else
                                {
                                    // Folder without a view: zero source mails, and both tallies
                                    // are still zero from the reset at the start of the folder.
                                    Message.objLogFile.Debug("\n\n **********************  Source NotesView is null ********************* \n\n");
                                    objdtRow["Source Total Mails"] = 0;
                                    objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath)] = m_aftercnt;
                                    objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath)] = m_beforcnt;
                                    objDataTable.Rows.Add(objdtRow);
                                }
                            }
                            else
                            {
                                // Without a source database, every folder gets a row of zeros.
                                Message.objLogFile.Debug("\n\n **********************  Source Database is null ********************* \n\n");
                                objdtRow["Source Total Mails"] = 0;
                                objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath)] = m_aftercnt;
                                objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath)] = m_beforcnt;
                                objDataTable.Rows.Add(objdtRow);
                            }
                        }
                        #endregion

                    }
                    catch (Exception exc)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  WriteMailInFile    ->  " + exc.Message);
                        Message.objLogFile.Error(exc.StackTrace);
                    }                    
                }           
             }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  WriteMailInFile    ->  " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            }
            finally
            {
                // Added empty here. The table, with these columns and the "ByDate" mode, goes to
                // CSVReport.CreateCSVfile as CompareNSF.csv in the destination directory, the same
                // path SplitByDate_hideProgressBarEvent passes on.
                objDataTable.Columns.Add("Sum");
                objDataTable.Columns.Add("Difference");

                string strCSVFile = p_strDstNSFPath;
                strCSVFile += "\\CompareNSF.csv";
                CSVReport m_objreport = new CSVReport();
                m_objreport.CreateCSVfile(objDataTable, strCSVFile,"ByDate");
            }
        }

        /// <summary>
        /// BackgroundWorker handler that reports the running total with the current folder's
        /// display name and the file name passed as the worker argument.
        /// </summary>
        private void bgUpdateCnt_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                incrementItemCountByDate(f_iTotalCnt, retFolName(m_FolderName), (string)e.Argument);
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  bgUpdateCnt_DoWork    ->  " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            }
        }

        /// <summary>
        /// Runs on a pool thread for one folder. It opens the view named by m_folderName into
        /// m_objnoteViewsSrc and sets it to null on failure. The finally block always raises
        /// isdone, releasing the wait loop in WriteMailInFile.
        /// </summary>
        private void bgview_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                GC.Collect();
                System.Windows.Forms.Application.DoEvents();

                m_objnoteViewsSrc = m_objNotesDBSrc.GetView(m_folderName);

                System.Windows.Forms.Application.DoEvents();

            }
            catch (Exception exc)
            {
                m_objnoteViewsSrc = null;
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  WriteMailInFile    ->  " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            }
            finally
            {
                isdone = true;
            }
        }

        /// <summary>
        /// Picks a date for the document according to its source folder, compares only its calendar
        /// day with the selected day, and returns true for the After file or false for the Before
        /// file, bumping the matching tally. A document posted at 18:00 on the selected day
        /// compares equal and goes to After. iCompareDate starts at 2, a positive value, so After
        /// is the default if the comparison is not reached.
        /// </summary>
        public bool ReturnDatabase(object objThread)
        {          
            int iCompareDate = 2;
            bool writecopy = true;

            ThreadParam objprop = (ThreadParam)objThread;
            string f_strPutInFolder = objprop.t_PutInFolder;
            NotesDocument f_objNotesDoc = objprop.t_CurrentDoc;
            string postedDate = "", deliveryDate = "", messageType = "", isMsgStataionary = "", form = "";
            DateTime dtMsgCreated = new DateTime();

            try
            {                                               
                    switch (f_strPutInFolder)
                    {
                        // Sent items use PostedDate; if that value cannot be read or cast to
                        // DateTime, the document's creation time is used instead.
                        case "($Sent)": 
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("PostedDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        // Inbox items, like junk mail below, use DeliveredDate, falling back to
                        // the creation time.
                        case "($Inbox)": 
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        // Trash holds mixed kinds of documents, so the kind is inferred from five
                        // items read as strings, the same test as the default case.
                        case "($Trash)": 
                            postedDate = ((object[])f_objNotesDoc.GetItemValue("PostedDate"))[0].ToString();
                            deliveryDate = ((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0].ToString();
                            messageType = ((object[])f_objNotesDoc.GetItemValue("$MessageType"))[0].ToString();
                            isMsgStataionary = ((object[])f_objNotesDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                            form = ((object[])f_objNotesDoc.GetItemValue("Form"))[0].ToString();

                            
                            // Posted but never delivered is treated as an outgoing message and
                            // dated by PostedDate; break leaves the switch here.
                            if ((postedDate != "") && (deliveryDate == ""))
                            {
                                try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("PostedDate"))[0]; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                                break;
                            }
                            // No posted date, no message type, not stationery and not a Group or
                            // Person form is dated by creation time; anything else is dated by
                            // DeliveredDate.
                            if ((postedDate == "") && (messageType == "") && (isMsgStataionary != "1") && (form != "Group") && (form != "Person"))
                            {
                                try { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                            }
                            else
                            {
                                try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0]; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                            }

                        break;

                        // Journal entries and drafts have no date check of their own and always
                        // use the creation time.
                        case "($Journal)": dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; 
                        break;

                        case "($JunkMail)":
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        case "($Drafts)": 
                            dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; 
                        break;

                        // Meetings, to-dos and alarms use StartDate, falling back to the creation
                        // time when StartDate cannot be read.
                        case "($Meetings)":
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("StartDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        case "($ToDo)":
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("StartDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        case "($Alarms)":
                            try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("StartDate"))[0]; }
                        catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                        break;

                        // Contacts use the creation time, whichever of the two folder names they
                        // come from.
                        case "($People)":
                        case "My Contacts": dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; 
                        break;
                        // Every other folder, including user folders, uses the same inference as
                        // Trash.
                        default:
                            postedDate = ((object[])f_objNotesDoc.GetItemValue("PostedDate"))[0].ToString();
                            deliveryDate = ((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0].ToString();
                            messageType = ((object[])f_objNotesDoc.GetItemValue("$MessageType"))[0].ToString();
                            isMsgStataionary = ((object[])f_objNotesDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                            form = ((object[])f_objNotesDoc.GetItemValue("Form"))[0].ToString();
                            if ((postedDate != "") && (deliveryDate == ""))
                            {
                                try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("PostedDate"))[0]; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                                break;
                            }
                            if ((postedDate == "") && (messageType == "") && (isMsgStataionary != "1") && (form != "Group") && (form != "Person"))
                            {
                                try { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                            }
                            else
                            {
                                try { dtMsgCreated = (System.DateTime)((object[])f_objNotesDoc.GetItemValue("DeliveredDate"))[0]; }
                                catch { dtMsgCreated = (System.DateTime)f_objNotesDoc.Created; }
                            }
                            break;
                    }                    
            }
            catch (Exception exc)
            {
                // Reached when an item read outside the inner try blocks throws, for example
                // indexing an empty value array; the creation time becomes the date.
                dtMsgCreated = (System.DateTime)f_objNotesDoc.Created;
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  ReturnDatabase    ->  " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            } 
            try
            {
                iCompareDate = DateTime.Compare(dtMsgCreated.Date, m_UserSelectedDate.Date);
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  ReturnDatabase    -> Date Time Compare " + exc.Message);
                Message.objLogFile.Error(exc.StackTrace);
            }
            // Equal days count as After, so the selected day itself goes to the After file.
            if (iCompareDate > 0 || iCompareDate == 0)
            {
                writecopy = true;
                Interlocked.Increment(ref m_aftercnt);
                ThreadParam.aftercnt++;
            }
            else
            {
                Interlocked.Increment(ref m_beforcnt);
                ThreadParam.beforcnt++;
                writecopy = false;
            }

            return writecopy;
        }

        /// <summary>
        /// Builds a destination document from a source document, item by item: subject, plain body
        /// text, sender, the meeting and attendee items, the date and time items, the alarm items
        /// and the repeat items, then the attachments. It computes the form, stores the source's
        /// last-modified time as "Modified" and saves. It returns the same CalDoc it was given.
        /// AppendItemValue adds a new item each time rather than replacing one that is already
        /// there.
        /// </summary>
        public NotesDocument assignallproperties(ref NotesDocument CalDoc, NotesDocument p_srcobjnotesdoc)
        {
            try
            {
                CalDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));
                // Only the first value of Body, read as a string, is carried over, so rich-text
                // formatting is lost. If that value is not a string, strbody is null.
                string strbody = ((Array)p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body)).GetValue(0) as string;
       
                 NotesRichTextItem objNotesRichText;

                // A failure creating or filling the body is swallowed, leaving the document
                // without Body while the remaining items are still copied.
                try
                {
                    objNotesRichText = CalDoc.CreateRichTextItem(CommonItemLiterals.Body);
                    objNotesRichText.AppendText(strbody);
                }
                catch (Exception)
                {}
            
                CalDoc.AppendItemValue(CommonItemLiterals.From, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.From));

                #region Email Appointment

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

                #endregion "Email Appointment"

                #region Email Attachment

                object[] objitem = p_srcobjnotesdoc.Items as object[];
                NotesRichTextItem rt = null;
                NotesEmbeddedObject eo = null;
                string[] strAttchmentname = null;
                string filepath = "";

                // The "Attachment" rich-text item is created even when the source has no $FILE
                // items.
                rt = CalDoc.CreateRichTextItem("Attachment");
                // Each $FILE item lists attachment names. Each one is extracted to a folder of this
                // document's own under the Attachments folder beside the executable, embedded in
                // the "Attachment" rich-text item and then deleted.
                foreach (NotesItem item in objitem)
                {
                    try
                    {
                        if (item.Name == "$FILE")
                        {
                            string filename = ((Array)item.Values).GetValue(0) as string;
                            object[] _tmpitem;
                            _tmpitem = (object[])item.Values;
                            // One $FILE item may list several names, and the loop stops at the
                            // first null entry.
                            for (int i = 0; i < _tmpitem.Length; i++)
                            {
                                if (_tmpitem[i] == null)
                                    break;
                                NotesEmbeddedObject patt = p_srcobjnotesdoc.GetAttachment(_tmpitem[i].ToString());

                                string strattchmentpath = _tmpitem[i].ToString();
                                // Each document gets its own folder named by its NoteID, so
                                // same-named attachments of different documents do not overwrite
                                // each other on disk.
                                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Attachments\\" + p_srcobjnotesdoc.NoteID;

                                if (strattchmentpath != null && strattchmentpath != "")
                                {
                                    // For a listed name that contains commas, only the last part
                                    // is used, e.g. "a,b.pdf" gives "b.pdf".
                                    if (strattchmentpath.Contains(","))
                                    {
                                        strAttchmentname = strattchmentpath.Split(',');
                                        strattchmentpath = strAttchmentname[strAttchmentname.Length - 1];
                                    }

                                    // Characters that Windows forbids in file names become
                                    // underscores, e.g. "report:v2.txt" gives "report_v2.txt".
                                    char[] invalidCharacters = Path.GetInvalidFileNameChars();
                                    foreach (char invalidCharacter in invalidCharacters)
                                    {
                                        strattchmentpath = strattchmentpath.Replace(invalidCharacter, '_');
                                    }

                                    string folderName = path;
                                    if (!Directory.Exists(folderName))
                                        Directory.CreateDirectory(folderName);
                                    filepath = Path.Combine(folderName, strattchmentpath);
                                    try
                                    {
                                        // Extract, embed and delete must run in this order, since
                                        // the embed reads the extracted file. A failure is logged
                                        // and the next name is tried.
                                        patt.ExtractFile(filepath);
                                        eo = rt.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", filepath, CommonItemLiterals.Attachment);
                                        if (File.Exists(filepath))
                                            File.Delete(filepath);
                                    }
                                    catch (Exception exc)
                                    {
                                        Message.objLogFile.Error(" getAttachment()[f_objNotesEmbAttachfile.ExtractFile() in Dup Folder] :: " + exc.Message);
                                        Message.objLogFile.Debug(exc.StackTrace);
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception exc)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties()-> Assign Attachments -> " + exc.Message);
                        Message.objLogFile.Debug(exc.StackTrace);
                    }

                }
                // Only the last embedded object is still referenced here, so only that one is
                // released.
                if (eo != null)
                {
                    Marshal.ReleaseComObject(eo);
                    eo = null;
                }
                #endregion "Email Attachment"


                // Runs the form's formulas with data-type conversion; the false argument keeps
                // validation failures from raising an error.
                CalDoc.ComputeWithForm(true, false);

                #region For Source Modified Time to Destination Modified Time
                {
                    // The source's last-modified time is stored as text in a "Modified" item
                    // before a forced save.
                    string strLastModified = p_srcobjnotesdoc.LastModified.ToString();
                    CalDoc.AppendItemValue("Modified", strLastModified);
                    CalDoc.Save(true, true, false);
                }
                #endregion

            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties() -> " + exc.Message);
                Message.objLogFile.Debug(exc.StackTrace);
            }

            return CalDoc;
        }

        /// <summary>
        /// Copies a task document's subject, plain body text, form, start and due dates, sender and
        /// importance, then saves it unforced and marked read. A null TaskDoc is skipped, and the
        /// rich-text body item is released in the finally block either way.
        /// </summary>
        private void assigningPropertiesToTaskDoc(ref NotesDocument TaskDoc, NotesDocument p_srcobjnotesdoc)
        {
            NotesRichTextItem objNotesRichText = null;
            try
            {
   
                if (TaskDoc != null)
                {

                    TaskDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));
                    string strbody = ((Array)p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body)).GetValue(0) as string;
                    

                    try
                    {
                        objNotesRichText = TaskDoc.CreateRichTextItem(CommonItemLiterals.Body);
                        objNotesRichText.AppendText(strbody);
                    }
                    catch (Exception)
                    { }

                    TaskDoc.AppendItemValue(CommonItemLiterals.Form, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Form));

                    TaskDoc.AppendItemValue(CommonItemLiterals.STARTDATE, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.STARTDATE));
                    TaskDoc.AppendItemValue(CommonCalLiterals.DueDate, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.DueDate));
                    TaskDoc.AppendItemValue(CommonItemLiterals.From, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.From));

                    TaskDoc.AppendItemValue(CommonCalLiterals.Importance, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Importance));

                    TaskDoc.Save(false, false, true);
                }
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> assigningPropertiesToTaskDoc()->" + exc.Message);
                Message.objLogFile.Debug(exc.StackTrace);
            }
            finally
            {
                if (objNotesRichText != null)
                {
                    Marshal.ReleaseComObject(objNotesRichText);
                    objNotesRichText = null;
                }
            }
        }

        /// <summary>
        /// Pool callback for one document. It picks the After or Before database through
        /// ReturnDatabase and may roll that file over under m_LockObject. It copies the document in
        /// a way that depends on its source folder, saves it, files it with PutInFolder and removes
        /// Trash copies again. The finally block must always decrement m_Counter and signal
        /// m_resetEvent, or the folder loop in WriteMailInFile would wait forever.
        /// </summary>
        public void AddMailToDest(object objThread)
        {
            NotesDocument objDstDoc = null;
            NotesDatabase objnotesdbdst = null;            
            try
            {
                ThreadParam objprop = (ThreadParam)objThread;
                if (ReturnDatabase(objprop))
                {
                    // One worker at a time checks and rolls over the file, reading the path only
                    // once it holds the lock, so a file is started once.
                    try
                    {
                        lock (m_LockObject)
                        {
                            // The current file's size on disk at the time the lock is taken.
                            FileInfo objFileInfo = new FileInfo(m_strDstNSFAfterPath);
                            try
                            {
                                // A rollover happens only once the file is already past the first
                                // threshold and adding this document's size would reach the second
                                // limit; below the first threshold the document's size is never
                                // read.
                                if (objFileInfo.Length > 52613349376 )
                                {
                                    long newLength = objFileInfo.Length + objprop.t_CurrentDoc.Size;
                                    if (newLength >= 53687091200)
                                    {                                        
                                        // The new file is named "After_" plus the selected date as
                                        // day-month-year with dashes, like the first file, and is
                                        // created in the destination directory.
                                        string strDate = m_UserSelectedDate.Date.ToString("dd-MM-yyyy");

                                        if (m_objregDom != null)
                                        {
                                            // The same template rule as splitByDate: a private
                                            // address book uses "Names", anything else uses
                                            // "DefaultMailTemplate".
                                            bool isAdressBook = m_objNotesDBSrc.IsPrivateAddressBook;
                                            string strtemplatename = "";
                                            if (isAdressBook)
                                            {
                                                strtemplatename = "Names";
                                            }
                                            else
                                            {
                                                strtemplatename = "DefaultMailTemplate";                                            
                                            
                                            }
                                            // The old file's count is stored in its column of the
                                            // current folder's row before the tally is zeroed, and
                                            // a column is added for the new file, so each rollover
                                            // adds one column to the CSV.
                                            objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath)] = m_aftercnt;
                                            m_strDstNSFAfterPath = m_objregDom.createEmptyNSFfile("After_" + strDate, m_DestinationPath, strtemplatename);
                                            m_aftercnt = 0;
                                            objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_strDstNSFAfterPath));
                                            m_objNotesDBDstAfterDt = m_objregDom.initializeDB(m_strDstNSFAfterPath);                                            
                                        }
                                    }
                                }
                                    
                            }
                            catch (Exception exc)
                            {
                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  AddMailToDest    ->  " + exc.Message);
                            }
                        }

                    }
                    catch (Exception)
                    { }
                    // Read after the lock is released, so this picks up a database that another
                    // worker rolled over in the meantime; if no rollover happened, the existing
                    // database is used.
                    if (m_objNotesDBDstAfterDt != null)
                    {
                        objnotesdbdst = m_objNotesDBDstAfterDt;                        
                    }

                }
                else
                {
                    try
                    {
                        lock (m_LockObject)
                        {
                            FileInfo objFileInfo = new FileInfo(m_strDstNSFBeforPath);
                            try
                            {
                                if (objFileInfo.Length > 52613349376 )
                                {
                                    long newLength = objFileInfo.Length + objprop.t_CurrentDoc.Size;
                                    if (newLength >= 53687091200)
                                    {
                                        string strDate = m_UserSelectedDate.Date.ToString("dd-MM-yyyy");

                                        if (m_objregDom != null)
                                        {
                                            bool isAdressBook = m_objNotesDBSrc.IsPrivateAddressBook;
                                            string strtemplatename = "";
                                            if (isAdressBook)
                                            {
                                                strtemplatename = "Names";
                                            }
                                            else 
                                            {
                                                strtemplatename = "DefaultMailTemplate";
                                            }

                                            // Same rollover for the Before file: its count is
                                            // saved, the tally zeroed, and a "Before_" file
                                            // created, added as a column and opened.
                                            objdtRow[Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath)] = m_beforcnt;
                                            m_beforcnt = 0;
                                            m_strDstNSFBeforPath = m_objregDom.createEmptyNSFfile("Before_" + strDate, m_DestinationPath, strtemplatename);
                                            objDataTable.Columns.Add(Path.GetFileNameWithoutExtension(m_strDstNSFBeforPath));
                                            m_objNotesDBDstBeforDt = m_objregDom.initializeDB(m_strDstNSFBeforPath);
                                        }
                                    }
                                }

                            }
                            catch (Exception exc)
                            {
                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  AddMailToDest    ->  " + exc.Message);
                            }
                        }
                    }
                    catch (Exception)
                    { }
                    if (m_objNotesDBDstBeforDt != null)
                    {
                        objnotesdbdst = m_objNotesDBDstBeforDt;                        
                    }

                }
                if (objprop.t_CurrentDoc != null)
                {
                    if (objnotesdbdst != null)
                    {
                        // Sent, drafts, meetings and contacts are copied without any
                        // ExcludeFromView change. Meetings are rebuilt through
                        // assignallproperties, and the rest use CopyToDatabase.
                        if ((objprop.t_PutInFolder == "Sent Mail") || (objprop.t_PutInFolder == "($Sent)") || 
                            (objprop.t_PutInFolder == "($Drafts)") ||
                            (objprop.t_PutInFolder == "($Meetings)") || (objprop.t_PutInFolder == "My Contacts"))
                        {                         
                         
                            if (objprop.t_PutInFolder == "($Meetings)")
                            {
                                objDstDoc = objnotesdbdst.CreateDocument();
                                // The copy is given the source's UniversalID before its items are
                                // filled in, so it keeps the source document's identity.
                                objDstDoc.UniversalID = objprop.t_CurrentDoc.UniversalID;
                                assignallproperties(ref objDstDoc, objprop.t_CurrentDoc);
                                // Copied last, so the source's items replace the ones just
                                // appended instead of standing beside them.
                                objprop.t_CurrentDoc.CopyAllItems(objDstDoc, true);
                            }
                            else
                            {
                                objDstDoc = objprop.t_CurrentDoc.CopyToDatabase(objnotesdbdst);
                            }
                        }
                        else
                        {
                            if (objnotesdbdst != null)
                            {
                                // To-dos have no fallback: a failed CopyToDatabase goes to the
                                // outer catch, and the document is not added.
                                if (objprop.t_PutInFolder == "($ToDo)")
                                {
                                   objDstDoc = objprop.t_CurrentDoc.CopyToDatabase(objnotesdbdst);
                                }
                                else
                                {
                                    // When CopyToDatabase fails, a new document is made and the
                                    // source's items are copied into it without replacing items of
                                    // the same name.
                                    try
                                    {
                                        objDstDoc = objprop.t_CurrentDoc.CopyToDatabase(objnotesdbdst);
                                    }
                                    catch (Exception)
                                    {
                                        objDstDoc = objnotesdbdst.CreateDocument();
                                        objprop.t_CurrentDoc.CopyAllItems(objDstDoc, false);                                            
                                    }
                                }
                            }
                            
                            // The items are read from the copy, and the same test as in
                            // ReturnDatabase decides the mark: posted but not delivered sets
                            // ExcludeFromView to "S", the draft-like case sets it to "D", and any
                            // other document is left as it is.
                            string postedDate = ((object[])objDstDoc.GetItemValue("PostedDate"))[0].ToString();
                            string deliveryDate = ((object[])objDstDoc.GetItemValue("DeliveredDate"))[0].ToString();
                            string messageType = ((object[])objDstDoc.GetItemValue("$MessageType"))[0].ToString();
                            string isMsgStataionary = ((object[])objDstDoc.GetItemValue("ISMAILSTATIONERY"))[0].ToString();
                            string form = ((object[])objDstDoc.GetItemValue("Form"))[0].ToString();

                            if ((postedDate != "") && (deliveryDate == ""))
                            {
                                objDstDoc.ReplaceItemValue("ExcludeFromView", "S");
                            }
                            else if ((postedDate == "") && (messageType == "") && (isMsgStataionary != "1") && (form != "Group") && (form != "Person"))
                            {
                                objDstDoc.ReplaceItemValue("ExcludeFromView", "D");
                            }                            
                                 
                        }
                        // The forced save comes before PutInFolder, which files the saved
                        // document.
                        objDstDoc.Save(true, false, true);
                        try
                        {
                            try
                            {
                                // The true argument makes PutInFolder create the folder if it is
                                // missing. m_addedmail counts the document whether filing succeeds
                                // or fails.
                                objDstDoc.PutInFolder(objprop.t_PutInFolder, true);
                                Interlocked.Increment(ref m_addedmail);
                            }
                            catch (Exception exc)
                            {
                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  AddMailToDest    ->  " + exc.Message);
                                Interlocked.Increment(ref m_addedmail);
                            }

                            // Trash copies are saved again and then removed from the destination
                            // with Remove(true).
                            if (objprop.t_PutInFolder == "($Trash)")
                            {
                                objDstDoc.Save(true, false, false);
                                objDstDoc.Remove(true);
                            }

                        }
                        catch (Exception)
                        { }

                    }
                    else
                        Message.objLogFile.Debug("\n\n **********************  Destination Database is null  ************************  \n\n");
                }
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitBySize    ->  AddMailToDest    ->  " + exc.StackTrace + System.Environment.NewLine + exc.Message);                
            }
            finally
            {
                // Runs for every document, including failed ones, so the wait loops in
                // WriteMailInFile always see the counter fall.
                updateLabels();

                Interlocked.Decrement(ref m_Counter);
                m_resetEvent.Set();
            }
        }

        /// <summary>
        /// Entry point for a split. It stores the source, the cut-off date and the destination
        /// directory, creates and opens a Before file and an After file from the same template, and
        /// runs WriteMailInFile only when both databases open. With a null RegisterDomino nothing
        /// is created or copied. The finally block runs in every case.
        /// </summary>
        internal void splitByDate(DateTime p_selectedDate, NotesDatabase p_objNotesDBsrc, string f_destNSFPath, string p_srcPath, ArrayList FolderList, RegisterDomino p_objregDom)
        {
            try
            {
                m_objregDom = p_objregDom;
                
                m_objNotesDBSrc = p_objNotesDBsrc;
                m_UserSelectedDate = p_selectedDate;
                m_DestinationPath = f_destNSFPath;

                // Day-month-year with dashes, used in both file names and in any rollover file
                // names.
                string strDate = p_selectedDate.Date.ToString("dd-MM-yyyy");

                if (m_objregDom != null)
                {
                    Message.objLogFile.Debug(" File creating.........");

                    bool isAdressBook = m_objNotesDBSrc.IsPrivateAddressBook;
                    string strtemplatename = "";
                    if (isAdressBook)
                    {
                        strtemplatename = "Names";
                    }
                    else
                    {
                        strtemplatename = "DefaultMailTemplate";
                    }
                    m_strDstNSFBeforPath = m_objregDom.createEmptyNSFfile("Before_" + strDate, f_destNSFPath, strtemplatename);
                    
                    m_objNotesDBDstBeforDt = m_objregDom.initializeDB(m_strDstNSFBeforPath);
                    Message.objLogFile.Debug("\n\n" + m_strDstNSFBeforPath + "  File created..... \n\n");

                    Message.objLogFile.Debug(" File creating.........");
                    
                    m_strDstNSFAfterPath = m_objregDom.createEmptyNSFfile("After_" + strDate, f_destNSFPath, strtemplatename);
                    m_objNotesDBDstAfterDt = m_objregDom.initializeDB(m_strDstNSFAfterPath);
                    Message.objLogFile.Debug("\n\n" + m_strDstNSFAfterPath + "  File created..... \n\n");


                    // If either database fails to open, the method returns before any document is
                    // read.
                    if ((m_objNotesDBDstAfterDt != null) && (m_objNotesDBDstBeforDt != null))
                    {
                        WriteMailInFile(FolderList, p_srcPath, f_destNSFPath, p_objregDom);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->   splitByDate   ->  " + exc.Message);
                Message.objLogFile.Debug(exc.StackTrace);
            }
            finally
            {
                // Removes the temporary attachment folder with anything still in it.
                string attachmentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Attachments";
                if (Directory.Exists(attachmentPath))
                    Directory.Delete(attachmentPath, true);
            }
        }

        #endregion

        # region "In Progress Bar Events"

        /// <summary>
        /// Forwards the running total, folder name and file name directly to the status control; it
        /// is called from the thread running WriteMailInFile.
        /// </summary>
        public void incrementItemCountByDate(long itemCnt, string folderName, string nsfName)
        {
            SplitStatusControl.UpdateItemCntByDate(itemCnt, folderName, nsfName);
        }

        /// <summary>
        /// Hides the progress bar, passing m_objCompareTable and the CompareNSF.csv path in the
        /// destination directory.
        /// </summary>
        private void SplitByDate_hideProgressBarEvent()
        {
            try
            {
                // It hide progressbar after operation
                SplitStatusControl.HideProgressBar(m_objCompareTable, m_DestinationPath + "\\CompareNSF.csv");
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  SplitByDate_hideProgressBarEvent    ->  " + exc.StackTrace + System.Environment.NewLine + exc.Message);
            }
        }

        /// <summary>
        /// Locks this instance so that progress updates reach the control one at a time.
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
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  updateProgressBarValue    ->  " + exc.StackTrace + System.Environment.NewLine + exc.Message);
            }
            
        }

        /// <summary>
        /// Called from the folder loop and from every worker's finally block, so it can run on pool
        /// threads; it passes the file label, the folder counter and the current folder's display
        /// name.
        /// </summary>
        public void updateLabels()
        {
            try
            {
                //updating current folder label
                SplitStatusControl.UpdateLabelText(m_NsfName, m_FolderCounter, retFolName(m_FolderName));
            }
            catch (Exception exc)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  updateLabels    ->  " + exc.StackTrace + System.Environment.NewLine + exc.Message);
            }
        }

        #endregion

    }
}
