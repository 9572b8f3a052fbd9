// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices, .Windows): the
// application, its documents, system variables, preferences, alerts and the palette set, only the
// members the plug-in calls. AutoCAD itself is not rebuilt: alerts print "[Alert] …" and do not
// block, WinForms dialogs are shown, the palette set is a WinForms window with a tab per Add.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class CommandEventArgs : EventArgs
    {
        public string GlobalCommandName { get; }
        public CommandEventArgs(string name) { GlobalCommandName = name; }
    }
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public partial class DocumentCollectionEventArgs : EventArgs
    {
        public Document Document { get; }
        public DocumentCollectionEventArgs(Document document) { Document = document; }
    }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed partial class DocumentLock : IDisposable { public void Dispose() { } }

    public partial class DocumentWindow
    {
        public string Text { get; set; } = "";
        /// <summary>
        /// Always IntPtr.Zero in this stub, unlike AutoCAD, which gives the drawing window's real
        /// handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Focus() { }
    }

    public partial class Document
    {
        internal Document(Database db, string name)
        {
            Database = db; Name = name; Editor = new Editor(this);
        }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public DocumentWindow Window { get; } = new DocumentWindow();
        public Hashtable UserData { get; } = new Hashtable();
        public bool IsReadOnly { get; internal set; }
        public string CommandInProgress { get; internal set; } = "";
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        internal void RaiseCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        /// <summary>
        /// Unlike AutoCAD, where the document stays locked for writing until the returned lock is
        /// disposed, both overloads here return a lock that locks nothing; mode and command names
        /// are ignored.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();
        public DocumentLock LockDocument(DocumentLockMode mode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock();
        /// <summary>Queues the text for the command line; it runs when the current command ends.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => CommandLine.Send(command);
        public void CloseAndDiscard() => Application.DocumentManager.Close(this);
        public void CloseAndSave(string fileName) { Database.SaveAs(fileName, DwgVersion.Current); Application.DocumentManager.Close(this); }
    }
    public enum DocumentLockMode { NotLocked = 0, AutoWrite = 1, NotLockedAutoWrite = 2, ProtectedAutoWrite = 4, Read = 8, Write = 16, ExclusiveWrite = 32 }

    public partial class DocumentCollection : IEnumerable
    {
        private readonly List<Document> docs = new List<Document>();
        private Document active;
        public Document MdiActiveDocument
        {
            get => active;
            set { active = value; HostApplicationServices.WorkingDatabase = value?.Database; }
        }
        public Document CurrentDocument => active;
        public int Count => docs.Count;
        /// <summary>
        /// Fixed at false in this stub; in AutoCAD this is true when the calling code runs in the
        /// application context rather than a document's.
        /// </summary>
        public bool IsApplicationContext => false;
        /// <summary>Raised for each drawing opened or created, once it is the active one.</summary>
        public event DocumentCollectionEventHandler DocumentCreated;
        /// <summary>Stand-in only: opens a drawing file (or a new drawing when the path is null) and makes it active.</summary>
        public Document Open(string fileName) => Open(fileName, false, null);
        public Document Open(string fileName, bool forReadOnly) => Open(fileName, forReadOnly, null);
        /// <summary>
        /// The password is ignored in this stub; AutoCAD uses it to open a protected drawing.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly, string password)
        {
            var db = new Database(fileName == null, false);
            if (fileName != null) db.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, null);
            var doc = new Document(db, fileName ?? "Drawing" + (docs.Count + 1) + ".dwg") { IsReadOnly = forReadOnly };
            docs.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }
        /// <summary>
        /// The template is ignored and a blank drawing is created, unlike AutoCAD, which starts the
        /// new drawing from the template file.
        /// </summary>
        public Document Add(string templateFileName) => Open(null);
        internal void Close(Document doc)
        {
            docs.Remove(doc);
            if (active == doc) MdiActiveDocument = docs.LastOrDefault();
        }
        public Document GetDocument(Database db) => docs.FirstOrDefault(d => d.Database == db);
        public IEnumerator GetEnumerator() => docs.ToList().GetEnumerator();
    }

    /// <summary>Stand-in of the ActiveX preferences object, used as dynamic by the plug-in.</summary>
    public partial class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
        public AcadPreferencesDisplay Display { get; } = new AcadPreferencesDisplay();
    }
    public partial class AcadPreferencesFiles { public string SupportPath { get; set; } = ""; public string PrinterConfigPath { get; set; } = ""; }
    public partial class AcadPreferencesDisplay { public bool LayoutCreateViewport { get; set; } = true; }

    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static object Preferences { get; } = new AcadPreferences();
        /// <summary>
        /// Null in this stub, unlike AutoCAD, which gives the COM application object.
        /// </summary>
        public static object AcadApplication => null;
        /// <summary>
        /// A fixed 23.0 in this stub, whatever is running; AutoCAD reports its own release.
        /// </summary>
        public static Version Version => new Version(23, 0);
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static ResultBuffer Invoke(ResultBuffer args) => Core.Application.Invoke(args);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form form) => form.ShowDialog();
        /// <summary>
        /// Owner and persistSizeAndPosition are ignored; AutoCAD parents the dialog to its main
        /// window and can restore its saved size and position.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form form, bool persistSizeAndPosition) => form.ShowDialog();
        public static void ShowModelessDialog(System.Windows.Forms.Form form) => form.Show();
        public static void ShowModelessDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form form, bool persistSizeAndPosition) => form.Show();
        public static bool? ShowModalWindow(System.Windows.Window window) => Core.Application.ShowModalWindow(window);
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window) => Core.Application.ShowModalWindow(window);
        public static void ShowModelessWindow(System.Windows.Window window) => Core.Application.ShowModelessWindow(window);
        /// <summary>
        /// Null in this stub, unlike AutoCAD, which gives its main window.
        /// </summary>
        public static System.Windows.Forms.IWin32Window MainWindow => null;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        private static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["TRUSTEDPATHS"] = "", ["MIRRTEXT"] = (short)0, ["OSMODE"] = (short)4133, ["ORTHOMODE"] = (short)0, ["FILEDIA"] = (short)1, ["CMDECHO"] = (short)1,
            ["PICKFIRST"] = (short)1, ["TEXTSIZE"] = 2.5, ["DIMSCALE"] = 1.0, ["LTSCALE"] = 1.0, ["INSUNITS"] = (short)4, ["HPSCALE"] = 1.0, ["HPNAME"] = "ANGLE",
            ["SNAPMODE"] = (short)0, ["QAFLAGS"] = (short)0, ["ATTREQ"] = (short)1, ["ATTDIA"] = (short)0, ["CELTSCALE"] = 1.0, ["LWDISPLAY"] = (short)0,
            ["SECURELOAD"] = (short)1, ["PEDITACCEPT"] = (short)0, ["DELOBJ"] = (short)1, ["PDMODE"] = (short)0, ["USERI1"] = (short)0, ["USERS1"] = "",
            ["BACKGROUNDPLOT"] = (short)2, ["RE-INIT"] = (short)0,
        };
        private static Database Db => DocumentManager.MdiActiveDocument?.Database;
        /// <summary>AutoCAD's defaults; CLAYER, TILEMODE and DWGNAME come from the active drawing.</summary>
        public static object GetSystemVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "CLAYER": return ((LayerTableRecord)Db.Clayer.Object).Name;
                case "TILEMODE": return (short)(Db.TileMode ? 1 : 0);
                case "DWGNAME": return Path.GetFileName(DocumentManager.MdiActiveDocument.Name);
                case "DWGPREFIX": return (Path.GetDirectoryName(DocumentManager.MdiActiveDocument.Name) ?? "") + "\\";
            }
            if (!sysvars.TryGetValue(name, out var v)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown system variable " + name);
            return v;
        }
        public static void SetSystemVariable(string name, object value)
        {
            switch (name.ToUpperInvariant())
            {
                case "CLAYER": Db.Clayer = ((LayerTable)Db.LayerTableId.Object)[(string)value]; return;
                case "TILEMODE": Db.TileMode = Convert.ToInt32(value) == 1; return;
            }
            if (!sysvars.TryGetValue(name, out var old)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown system variable " + name);
            // No range or read-only checks here: a value only needs to convert to the stored type,
            // whereas AutoCAD rejects values outside a variable's allowed range.
            sysvars[name] = old is string ? value : Convert.ChangeType(value, old.GetType());
        }
        public static void ShowAlertDialog(string message) => CommandLine.Out.WriteLine("[Alert] " + message);
        /// <summary>Calls a Lisp function: the share's toolbox is outside code, so a C: function answers only that it was called.</summary>
        public static ResultBuffer Invoke(ResultBuffer args) => CommandLine.CallLisp(Convert.ToString(args.AsArray()[0].Value));
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window) => window.ShowDialog();
        public static void ShowModelessWindow(System.Windows.Window window) => window.Show();
        /// <summary>
        /// Empty in this stub; AutoCAD repaints its window.
        /// </summary>
        public static void UpdateScreen() { }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { NameEditable = 1, ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, Snappable = 16, ShowTabForSingle = 64, UsePaletteNameAsTitleForSingle = 128 }
    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public partial class Palette
    {
        public string Name { get; set; }
        internal Palette(string name) { Name = name; }
    }

    /// <summary>The palette set: a WinForms window with one tab per added control.</summary>
    public partial class PaletteSet
    {
        private readonly System.Windows.Forms.Form form;
        private readonly System.Windows.Forms.TabControl tabs = new System.Windows.Forms.TabControl { Dock = System.Windows.Forms.DockStyle.Fill };
        public PaletteSet(string name) : this(name, Guid.Empty) { }
        /// <summary>
        /// toolId is ignored in this stub.
        /// </summary>
        public PaletteSet(string name, Guid toolId)
        {
            form = new System.Windows.Forms.Form { Text = name, ShowInTaskbar = false };
            form.Controls.Add(tabs);
            form.FormClosing += (s, e) => { if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing) { e.Cancel = true; form.Hide(); } };
        }
        public string Name { get => form.Text; set => form.Text = value; }
        public System.Drawing.Size Size { get => form.Size; set => form.Size = value; }
        public System.Drawing.Size MinimumSize { get => form.MinimumSize; set => form.MinimumSize = value; }
        /// <summary>
        /// Style, RolledUp, KeepFocus, Dock and DockEnabled are only stored and change nothing on
        /// the form, unlike AutoCAD's palette set, where they set appearance and docking.
        /// </summary>
        public PaletteSetStyles Style { get; set; }
        public bool RolledUp { get; set; }
        public bool KeepFocus { get; set; }
        public DockSides Dock { get; set; }
        public DockSides DockEnabled { get; set; }
        public int Opacity { get => (int)(form.Opacity * 100); set => form.Opacity = value / 100.0; }
        public bool Visible { get => form.Visible; set { if (value) form.Show(); else form.Hide(); } }
        public int Count => tabs.TabPages.Count;
        /// <summary>Stand-in only: the tab titles and their controls, for the host and tests.</summary>
        public IList<KeyValuePair<string, System.Windows.Forms.Control>> Tabs =>
            tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Select(p => new KeyValuePair<string, System.Windows.Forms.Control>(p.Text, p.Controls[0])).ToList();
        public Palette Add(string name, System.Windows.Forms.Control control)
        {
            var page = new System.Windows.Forms.TabPage(name);
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
            return new Palette(name);
        }
        public void Remove(int index)
        {
            var page = tabs.TabPages[index];
            page.Controls.Clear();
            tabs.TabPages.RemoveAt(index);
        }
        public void Activate(int index) => tabs.SelectedIndex = index;
    }
}
