// Stand-in for the Lotus Notes client's COM interop assembly (Interop.Domino.dll), which cannot
// be had on these machines. It holds only the members that Split_NSF calls. Each database is one
// file of its own: a header, then a record appended for every change (title, folder, saved
// document, document put in a folder, document removed), so that a file grows with what it holds
// and opens again with all that was saved in it. notes.ini beside this assembly names the data
// folder and the default mail template.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Domino
{
    public enum EMBED_TYPE
    {
        EMBED_ATTACHMENT
    }

    public interface NotesSession
    {
        void Initialize(string password);
        NotesDatabase GetDatabase(string server, string file, bool createOnFail);
        string GetEnvironmentString(string name, bool system);
    }

    public class NotesSessionClass : NotesSession
    {
        private readonly Dictionary<string, string> m_environment = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string m_dataFolder;

        /// <summary>
        /// Reads the key=value lines of notes.ini; a relative Directory is taken against its folder.
        /// </summary>
        public void Initialize(string password)
        {
            // The password is ignored and no Notes client is started; settings come from a
            // notes.ini beside this assembly. A real NotesSession initializes through the
            // installed Notes client.
            string iniFolder = Path.GetDirectoryName(typeof(NotesSessionClass).Assembly.Location);
            string iniPath = Path.Combine(iniFolder, "notes.ini");
            if (File.Exists(iniPath))
            {
                foreach (string line in File.ReadAllLines(iniPath))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                        m_environment[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            m_dataFolder = Path.Combine(iniFolder, GetEnvironmentString("Directory", true));
        }

        /// <summary>
        /// The system flag is ignored here. In Notes, a false value makes the lookup use the name
        /// with a $ prefix.
        /// </summary>
        public string GetEnvironmentString(string name, bool system)
        {
            string value;
            return m_environment.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// Opens the database at file (relative names against the data folder); a missing one is
        /// made empty when createOnFail is set, else the answer is null.
        /// </summary>
        public NotesDatabase GetDatabase(string server, string file, bool createOnFail)
        {
            // The server argument is ignored, so every database is a local file under the data
            // folder. Notes opens the database on the named server.
            string path = Path.Combine(m_dataFolder, file);
            if (!File.Exists(path))
            {
                if (!createOnFail)
                    return null;
                NotesDatabase.CreateFile(path, Path.GetFileName(path).Equals("PERNAMES.NTF", StringComparison.OrdinalIgnoreCase));
            }
            NotesDatabase database = new NotesDatabase(path);
            database.Open();
            return database;
        }
    }

    public class NotesDatabase
    {
        private const string Header = "Domino stand-in database 1";
        private readonly string m_path;
        private readonly Dictionary<string, NotesDocument> m_documents = new Dictionary<string, NotesDocument>();
        private readonly List<string> m_folderNames = new List<string>();
        private readonly Dictionary<string, List<string>> m_folders = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private string m_title = "";
        private bool m_isPrivateAddressBook;
        private int m_lastNoteID;

        internal NotesDatabase(string path)
        {
            m_path = path;
        }

        internal static void CreateFile(string path, bool isPrivateAddressBook)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Header);
                writer.Write(isPrivateAddressBook);
            }
        }

        public bool IsOpen { get; private set; }

        public bool IsPrivateAddressBook
        {
            get { return m_isPrivateAddressBook; }
        }

        public string Title
        {
            get { return m_title; }
            set
            {
                m_title = value;
                Append(writer => { writer.Write((byte)'T'); writer.Write(value); });
            }
        }

        public object[] Views
        {
            get
            {
                // Only folders are listed because this stub keeps no other views. Notes lists
                // views as well as folders.
                lock (this)
                    return m_folderNames.Select(name => (object)NewView(name)).ToArray();
            }
        }

        /// <summary>
        /// Replays the file's records: a later document record replaces an earlier one of the same
        /// universal ID, and a removed document leaves every folder.
        /// </summary>
        public void Open()
        {
            lock (this)
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(m_path)))
                {
                    if (reader.ReadString() != Header)
                        throw new InvalidDataException(m_path + " is not a Notes database.");
                    m_isPrivateAddressBook = reader.ReadBoolean();
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        switch ((char)reader.ReadByte())
                        {
                            case 'T':
                                m_title = reader.ReadString();
                                break;
                            case 'F':
                                AddFolder(reader.ReadString());
                                break;
                            case 'D':
                                NotesDocument document = NotesDocument.Read(this, reader);
                                m_documents[document.UniversalID] = document;
                                m_lastNoteID++;
                                break;
                            case 'P':
                                string unid = reader.ReadString();
                                AddToFolder(reader.ReadString(), unid);
                                break;
                            case 'R':
                                m_documents.Remove(reader.ReadString());
                                break;
                            default:
                                throw new InvalidDataException(m_path + " is damaged.");
                        }
                    }
                }
                IsOpen = true;
            }
        }

        /// <summary>
        /// A view of a folder holds the documents in the order they were put in it; the soft
        /// deletions view is the trash folder. Null when there is no folder of that name.
        /// </summary>
        public NotesView GetView(string name)
        {
            if (name == "$SoftDeletions")
                name = "($Trash)";
            lock (this)
                return m_folders.ContainsKey(name) ? NewView(name) : null;
        }

        public NotesDocument CreateDocument()
        {
            lock (this)
                return new NotesDocument(this, (++m_lastNoteID).ToString("X"), Guid.NewGuid().ToString("N").ToUpperInvariant(), DateTime.Now);
        }

        public void EnableFolder(string name)
        {
            lock (this)
            {
                if (!m_folders.ContainsKey(name))
                    WriteFolder(name);
            }
        }

        /// <summary>
        /// A new database file with the same folders and no documents.
        /// </summary>
        public NotesDatabase CreateCopy(string server, string file, int maxSize)
        {
            // The server and maxSize arguments are ignored and only folder names are copied. Notes
            // copies the whole design, including forms and views, without documents.
            CreateFile(file, m_isPrivateAddressBook);
            NotesDatabase copy = new NotesDatabase(file);
            copy.Open();
            lock (this)
            {
                foreach (string name in m_folderNames)
                    copy.WriteFolder(name);
            }
            return copy;
        }

        internal void SaveDocument(NotesDocument document, byte[] record)
        {
            lock (this)
            {
                m_documents[document.UniversalID] = document;
                Append(writer => writer.Write(record));
            }
        }

        internal void PutInFolder(NotesDocument document, string name, bool createOnFail)
        {
            lock (this)
            {
                if (!m_folders.ContainsKey(name))
                {
                    if (!createOnFail)
                        throw new InvalidOperationException("Notes error: No folder named " + name + ".");
                    WriteFolder(name);
                }
                AddToFolder(name, document.UniversalID);
                Append(writer => { writer.Write((byte)'P'); writer.Write(document.UniversalID); writer.Write(name); });
            }
        }

        internal void RemoveDocument(NotesDocument document)
        {
            lock (this)
            {
                m_documents.Remove(document.UniversalID);
                Append(writer => { writer.Write((byte)'R'); writer.Write(document.UniversalID); });
            }
        }

        private void WriteFolder(string name)
        {
            AddFolder(name);
            Append(writer => { writer.Write((byte)'F'); writer.Write(name); });
        }

        private void AddFolder(string name)
        {
            if (!m_folders.ContainsKey(name))
            {
                m_folderNames.Add(name);
                m_folders[name] = new List<string>();
            }
        }

        private void AddToFolder(string name, string unid)
        {
            AddFolder(name);
            if (!m_folders[name].Contains(unid))
                m_folders[name].Add(unid);
        }

        private NotesView NewView(string name)
        {
            List<NotesDocument> documents = new List<NotesDocument>();
            foreach (string unid in m_folders[name])
            {
                NotesDocument document;
                if (m_documents.TryGetValue(unid, out document))
                    documents.Add(document);
            }
            return new NotesView(m_folderNames.First(folder => m_folders.Comparer.Equals(folder, name)), documents);
        }

        private void Append(Action<BinaryWriter> write)
        {
            lock (this)
            {
                using (BinaryWriter writer = new BinaryWriter(new FileStream(m_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                    write(writer);
            }
        }
    }

    public class NotesView
    {
        private readonly List<NotesDocument> m_documents;

        internal NotesView(string name, List<NotesDocument> documents)
        {
            Name = name;
            m_documents = documents;
            AllEntries = new NotesViewEntryCollection(documents.Count);
        }

        public string Name { get; private set; }

        public bool IsFolder
        {
            // This is always true because every view here is a folder. In Notes it is false for a
            // view that is not a folder.
            get { return true; }
        }

        public NotesViewEntryCollection AllEntries { get; private set; }

        public NotesDocument GetFirstDocument()
        {
            return m_documents.FirstOrDefault();
        }

        public NotesDocument GetNextDocument(NotesDocument document)
        {
            int index = m_documents.IndexOf(document);
            return index >= 0 && index + 1 < m_documents.Count ? m_documents[index + 1] : null;
        }
    }

    public class NotesViewEntryCollection
    {
        internal NotesViewEntryCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public interface IItem2
    {
        string Name { get; }
        object Values { get; }
    }

    public class NotesItem : IItem2
    {
        internal NotesItem(string name, object[] values)
        {
            Name = name;
            ValueList = values;
        }

        public string Name { get; private set; }

        public object Values
        {
            get { return ValueList; }
        }

        internal object[] ValueList;
        internal NotesDocument Parent;
    }

    public class NotesRichTextItem : NotesItem
    {
        internal NotesRichTextItem(string name, string text) : base(name, new object[] { text })
        {
        }

        public void AppendText(string text)
        {
            ValueList = new object[] { ValueList[0] + text };
            Parent.Changed();
        }

        /// <summary>
        /// Takes the file into the document as an attachment, named in a $FILE item.
        /// </summary>
        public NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            string fileName = Path.GetFileName(source);
            byte[] content = File.ReadAllBytes(source);
            Parent.Attach(fileName, content);
            return new NotesEmbeddedObject(content);
        }
    }

    public class NotesEmbeddedObject
    {
        private readonly byte[] m_content;

        internal NotesEmbeddedObject(byte[] content)
        {
            m_content = content;
        }

        public void ExtractFile(string path)
        {
            File.WriteAllBytes(path, m_content);
        }
    }

    public class NotesDocument
    {
        private readonly NotesDatabase m_database;
        private readonly List<NotesItem> m_items = new List<NotesItem>();
        private readonly Dictionary<string, byte[]> m_attachments = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private byte[] m_record;
        private bool m_unsaved = true;

        internal NotesDocument(NotesDatabase database, string noteID, string universalID, DateTime created)
        {
            m_database = database;
            NoteID = noteID;
            UniversalID = universalID;
            Created = created;
            LastModified = created;
        }

        public string NoteID { get; private set; }

        public string UniversalID { get; set; }

        public DateTime Created { get; private set; }

        public DateTime LastModified { get; private set; }

        /// <summary>
        /// What one save of the document adds to its database file.
        /// </summary>
        public int Size
        {
            get { return Record().Length; }
        }

        public object Items
        {
            get { lock (m_items) return m_items.ToArray<object>(); }
        }

        /// <summary>
        /// The first item of that name's values; an item the document lacks gives one empty text.
        /// </summary>
        public object GetItemValue(string name)
        {
            lock (m_items)
            {
                NotesItem item = m_items.FirstOrDefault(candidate => candidate.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                return item == null ? new object[] { "" } : item.ValueList.ToArray();
            }
        }

        public NotesItem AppendItemValue(string name, object value)
        {
            return AddItem(new NotesItem(name, ToValues(value)));
        }

        public NotesItem ReplaceItemValue(string name, object value)
        {
            RemoveItems(name);
            return AppendItemValue(name, value);
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            return (NotesRichTextItem)AddItem(new NotesRichTextItem(name, ""));
        }

        public void CopyAllItems(NotesDocument target, bool replace)
        {
            foreach (NotesItem item in (object[])Items)
            {
                if (replace)
                    target.RemoveItems(item.Name);
                target.AddItem(item is NotesRichTextItem ? new NotesRichTextItem(item.Name, (string)item.ValueList[0]) : new NotesItem(item.Name, item.ValueList.ToArray()));
            }
            lock (m_items)
            {
                foreach (KeyValuePair<string, byte[]> attachment in m_attachments)
                    target.m_attachments[attachment.Key] = attachment.Value;
            }
        }

        /// <summary>
        /// A saved copy in the other database, keeping the creation time.
        /// </summary>
        public NotesDocument CopyToDatabase(NotesDatabase database)
        {
            NotesDocument copy = database.CreateDocument();
            copy.Created = Created;
            CopyAllItems(copy, false);
            copy.Save(true, false, true);
            return copy;
        }

        public NotesEmbeddedObject GetAttachment(string name)
        {
            byte[] content;
            lock (m_items)
                return m_attachments.TryGetValue(name, out content) ? new NotesEmbeddedObject(content) : null;
        }

        /// <summary>
        /// Writes the document to its database, unless it is saved and unchanged since.
        /// </summary>
        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            // The force, makeResponse and markRead arguments are all ignored here.
            if (!m_unsaved)
                return true;
            LastModified = DateTime.Now;
            m_record = null;
            m_database.SaveDocument(this, Record());
            m_unsaved = false;
            return true;
        }

        public void PutInFolder(string name, bool createOnFail)
        {
            m_database.PutInFolder(this, name, createOnFail);
        }

        public bool Remove(bool force)
        {
            // The force argument is ignored, so the document is always removed. In Notes, with
            // force false, a document changed by someone else since it was opened is not removed.
            m_database.RemoveDocument(this);
            return true;
        }

        public bool ComputeWithForm(bool validate, bool raiseError)
        {
            // No form runs and no items are computed; the answer is always true. Notes runs the
            // form's default, translation and validation formulas and can return false.
            return true;
        }

        internal void Changed()
        {
            m_record = null;
            m_unsaved = true;
        }

        internal void Attach(string fileName, byte[] content)
        {
            lock (m_items)
                m_attachments[fileName] = content;
            AddItem(new NotesItem("$FILE", new object[] { fileName }));
        }

        private NotesItem AddItem(NotesItem item)
        {
            item.Parent = this;
            lock (m_items)
                m_items.Add(item);
            Changed();
            return item;
        }

        private void RemoveItems(string name)
        {
            lock (m_items)
                m_items.RemoveAll(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            Changed();
        }

        /// <summary>
        /// Text and dates keep their type; numbers become doubles, as in Notes.
        /// </summary>
        private static object[] ToValues(object value)
        {
            Array array = value as Array;
            object[] values = array != null ? array.Cast<object>().ToArray() : new object[] { value };
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                    values[i] = "";
                else if (!(values[i] is string) && !(values[i] is DateTime))
                    values[i] = values[i] is IConvertible && !(values[i] is bool) && !(values[i] is char) ? (object)Convert.ToDouble(values[i]) : values[i].ToString();
            }
            return values;
        }

        private byte[] Record()
        {
            byte[] record = m_record;
            if (record != null)
                return record;
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)'D');
                writer.Write(UniversalID);
                writer.Write(NoteID);
                writer.Write(Created.Ticks);
                writer.Write(LastModified.Ticks);
                lock (m_items)
                {
                    writer.Write(m_items.Count);
                    foreach (NotesItem item in m_items)
                    {
                        writer.Write(item.Name);
                        writer.Write(item is NotesRichTextItem);
                        writer.Write(item.ValueList.Length);
                        foreach (object value in item.ValueList)
                        {
                            if (value is DateTime)
                            {
                                writer.Write((byte)'D');
                                writer.Write(((DateTime)value).Ticks);
                            }
                            else if (value is double)
                            {
                                writer.Write((byte)'N');
                                writer.Write((double)value);
                            }
                            else
                            {
                                writer.Write((byte)'S');
                                writer.Write((string)value);
                            }
                        }
                    }
                    writer.Write(m_attachments.Count);
                    foreach (KeyValuePair<string, byte[]> attachment in m_attachments)
                    {
                        writer.Write(attachment.Key);
                        writer.Write(attachment.Value.Length);
                        writer.Write(attachment.Value);
                    }
                }
            }
            m_record = record = stream.ToArray();
            return record;
        }

        internal static NotesDocument Read(NotesDatabase database, BinaryReader reader)
        {
            string universalID = reader.ReadString();
            NotesDocument document = new NotesDocument(database, reader.ReadString(), universalID, new DateTime(reader.ReadInt64()));
            document.LastModified = new DateTime(reader.ReadInt64());
            for (int items = reader.ReadInt32(); items > 0; items--)
            {
                string name = reader.ReadString();
                bool isRichText = reader.ReadBoolean();
                object[] values = new object[reader.ReadInt32()];
                for (int i = 0; i < values.Length; i++)
                {
                    switch ((char)reader.ReadByte())
                    {
                        case 'D':
                            values[i] = new DateTime(reader.ReadInt64());
                            break;
                        case 'N':
                            values[i] = reader.ReadDouble();
                            break;
                        default:
                            values[i] = reader.ReadString();
                            break;
                    }
                }
                document.AddItem(isRichText ? new NotesRichTextItem(name, (string)values[0]) : new NotesItem(name, values));
            }
            for (int attachments = reader.ReadInt32(); attachments > 0; attachments--)
            {
                string fileName = reader.ReadString();
                document.m_attachments[fileName] = reader.ReadBytes(reader.ReadInt32());
            }
            document.m_unsaved = false;
            return document;
        }
    }
}
