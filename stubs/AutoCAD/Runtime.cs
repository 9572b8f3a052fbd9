// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.Runtime): the plug-in's entry interface,
// command registration attributes, errors and runtime classes. AutoCAD itself is not rebuilt.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPaperSpace = 8, NoTileMode = 16, NoUndoMarker = 32, Session = 0x200000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class CommandMethodAttribute : Attribute
    {
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        /// <summary>
        /// The group argument is dropped in this stub, whereas AutoCAD's attribute keeps it as
        /// GroupName.
        /// </summary>
        public CommandMethodAttribute(string group, string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public CommandMethodAttribute(string group, string globalName, string localizedNameId, CommandFlags flags) { GlobalName = globalName; LocalizedNameId = localizedNameId; Flags = flags; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class CommandClassAttribute : Attribute
    {
        public Type Type { get; }
        public CommandClassAttribute(Type type) { Type = type; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public partial class ExtensionApplicationAttribute : Attribute
    {
        public Type Type { get; }
        public ExtensionApplicationAttribute(Type type) { Type = type; }
    }

    public enum ErrorStatus { OK = 0, NotApplicable = 3, InvalidInput = 4, KeyNotFound = 21, DuplicateKey = 22, WasErased = 84, NotOpenForWrite = 80, NoActiveTransactions = 428, NullObjectId = 5, FileNotFound = 62, InvalidKey = 23, NoDatabase = 86, OnLockedLayer = 116, DegenerateGeometry = 300, UserBreak = 400, WrongDatabase = 401 }

    public partial class Exception : System.Exception
    {
        public ErrorStatus ErrorStatus { get; }
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
    }

    public partial class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Dispose only sets the flag here, whereas AutoCAD's wrapper also releases the unmanaged
        /// object it wraps.
        /// </summary>
        public virtual void Dispose() { IsDisposed = true; }
    }

    public partial class RXObject : DisposableWrapper { }

    /// <summary>Runtime class of a database object: its AcDb name and DXF name.</summary>
    public partial class RXClass : RXObject
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        private static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>
        {
            ["Polyline"] = "LWPOLYLINE", ["DBText"] = "TEXT", ["BlockReference"] = "INSERT", ["AttributeDefinition"] = "ATTDEF",
            ["AttributeReference"] = "ATTRIB", ["AlignedDimension"] = "DIMENSION", ["RotatedDimension"] = "DIMENSION", ["DBPoint"] = "POINT", ["Table"] = "ACAD_TABLE", ["TchText"] = "TCH_TEXT",
        };
        public string Name { get; }
        public string DxfName { get; }
        internal Type Type { get; }
        private RXClass(Type type)
        {
            Type = type;
            DxfName = dxfNames.TryGetValue(type.Name, out var dxf) ? dxf : type.Name.ToUpperInvariant();
            // The name here is AcDb plus the .NET type name, so DBText gives AcDbDBText and
            // DBPoint gives AcDbDBPoint, where AutoCAD calls them AcDbText and AcDbPoint.
            Name = "AcDb" + type.Name;
        }
        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
        public override string ToString() => Name;
    }

}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class Exception : Autodesk.AutoCAD.Runtime.Exception
    {
        public Exception(Autodesk.AutoCAD.Runtime.ErrorStatus status) : base(status) { }
    }
}
