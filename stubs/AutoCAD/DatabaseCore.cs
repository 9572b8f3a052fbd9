// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): the in-memory drawing —
// database, object ids and handles, transactions with roll-back, owners and erase. AutoCAD itself
// is not rebuilt; the drawing file is the stand-in's own XML (see DwgFiler).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DwgVersion { AC1015 = 23, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33, Current = 33, Newest = 33, MC0To0 = 0 }
    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, XrefMangleName = 3, MangleName = 4 }

    public struct Handle
    {
        public long Value { get; }
        public Handle(long value) { Value = value; }
        public override string ToString() => Value.ToString("X");
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly Database db;
        internal readonly long handle;
        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => db == null || handle == 0;
        public Database Database => db;
        public Handle Handle => new Handle(handle);
        public long OldId => handle;
        internal DBObject Object => IsNull ? null : db.Lookup(handle);
        public bool IsValid => Object != null;
        public bool IsErased => Object == null || Object.IsErased;
        /// <summary>
        /// This stub gives the same value as IsErased, whereas in AutoCAD IsEffectivelyErased is
        /// also true when an owner of the object is erased.
        /// </summary>
        public bool IsEffectivelyErased => IsErased;
        public bool IsResident => Object != null;
        public RXClass ObjectClass => Object == null ? null : RXClass.GetClass(Object.GetType());
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        public DBObject GetObject(OpenMode mode, bool openErased) => GetObject(mode, openErased, false);
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var tr = db.TransactionManager.TopTransaction;
            if (tr == null) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return tr.GetObject(this, mode, openErased, forceOpenOnLockedLayer);
        }
        [Obsolete]
        public DBObject Open(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => db.Open(this, mode, openErased);
        public static bool operator ==(ObjectId a, ObjectId b) => a.IsNull && b.IsNull || a.db == b.db && a.handle == b.handle;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => IsNull ? 0 : handle.GetHashCode();
        public int CompareTo(ObjectId other) => handle.CompareTo(other.handle);
        public override string ToString() => "(" + handle + ")";
    }

    public partial class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
        public new int Add(ObjectId id) { base.Add(id); return Count - 1; }
    }

    public partial class DBObjectCollection : List<DBObject>, IDisposable
    {
        public new int Add(DBObject o) { base.Add(o); return Count - 1; }
        public void Dispose() { }
    }

    public partial class IdPair
    {
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        /// <summary>
        /// This stub fixes this at true, whereas AutoCAD gives false for a pair whose key was
        /// mapped to an object already in the target instead of being copied.
        /// </summary>
        public bool IsCloned => true;
        public bool IsPrimary { get; }
        public IdPair(ObjectId key, ObjectId value, bool isPrimary) { Key = key; Value = value; IsPrimary = isPrimary; }
    }

    public partial class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        internal readonly List<IdPair> pairs = new List<IdPair>();
        public IdPair this[ObjectId key] => pairs.First(p => p.Key == key);
        public bool Contains(ObjectId key) => pairs.Any(p => p.Key == key);
        public IEnumerator<IdPair> GetEnumerator() => pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    /// <summary>Base of every object held by a Database. Its state is its fields (see DwgFiler).</summary>
    public abstract partial class DBObject : Runtime.DisposableWrapper
    {
        [NonSerialized] internal Database db;
        [NonSerialized] internal long handle;
        [NonSerialized] internal bool isWriteEnabled = true;
        [NonSerialized] internal bool isNew = true;
        [HandleRef] internal long ownerHandle;
        internal bool erased;
        [HandleRef] internal long extensionDictionary;
        internal List<TypedValue> xdata;

        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(db, handle);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public Database Database => db;
        public ObjectId OwnerId => db == null || ownerHandle == 0 ? ObjectId.Null : new ObjectId(db, ownerHandle);
        public bool IsErased => erased;
        public bool IsWriteEnabled => isWriteEnabled;
        public bool IsReadEnabled => true;
        public bool IsNewObject => isNew;
        /// <summary>
        /// This stub fixes this at true, whereas in AutoCAD it is true only once the object has
        /// been changed since it was opened.
        /// </summary>
        public bool IsModified => true;
        public ObjectId ExtensionDictionary => db == null || extensionDictionary == 0 ? ObjectId.Null : new ObjectId(db, extensionDictionary);

        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            // This stub also erases an object opened only for read, whereas AutoCAD throws
            // NotOpenForWrite unless the object is open for write.
            if (db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            erased = erasing;
            OnErased(erasing);
        }
        internal virtual void OnErased(bool erasing) { }
        public void UpgradeOpen() { isWriteEnabled = true; db?.TransactionManager.TopTransaction?.Snapshot(this); }
        public void DowngradeOpen() { isWriteEnabled = false; }
        public void UpgradeFromNotify() { }
        public void DowngradeToNotify(bool w) { }
        public void CreateExtensionDictionary()
        {
            if (extensionDictionary != 0) return;
            var dict = new DBDictionary();
            db.AddObject(dict, handle);
            extensionDictionary = dict.handle;
        }

        public ResultBuffer XData
        {
            get => xdata == null || xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                // Setting XData replaces the data of each application named in the buffer.
                var list = xdata ?? new List<TypedValue>();
                var groups = ResultBuffer.SplitByApp(value);
                var old = ResultBuffer.SplitByApp(list.Count == 0 ? null : new ResultBuffer(list.ToArray()));
                foreach (var g in groups) old[g.Key] = g.Value;
                xdata = old.Where(g => g.Value.Count > 1).SelectMany(g => g.Value).ToList();
            }
        }
        public ResultBuffer GetXDataForApplication(string appName)
        {
            if (xdata == null) return null;
            var groups = ResultBuffer.SplitByApp(new ResultBuffer(xdata.ToArray()));
            var key = groups.Keys.FirstOrDefault(k => string.Equals(k, appName, StringComparison.OrdinalIgnoreCase));
            return key == null ? null : new ResultBuffer(groups[key].ToArray());
        }

        public virtual object Clone() => DwgFiler.CloneObject(this);
        /// <summary>The ActiveX object: there is no COM here.</summary>
        public object AcadObject => null;
        public void Close() { }
        /// <summary>
        /// Cancel is empty in this stub, so changes made since opening stay, whereas AutoCAD's
        /// Cancel undoes them and closes the object.
        /// </summary>
        public void Cancel() { }
        public override string ToString() => GetType().Name + "(" + Handle + ")";
    }

    public partial class TransactionManager
    {
        internal readonly Database db;
        internal readonly List<Transaction> stack = new List<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }
        public Transaction TopTransaction => stack.Count == 0 ? null : stack[stack.Count - 1];
        public int NumberOfActiveTransactions => stack.Count;
        public Transaction StartTransaction() { var t = new Transaction(this); stack.Add(t); return t; }
        public OpenCloseTransaction StartOpenCloseTransaction() { var t = new OpenCloseTransaction(this); stack.Add(t); return t; }
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            var tr = TopTransaction ?? throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return tr.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        /// <summary>
        /// Both graphics calls are empty in this stub, which has no display, whereas AutoCAD queues
        /// changed entities and redraws them.
        /// </summary>
        public void QueueForGraphicsFlush() { }
        public void FlushGraphics() { }
    }

    /// <summary>
    /// Opens objects of one database. The state of each object it opens is kept, so that a
    /// transaction disposed without Commit puts the drawing back as it was.
    /// </summary>
    public partial class Transaction : Runtime.DisposableWrapper
    {
        private readonly TransactionManager manager;
        private bool ended;
        internal readonly Dictionary<long, System.Xml.Linq.XElement> snapshots = new Dictionary<long, System.Xml.Linq.XElement>();
        internal readonly HashSet<long> added = new HashSet<long>();
        internal Transaction(TransactionManager manager) { this.manager = manager; }
        public TransactionManager TransactionManager => manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var obj = id.Database.Lookup(id.handle) ?? throw new Runtime.Exception(ErrorStatus.InvalidInput);
            if (obj.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite && !forceOpenOnLockedLayer && obj is Entity ent && ent.IsOnLockedLayer())
                throw new Runtime.Exception(ErrorStatus.OnLockedLayer);
            var tr = id.Database == manager.db ? this : id.Database.TransactionManager.TopTransaction;
            tr?.Snapshot(obj);
            obj.isWriteEnabled = mode == OpenMode.ForWrite;
            return obj;
        }

        internal void Snapshot(DBObject obj)
        {
            if (ended || added.Contains(obj.handle) || snapshots.ContainsKey(obj.handle)) return;
            snapshots[obj.handle] = DwgFiler.Write(obj);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            // When add is false, this stub does nothing, whereas AutoCAD takes the object out of
            // the transaction's control.
            if (add && obj.db != null) { added.Add(obj.handle); obj.isNew = false; }
        }

        internal void NoteAdded(DBObject obj) { if (!ended) added.Add(obj.handle); }

        public void Commit()
        {
            if (ended) return;
            ended = true;
            manager.stack.Remove(this);
            var outer = manager.TopTransaction;
            if (outer != null)
            {
                foreach (var s in snapshots) if (!outer.snapshots.ContainsKey(s.Key) && !outer.added.Contains(s.Key)) outer.snapshots[s.Key] = s.Value;
                foreach (var a in added) outer.added.Add(a);
            }
        }

        public void Abort()
        {
            if (ended) return;
            ended = true;
            manager.stack.Remove(this);
            foreach (var s in snapshots)
            {
                var obj = manager.db.Lookup(s.Key);
                if (obj != null) DwgFiler.ReadInto(obj, s.Value, h => new ObjectId(manager.db, h));
            }
            foreach (var a in added) manager.db.Remove(a);
        }

        public override void Dispose()
        {
            if (!ended) Abort();
            base.Dispose();
        }
    }

    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager m) : base(m) { }
    }
}
