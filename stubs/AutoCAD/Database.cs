// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): the drawing database with
// its symbol tables, dictionaries, block table records, result buffers, and the file operations
// (ReadDwgFile, SaveAs, Insert, Wblock, WblockCloneObjects) on the stand-in's XML drawing file.
// AutoCAD itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Invalid = -9999, XDictionary = -6, PReactors = -5, Operator = -4, XDataStart = -3, FirstEntityId = -2, HeaderId = -2, End = -1,
        Start = 0, Text = 1, XRefPath = 1, ShapeName = 2, AttributeTag = 2, BlockName = 2, SymbolTableName = 2, Description = 3,
        LinetypeName = 6, TextStyleName = 7, LayerName = 8, CLShapeText = 9, XCoordinate = 10, YCoordinate = 20, ZCoordinate = 30,
        Real = 40, TxtSize = 40, Angle = 50, Color = 62, Int16 = 70, Int32 = 90, Handle = 105, SoftPointerId = 330, HardPointerId = 340,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002, ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004, ExtendedDataHandle = 1005, ExtendedDataXCoordinate = 1010, ExtendedDataReal = 1040,
        ExtendedDataDist = 1041, ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071
    }

    public struct TypedValue
    {
        public short TypeCode { get; }
        public object Value { get; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public partial class ResultBuffer : Runtime.DisposableWrapper, IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public void Add(object value) => values.Add((TypedValue)value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>XData groups: each starts at a 1001 application name.</summary>
        internal static Dictionary<string, List<TypedValue>> SplitByApp(ResultBuffer rb)
        {
            var groups = new Dictionary<string, List<TypedValue>>();
            List<TypedValue> cur = null;
            if (rb == null) return groups;
            foreach (var tv in rb)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName) groups[(string)tv.Value] = cur = new List<TypedValue>();
                cur?.Add(tv);
            }
            return groups;
        }
    }

    /// <summary>A symbol table: named records kept in the order they were added.</summary>
    public abstract partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        [HandleRef] internal List<long> records = new List<long>();
        internal IEnumerable<SymbolTableRecord> Records => records.Select(h => db.Lookup(h) as SymbolTableRecord).Where(r => r != null && !r.erased);

        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => id.Database == db && records.Contains(id.handle) && !id.IsErased;
        internal SymbolTableRecord Find(string name) => Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound, name);
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Find(record.Name) != null) throw new Runtime.Exception(ErrorStatus.DuplicateKey, record.Name);
            db.TransactionManager.TopTransaction?.Snapshot(this);
            db.AddObject(record, handle);
            records.Add(record.handle);
            if (record is BlockTableRecord btr) btr.AppendPending();
            return record.ObjectId;
        }
        /// <summary>
        /// AutoCAD returns a view of the table whose enumeration also yields erased records; this
        /// stub returns the same table, so erased records stay hidden here as well.
        /// </summary>
        public SymbolTable IncludingErased => this;
        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        internal string name = "";
        public string Name
        {
            get => name;
            set
            {
                if (db != null && OwnerId.Object is SymbolTable t && t.Find(value) is SymbolTableRecord other && other != this)
                    throw new Runtime.Exception(ErrorStatus.DuplicateKey, value);
                name = value;
            }
        }
        public bool IsDependent => name.Contains("|");
        /// <summary>
        /// This stub always reports true, whatever the record.
        /// </summary>
        public bool IsResolved => true;
    }

    public partial class BlockTable : SymbolTable { }
    public partial class LayerTable : SymbolTable
    {
        public void GenerateUsageData()
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var e in db.AllObjects.OfType<Entity>()) if (!e.erased) used.Add(e.Layer);
            foreach (var r in Records.OfType<LayerTableRecord>()) r.isUsed = used.Contains(r.Name) || r.Name == "0" || r.ObjectId == db.Clayer;
        }
    }
    public partial class TextStyleTable : SymbolTable { }
    public partial class LinetypeTable : SymbolTable { }
    public partial class DimStyleTable : SymbolTable { }
    public partial class RegAppTable : SymbolTable { }
    public partial class UcsTable : SymbolTable { }
    public partial class ViewTable : SymbolTable { }
    public partial class ViewportTable : SymbolTable { }

    public partial class RegAppTableRecord : SymbolTableRecord { }
    public partial class DimStyleTableRecord : SymbolTableRecord { }
    public partial class UcsTableRecord : SymbolTableRecord { }
    public partial class ViewTableRecord : SymbolTableRecord { }
    public partial class ViewportTableRecord : SymbolTableRecord { }

    public partial class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; } = "";
        public string Comments { get; set; } = "";
        public double PatternLength { get; set; }
        public int NumDashes { get; set; }
    }

    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "txt";
        public string BigFontFileName { get; set; } = "";
        public double TextSize { get; set; }
        public double XScale { get; set; } = 1;
        public double ObliquingAngle { get; set; }
        public double PriorSize { get; set; } = 2.5;
        public bool IsShapeFile { get; set; }
        public bool IsVertical { get; set; }
        public bool Annotative { get; set; }
        internal string fontTypeface = "";
        /// <summary>
        /// Only the typeface survives a set in this stub; bold, italic, character set and
        /// pitch-and-family always read back as false, false, 0 and 0.
        /// </summary>
        public GraphicsInterface.FontDescriptor Font
        {
            get => new GraphicsInterface.FontDescriptor(fontTypeface, false, false, 0, 0);
            set => fontTypeface = value.TypeFace;
        }
    }

    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        [HandleRef] internal List<long> entities = new List<long>();
        public Point3d Origin { get; set; }
        public string Comments { get; set; } = "";
        public string PathName { get; set; } = "";
        public UnitsValue Units { get; set; } = UnitsValue.Millimeters;
        public bool Explodable { get; set; } = true;
        public BlockScaling BlockScaling { get; set; } = BlockScaling.Any;
        [HandleRef] internal long layoutHandle;
        internal bool isDynamic;
        [HandleRef] internal long dynamicOwner;
        internal List<DynamicProperty> dynamicProperties = new List<DynamicProperty>();
        // Entities appended before the record is in a drawing: they go in with it.
        [NonSerialized] private List<Entity> pending = new List<Entity>();

        public bool IsLayout => name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => name.StartsWith("*") && !IsLayout;
        /// <summary>
        /// These always report false in this stub, while AutoCAD reports whether the block comes
        /// from an attached or overlaid external reference.
        /// </summary>
        public bool IsFromExternalReference => false;
        public bool IsFromOverlayReference => false;
        public bool IsDynamicBlock => isDynamic;
        public bool HasAttributeDefinitions => Entities.OfType<AttributeDefinition>().Any();
        public ObjectId LayoutId => layoutHandle == 0 ? ObjectId.Null : new ObjectId(db, layoutHandle);
        internal IEnumerable<Entity> Entities => entities.Select(h => db.Lookup(h) as Entity).Where(e => e != null && !e.erased);

        public ObjectId AppendEntity(Entity entity)
        {
            if (db == null) { pending.Add(entity); return ObjectId.Null; }
            if (entity.db != null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "entity already in a database");
            db.TransactionManager.TopTransaction?.Snapshot(this);
            db.AddObject(entity, handle);
            entities.Add(entity.handle);
            (entity as Table)?.LayOut(true);
            return entity.ObjectId;
        }

        internal void AppendPending()
        {
            foreach (var e in pending) AppendEntity(e);
            pending.Clear();
        }

        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            foreach (var br in db.AllObjects.OfType<BlockReference>())
                if (!br.erased && br.blockHandle == handle && br.OwnerId.Object is BlockTableRecord) ids.Add(br.ObjectId);
            return ids;
        }
        public ObjectIdCollection GetAnonymousBlockIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var b in db.AllObjects.OfType<BlockTableRecord>()) if (!b.erased && b.dynamicOwner == handle) ids.Add(b.ObjectId);
            return ids;
        }
        /// <summary>
        /// AutoCAD returns a view that also enumerates erased entities; this stub returns the
        /// record itself, so erased entities remain filtered out.
        /// </summary>
        public BlockTableRecord IncludingErased => this;
        public new IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }
    public enum BlockScaling { Any = 0, Uniform = 1 }

    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        [HandleRef] internal List<KeyValuePair<string, long>> items = new List<KeyValuePair<string, long>>();
        private IEnumerable<KeyValuePair<string, long>> Live => items.Where(i => db.Lookup(i.Value) is DBObject o && !o.erased);
        public bool Contains(string key) => Live.Any(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
        public bool Contains(ObjectId id) => Live.Any(i => i.Value == id.handle);
        public int Count => Live.Count();
        public ObjectId GetAt(string key)
        {
            foreach (var i in Live) if (string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase)) return new ObjectId(db, i.Value);
            throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
        }
        public ObjectId SetAt(string key, DBObject value)
        {
            db.TransactionManager.TopTransaction?.Snapshot(this);
            items.RemoveAll(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
            if (value.db == null) db.AddObject(value, handle);
            items.Add(new KeyValuePair<string, long>(key, value.handle));
            return value.ObjectId;
        }
        public void Remove(string key) { db.TransactionManager.TopTransaction?.Snapshot(this); items.RemoveAll(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase)); }
        public void Remove(ObjectId id) { db.TransactionManager.TopTransaction?.Snapshot(this); items.RemoveAll(i => i.Value == id.handle); }
        public string NameAt(ObjectId id) => Live.FirstOrDefault(i => i.Value == id.handle).Key;
        public IEnumerator<DBDictionaryEntry> GetEnumerator() => Live.Select(i => new DBDictionaryEntry(i.Key, new ObjectId(db, i.Value))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct DBDictionaryEntry
    {
        public string Key { get; }
        public ObjectId Value { get; }
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
    }

    public partial class Xrecord : DBObject
    {
        internal List<TypedValue> data = new List<TypedValue>();
        public ResultBuffer Data
        {
            get => data.Count == 0 ? null : new ResultBuffer(data.ToArray());
            set => data = value == null ? new List<TypedValue>() : value.AsArray().ToList();
        }
    }

    public partial class Group : DBObject
    {
        [HandleRef] internal List<long> members = new List<long>();
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public bool Selectable { get; set; } = true;
        public Group() { }
        public Group(string description, bool selectable) { Description = description; Selectable = selectable; }
        public void Append(ObjectId id) => members.Add(id.handle);
        public void Append(ObjectIdCollection ids) { foreach (ObjectId id in ids) Append(id); }
        public void Remove(ObjectId id) => members.Remove(id.handle);
        public bool Has(Entity e) => members.Contains(e.handle);
        public int NumEntities => GetAllEntityIds().Length;
        public ObjectId[] GetAllEntityIds() => members.Where(h => db.Lookup(h) is Entity e && !e.erased).Select(h => new ObjectId(db, h)).ToArray();
    }

    public partial class Layout : DBObject
    {
        public string LayoutName { get; set; } = "";
        public int TabOrder { get; set; }
        public bool ModelType { get; set; }
        [HandleRef] internal long blockHandle;
        public ObjectId BlockTableRecordId => new ObjectId(db, blockHandle);
        public string PlotConfigurationName { get; set; } = "None";
        public string CanonicalMediaName { get; set; } = "";
        public string CurrentStyleSheet { get; set; } = "";
        /// <summary>
        /// This stub always returns an empty collection, whereas AutoCAD returns the viewports on
        /// the layout.
        /// </summary>
        public ObjectIdCollection GetViewports() => new ObjectIdCollection();
    }

    public static partial class SymbolUtilityServices
    {
        /// <summary>
        /// The extension argument is ignored in this stub; backslashes become slashes and only the
        /// last extension is stripped from the file name.
        /// </summary>
        public static string GetSymbolNameFromPathName(string path, string extension) => Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
        public static ObjectId GetBlockModelSpaceId(Database db) => db.BlockTable[BlockTableRecord.ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => db.BlockTable[BlockTableRecord.PaperSpace];
        public static ObjectId GetLayerZeroId(Database db) => ((LayerTable)db.LayerTableId.Object)["0"];
        public static ObjectId GetLinetypeContinuousId(Database db) => ((LinetypeTable)db.LinetypeTableId.Object)["Continuous"];
        public static ObjectId GetLinetypeByLayerId(Database db) => ((LinetypeTable)db.LinetypeTableId.Object)["ByLayer"];
        public static bool IsBlockModelSpaceName(string name) => string.Equals(name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
        public static string RepairSymbolName(string name, bool allowVerticalBar)
        {
            foreach (var c in "<>/\\\":;?*|,=`") if (c != '|' || !allowVerticalBar) name = name.Replace(c, '_');
            return name;
        }
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny("<>/\\\":;?*,=`".ToCharArray()) >= 0 || !allowVerticalBar && name.Contains("|"))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "invalid symbol name " + name);
        }
    }

    public static partial class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServicesCurrent Current { get; } = new HostApplicationServicesCurrent();
    }
    public partial class HostApplicationServicesCurrent
    {
        /// <summary>
        /// This stub only checks whether the exact given path exists and ignores the database and
        /// hint, while AutoCAD also searches its support paths and the drawing's folder.
        /// </summary>
        public string FindFile(string fileName, Database db, FindFileHint hint)
        {
            if (File.Exists(fileName)) return fileName;
            throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
        }
    }
    public enum FindFileHint { Default = 0, FontFile = 1, CompiledShapeFile = 2, TrueTypeFontFile = 3, PatternFile = 11 }

    public partial class Database : Runtime.DisposableWrapper
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal long nextHandle = 1;
        internal long blockTable, layerTable, textStyleTable, linetypeTable, dimStyleTable, regAppTable, ucsTable, viewTable, viewportTable, namedObjects;
        internal long clayer, textstyle, celtype, dimstyle;
        public TransactionManager TransactionManager { get; }
        public string Filename { get; internal set; } = "";
        public string OriginalFileName => Filename;
        public bool TileMode { get; set; } = true;
        public double Ltscale { get; set; } = 1;
        public double Textsize { get; set; } = 2.5;
        public double Dimscale { get; set; } = 1;
        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;
        public int Lunits { get; set; } = 2;
        public int Luprec { get; set; } = 4;
        public Point3d Insbase { get; set; }
        public Point3d Extmin { get; set; }
        public Point3d Extmax { get; set; }
        /// <summary>
        /// This stub does nothing and always returns true, whereas AutoCAD finishes reading every
        /// object from the file and can then release it.
        /// </summary>
        public bool CloseInput(bool close) => true;

        public Database() : this(true, true) { }
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (!buildDefaultDrawing) return;
            blockTable = AddObject(new BlockTable(), 0);
            layerTable = AddObject(new LayerTable(), 0);
            textStyleTable = AddObject(new TextStyleTable(), 0);
            linetypeTable = AddObject(new LinetypeTable(), 0);
            dimStyleTable = AddObject(new DimStyleTable(), 0);
            regAppTable = AddObject(new RegAppTable(), 0);
            ucsTable = AddObject(new UcsTable(), 0);
            viewTable = AddObject(new ViewTable(), 0);
            viewportTable = AddObject(new ViewportTable(), 0);
            namedObjects = AddObject(new DBDictionary(), 0);
            var lt = (LinetypeTable)Lookup(linetypeTable);
            foreach (var n in new[] { "ByBlock", "ByLayer", "Continuous" }) lt.Add(new LinetypeTableRecord { Name = n, AsciiDescription = n == "Continuous" ? "Solid line" : "" });
            celtype = lt["ByLayer"].handle;
            clayer = ((LayerTable)Lookup(layerTable)).Add(new LayerTableRecord { Name = "0" }).handle;
            textstyle = ((TextStyleTable)Lookup(textStyleTable)).Add(new TextStyleTableRecord { Name = "Standard" }).handle;
            dimstyle = ((DimStyleTable)Lookup(dimStyleTable)).Add(new DimStyleTableRecord { Name = "Standard" }).handle;
            ((RegAppTable)Lookup(regAppTable)).Add(new RegAppTableRecord { Name = "ACAD" });
            var bt = (BlockTable)Lookup(blockTable);
            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            bt.Add(ms); bt.Add(ps);
            var nod = (DBDictionary)Lookup(namedObjects);
            foreach (var d in new[] { "ACAD_GROUP", "ACAD_LAYOUT", "ACAD_MLEADERSTYLE", "ACAD_TABLESTYLE", "ACAD_PLOTSETTINGS" }) nod.SetAt(d, new DBDictionary());
            var layouts = (DBDictionary)nod.GetAt("ACAD_LAYOUT").Object;
            var model = new Layout { LayoutName = "Model", ModelType = true, TabOrder = 0, blockHandle = ms.handle };
            var layout1 = new Layout { LayoutName = "Layout1", TabOrder = 1, blockHandle = ps.handle };
            layouts.SetAt("Model", model); layouts.SetAt("Layout1", layout1);
            ms.layoutHandle = model.handle; ps.layoutHandle = layout1.handle;
            var styles = (DBDictionary)nod.GetAt("ACAD_TABLESTYLE").Object;
            styles.SetAt("Standard", new TableStyle { Name = "Standard" });
            foreach (var o in objects.Values) o.isNew = false;
        }

        // ---- object store ----
        internal DBObject Lookup(long h) => objects.TryGetValue(h, out var o) ? o : null;
        internal IEnumerable<DBObject> AllObjects => objects.Values.ToList();
        internal long AddObject(DBObject obj, long owner)
        {
            obj.db = this;
            obj.handle = nextHandle++;
            obj.ownerHandle = owner;
            objects[obj.handle] = obj;
            TransactionManager.TopTransaction?.NoteAdded(obj);
            return obj.handle;
        }
        /// <summary>Puts an object read from a file at its own handle.</summary>
        internal void Place(DBObject obj, long h)
        {
            obj.db = this; obj.handle = h; obj.isNew = false;
            objects[h] = obj;
            nextHandle = Math.Max(nextHandle, h + 1);
        }
        internal void Remove(long h) { if (objects.TryGetValue(h, out var o)) { objects.Remove(h); o.db = null; } }
        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased)
        {
            var o = Lookup(id.handle);
            if (o == null || o.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            return o;
        }
        /// <summary>
        /// The createIfNotFound flag is ignored in this stub: a handle not in the store always
        /// throws InvalidKey.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle h, int reserved) =>
            objects.ContainsKey(h.Value) ? new ObjectId(this, h.Value) : throw new Runtime.Exception(ErrorStatus.InvalidKey);
        public bool TryGetObjectId(Handle h, out ObjectId id)
        {
            id = objects.ContainsKey(h.Value) ? new ObjectId(this, h.Value) : ObjectId.Null;
            return !id.IsNull;
        }
        public ObjectId AddDBObject(DBObject obj) { AddObject(obj, 0); return obj.ObjectId; }

        internal BlockTable BlockTable => (BlockTable)Lookup(blockTable);
        internal DBDictionary NamedObjects => (DBDictionary)Lookup(namedObjects);
        private ObjectId Id(long h) => h == 0 ? ObjectId.Null : new ObjectId(this, h);
        private ObjectId Dict(string name) => NamedObjects.Contains(name) ? NamedObjects.GetAt(name) : ObjectId.Null;

        public ObjectId BlockTableId => Id(blockTable);
        public ObjectId LayerTableId => Id(layerTable);
        public ObjectId TextStyleTableId => Id(textStyleTable);
        public ObjectId LinetypeTableId => Id(linetypeTable);
        public ObjectId DimStyleTableId => Id(dimStyleTable);
        public ObjectId RegAppTableId => Id(regAppTable);
        public ObjectId UcsTableId => Id(ucsTable);
        public ObjectId ViewTableId => Id(viewTable);
        public ObjectId ViewportTableId => Id(viewportTable);
        public ObjectId NamedObjectsDictionaryId => Id(namedObjects);
        public ObjectId GroupDictionaryId => Dict("ACAD_GROUP");
        public ObjectId LayoutDictionaryId => Dict("ACAD_LAYOUT");
        public ObjectId TableStyleDictionaryId => Dict("ACAD_TABLESTYLE");
        public ObjectId PlotSettingsDictionaryId => Dict("ACAD_PLOTSETTINGS");
        public ObjectId Tablestyle => ((DBDictionary)Lookup(TableStyleDictionaryId.handle)).GetAt("Standard");
        public ObjectId CurrentSpaceId => BlockTable[TileMode ? BlockTableRecord.ModelSpace : BlockTableRecord.PaperSpace];
        public ObjectId Clayer { get => Id(clayer); set => clayer = value.handle; }
        public ObjectId Textstyle { get => Id(textstyle); set => textstyle = value.handle; }
        public ObjectId Celtype { get => Id(celtype); set => celtype = value.handle; }
        public ObjectId Dimstyle { get => Id(dimstyle); set => dimstyle = value.handle; }

        // ---- files ----
        public void ReadDwgFile(string fileName, FileShare share, bool allowCPConversion, string password) => ReadDwgFile(fileName);
        /// <summary>
        /// Share mode, open mode, code-page conversion and password are all ignored; the stub reads
        /// its own drawing file format instead of a DWG.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => ReadDwgFile(fileName);
        private void ReadDwgFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            objects.Clear();
            DwgFiler.ReadDatabase(this, fileName);
            Filename = fileName;
        }
        public void SaveAs(string fileName, DwgVersion version) => SaveAs(fileName, true, version, null);
        /// <summary>
        /// The backup-and-rename flag, DWG version and security argument are ignored; the stub
        /// always writes its own file format.
        /// </summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security)
        {
            DwgFiler.WriteDatabase(this, fileName);
            Filename = fileName;
        }

        /// <summary>Inserts the model space of another database as a new block definition.</summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            var bt = BlockTable;
            TransactionManager.TopTransaction?.Snapshot(bt);
            var srcMs = source.BlockTable[BlockTableRecord.ModelSpace];
            var existing = bt.Find(blockName) as BlockTableRecord;
            BlockTableRecord target;
            if (existing != null)
            {
                TransactionManager.TopTransaction?.Snapshot(existing);
                foreach (var e in existing.Entities.ToList()) e.erased = true;
                existing.entities.Clear();
                target = existing;
            }
            else
            {
                target = new BlockTableRecord { Name = blockName };
                bt.Add(target);
            }
            target.Origin = source.Insbase;
            target.isDynamic = ((BlockTableRecord)srcMs.Object).isDynamic; target.dynamicProperties = ((BlockTableRecord)srcMs.Object).dynamicProperties.ToList();
            var map = DwgFiler.CloneInto(source, ((BlockTableRecord)srcMs.Object).Entities.Cast<DBObject>().ToList(), this, target.handle, DuplicateRecordCloning.Ignore);
            foreach (var e in ((BlockTableRecord)srcMs.Object).Entities) target.entities.Add(map[e.handle]);
            return target.ObjectId;
        }
        /// <summary>Inserts all of another database's model space into this model space, transformed.</summary>
        public void Insert(Matrix3d transform, Database source, bool preserveSourceDatabase)
        {
            var ms = (BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Object;
            TransactionManager.TopTransaction?.Snapshot(ms);
            var src = ((BlockTableRecord)source.BlockTable[BlockTableRecord.ModelSpace].Object).Entities.Cast<DBObject>().ToList();
            var map = DwgFiler.CloneInto(source, src, this, ms.handle, DuplicateRecordCloning.Ignore);
            foreach (var e in src) { ms.entities.Add(map[e.handle]); ((Entity)Lookup(map[e.handle])).TransformBy(transform); }
        }
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            if (ids.Count == 0) return;
            var source = ids[0].Database;
            if (source != this) throw new Runtime.Exception(ErrorStatus.WrongDatabase);
            var target = ownerId.Database;
            var owner = target.Lookup(ownerId.handle);
            target.TransactionManager.TopTransaction?.Snapshot(owner);
            var objs = ids.Cast<ObjectId>().Select(i => i.Object).ToList();
            var map = DwgFiler.CloneInto(source, objs, target, ownerId.handle, cloning);
            foreach (var o in objs)
            {
                long nh = map[o.handle];
                mapping?.pairs.Add(new IdPair(o.ObjectId, new ObjectId(target, nh), true));
                var clone = target.Lookup(nh);
                if (owner is BlockTableRecord btr && clone is Entity && !btr.entities.Contains(nh)) btr.entities.Add(nh);
                else if (owner is SymbolTable st && clone is SymbolTableRecord && !st.records.Contains(nh)) st.records.Add(nh);
                else if (owner is DBDictionary dict && o.OwnerId.Object is DBDictionary sd && !dict.Contains(new ObjectId(target, nh))) dict.items.Add(new KeyValuePair<string, long>(sd.NameAt(o.ObjectId), nh));
            }
        }
        public void DeepCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, bool deferTranslation) =>
            WblockCloneObjects(ids, ownerId, mapping, DuplicateRecordCloning.Ignore, deferTranslation);
        /// <summary>A new database whose model space holds the entities of the given block.</summary>
        public Database Wblock(ObjectId blockId)
        {
            var db = new Database(true, true);
            var btr = (BlockTableRecord)Lookup(blockId.handle);
            db.CopyModelSpace(this, btr.Entities.Cast<DBObject>().ToList(), Matrix3d.Displacement(btr.Origin.GetVectorTo(Point3d.Origin)));
            return db;
        }
        public Database Wblock(ObjectIdCollection ids, Point3d basePoint)
        {
            var db = new Database(true, true);
            db.CopyModelSpace(this, ids.Cast<ObjectId>().Select(i => i.Object).ToList(), Matrix3d.Displacement(basePoint.GetVectorTo(Point3d.Origin)));
            return db;
        }
        public Database Wblock() => Wblock(BlockTable[BlockTableRecord.ModelSpace]);
        public void Wblock(Database target, ObjectIdCollection ids, Point3d basePoint, DuplicateRecordCloning cloning) =>
            target.CopyModelSpace(this, ids.Cast<ObjectId>().Select(i => i.Object).ToList(), Matrix3d.Displacement(basePoint.GetVectorTo(Point3d.Origin)));
        private void CopyModelSpace(Database source, List<DBObject> entities, Matrix3d transform)
        {
            var ms = (BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Object;
            var map = DwgFiler.CloneInto(source, entities, this, ms.handle, DuplicateRecordCloning.Ignore);
            foreach (var e in entities) { ms.entities.Add(map[e.handle]); ((Entity)Lookup(map[e.handle])).TransformBy(transform); }
        }
        /// <summary>
        /// This stub leaves the collection unchanged, so every id appears purgeable, whereas
        /// AutoCAD removes the ids that are still referenced.
        /// </summary>
        public void Purge(ObjectIdCollection ids) { }
        /// <summary>
        /// This stub does nothing, so Extmin and Extmax keep whatever was last assigned, whereas
        /// AutoCAD recomputes them from the drawing's entities.
        /// </summary>
        public void UpdateExt(bool b) { }
        public override void Dispose() { base.Dispose(); }
    }
}
