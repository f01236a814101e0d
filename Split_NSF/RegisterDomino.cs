/*
 * Loads the Domino COM interop assembly that matches the Notes version found in the registry and
 * keeps one static NotesSession. That session is used to open local databases, list a mail
 * database's folders, map a folder name to a target name from app settings, and create empty NSF
 * files from a template. LoadDLLOnce must run first: it reads the version with ReadRegistry and
 * builds the session with LoadDominoAssembly, and initializeDB and createEmptyNSFfile rely on it.
 * GetALLFolders probes fixed system views through ReturnFolderName, then walks the database's
 * views. Most errors are logged through Message.objLogFile and come back as null, empty or false
 * results.
 */
using System;
using System.Collections;
using System.ComponentModel;
using log4net;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Configuration;
using System.IO;
using Domino;
using Microsoft.Win32;


namespace Split_NSF
{
    /// <summary>
    /// Packs the view key and the database into the single object a BackgroundWorker hands to
    /// bggetview_DoWork through DoWorkEventArgs.Argument.
    /// </summary>
    class BackgroundViewArgument
    {
        public string p_strKey;
        public NotesDatabase p_objNotesDB;
    }

    class RegisterDomino
    {
        #region declaration

        /// <summary>
        /// Written by bggetview_DoWork on the worker thread and copied into m_ViewName by
        /// bggetview_RunWorkerCompleted.
        /// </summary>
        private string m_TmpviewName;
        private string m_ViewName;
        /// <summary>
        /// Static, so every RegisterDomino instance shares one session; LoadDominoAssembly creates
        /// it only while it is still null, and createEmptyNSFfile and initializeDB read it.
        /// </summary>
        private static NotesSession m_objNotesSession = null;
        /// <summary>
        /// Set to true in the finally block of bggetview_DoWork whether or not the view lookup
        /// worked, so it marks the end of the lookup, not its success.
        /// </summary>
        bool isdone = false;
        bool isadd;
        BackgroundWorker m_bggetview;
        #endregion
        /// <summary>
        /// Function gets called once to register the required DLL.
        /// Returns True if success else False.
        /// </summary>
        /// <returns></returns>
        internal bool LoadDLLOnce()
        {
            bool retValue = true;
            string sNotesVersion = string.Empty;
            try
            {
                sNotesVersion = ReadRegistry();
                // ReadRegistry returns an empty string when the version key is missing or
                // unreadable, so no assembly is loaded and the method reports false.
                if ((sNotesVersion) != "")
                {
                    m_objNotesSession = LoadDominoAssembly(sNotesVersion);
                }
                // LoadDominoAssembly hands back the existing static session if one was already
                // made, so a repeat call passes this check without creating a second session.
                if ((m_objNotesSession == null) || (sNotesVersion == ""))
                {
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("RegisterDomino -> LoadDLLOnce()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }
            return retValue;
        }

        //Get Folder Name

        public string ReturnFolderName(string p_strKey, NotesDatabase p_objNotesDB)
        {
            NotesView objNView = null;
            try
            {
                // A null database leaves objNView null, which sends the key back as null below.
                if (p_objNotesDB != null)
                {
                    try
                    {

                        // A throw from GetView and a null view both end in a null return, so
                        // callers only need one null check.
                        objNView = p_objNotesDB.GetView(p_strKey);
                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error("RegisterDomino -> ReturnFolderName()->GetView -> " + ex.Message);
                        Message.objLogFile.Error(ex.StackTrace);
                        p_strKey = null;
                    }
                }


                if (objNView == null)
                {
                    p_strKey = null;
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("ReturnFolderName()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
                p_strKey = null;
            }
            // Returns the name that was passed in, or null whenever the view is absent.
            return p_strKey;
        }

        #region Background Worker

        /// <summary>
        /// Runs when the background view lookup ends; a name is kept only when both the worker
        /// result and m_TmpviewName are non-empty, otherwise m_ViewName is set to null.
        /// </summary>
        void bggetview_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                string result = (string)e.Result;
                if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(m_TmpviewName))
                {
                    m_ViewName = m_TmpviewName;
                }
                else

                    m_ViewName = null;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("bggetview_RunWorkerCompleted()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }

        }

        /// <summary>
        /// Looks up the view named in the argument off the calling thread and reports its name, or
        /// null when the database is null or the view cannot be got, through both m_TmpviewName and
        /// e.Result.
        /// </summary>
        void bggetview_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundViewArgument bg = (BackgroundViewArgument)e.Argument;

            NotesView objNView = null;
            try
            {
                if (bg.p_objNotesDB != null)
                {
                    try
                    {

                        objNView = bg.p_objNotesDB.GetView(bg.p_strKey);
                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error("RegisterDomino -> ReturnFolderName()->GetView -> " + ex.Message);
                        Message.objLogFile.Error(ex.StackTrace);

                    }
                }

                if (objNView != null)
                {
                    // Unlike ReturnFolderName, this yields the name the view object reports, not
                    // the key that was asked for.
                    m_TmpviewName = objNView.Name.ToString();
                }
                else
                    m_TmpviewName = null;
                e.Result = m_TmpviewName;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("ReturnFolderName()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
                m_TmpviewName = null;
            }
            finally
            {
                isdone = true;
            }

        }
        #endregion
        //Select All folder in Notes Database

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_ObjDB"></param>
        /// <returns></returns>
        public ArrayList GetALLFolders(NotesDatabase p_ObjDB)
        {
            ArrayList folderList = new ArrayList();
            object[] views = null;

            //Adding Default Folder Names into Arraylist.
            Message.objLogFile.Debug("getting Default Folder");
            // List order: the fixed system names come first in the order probed below, then other
            // folders in the order the database gives its views.
            string strViewName = null;

            /// For ALL
            strViewName = ReturnFolderName("($All)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }

            strViewName = null;


            //For Sent
            strViewName = ReturnFolderName("($Sent)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }

            strViewName = null;

            //For Deleted Items
            strViewName = ReturnFolderName("($Trash)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;


            //For Inbox
            strViewName = ReturnFolderName("($Inbox)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;



            //For Junk Mail
            strViewName = ReturnFolderName("($JunkMail)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;

            //For Drafts
            strViewName = ReturnFolderName("($Drafts)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;

                       //For Meetings
            strViewName = ReturnFolderName("($Meetings)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;

            //For Contacts
            strViewName = ReturnFolderName("($People)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;

            //For Task
            strViewName = ReturnFolderName("($ToDo)", p_ObjDB);

            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;

            //For member of  contact
            strViewName = ReturnFolderName("My Contacts", p_ObjDB);

            // My Contacts is added here when it opens, and the Contains checks in the loop below
            // then keep it from being added a second time.
            if (strViewName != null)
            {
                folderList.Add(strViewName);
            }
            strViewName = null;


            Message.objLogFile.Debug("getting Default Folder Complete");
            try
            {
                if (p_ObjDB != null)
                {
                    // If Views is not an object array the as-cast leaves views null and the whole
                    // loop is skipped, leaving only the system names.
                    views = p_ObjDB.Views as object[];
                }

                if (views != null)
                {
                    foreach (Object folder in views)
                    {
                        // Each pass forces a collection, so wrappers from earlier views do not
                        // build up over a long list.
                        GC.Collect();
                        NotesView m_objView = null;
                        try
                        {


                            m_objView = folder as NotesView;
                            // Names containing ($All) are skipped because that view was already
                            // probed above; names containing ($Alarms) are never listed.
                            if (m_objView.Name.Contains("($Alarms)") || m_objView.Name.Contains("($All)"))
                            {
                                continue;
                            }

                            /// Done for the two bizzare folders whuch were not being resturned by "IsFolder"
                            if (m_objView != null)
                            {
                                // These two names go straight into the list from the view name,
                                // without ReturnFolderName or the IsFolder test, and only once
                                // because of the Contains check.
                                if (m_objView.Name == "(Recent Contacts)" || m_objView.Name == "My Contacts")
                                {
                                    if (!folderList.Contains(m_objView.Name))
                                    {
                                        Message.objLogFile.Debug("\n\n\n Get View of= " + m_objView.Name);
                                        folderList.Add(m_objView.Name);
                                    }
                                }

                                try
                                {
                                    // A folder not yet listed is reopened by name through
                                    // ReturnFolderName, so one that cannot be opened is left out
                                    // rather than added.
                                    if (m_objView != null && m_objView.IsFolder && !folderList.Contains(m_objView.Name))
                                    {
                                        Message.objLogFile.Debug("\n\n\n Get View of= " + m_objView.Name);
                                        strViewName = ReturnFolderName(m_objView.Name, p_ObjDB);

                                        if (strViewName != null)
                                        {
                                            folderList.Add(strViewName);
                                        }
                                        strViewName = null;
                                    }
                                }
                                catch (Exception exce)
                                {
                                    Message.objLogFile.Error("************************* GetView()-> " + exce.Message);
                                    Message.objLogFile.Error(exce.StackTrace);
                                    // These two COM messages end the whole scan: the list is
                                    // cleared and the loop left, so the caller gets nothing rather
                                    // than a partial list.
                                    if (exce.Message.Contains("External component has thrown an exception.") || exce.Message.Contains(" Access to data denied"))
                                    {
                                        folderList.Clear();
                                        break;
                                    }
                                }
                                
                                try
                                {
                                    
                                    // Folders already added by the block above fail the Contains
                                    // test here, so each name is listed once.
                                    if (m_objView != null && m_objView.IsFolder && !m_objView.Name.StartsWith("($") && !folderList.Contains(m_objView.Name))
                                    {
                                        Message.objLogFile.Debug("\n\n\n Get View of= " + m_objView.Name);
                                        strViewName = ReturnFolderName(m_objView.Name, p_ObjDB);

                                        if (strViewName != null)
                                        {
                                            folderList.Add(strViewName);
                                        }
                                        strViewName = null;
                                    }
                                }
                                catch (Exception exe)
                                {
                                    Message.objLogFile.Error("f_objView.IsFolder-1 -> :" + exe.Message);
                                    Message.objLogFile.Error(exe.StackTrace);
                                    // Same abort rule as the first block: a matching COM message
                                    // empties the list and stops the loop.
                                    if (exe.Message.Contains("External component has thrown an exception.") || exe.Message.Contains(" Access to data denied"))
                                    {
                                        folderList.Clear();
                                        break;
                                    }
                                }
                                if (m_objView != null)
                                {
                                    m_objView = null;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Message.objLogFile.Debug("Inside catch block 1");
                            // A view that cannot be read is skipped; the caller's database stays
                            // open and the other views are still listed.
                            Message.objLogFile.Error("getFolders-> [For Loop] :", ex);
                        }
                        finally
                        {
                            // Also runs for views skipped by continue, so a collection follows
                            // every view in the list.
                            GC.Collect();
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-view handling, such as reading Views, discards every
                // name gathered so far.
                folderList.Clear();
                if (p_ObjDB != null)
                {
                    // Unlike the per-view catch, this releases the database COM object passed in;
                    // nulling p_ObjDB only clears the local copy, so the caller's reference then
                    // points at a released object.
                    Marshal.ReleaseComObject(p_ObjDB);
                    p_ObjDB = null;
                }

                GC.Collect();
                Message.objLogFile.Error("GetALLFolders()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }



            // An empty list means none were found or the scan was aborted.
            return folderList;
        }


        //Assigning the Property for the System Folder

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_objth"></param>
        /// <param name="p_putInFolder"></param>
        public void InitFolderProperties(ref ThreadParam p_objth, ref string p_putInFolder)
        {
            String putInFolder = "";
            string folderKey = "";
            string fol = p_objth.t_PutInFolder;

            try
            {
                // Only exact, case-sensitive matches count as system folders; any other name
                // leaves folderKey empty for the settings lookup and the switch.
                if (fol == "($Sent)" || fol == "($All)" || fol == "($Inbox)"
                 || fol == "($Trash)" || fol == "($Journal)" || fol == "($JunkMail)"
                 || fol == "($Drafts)" || fol == "($Meetings)" || fol == "($People)"
                  || fol == "My Contacts" || fol == "My Contacts" || fol == "(Groups Calendars)"
                 || fol == "(Rules)" || fol == "($Inbox-Categorized1)" || fol == "($MAPIUseContacts)"
                 || fol=="($ToDo)")
                {
                    // This flag is set on the caller's ThreadParam, in addition to the name
                    // returned through p_putInFolder.
                    p_objth.t_isSystemFolder = true;
                }
                else
                {
                    p_objth.t_isSystemFolder = false;
                }


                // Determining proper MAPI Values depending on the Folder Type
                if (p_objth.t_isSystemFolder)
                {
                    // Other system names lose their first two characters and the last one, e.g.
                    // ($Inbox), length 8, gives Substring(2, 5) = Inbox, which is then the
                    // app-settings key; My Contacts has no brackets and is kept whole.
                    if (p_objth.t_PutInFolder == "My Contacts")
                    {
                        folderKey = "My Contacts";
                    }
                    else
                        folderKey = p_objth.t_PutInFolder.Substring(2, p_objth.t_PutInFolder.Length - 3);

                }

                //Priority Enum defined in Conigartion File.
                putInFolder = ConfigurationManager.AppSettings[folderKey];

                switch (folderKey)
                {
                    case "Sent":
                        folderKey = "($Sent)";
                        break;
                    case "All":
                        folderKey = "($All)";
                        break;
                    case "Inbox":
                        folderKey = "($Inbox)";
                        break;
                    case "Trash":
                        folderKey = "($Trash)";
                        break;
                    case "Journal":
                        folderKey = "($Journal)";
                        break;
                    case "JunkMail":
                        folderKey = "($JunkMail)";
                        break;
                    case "Drafts":
                        folderKey = "($Drafts)";
                        break;
                    case "Meetings":
                        folderKey = "($Meetings)";
                        putInFolder = "($Meetings)";
                        break;
                    case "ToDo":
                        folderKey = "($ToDo)";
                        break;
                    case "Alarms":
                        folderKey = "($Alarms)";
                        break;

                    default:
                        folderKey = p_objth.t_PutInFolder;
                        putInFolder = p_objth.t_PutInFolder;
                        break;
                }

                Message.objLogFile.Debug(" outside switch");


            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("Register Domino -> GetALLFolders()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);


            }
            // Runs after the catch as well, so on an error the caller gets whatever putInFolder
            // held by then: empty, or the value read from the settings.
            p_putInFolder = putInFolder;
        }


        #region To create empty NSF file
        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_fileName"></param>
        /// <param name="p_strDstPath"></param>
        /// <param name="p_strTemplate"></param>
        /// <returns></returns>
        public string createEmptyNSFfile(string p_fileName, string p_strDstPath, string p_strTemplate)
        {
            Message.objLogFile.Debug("\n\n " + p_fileName + "    " + p_strDstPath + "\n\n");
            NotesDatabase templateDB = null;

            try
            {
                // Backslashes are replaced before the extension is stripped, so a\b.nsf becomes
                // a_b, then a_b.nsf, instead of losing its a part.
                p_fileName = p_fileName.Replace('\\', '_');

                // Any incoming extension is dropped and .nsf appended, so report.txt becomes
                // report.nsf.
                p_fileName = Path.GetFileNameWithoutExtension(p_fileName);
                p_fileName += ".nsf";


                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    //If we have invalid character
                    p_fileName = p_fileName.Replace(c, '_');
                }

                int Count = 1;
                String DsnNameCheck = "";
                if (m_objNotesSession != null)
                {
                    string templateName = "";

                    // Any template argument other than Names uses the client's DefaultMailTemplate
                    // environment setting; Names selects PERNAMES.NTF.
                    if (p_strTemplate != "Names") { templateName = m_objNotesSession.GetEnvironmentString("DefaultMailTemplate", true); }
                    else { templateName = "PERNAMES.NTF"; }




                    try
                    {
                        // An empty server name opens the template from the local client; on
                        // failure templateDB stays null.
                        templateDB = m_objNotesSession.GetDatabase("", templateName.Trim(), true);
                    }
                    catch (Exception ex)
                    {
                        Message.objLogFile.Error((DateTime.Now).ToString() + "SplitBySize    ->  createEmptyNSFfile   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                    }
                }

                p_strDstPath = Path.Combine(p_strDstPath, p_fileName);

                // 255 - 5(For ".nsf" extension) = 250 character is the limit for the file path.
                if (p_strDstPath.Length > 252)
                {
                    // Cutting to 248 characters and adding .nsf gives a 252-character path;
                    // DsnNameCheck keeps the cut stem without the extension.
                    p_strDstPath = p_strDstPath.Substring(0, 248);
                    DsnNameCheck = p_strDstPath;
                    p_strDstPath += ".nsf";

                }

                bool fileExist = File.Exists(p_strDstPath);
                // Each clash tries a numbered name: with report.nsf taken the next try is
                // report(1).nsf, then report(2).nsf, and so on until File.Exists is false.
                while (fileExist)
                {
                    string baseDir = Path.GetDirectoryName(p_strDstPath);
                    string filename = Path.GetFileNameWithoutExtension(p_strDstPath);
                    DsnNameCheck = Path.Combine(baseDir, filename);

                    // From the second round on, the stem already ends in (n), so everything from
                    // the last '(' is cut off before the new number is added.
                    if (Count >= 2)
                    {
                        DsnNameCheck = DsnNameCheck.Substring(0, DsnNameCheck.LastIndexOf('('));
                    }
                    p_strDstPath = DsnNameCheck + "(" + Count.ToString() + ")";

                    Count++;
                    p_strDstPath += ".nsf";
                    fileExist = File.Exists(p_strDstPath);

                }

                NotesDatabase newdb = null;
                // fileExist is false whenever the loop above has ended, so the copy is attempted
                // each time the method gets this far.
                if (!fileExist)
                {
                    // An empty server name makes the copy on the local client at the chosen path,
                    // and the title is set to the file name without .nsf, e.g. report(1).
                    newdb = templateDB.CreateCopy("", p_strDstPath, 13369344);
                    newdb.Title = Path.GetFileNameWithoutExtension(p_strDstPath);
                }
                if (templateDB != null)
                {
                    // Both COM handles are released before returning, so the caller gets only a
                    // path and must reopen the file, for example with initializeDB, to use it.
                    Marshal.ReleaseComObject(templateDB);
                    templateDB = null;
                }

                if (newdb != null)
                {
                    Marshal.ReleaseComObject(newdb);
                    newdb = null;
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error((DateTime.Now).ToString() + "SplitBySize    ->  createEmptyNSFfile   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                // If the file was already written before the error, its path is still returned.
                if (!File.Exists(p_strDstPath))
                    p_strDstPath = null;
            }
            // Null when no file could be made, so callers do not take a missing file for a new one.
            return p_strDstPath;

        }
        #endregion

        //To Get Notes Version from Registry
        /// <summary>
        /// Reading the registery and returning the lotus Domino version
        /// </summary>
        /// <returns></returns>
        public string ReadRegistry()
        {
            string sVersion = string.Empty;
            string keyPath = "Lotus.NotesSession\\CurVer";
            try
            {
                // The CurVer key under HKEY_CLASSES_ROOT names the registered NotesSession ProgID,
                // a string such as Lotus.NotesSession.7.0 that LoadDominoAssembly switches on.
                RegistryKey curVerKey = Registry.ClassesRoot.OpenSubKey(keyPath);
                if (curVerKey == null)
                    return sVersion;
                string[] valueNames = curVerKey.GetValueNames();
                // Only the first value is read; a key with no values leaves the result empty.
                foreach (string valuename in valueNames)
                {
                    sVersion = curVerKey.GetValue(valuename).ToString();
                    break;
                }
                curVerKey.Close();

            }
            catch (Exception ex)
            {
                // Any registry error comes back as an empty string, which makes LoadDLLOnce return
                // false.
                sVersion = "";
                Message.objLogFile.Error("ReadRegistry()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }
            return sVersion;

        }

        /// <summary>
        /// Load the respective dominoe dll
        /// </summary>
        /// <param name="p_strNotesVersion"></param>
        /// <returns></returns>
        public NotesSession LoadDominoAssembly(string p_strNotesVersion)
        {
            try
            {

                Assembly DominoAssembly = null;
                // The version string picks a subfolder of the application's Assembly directory;
                // any unlisted version, including an empty one, loads the copy under
                // Assembly\Default.
                switch (p_strNotesVersion)
                {
                    case "Lotus.NotesSession.6.5":
                        DominoAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\6.5\\Interop.Domino.dll"));
                        break;
                    case "Lotus.NotesSession.6.53":
                        DominoAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\6.53\\Interop.Domino.dll"));
                        break;
                    case "Lotus.NotesSession.7.0":
                        DominoAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\7.0\\Interop.Domino.dll"));
                        break;
                    default:
                        DominoAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\Default\\Interop.Domino.dll"));
                        break;
                }

                // The session class is found by its simple name, NotesSessionClass, among all
                // types the loaded interop assembly exports.
                Type[] types = DominoAssembly.GetTypes();
                Type typeClass = null;
                foreach (Type type in types)
                {
                    if (type.Name == "NotesSessionClass")
                    {
                        typeClass = type;
                        break;
                    }
                }
                    // An existing session is kept, so a later call loads the assembly again but
                    // makes no second session; Initialize is called with a null password argument.
                    if (m_objNotesSession == null)
                    {
                        m_objNotesSession = (NotesSession)Activator.CreateInstance(typeClass);
                        m_objNotesSession.Initialize(null);

                    }



            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("RegisterDomino -> LoadDominoAssembly()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }
            // Returns the shared static session, which is still null if creating it failed.
            return m_objNotesSession;
        }
        public NotesDatabase initializeDB(string p_File)
        {
            NotesDatabase m_ObjNotesDB = null;
            try
            {
                if (m_objNotesSession != null)
                {
                    // Opens the file on the local client (empty server name) and does not create
                    // it if missing; the result is null without a session or on error, so
                    // LoadDLLOnce must have succeeded first.
                    m_ObjNotesDB = m_objNotesSession.GetDatabase("", p_File, false);
                }
                else
                {
                    m_ObjNotesDB = null;
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error("RegisterDomino -> initializeDB()-> " + ex.Message);
                Message.objLogFile.Error(ex.StackTrace);
            }
            return m_ObjNotesDB;
        }

        


    }
}
