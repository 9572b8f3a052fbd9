// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices, Runtime): a spline sampled
// into a polyline with a vertex count, an entity's coordinate system and Lisp data types, only the
// members the plug-in calls. AutoCAD itself is not rebuilt.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Runtime
{
    public enum LispDataType { None = 5000, Double = 5001, Point2d = 5002, Int16 = 5003, Angle = 5004, Text = 5005, ObjectId = 5006, SelectionSet = 5007, Orientation = 5008, Point3d = 5009, Int32 = 5010, Void = 5014, ListBegin = 5016, ListEnd = 5017, DottedPair = 5018, Nil = 5019, T_atom = 5021 }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity
    {
        public Matrix3d Ecs => Matrix3d.Identity;
    }

    public partial class Spline
    {
        /// <summary>A polyline through the given number of points sampled evenly along the spline.</summary>
        public Curve ToPolyline(uint vertices) => ToPolyline((int)vertices);
    }
}
