// Stand-in only (no AutoCAD API): writes and reads the stand-in's drawing file, a plain XML file
// of its own, and copies objects between databases. An object's state is its fields; a field or
// list marked [HandleRef] holds handles of other objects, which are mapped when objects are
// copied into another database. The same writer keeps the transactions' snapshots.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Stand-in only: the field holds handles of other objects of the same database.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal partial class HandleRefAttribute : Attribute { }

    internal static partial class DwgFiler
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Dictionary<string, Type> types = typeof(DBObject).Assembly.GetTypes()
            .Where(t => typeof(DBObject).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace == typeof(DBObject).Namespace).ToDictionary(t => t.Name);

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object) && t != typeof(Runtime.DisposableWrapper); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Database) && f.FieldType != typeof(TransactionManager)
                        && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                        list.Add(f);
            return list;
        }
        private static string Name(FieldInfo f) => f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;

        private static bool IsSimple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Point3d) || t == typeof(Point2d) || t == typeof(Vector3d)
            || t == typeof(object) || t == typeof(Vector2d) || t == typeof(Scale3d) || t == typeof(Matrix3d) || t == typeof(ObjectId) || t == typeof(Color) || t == typeof(Transparency) || t == typeof(TypedValue) || t == typeof(decimal);

        private static string D(double d) => d.ToString("R", Inv);
        private static string Format(object v, Func<long, long> map, bool isRef)
        {
            switch (v)
            {
                case string s: return s;
                case double d: return D(d);
                case float f: return f.ToString("R", Inv);
                case bool b: return b ? "true" : "false";
                case long l: return (isRef ? map(l) : l).ToString(Inv);
                case Enum e: return e.ToString();
                case Point3d p: return D(p.X) + "," + D(p.Y) + "," + D(p.Z);
                case Vector3d p: return D(p.X) + "," + D(p.Y) + "," + D(p.Z);
                case Scale3d p: return D(p.X) + "," + D(p.Y) + "," + D(p.Z);
                case Point2d p: return D(p.X) + "," + D(p.Y);
                case Vector2d p: return D(p.X) + "," + D(p.Y);
                case Matrix3d m: return string.Join(",", m.ToArray().Select(D));
                case ObjectId id: return id.IsNull ? "0" : map(id.handle).ToString(Inv);
                case Color c: return c.ToString();
                case Transparency t: return t.Alpha.ToString(Inv);
                case TypedValue tv:
                    var val = tv.Value is ObjectId oid ? "#" + map(oid.handle) : tv.Value is Point3d pt ? "@" + Format(pt, map, false) : tv.Value == null ? "" : Convert.ToString(tv.Value, Inv);
                    return tv.TypeCode + "|" + (tv.Value?.GetType().Name ?? "") + "|" + val;
                case IFormattable x: return x.ToString(null, Inv);
            }
            return v.ToString();
        }
        private static double[] Nums(string s) => s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
        private static object Parse(Type t, string s, Func<long, ObjectId> ids, bool isRef)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(object)) { int bar = s.IndexOf('|'); var vt = typeof(Point3d).Assembly.GetTypes().FirstOrDefault(x => x.Name == s.Substring(0, bar)) ?? Type.GetType("System." + s.Substring(0, bar)); return Parse(vt, s.Substring(bar + 1), ids, isRef); }
            if (t == typeof(double)) return double.Parse(s, Inv);
            if (t == typeof(bool)) return s == "true" || s == "1" || s == "True";
            if (t == typeof(long)) { long l = long.Parse(s, Inv); return isRef ? (l == 0 ? 0 : ids(l).handle) : l; }
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(Point3d)) { var n = Nums(s); return new Point3d(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (t == typeof(Vector3d)) { var n = Nums(s); return new Vector3d(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (t == typeof(Scale3d)) { var n = Nums(s); return n.Length == 1 ? new Scale3d(n[0]) : new Scale3d(n[0], n[1], n[2]); }
            if (t == typeof(Point2d)) { var n = Nums(s); return new Point2d(n[0], n[1]); }
            if (t == typeof(Vector2d)) { var n = Nums(s); return new Vector2d(n[0], n[1]); }
            if (t == typeof(Matrix3d)) return new Matrix3d(Nums(s));
            if (t == typeof(ObjectId)) { long l = long.Parse(s, Inv); return l == 0 ? ObjectId.Null : ids(l); }
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Transparency)) return new Transparency(byte.Parse(s, Inv));
            if (t == typeof(TypedValue))
            {
                var parts = s.Split(new[] { '|' }, 3);
                short code = short.Parse(parts[0], Inv);
                object val = parts[2];
                if (parts[2].StartsWith("#")) val = ids(long.Parse(parts[2].Substring(1), Inv));
                else if (parts[2].StartsWith("@")) val = Parse(typeof(Point3d), parts[2].Substring(1), ids, false);
                else if (parts[1] == "") val = null;
                else if (parts[1] != "String") val = Convert.ChangeType(parts[2], Type.GetType("System." + parts[1]), Inv);
                return new TypedValue(code, val);
            }
            return Convert.ChangeType(s, t, Inv);
        }

        private static void WriteValue(XElement parent, string name, object v, Type declared, Func<long, long> map, bool isRef)
        {
            if (v == null) return;
            if (declared == typeof(object) && IsSimple(v.GetType())) { parent.SetAttributeValue(name, v.GetType().Name + "|" + Format(v, map, isRef)); return; }
            if (IsSimple(declared) || IsSimple(v.GetType())) { parent.SetAttributeValue(name, Format(v, map, isRef)); return; }
            var el = new XElement(name);
            if (v is IList list)
            {
                var itemType = declared.IsGenericType ? declared.GetGenericArguments()[0] : typeof(object);
                foreach (var item in list) { var i = new XElement("i"); WriteValue(i, "v", item, itemType, map, isRef); if (!IsSimple(itemType)) { var inner = i.Element("v"); i = inner ?? i; i.Name = "i"; } el.Add(i); }
            }
            else
                foreach (var f in Fields(v.GetType())) WriteValue(el, Name(f), f.GetValue(v), f.FieldType, map, isRef || f.IsDefined(typeof(HandleRefAttribute)));
            parent.Add(el);
        }
        private static object ReadValue(XElement parent, string name, Type t, Func<long, ObjectId> ids, bool isRef)
        {
            var attr = parent.Attribute(name) ?? parent.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            if (attr != null) return Parse(t, attr.Value, ids, isRef);
            var el = parent.Element(name) ?? parent.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            if (el == null) return null;
            if (typeof(IList).IsAssignableFrom(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                var itemType = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                foreach (var i in el.Elements("i")) list.Add(IsSimple(itemType) ? ReadValue(i, "v", itemType, ids, isRef) : ReadObject(i, itemType, ids, isRef));
                return list;
            }
            return ReadObject(el, t, ids, isRef);
        }
        private static object ReadObject(XElement el, Type t, Func<long, ObjectId> ids, bool isRef)
        {
            object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            foreach (var f in Fields(t)) SetField(f, o, ReadValue(el, Name(f), f.FieldType, ids, isRef || f.IsDefined(typeof(HandleRefAttribute))));
            return o;
        }
        private static void SetField(FieldInfo f, object o, object v)
        {
            if (v == null && f.FieldType.IsValueType) v = Activator.CreateInstance(f.FieldType);
            f.SetValue(o, v);
        }

        /// <summary>The object's state as an element named by its type, with its handle.</summary>
        internal static XElement Write(DBObject obj) => Write(obj, h => h);
        private static XElement Write(DBObject obj, Func<long, long> map)
        {
            var el = new XElement(obj.GetType().Name, new XAttribute("h", map(obj.handle)));
            foreach (var f in Fields(obj.GetType())) WriteValue(el, Name(f), f.GetValue(obj), f.FieldType, map, f.IsDefined(typeof(HandleRefAttribute)));
            return el;
        }
        /// <summary>Sets the object's fields from an element written by Write.</summary>
        /// <param name="keepAbsent">a hand-written element: fields it leaves out keep their defaults</param>
        internal static void ReadInto(object obj, XElement el, Func<long, ObjectId> ids, bool keepAbsent = false)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var v = ReadValue(el, Name(f), f.FieldType, ids, f.IsDefined(typeof(HandleRefAttribute)));
                if (v != null || !keepAbsent) SetField(f, obj, v);
            }
        }
        private static DBObject New(string typeName)
        {
            if (!types.TryGetValue(typeName, out var t)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown object type " + typeName);
            return (DBObject)Activator.CreateInstance(t, true);
        }

        internal static DBObject CloneObject(DBObject obj)
        {
            var db = obj.db;
            var clone = New(obj.GetType().Name);
            ReadInto(clone, Write(obj), h => new ObjectId(db, h));
            clone.ownerHandle = 0;
            return clone;
        }

        // ---- files ----
        internal static void WriteDatabase(Database db, string path)
        {
            var root = new XElement("Drawing");
            var header = new XElement("Database");
            foreach (var f in Fields(typeof(Database))) WriteValue(header, Name(f), f.GetValue(db), f.FieldType, h => h, f.FieldType == typeof(long) && f.Name != "nextHandle");
            root.Add(header);
            foreach (var o in db.AllObjects.OrderBy(o => o.handle)) if (!o.erased) root.Add(Write(o));
            new XDocument(root).Save(path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Reads a file written by WriteDatabase; a file without a Database header is a hand-written
        /// drawing: layers (LayerTableRecord), text styles and blocks (BlockTableRecord holding its
        /// entities) are added to a new default drawing, every other element is an entity of model space.
        /// </summary>
        internal static void ReadDatabase(Database db, string path)
        {
            var root = XDocument.Load(path.Replace('\\', System.IO.Path.DirectorySeparatorChar)).Root;
            var header = root.Element("Database");
            Func<long, ObjectId> ids = h => new ObjectId(db, h);
            if (header == null)
            {
                var fresh = new Database(true, true);
                foreach (var o in fresh.AllObjects) db.Place(o, o.handle);
                foreach (var f in Fields(typeof(Database))) f.SetValue(db, f.GetValue(fresh));
                foreach (var o in db.AllObjects) o.db = db;
                ReadHandWritten(db, root);
                return;
            }
            foreach (var el in root.Elements().Where(e => e.Name != "Database"))
            {
                var o = New(el.Name.LocalName);
                db.Place(o, long.Parse(el.Attribute("h").Value, Inv));
            }
            foreach (var el in root.Elements().Where(e => e.Name != "Database")) ReadInto(db.Lookup(long.Parse(el.Attribute("h").Value, Inv)), el, ids);
            foreach (var f in Fields(typeof(Database))) SetField(f, db, ReadValue(header, Name(f), f.FieldType, ids, f.FieldType == typeof(long) && f.Name != "nextHandle"));
        }

        private static void ReadHandWritten(Database db, XElement root)
        {
            var ms = (BlockTableRecord)db.BlockTable[BlockTableRecord.ModelSpace].Object;
            foreach (var el in root.Elements())
            {
                var o = New(el.Name.LocalName);
                ReadInto(o, el, h => new ObjectId(db, h), true);
                switch (o)
                {
                    case LayerTableRecord l: ((SymbolTable)db.LayerTableId.Object).Add(l); break;
                    case TextStyleTableRecord s: ((SymbolTable)db.TextStyleTableId.Object).Add(s); break;
                    case LinetypeTableRecord s: ((SymbolTable)db.LinetypeTableId.Object).Add(s); break;
                    case BlockTableRecord b:
                        if (db.BlockTable.Find(b.Name) is BlockTableRecord space) ReadInto(b = space, el, h => new ObjectId(db, h), true); // model space: its dynamic data
                        else db.BlockTable.Add(b);
                        foreach (var child in el.Elements().Where(c => types.ContainsKey(c.Name.LocalName)))
                            ReadEntity(db, child, b);
                        break;
                    case Entity _: ReadEntity(db, el, ms); break;
                }
            }
        }
        private static void ReadEntity(Database db, XElement el, BlockTableRecord owner)
        {
            var e = (Entity)New(el.Name.LocalName);
            ReadInto(e, el, h => new ObjectId(db, h), true);
            if (e is BlockReference br && el.Attribute("Block") != null)
                br.blockHandle = db.BlockTable[el.Attribute("Block").Value].handle;
            owner.AppendEntity(e);
            e.AfterHandRead(db, el);
        }

        /// <summary>
        /// Copies objects of one database into another, with what they refer to: symbol table records
        /// are matched by name (Replace overwrites a primary one's contents), other objects are copied.
        /// Returns the map from source handles to target handles.
        /// </summary>
        internal static Dictionary<long, long> CloneInto(Database source, List<DBObject> primary, Database target, long owner, DuplicateRecordCloning cloning)
        {
            var map = new Dictionary<long, long>();
            var primarySet = new HashSet<long>(primary.Select(p => p.handle));
            long Map(long h)
            {
                if (h == 0) return 0;
                if (map.TryGetValue(h, out var n)) return n;
                var src = source.Lookup(h);
                if (src == null) return 0;
                var counterpart = Counterpart(source, src, target);
                // This stub treats only Replace differently. With Ignore, MangleName or
                // XrefMangleName, a record whose name already exists in the target is mapped to
                // that existing record. AutoCAD's MangleName and XrefMangleName instead add a copy
                // under a changed name.
                if (counterpart != null && !(cloning == DuplicateRecordCloning.Replace && primarySet.Contains(h) && src is SymbolTableRecord))
                    return map[h] = counterpart.handle;
                var xml = Write(src);
                DBObject copy;
                if (counterpart != null) { copy = counterpart; map[h] = copy.handle; }
                else { copy = New(src.GetType().Name); map[h] = target.AddObject(copy, 0); }
                var keepHandle = copy.handle;
                if (src is Entity ent && ((LayerTable)source.LayerTableId.Object).Find(ent.layer) is LayerTableRecord layer) Map(layer.handle);
                ReadInto(copy, xml, x => { var m = Map(x); return m == 0 ? ObjectId.Null : new ObjectId(target, m); });
                if (src is SymbolTableRecord && counterpart == null && target.Lookup(copy.ownerHandle) is SymbolTable table && !table.records.Contains(copy.handle))
                    table.records.Add(copy.handle);
                return keepHandle;
            }
            foreach (var p in primary) { Map(p.handle); target.Lookup(map[p.handle]).ownerHandle = owner; }
            return map;
        }

        /// <summary>The object of the target that stands for the source's table, dictionary or record of the same name.</summary>
        private static DBObject Counterpart(Database source, DBObject src, Database target)
        {
            switch (src)
            {
                case SymbolTable _:
                    return target.AllObjects.FirstOrDefault(o => o.GetType() == src.GetType() && o.ownerHandle == 0);
                case SymbolTableRecord r:
                    var table = Counterpart(source, source.Lookup(r.ownerHandle), target) as SymbolTable;
                    return table?.Find(r.Name);
                case DBDictionary d when src.handle == source.NamedObjects.handle:
                    return target.NamedObjects;
                case DBDictionary d when src.ownerHandle == source.NamedObjects.handle:
                    var key = source.NamedObjects.NameAt(src.ObjectId);
                    return key != null && target.NamedObjects.Contains(key) ? target.NamedObjects.GetAt(key).Object : null;
            }
            return null;
        }
    }
}
