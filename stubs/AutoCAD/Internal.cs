// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.Internal): the pickfirst set and the object
// property manager, only the members the plug-in calls. There is no COM here, so the property
// manager has no object to connect to. AutoCAD itself is not rebuilt.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        /// <summary>Makes the ids the pickfirst set of the active editor.</summary>
        public static void SelectObjects(ObjectId[] ids) => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(ids);
    }
}

namespace Autodesk.AutoCAD.Internal.PropertyInspector
{
    public static partial class ObjectPropertyManagerPropertyUtility
    {
        public static IntPtr GetIUnknownFromObjectId(ObjectId id) => IntPtr.Zero;
    }
    public static partial class ObjectPropertyManagerProperties
    {
        public static CollectionVector GetProperties(ObjectId id, bool a, bool b) => new CollectionVector();
    }
    public partial class Collectable : IDisposable { public void Dispose() { } }
    public partial class CollectionVector : Collectable
    {
        private readonly List<Collectable> items = new List<Collectable>();
        public int Count() => items.Count;
        public Collectable Item(int i) => items[i];
    }
    public partial class CategoryCollectable : Collectable { public CollectionVector Properties { get; } = new CollectionVector(); }
    public partial class PropertyCollectable : Collectable
    {
        public string Name { get; } = "";
        public bool GetValue(IntPtr unk, ref object value) => false;
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    /// <summary>Stand-in of the content previews: no thumbnails are rendered here.</summary>
    public static partial class CMLContentSearchPreviews
    {
        public static System.Windows.Media.ImageSource GetBlockTRThumbnail(BlockTableRecord btr) => null;
    }
}
