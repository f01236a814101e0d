/*
 * Copies the documents of chosen Domino folders out of one NSF database into new NSF files, one
 * file per folder, and starts a further file whenever the current one would pass the chosen size.
 * It then writes a CSV report of source and destination counts. splitByFolder stores the inputs
 * and hands off to WriteMailInDstFile, which walks each folder's view on the calling thread and
 * queues every document to AddMailToDest on the thread pool. The static m_Counter and m_resetEvent
 * throttle the two sides: the loop increments the counter before queuing, and each work item
 * decrements it and signals the event when it finishes. Progress, labels and counts go to the
 * SplitStatus control passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Data;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Domino;
using log4net;

namespace Split_NSF
{
    /// <summary>
    /// Holds the state of one split run in instance fields that the folder loop and the thread-pool
    /// work items share. m_objNotesDBDst is the database the work items write into, and m_Counter
    /// with m_resetEvent limits how many of them are pending at once.
    /// </summary>
    class SplitByFolder
    {
        /// <summary>
        /// Static lock taken around each document's size check and possible switch to a new
        /// destination file in WriteMailInDstFile, so that step runs for one document at a time
        /// across all instances.
        /// </summary>
        public readonly static object m_fl_object = new object();
        public readonly static object m_Ml_object = new object();

        private string m_destFolderPath = null;
        
        /// <summary>
        /// Signatures of the events declared below; the constructor subscribes each event to a
        /// method of this class that forwards to the SplitStatus control.
        /// </summary>
        internal delegate void UpdateItemCount(Int64 p_itemCount, string p_folderName, string p_nsfName);

        internal delegate void UpdateItemCountByDate(Int64 itemCount, string folderName, string nsfName);

        internal delegate void PercentIncrement();

        internal delegate void LabelUpdate();

        internal delegate void OnHideProgressBar();

        internal delegate void EnableHelp();


        /// <summary>
        /// Folders started so far, incremented once per folder and shown by updateLabels; nothing
        /// resets it, so a second run on the same instance counts on from the first.
        /// </summary>
        private int m_iFoldCnt = 0;

        private int flg = 0;
        /// <summary>
        /// Raw name of the folder being processed. bgview_DoWork reads it to open the view and
        /// updateLabels reads it for display, so it must be set before either of them runs.
        /// </summary>
        private string m_folderName = null;
        private SplitStatus SplitStatusControl;
        private int m_percent;
        string destFolderPath = string.Empty;
        public NotesSession m_objNotesSession = null;
        /// <summary>
        /// Destination database that work items write into. WriteMailInDstFile replaces it when it
        /// starts a new file, and AddMailToDest reads this field when it runs rather than taking
        /// the database from its ThreadParam, which is why the switch first waits for the other
        /// work items to finish.
        /// </summary>
        public NotesDatabase m_objNotesDBDst = null;
        public NotesDatabase m_objNotesDBsrc = null;
        public NotesDocument m_objNotesDocSrc = null;
        public NotesDocument m_objNotesDocDst = null;
        /// <summary>
        /// Written by bgview_DoWork on its worker thread and read by the folder loop once isdone is
        /// true; it is null after a failed GetView and is released and cleared when a folder's last
        /// document is done.
        /// </summary>
        public NotesView m_objNotesVwSrc = null;

        private FileInfo objfileinfo;
        /// <summary>
        /// Created for each WriteMailInDstFile call that has a folder list. Each finished
        /// AddMailToDest sets it, and the folder loop resets it before waiting; the loop rechecks
        /// m_Counter after every wake, so a signal that arrives early only causes another check.
        /// </summary>
        private ManualResetEvent m_resetEvent = null;
        private string m_destNsfPath = null;
        private string m_SrcNsfPath = null;
        /// <summary>
        /// Raised in the finally block of bgview_DoWork and polled by the folder loop, which pumps
        /// window messages until it turns true.
        /// </summary>
        private Boolean isdone;

        public event PercentIncrement percentEvent;

        public event LabelUpdate labelEvent;
        public event OnHideProgressBar hideProgressBarEvent;

        public event UpdateItemCountByDate itemCntByDateEvent;

        public event EnableHelp EnableHelpDelegate;

        public event UpdateItemCount eUpdateItemCount;

        /// <summary>
        /// Size limit as passed to splitByFolder; the size check multiplies it by 1048576, so it is
        /// read as megabytes.
        /// </summary>
        private Int64 m_lSizeToSplit = 0;
        private String m_NsfName;

        /// <summary>
        /// Number of AddMailToDest work items not yet finished, counting the one about to be
        /// queued. It is static, so every instance in the process shares one count and one limit.
        /// </summary>
        private static int m_Counter = 0;
        private object m_LockObject = new object();
        private int m_imailcnt = 0;
        /// <summary>
        /// Last reported count, raw folder name and destination path, updated for each queued
        /// document and read back by bgUpdateCnt_DoWork.
        /// </summary>
        public int m_ifolcnt;
        public string m_folder = "";
        public string m_folPath = "";
        /// <summary>
        /// Passed to HideProgressBar by SplitByFolder_hideProgressBarEvent; WriteMailInDstFile
        /// fills a table of its own for the CSV.
        /// </summary>
        internal DataTable m_objCompareTable = new DataTable();
        

        /// <summary>
        /// Keeps the status control and subscribes each event to the handler that forwards it
        /// there; the split code itself calls updateLabels, updateProgressBarValue and
        /// SplitByFolder_eUpdateItemCount directly.
        /// </summary>
        public SplitByFolder(SplitStatus f_splitStatusControl)
        {
            SplitStatusControl = f_splitStatusControl;

            percentEvent += new PercentIncrement(updateProgressBarValue);
            labelEvent += new LabelUpdate(updateLabels);
            hideProgressBarEvent += new OnHideProgressBar(this.SplitByFolder_hideProgressBarEvent);
            itemCntByDateEvent += new UpdateItemCountByDate(this.incrementItemCountByDate);
            this.eUpdateItemCount += new UpdateItemCount(this.SplitByFolder_eUpdateItemCount);
        }

        #region "Split by folder"

        /// <summary>
        /// Entry point for a run: stores the source database, paths and size limit in fields, then
        /// writes the folders only when FolderList has entries, so an empty list gives no
        /// destination files and no CSV. A null FolderList throws on Count; that is caught and
        /// logged like any other failure, and the finally block still runs.
        /// </summary>
        internal void splitByFolder(NotesDatabase p_objNotesDBSrc, string f_destNSFPath, string f_SrcNSFPath, Int64 f_selSize, ArrayList FolderList, RegisterDomino objregDom)
        {
            try
            {
                m_lSizeToSplit = f_selSize;
                m_SrcNsfPath = f_SrcNSFPath;
                m_destNsfPath = f_destNSFPath;
                m_objNotesDBsrc = p_objNotesDBSrc;
                Message.objLogFile.Debug("splitByFolder");
                if (FolderList.Count != 0)
                {
                    WriteMailInDstFile(m_objNotesDBsrc, m_lSizeToSplit, FolderList, m_SrcNsfPath, m_destNsfPath, objregDom);
                }
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> threadFolderFunc" + f_e.StackTrace + Environment.NewLine + f_e.Message);
            }
            finally
            {
                // Removes the Attachments folder next to the executable, with anything left in it.
                // assignallproperties uses that folder to stage attachments, and it runs after the
                // split whether or not the split succeeded.
                String att_Path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "Attachments";
                // The recursive delete also removes the per-document subfolders that
                // assignallproperties creates under Attachments, which it empties of files but
                // leaves in place.
                if (Directory.Exists(att_Path))
                {
                    Directory.Delete(att_Path, true);
                }
            }
        }


        /// <summary>
        /// Turns a system view name into the plain name used in labels and the CSV report, for
        /// example "($Inbox)" becomes "Inbox". Names outside the ten cases, such as "($People)" or
        /// a user folder "Work\Clients", come back unchanged, and so does null, because a switch on
        /// a null string matches no case.
        /// </summary>
        public String retFolName(String f_foldername)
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
            catch (Exception e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByDate    ->  retFolName()    ->  " + e.Message);
                Message.objLogFile.Error(e.StackTrace);
            }
            return f_foldername;
        }

        #region " Write Mail "

        /// <summary>
        /// Does the split on the calling thread. For each folder it opens the view, creates the
        /// first destination NSF, then walks the documents in view order, queuing one AddMailToDest
        /// per document and starting a new NSF when the next document would push the current file
        /// past the limit. Each folder adds a row to the report table, plus one more for every
        /// extra file. The finally block writes the table to CompareNSF.csv in the destination
        /// folder even after a failure, so the report lists the folders reached so far.
        /// </summary>
        public void WriteMailInDstFile(NotesDatabase p_objNotesDBsrc, Int64 p_lSizeToSplit, ArrayList p_ArrFolList, string p_srcNSFPath, string p_strDstNSFPath, RegisterDomino objregDom)
        {
            DataTable objTable = null;
            objTable = new DataTable();
            try
            {
                m_objNotesDBsrc = p_objNotesDBsrc;
                Int64 filesize = 0;
                Int32 iMailSize = 0;
                int iAddedMails = 0;
                // Declared outside the folder loop and never reset, so the count passed to
                // SplitByFolder_eUpdateItemCount keeps running across all folders of the run
                // rather than starting again for each one.
                int sentCnt = 0;
                // Destination folder name that InitFolderProperties chooses on a folder's first
                // document and that every later document of that folder is filed under; it carries
                // over into the next folder until that folder's first document sets it again.
                string DblFolderPath = "";
                NotesView objNotesView = null;
                NotesDocument objMailDoc = null;
                NotesDocument docMailDoc = null;
                DataRow dRow = null;

                #region "Private Folders "

                objTable.Clear();
                objTable.Columns.Add("Source Folder Name");
                objTable.Columns.Add("Total Mails");
                objTable.Columns.Add("Destination Folder Name");
                objTable.Columns.Add("Added Mails");

                // Until a destination file exists, the labels show the source file name.
                m_NsfName = Path.GetFileName(p_srcNSFPath);

                if (p_ArrFolList != null)
                {
                    m_resetEvent = new ManualResetEvent(false);
                    double totalprog = 0;
                    int AddedMail = 0;

                    // Each entry is a raw view or folder name as Domino knows it, for example
                    // "($Inbox)" or "Work\Clients". A failure in one folder is caught at the end
                    // of this body, so the loop goes on to the next folder and the failed folder's
                    // row is still added.
                    foreach (string strFolder in p_ArrFolList)
                    {
                        try
                        {
                            updateLabels();
                            dRow = objTable.NewRow();
                            // For a source file mail.nsf and the folder "($Inbox)", this column
                            // reads "mail\Inbox".
                            dRow["Source Folder Name"] = Path.GetFileNameWithoutExtension(p_srcNSFPath) + "\\" + retFolName(strFolder);
                            m_iFoldCnt++;
                            m_folderName = strFolder;
                            iAddedMails = 0;
                            AddedMail = 0;
                            // Each folder adds 99/count percent to the running total, so the last
                            // folder brings the bar to 99.
                            double percent = (99.0 / p_ArrFolList.Count);

                            totalprog = totalprog + percent;
                            // Truncation keeps the bar from rounding up early. With four folders
                            // the running total is 24.75, 49.5, 74.25 and 99, shown as 24, 49, 74
                            // and 99.
                            m_percent = Convert.ToInt32(Math.Truncate(totalprog));
                            updateProgressBarValue();
                            int iTotMailCnt = 0;

                            if (p_objNotesDBsrc != null)
                            {
                                Message.objLogFile.Debug("Getting view of " + strFolder);
                                try
                                {
                                    // Trash documents are read from the $SoftDeletions view, which
                                    // is opened here on this thread without the background worker.
                                    if (strFolder == "($Trash)")
                                    {
                                        objNotesView = m_objNotesDBsrc.GetView("$SoftDeletions");
                                    }
                                    else
                                    {
                                        // The view is opened on a BackgroundWorker while this
                                        // thread keeps pumping messages with DoEvents, so the form
                                        // stays responsive. bgview_DoWork sets isdone in its
                                        // finally block, which means the loop ends even when
                                        // GetView throws. In that case m_objNotesVwSrc is null.
                                        isdone = false;
                                        BackgroundWorker setview = new BackgroundWorker();
                                        setview.DoWork += new DoWorkEventHandler(bgview_DoWork);
                                        // The worker receives the database as its argument but
                                        // takes the view name from m_folderName, which was set to
                                        // this folder just above.
                                        setview.RunWorkerAsync(p_objNotesDBsrc);
                                        while (!isdone)
                                        {
                                            System.Windows.Forms.Application.DoEvents();
                                            if (isdone)
                                            {
                                                break;
                                            }
                                            System.Windows.Forms.Application.DoEvents();
                                        }
                                        objNotesView = m_objNotesVwSrc;
                                    }
                                }
                                catch (Exception f_e)
                                {
                                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  GetView()    ->  " + f_e.Message);
                                    Message.objLogFile.Error(f_e.StackTrace);
                                }

                                Int32 iMailCnt = 0;

                                // A null view, whether from a failed GetView or a null result,
                                // leaves a row with "-" for the totals and creates no destination
                                // file.
                                if (objNotesView != null)
                                {
                                    try
                                    {
                                        // A failure while counting entries is treated as an empty
                                        // folder, which gets a "-" destination and 0 added mails.
                                        iTotMailCnt = objNotesView.AllEntries.Count;
                                    }
                                    catch (Exception ex)
                                    {
                                        iTotMailCnt = 0;
                                    }

                                    Message.objLogFile.Debug("Mails in  " + strFolder + " = " + iTotMailCnt);                                   
                                    dRow["Total Mails"] = iTotMailCnt;
                                    if (iTotMailCnt > 0)
                                    {

                                        string dstNSFPath = p_strDstNSFPath;
                                        string dstNSFfileName = "";

                                        // System views go to a file directly under the
                                        // destination, named after the view without its "(", "$"
                                        // and ")". For example, "($Sent)" gives Sent.nsf and
                                        // "(Rules)" gives Rules.nsf. "My Contacts" keeps its full
                                        // name.
                                        if (IsSysFolder(strFolder))
                                        {
                                            dstNSFfileName = strFolder;
                                            if (dstNSFfileName != "My Contacts")
                                            {
                                                dstNSFfileName = dstNSFfileName.Trim('(', '$', ')');
                                            }
                                            dstNSFfileName = dstNSFfileName + ".nsf";

                                        }
                                        else
                                        {
                                            // For "Work\Clients" the file is Clients.nsf inside a
                                            // Work subfolder of the destination. A single-level
                                            // "Work" gives Work\Work.nsf, and for deeper paths
                                            // such as "A\B\C" only the first and last parts are
                                            // used, giving A\C.nsf.
                                            string[] dirs = strFolder.Split(new char[] { '\\' });
                                            dstNSFPath = dstNSFPath + @"\" + dirs[0];
                                            if (!Directory.Exists(dstNSFPath))
                                            {
                                                Directory.CreateDirectory(dstNSFPath);
                                            }
                                            dstNSFfileName = dirs[dirs.Length - 1] + ".nsf";
                                        }
                                        iAddedMails = 0;
                                        // The template name passed to createEmptyNSFfile depends
                                        // only on whether the source is a private address book:
                                        // "Names" if it is, "DefaultMailTemplate" otherwise.
                                        bool isPrivateAddressBook = m_objNotesDBsrc.IsPrivateAddressBook;
                                        String src_nsftemplate = "";
                                        if (isPrivateAddressBook == true)
                                        { src_nsftemplate = "Names"; }
                                        else
                                        { src_nsftemplate = "DefaultMailTemplate"; }

                                        if (!m_objNotesDBsrc.IsOpen)
                                        {
                                            m_objNotesDBsrc.Open();
                                        }

                                        // The path returned by createEmptyNSFfile replaces
                                        // dstNSFPath from here on; the size checks read the length
                                        // of that file on disk, and the labels and report show its
                                        // name.
                                        dstNSFPath = objregDom.createEmptyNSFfile(dstNSFfileName, dstNSFPath, src_nsftemplate);
                                        m_NsfName = Path.GetFileName(dstNSFPath);
                                        m_objNotesDBDst = objregDom.initializeDB(dstNSFPath);
                                        // The documents are walked with GetFirstDocument and
                                        // GetNextDocument and counted against iTotMailCnt, so the
                                        // loop stops after AllEntries.Count documents unless the
                                        // demo limit stops it sooner.
                                        objMailDoc = objNotesView.GetFirstDocument();

                                        updateLabels();
                                        dRow["Destination Folder Name"] = Path.GetFileNameWithoutExtension(dstNSFPath) + "\\" + retFolName(strFolder);
                                        while (iMailCnt < iTotMailCnt)
                                        {
                                            // In the demo version each folder stops after 15
                                            // documents, with iMailCnt running from 0 to 14.
                                            if (iMailCnt > 14)
                                            {
                                                if (Message.IsDemoVersion)
                                                {
                                                    break;
                                                }
                                            }

                                            // A new FileInfo followed by Refresh reads the
                                            // destination file's current length from disk. Only
                                            // what finished work items have written is included;
                                            // items still in flight are not.
                                            objfileinfo = new FileInfo(dstNSFPath);
                                            objfileinfo.Refresh();
                                            filesize = objfileinfo.Length;
                                            iMailSize = objMailDoc.Size;

                                            filesize = filesize + iMailSize;
                                            // The projected size is the file's length plus this
                                            // document's Size. When it comes near the limit, or
                                            // when the configured size is 60 or less, only one
                                            // work item may be counted at a time; otherwise up to
                                            // four. On the first document p_lSizeToSplit still
                                            // holds the value passed in, and from the second on it
                                            // holds the byte limit set inside the lock below.
                                            if (filesize >= (p_lSizeToSplit - 30) || (m_lSizeToSplit - 30) <= 30)
                                            {
                                                // The increment counts this document before any
                                                // wait, and the loop then sleeps on the event until
                                                // finished items bring the count back within the
                                                // limit. For example, with four items already
                                                // counted the increment gives 5, and the loop waits
                                                // until one item's finally block brings it down to
                                                // 4.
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

                                            lock (m_fl_object)
                                            {
                                                try
                                                {
                                                    lock (objfileinfo)
                                                    {
                                                        try
                                                        {
                                                            // The limit in bytes is the configured size less 2
                                                            // megabytes; for a size of 100 that is 98 * 1048576
                                                            // = 102,760,448 bytes.
                                                            p_lSizeToSplit = (m_lSizeToSplit - 2) * 1048576;
                                                            if (filesize > p_lSizeToSplit)
                                                            {
                                                                // The file length is read again here because work
                                                                // items may have finished while this thread waited
                                                                // above; a new file is started only if the projected
                                                                // size still reaches the limit.
                                                                Int64 lFSize = objfileinfo.Length + objMailDoc.Size;
                                                                Int64 lSpSize = (m_lSizeToSplit - 2) * 1048576;
                                                                if (lFSize >= lSpSize)
                                                                {
                                                                    // Waits until this document is the only one counted,
                                                                    // so no earlier work item is still writing into
                                                                    // m_objNotesDBDst when it is replaced below.
                                                                    while (true)
                                                                    {
                                                                        if (m_Counter > 1)
                                                                        {
                                                                            m_resetEvent.WaitOne();

                                                                        }
                                                                        else
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (objregDom != null)
                                                                    {
                                                                        // A new file is started only if the current one has
                                                                        // received at least one document. A single document
                                                                        // larger than the limit therefore still goes into
                                                                        // the current file, which then ends up larger than
                                                                        // the limit.
                                                                        if (iAddedMails != 0)
                                                                        {
                                                                            // The finished file's row is closed with its added
                                                                            // count, and a new row for the same source folder is
                                                                            // opened for the next file.
                                                                            AddedMail += iAddedMails;
                                                                            dRow["Added Mails"] = iAddedMails;
                                                                            objTable.Rows.Add(dRow);
                                                                            dRow = objTable.NewRow();
                                                                            dRow["Source Folder Name"] = Path.GetFileNameWithoutExtension(p_srcNSFPath) + "\\" + retFolName(strFolder);
                                                                            dRow["Total Mails"] = iTotMailCnt;
                                                                            // The new file is created in the same directory
                                                                            // under the same requested file name, and the path
                                                                            // that createEmptyNSFfile returns becomes dstNSFPath
                                                                            // for the following size checks.
                                                                            dstNSFPath = Path.GetDirectoryName(dstNSFPath);

                                                                            isPrivateAddressBook = m_objNotesDBsrc.IsPrivateAddressBook;
                                                                            src_nsftemplate = "";
                                                                            if (isPrivateAddressBook == true)
                                                                            { src_nsftemplate = "Names"; }
                                                                            else
                                                                            { src_nsftemplate = "DefaultMailTemplate"; }
                                                                            dstNSFPath = objregDom.createEmptyNSFfile(dstNSFfileName, dstNSFPath, src_nsftemplate);
                                                                            dRow["Destination Folder Name"] = Path.GetFileNameWithoutExtension(dstNSFPath) + "\\" + retFolName(DblFolderPath);
                                                                            m_NsfName = Path.GetFileName(dstNSFPath);
                                                                            iAddedMails = 0;
                                                                            // From here on, work items for this folder write
                                                                            // into the new database, including the current
                                                                            // document, which is queued below.
                                                                            m_objNotesDBDst = objregDom.initializeDB(dstNSFPath);
                                                                        }

                                                                    }
                                                                }
                                                            }

                                                        }
                                                        catch (Exception e)
                                                        {
                                                            Message.objLogFile.Error("Split By Foldre -> File info->" + e.Message);
                                                            Message.objLogFile.Debug(e.StackTrace);
                                                        }

                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    Message.objLogFile.Error("Split By Foldre -> File info->" + e.Message);
                                                    Message.objLogFile.Debug(e.StackTrace);
                                                }


                                                // docMailDoc is both the document handed to the work
                                                // item and the position GetNextDocument continues
                                                // from.
                                                docMailDoc = objMailDoc;
                                            }

                                            // Each work item gets its own ThreadParam with the
                                            // current document, its index and its note ID; the
                                            // target database is not part of it.
                                            ThreadParam objThreadParam = new ThreadParam();
                                            objThreadParam.t_NoteID = objMailDoc.NoteID;
                                            objThreadParam.t_Cnt = iMailCnt;
                                            objThreadParam.t_CurrentDoc = docMailDoc;

                                            // On a folder's first document, InitFolderProperties
                                            // receives the raw folder name and sets DblFolderPath.
                                            // Sent, Drafts and Calendar then get a "(1)" suffix,
                                            // so documents are filed under "Sent(1)", "Drafts(1)"
                                            // or "Calendar(1)" rather than the plain name, and the
                                            // row's destination column is set to match.
                                            if (iMailCnt == 0)
                                            {
                                                objThreadParam.t_PutInFolder = strFolder;
                                                objregDom.InitFolderProperties(ref objThreadParam, ref DblFolderPath);

                                                if (DblFolderPath == "Sent")
                                                {
                                                    DblFolderPath = "Sent(1)";
                                                }

                                                if (DblFolderPath == "Drafts")
                                                {
                                                    DblFolderPath = "Drafts(1)";
                                                }

                                                if (DblFolderPath == "Calendar")
                                                {
                                                    DblFolderPath = "Calendar(1)";
                                                }

                                                dRow["Destination Folder Name"] = Path.GetFileNameWithoutExtension(dstNSFPath) + "\\" + retFolName(DblFolderPath);
                                            }

                                            // Every document of the folder, including the first,
                                            // is filed under DblFolderPath, and AddMailToDest
                                            // compares this value with names such as "($Sent)" and
                                            // "($Meetings)" to choose how to copy it.
                                            objThreadParam.t_PutInFolder = DblFolderPath;

                                            // The document is copied on a thread-pool thread while
                                            // this loop moves on to the next one.
                                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.AddMailToDest), objThreadParam);
                                            objMailDoc = objNotesView.GetNextDocument(docMailDoc);
                                            iMailCnt++;
                                            iAddedMails++;
                                            // m_ifolcnt takes the count before the increment, so
                                            // it stays one behind sentCnt.
                                            m_ifolcnt = sentCnt++;
                                            m_folder = strFolder;
                                            m_folPath = dstNSFPath;
                                            this.SplitByFolder_eUpdateItemCount(sentCnt, retFolName(strFolder), Path.GetFileName(dstNSFPath));
                                            // After the last document the loop waits until every
                                            // queued item has finished. It then releases this
                                            // folder's COM objects and runs a garbage collection
                                            // before the next folder.
                                            if (iTotMailCnt == iMailCnt)
                                            {
                                                while (m_Counter != 0)
                                                {
                                                    m_resetEvent.WaitOne();
                                                }
                                                // A failed release is logged and the folder goes on, so its added
                                                // count is still recorded below.
                                                try
                                                {
                                                    if (objThreadParam.t_CurrentDoc != null)
                                                    {
                                                        Marshal.ReleaseComObject(objThreadParam.t_CurrentDoc);
                                                        objThreadParam.t_CurrentDoc = null;
                                                    }

                                                    if (docMailDoc != null)
                                                    {
                                                        Marshal.ReleaseComObject(docMailDoc);
                                                        docMailDoc = null;
                                                    }
                                                    if (objMailDoc != null)
                                                    {
                                                        Marshal.ReleaseComObject(objMailDoc);
                                                        objMailDoc = null;
                                                    }

                                                    if (objNotesView != null)
                                                    {
                                                        Marshal.ReleaseComObject(objNotesView);
                                                        objNotesView = null;
                                                    }

                                                    if (m_objNotesVwSrc != null)
                                                    {
                                                        Marshal.ReleaseComObject(m_objNotesVwSrc);
                                                        m_objNotesVwSrc = null;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Message.objLogFile.Error("WriteMailToDest()-> Inside While " + ex.Message);
                                                }

                                                GC.Collect();
                                            }
                                        }

                                        Message.objLogFile.Debug(" Mails added in " + DblFolderPath + "is = " + iMailCnt);

                                        // When the folder was split across several files, this
                                        // records only the documents added to the last file; the
                                        // earlier files already have their own rows.
                                        if (iMailCnt > 0)
                                            dRow["Added Mails"] = iAddedMails;
                                    }
                                    else
                                    {
                                        // A view with no entries still gets a row, but no
                                        // destination file is created for it.
                                        dRow["Destination Folder Name"] = "-";
                                        dRow["Added Mails"] = "0";
                                    }
                                }
                                else
                                {
                                    dRow["Total Mails"] = "-";
                                    dRow["Destination Folder Name"] = "-";
                                    dRow["Added Mails"] = "0";
                                    Message.objLogFile.Debug("\n\n ************************* Source file NotesView is null *******************\n\n");
                                }
                            }
                            else
                            {
                                dRow["Total Mails"] = "-";
                                dRow["Destination Folder Name"] = "-";
                                dRow["Added Mails"] = "0";
                                Message.objLogFile.Debug("\n\n ************************* Source file NotesDatabase is null *******************\n\n");
                            }

                        }
                        catch (Exception f_e)
                        {
                            Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> WriteMailInDstFile [Inside Foreach] " + f_e.Message);
                            Message.objLogFile.Debug(f_e.StackTrace);
                        }
                        // The row is added after the try block, so a folder that failed part way
                        // still appears, with whatever columns were filled before the failure.
                        objTable.Rows.Add(dRow);
                        updateLabels();
                    }
                }
                else
                {
                    Message.objLogFile.Debug("********************** Folder Collection is Empty *****************************\n\n");
                }
                #endregion
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> WriteMailInDstFile -> " + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);
            }
            finally
            {
                // The report goes into the destination root given by the caller, not into any
                // subfolder created for a folder.
                String csvPath = p_strDstNSFPath;
                csvPath += "\\CompareNSF.csv";
                CSVReport objCSVReport = new CSVReport();
                objCSVReport.CreateCSVfile(objTable, csvPath, "ByFolder");
            }
        }

        #endregion



        /// <summary>
        /// Returns true for fifteen fixed names, compared exactly and with case; WriteMailInDstFile
        /// uses the result to decide whether the file goes directly into the destination folder or
        /// into a subfolder. "($People)", "My Contacts", "(Groups Calendars)", "(Rules)",
        /// "($Inbox-Categorized1)" and "($MAPIUseContacts)" count as system here but keep their raw
        /// form in retFolName, while "($Alarms)", which retFolName renames, is not on this list.
        /// </summary>
        public bool IsSysFolder(string TempStrView)
        {
            bool IsSys = false;
            try
            {
                if (TempStrView == "($Sent)" || TempStrView == "($All)" || TempStrView == "($Inbox)" || TempStrView == "($Trash)" || TempStrView == "($Journal)" || TempStrView == "($JunkMail)" || TempStrView == "($Drafts)" || TempStrView == "($Meetings)" || TempStrView == "($People)" || TempStrView == "My Contacts" || TempStrView == "(Groups Calendars)" || TempStrView == "(Rules)" || TempStrView == "($Inbox-Categorized1)" || TempStrView == "($MAPIUseContacts)" || TempStrView == "($ToDo)")
                {
                    IsSys = true;
                }
                else
                {
                    IsSys = false;
                }
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> WriteMailInDstFile -> " + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);
            }
            return IsSys;
        }

        #region "Assign properties to CalDoc"

        /// <summary>
        /// Builds a calendar entry in CalDoc from the source document. It appends a fixed set of
        /// mail and calendar items, rebuilds Body as plain text, and embeds each file attachment
        /// again through a temporary copy on disk, then runs the form's computations and saves.
        /// AddMailToDest calls it for "($Meetings)". Any failure is logged and CalDoc is returned
        /// as it stands, possibly unsaved.
        /// </summary>
        public NotesDocument assignallproperties(ref NotesDocument CalDoc, NotesDocument p_srcobjnotesdoc)
        {
            try
            {
                Domino.NotesRichTextItem objbody = null;

                // AppendItemValue adds a new item even when one of the same name exists, so these
                // calls add to what CalDoc already holds rather than replace it.
                CalDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));

                // Only the first value of Body is taken, as a string, so formatting, embedded
                // objects and links in the source body are not carried over; if that value is not
                // a string, s1 is null.
                string s1 = (((object[])(p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body)))[0]) as string;

                try
                {
                    objbody = CalDoc.CreateRichTextItem(CommonItemLiterals.Body);
                    objbody.AppendText(s1);
                }

                catch (Exception exc ) { }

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

                Object[] srcItems = p_srcobjnotesdoc.Items as Object[];
                Domino.NotesRichTextItem objRtItem = null;
                Domino.NotesEmbeddedObject objNS = null;
                string[] delimiters = null;

                // A single rich text item named "Attachment" receives every file embedded again
                // below.
                objRtItem = CalDoc.CreateRichTextItem("Attachment");

                foreach (Domino.NotesItem objnotesItem in srcItems)
                {
                    try
                    {
                        // Only items named "$FILE" are handled; each of their values is read as
                        // the name of an attachment.
                        if (((Domino.IItem2)objnotesItem).Name == "$FILE")
                        {
                            object att = ((Object[])((Domino.IItem2)objnotesItem).Values)[0];

                            foreach (object objItemValue in (Object[])((Domino.IItem2)objnotesItem).Values)
                            {
                                if (objItemValue == null) { break; }
                                // The name is looked up with GetAttachment as it stands, and a
                                // null value ends the scan of that item.
                                Domino.NotesEmbeddedObject objNotesEmbAttachfile = p_srcobjnotesdoc.GetAttachment(objItemValue.ToString());
                                string filename = objItemValue.ToString();
                                // Staging goes to Attachments\<NoteID> next to the executable, so
                                // files of different documents do not collide; splitByFolder
                                // deletes the whole Attachments folder at the end of the run.
                                String attahsPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "Attachments" + "\\" + p_srcobjnotesdoc.NoteID;


                                if (filename != null && filename != "")
                                {
                                    // When the name holds commas, only the text after the last one
                                    // is kept, so "a,b,report.pdf" is staged as "report.pdf"; the
                                    // full name has already been used for GetAttachment above.
                                    if (filename.Contains(","))
                                    {
                                        delimiters = filename.Split(new char[] { ',' });
                                        filename = delimiters[delimiters.Length - 1];
                                    }

                                    // Characters that are not allowed in file names become '_' so
                                    // that ExtractFile can write the staged copy, in a folder of
                                    // this document's own.
                                    char[] invaidChars = Path.GetInvalidFileNameChars();
                                    foreach (char ic in invaidChars)
                                    {
                                        filename = filename.Replace(ic, '_');
                                    }

                                    string attachmentPath = attahsPath;
                                    if (!Directory.Exists(attachmentPath))
                                    {
                                        Directory.CreateDirectory(attachmentPath);
                                    }

                                    attachmentPath = Path.Combine(attachmentPath, filename);

                                    try
                                    {
                                        // The staged file is extracted, embedded into the
                                        // Attachment item and then deleted, so each file is on
                                        // disk only for its own embed. A failure is logged and the
                                        // next attachment is tried.
                                        objNotesEmbAttachfile.ExtractFile(attachmentPath);
                                        objNS = objRtItem.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", attachmentPath, CommonItemLiterals.Attachment);
                                        if (File.Exists(attachmentPath))
                                        {
                                            File.Delete(attachmentPath);
                                        }
                                    }
                                    catch (Exception exe)
                                    {
                                        Message.objLogFile.Error(" getAttachment()[f_objNotesEmbAttachfile.ExtractFile() in Dup Folder] :: " + exe.Message);
                                        Message.objLogFile.Debug(exe.StackTrace);

                                    }
                                }
                            }
                        }
                    }
                    catch (Exception f_e)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties()-> Assign Attachments -> " + f_e.Message);
                        Message.objLogFile.Debug(f_e.StackTrace);
                    }
                }

                if (objNS != null) { Marshal.ReleaseComObject(objNS); objNS = null; }
                // ComputeWithForm(true, false) runs the form's formulas with data type checks and
                // without raising an error when validation fails; it runs after all items are in
                // place and before the save.
                CalDoc.ComputeWithForm(true, false);
                
                {
                    // "@Modified" receives the source's LastModified as text, and Save(true, true,
                    // false) then forces the save without marking the document read.
                    String strSrcModified = p_srcobjnotesdoc.LastModified.ToString();
                    CalDoc.AppendItemValue("@Modified", strSrcModified);
                    CalDoc.Save(true, true, false);
                    if (objbody != null) { Marshal.ReleaseComObject(objbody); objbody = null; }
                }

            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> AssignallProperties() -> " + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);
            }
            return CalDoc;
        }
        #endregion



        /// <summary>
        /// Copies the subject, plain-text body, form, start date, due date, sender and importance
        /// from a source task into TaskDoc and saves it; a null TaskDoc is skipped. Save(false,
        /// false, true) does not force the save. The Body rich text item is released in the finally
        /// block whether or not the copy failed.
        /// </summary>
        private void assigningPropertiesToTaskDoc(ref NotesDocument TaskDoc, NotesDocument p_srcobjnotesdoc)
        {
            Domino.NotesRichTextItem objbody = null;
            try
            {
                if (TaskDoc != null)
                {
                    TaskDoc.AppendItemValue(CommonItemLiterals.Subject, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Subject));

                    string s1 = (((Object[])(p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Body)))[0]) as string;

                    try
                    {
                        objbody = TaskDoc.CreateRichTextItem(CommonItemLiterals.Body);
                        objbody.AppendText(s1);
                    }
                    catch (Exception exc ) { }
                    TaskDoc.AppendItemValue(CommonItemLiterals.Form, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.Form));
                    TaskDoc.AppendItemValue(CommonItemLiterals.STARTDATE, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.STARTDATE));
                    TaskDoc.AppendItemValue(CommonCalLiterals.DueDate, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.DueDate));
                    TaskDoc.AppendItemValue(CommonItemLiterals.From, p_srcobjnotesdoc.GetItemValue(CommonItemLiterals.From));
                    TaskDoc.AppendItemValue(CommonCalLiterals.Importance, p_srcobjnotesdoc.GetItemValue(CommonCalLiterals.Importance));

                    TaskDoc.Save(false, false, true);
                }

            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByrear--> assigningPropertiesToTaskDoc()->" + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);

            }
            finally
            {
                if (objbody != null) { Marshal.ReleaseComObject(objbody); objbody = null; }
            }

        }

        /// <summary>
        /// Thread-pool callback that copies one source document into m_objNotesDBDst, files it in
        /// its folder and, for trash, removes it again. The copy method depends on t_PutInFolder: a
        /// plain CopyToDatabase for sent, drafts, contacts and to-do, a rebuilt document for
        /// meetings, and CopyToDatabase with a CopyAllItems fallback for everything else. The
        /// finally block always decrements m_Counter and signals m_resetEvent, which is what lets
        /// the folder loop in WriteMailInDstFile go on.
        /// </summary>
        public void AddMailToDest(object objThread)
        {
            NotesDocument newObjMailDoc = null;
            ThreadParam obj = (ThreadParam)objThread;
            try
            {
                flg++;
                if (m_objNotesDBDst != null)
                {
                    if (obj.t_CurrentDoc != null)
                    {
                        if (obj.t_PutInFolder == "Sent Mail" || obj.t_PutInFolder == "($Sent)" || obj.t_PutInFolder == "($Drafts)" || obj.t_PutInFolder == "My Contacts")
                        {
                            newObjMailDoc = obj.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                        }
                        else if (obj.t_PutInFolder == "($Meetings)")
                        {
                            // The new document takes the source's UniversalID, so it keeps the
                            // same identity in the destination database.
                            newObjMailDoc = m_objNotesDBDst.CreateDocument();
                            newObjMailDoc.UniversalID = obj.t_CurrentDoc.UniversalID;
                            assignallproperties(ref newObjMailDoc, obj.t_CurrentDoc);
                            // Copied last, so the source's items replace the ones just appended
                            // instead of standing beside them.
                            obj.t_CurrentDoc.CopyAllItems(newObjMailDoc, true);
                        }
                        else
                        {
                            if (m_objNotesDBDst != null)
                            {
                                if (obj.t_PutInFolder == "($ToDo)")
                                {
                                    newObjMailDoc = obj.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                }
                                else
                                {
                                    try
                                    {
                                        newObjMailDoc = obj.t_CurrentDoc.CopyToDatabase(m_objNotesDBDst);
                                    }
                                    catch (Exception exc)
                                    {
                                        // If CopyToDatabase throws, a new document is created and
                                        // gets the source's items, copied with replace set to
                                        // false.
                                        newObjMailDoc = m_objNotesDBDst.CreateDocument();
                                        obj.t_CurrentDoc.CopyAllItems(newObjMailDoc, false);
                                    }
                                }
                            }

                            // These read the first value of each item as text from the copied
                            // document; the ExcludeFromView marks below depend on them.
                            String strPostedDate = ((Object[])(newObjMailDoc.GetItemValue("PostedDate")))[0].ToString();
                            String strDeliveredDate = ((Object[])(newObjMailDoc.GetItemValue("DeliveredDate")))[0].ToString();
                            String strMsgType = ((Object[])(newObjMailDoc.GetItemValue("$MessageType")))[0].ToString();
                            String strIsMailStationery = ((Object[])(newObjMailDoc.GetItemValue("ISMAILSTATIONERY")))[0].ToString();
                            String strForm = ((Object[])(newObjMailDoc.GetItemValue("Form")))[0].ToString();

                            // A document with a posted date but no delivered date is marked "S".
                            // One with neither a posted date nor a message type, that is not
                            // stationery and whose form is not Group or Person, is marked "D".
                            // Other documents are left as copied. This block runs only outside the
                            // sent, drafts, contacts and meetings branches, and so includes to-do
                            // documents.
                            if (strPostedDate != "" && strDeliveredDate == "")
                            {
                                newObjMailDoc.ReplaceItemValue("ExcludeFromView", "S");
                            }
                            else if ((strPostedDate == "") && (strMsgType == "") && (strIsMailStationery != "1") && (strForm != "Group") && (strForm != "Person"))
                            {
                                newObjMailDoc.ReplaceItemValue("ExcludeFromView", "D");
                            }
                        }

                        // Saved with force and mark-read set before it is filed.
                        newObjMailDoc.Save(true, false, true);
                        try
                        {
                            m_imailcnt++;
                            // PutInFolder with true creates the folder when it is missing; a
                            // failure to file is ignored, and the saved document stays in the
                            // database outside any folder.
                            newObjMailDoc.PutInFolder(obj.t_PutInFolder, true);
                            
                        }
                        catch (Exception objException)
                        {
                        }

                        // When the folder name is "($Trash)", the document is filed, saved again
                        // and then removed with force, and a failed removal is ignored.
                        if (obj.t_PutInFolder == "($Trash)")
                        {
                            m_imailcnt++;
                            newObjMailDoc.Save(true, false, false);
                            try
                            {
                                newObjMailDoc.Remove(true);
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                    else
                    {
                        Message.objLogFile.Debug("\n\n **********************  Source file Mail Document is null *********************\n\n");
                    }
                }
                else
                {
                    Message.objLogFile.Debug("\n\n **********************  Destination Database is null  ************************  \n\n");
                }
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitBySize    ->  AddMailToDest    ->  " + f_e.StackTrace + Environment.NewLine + f_e.Message);
            }
            finally
            {
                // The decrement and the signal come last, so the folder loop cannot switch files
                // or finish a folder while this copy is still in progress.
                flg--;
                Interlocked.Decrement(ref m_Counter);
                m_resetEvent.Set();
            }
        }

        #region "Event 'n' Delegates"


        /// <summary>
        /// Forwards the running count, display folder name and destination file name to the status
        /// control.
        /// </summary>
        private void SplitByFolder_eUpdateItemCount(Int64 p_itemCount, string p_folderName, string p_nsfName)
        {
            SplitStatusControl.UpdateItemCntByDate(p_itemCount, p_folderName, p_nsfName);
        }

        public void incrementItemCountByDate(Int64 itemCnt, string folderName, string nsfName)
        {
            SplitStatusControl.UpdateItemCntByDate(itemCnt, folderName, nsfName);
        }

        private void SplitByFolder_hideProgressBarEvent()
        {
            try
            {
                // The CSV path handed over is m_destFolderPath followed by "CompareNSF.csv".
                SplitStatusControl.HideProgressBar(m_objCompareTable, m_destFolderPath + "CompareNSF.csv");
            }
            catch (Exception e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  SplitByFolder_hideProgressBarEvent    ->  " + e.StackTrace + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// Locks on this instance so that calls from different threads reach the status control one
        /// at a time, always with the current m_percent.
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
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitBySize    ->  updateProgressBarValue    ->  " + f_e.StackTrace + Environment.NewLine + f_e.Message);

            }
        }

        /// <summary>
        /// Shows the current file name, the number of folders started so far and the display name
        /// of the current folder; a failure is logged rather than thrown, so the split goes on.
        /// </summary>
        public void updateLabels()
        {
            try
            {
                SplitStatusControl.UpdateLabelText(m_NsfName, m_iFoldCnt, retFolName(m_folderName));
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitBySize    ->  updateLabels    ->  " + f_e.StackTrace + Environment.NewLine + f_e.Message);
            }
        }

        #endregion


        #endregion


        /// <summary>
        /// Runs on a BackgroundWorker thread and opens the view named by m_folderName on the
        /// database passed as the argument, storing it in m_objNotesVwSrc for the waiting loop. On
        /// failure the field is set to null, and the finally block sets isdone in both cases.
        /// </summary>
        private void bgview_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                NotesDatabase NotesDB = (NotesDatabase)e.Argument;
                GC.Collect();

                Application.DoEvents();
                m_objNotesVwSrc = NotesDB.GetView(m_folderName);
                Application.DoEvents();
                Application.DoEvents();
                
            }

            catch (Exception f_e)
            {
                m_objNotesVwSrc = null;
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> bgview_DoWork() -> " + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);
            }
            finally
            {
                isdone = true;
            }

        }

        /// <summary>
        /// Reports the last recorded count, folder and destination file through the same path as
        /// the folder loop; a failure is logged and not thrown.
        /// </summary>
        private void bgUpdateCnt_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.SplitByFolder_eUpdateItemCount(this.m_ifolcnt, retFolName(this.m_folder), Path.GetFileName(this.m_folPath));
            }
            catch (Exception f_e)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> bgUpdateCnt_DoWork() -> " + f_e.Message);
                Message.objLogFile.Debug(f_e.StackTrace);
            }
        }
    }
}
