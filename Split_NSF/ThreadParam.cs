/*
 * Plain holder of public fields: a count, two Notes documents, a view, a note ID and folder
 * settings.
 */
using System.Windows.Forms;
using Domino;


namespace Split_NSF
{
    class ThreadParam
    {
        public int t_Cnt;
        public NotesDocument t_doc;
        public NotesDocument t_CurrentDoc;
        public NotesView t_View;
        public string t_NoteID;
        public bool t_isSystemFolder;
        public string t_PutInFolder;
        /// <summary>
        /// Static, so both counters are shared by every instance.
        /// </summary>
        public static int beforcnt;
        public static int aftercnt;
    }
}
