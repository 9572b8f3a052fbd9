// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.Geometry): points, vectors, matrices and
// extents with real math, only the members the plug-in calls. AutoCAD itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Tolerance
    {
        public static Tolerance Global = new Tolerance(1e-10, 1e-10);
        public double EqualPoint { get; }
        public double EqualVector { get; }
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
    }

    public partial struct Point2d
    {
        public double X { get; }
        public double Y { get; }
        public Point2d(double x, double y) { X = x; Y = y; }
        public static Point2d Origin => new Point2d(0, 0);
        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.X - X, p.Y - Y);
        /// <summary>
        /// The plane argument is ignored in this stub and the point comes back as (X, Y, 0),
        /// whereas AutoCAD maps the 2D point from the plane's own coordinate system into world
        /// coordinates.
        /// </summary>
        public Point3d Convert3d(Plane plane) => new Point3d(X, Y, 0);
        public bool IsEqualTo(Point2d p) => GetDistanceTo(p) <= Tolerance.Global.EqualPoint;
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => "(" + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) + ")";
    }

    public partial struct Vector2d
    {
        public double X { get; }
        public double Y { get; }
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle { get { double a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector2d GetNormal() => Length == 0 ? this : new Vector2d(X / Length, Y / Length);
        public static Vector2d operator *(Vector2d v, double d) => new Vector2d(v.X * d, v.Y * d);
    }

    public struct Point3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) { X = xyz[0]; Y = xyz[1]; Z = xyz.Length > 2 ? xyz[2] : 0; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.X - X, p.Y - Y, p.Z - Z);
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d Add(Vector3d v) => this + v;
        public Point3d Subtract(Vector3d v) => this - v;
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point3d RotateBy(double angle, Vector3d axis, Point3d center) => TransformBy(Matrix3d.Rotation(angle, axis, center));
        public Point3d MultiplyBy(double d) => new Point3d(X * d, Y * d, Z * d);
        public Point3d DivideBy(double d) => new Point3d(X / d, Y / d, Z / d);
        /// <summary>
        /// The plane argument is ignored in this stub and Z is simply dropped, whereas AutoCAD
        /// expresses the point in the plane's own coordinate system.
        /// </summary>
        public Point2d Convert2d(Plane plane) => new Point2d(X, Y);
        public bool IsEqualTo(Point3d p) => DistanceTo(p) <= Tolerance.Global.EqualPoint;
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public double[] ToArray() => new[] { X, Y, Z };
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public static Point3d operator *(Matrix3d m, Point3d p) => m.Apply(p);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
        public override string ToString() => "(" + F(X) + "," + F(Y) + "," + F(Z) + ")";
        internal static string F(double d) => Math.Round(d, 6).ToString(CultureInfo.InvariantCulture);
    }

    public struct Vector3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector3d GetNormal() => Length == 0 ? this : this / Length;
        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d MultiplyBy(double d) => this * d;
        public Vector3d DivideBy(double d) => this / d;
        public Vector3d TransformBy(Matrix3d m) => m.ApplyVector(this);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public Vector3d GetPerpendicularVector() => Math.Abs(X) < 1e-12 && Math.Abs(Y) < 1e-12 ? XAxis : new Vector3d(-Y, X, 0).GetNormal();
        public double GetAngleTo(Vector3d v)
        {
            double d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / d)));
        }
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - a : a;
        }
        public bool IsParallelTo(Vector3d v) => CrossProduct(v).Length <= 1e-9 * Math.Max(1, Length * v.Length);
        public bool IsParallelTo(Vector3d v, Tolerance t) => GetNormal().CrossProduct(v.GetNormal()).Length <= t.EqualVector;
        public bool IsPerpendicularTo(Vector3d v) => Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= 1e-9;
        public bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;
        public bool IsEqualTo(Vector3d v) => (this - v).Length <= Tolerance.Global.EqualVector;
        /// <summary>
        /// The plane argument is ignored here and Z is dropped, unlike AutoCAD, which expresses the
        /// vector in the plane's own coordinate system.
        /// </summary>
        public Vector2d Convert2d(Plane plane) => new Vector2d(X, Y);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => a.Negate();
        public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.X * d, a.Y * d, a.Z * d);
        public static Vector3d operator *(double d, Vector3d a) => a * d;
        public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.X / d, a.Y / d, a.Z / d);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
        public override string ToString() => "(" + Point3d.F(X) + "," + Point3d.F(Y) + "," + Point3d.F(Z) + ")";
    }

    public struct Scale3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Scale3d(double s) { X = Y = Z = s; }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public override string ToString() => "(" + Point3d.F(X) + "," + Point3d.F(Y) + "," + Point3d.F(Z) + ")";
    }

    /// <summary>4x4 affine matrix, row-major, applied to column vectors.</summary>
    public struct Matrix3d
    {
        private double[] m;
        private double[] M => m ?? (m = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public Matrix3d(double[] values) { m = (double[])values.Clone(); }
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public double this[int row, int col] => M[row * 4 + col];
        public double[] ToArray() => (double[])M.Clone();

        internal Point3d Apply(Point3d p)
        {
            var a = M;
            return new Point3d(a[0] * p.X + a[1] * p.Y + a[2] * p.Z + a[3],
                               a[4] * p.X + a[5] * p.Y + a[6] * p.Z + a[7],
                               a[8] * p.X + a[9] * p.Y + a[10] * p.Z + a[11]);
        }
        internal Vector3d ApplyVector(Vector3d v)
        {
            var a = M;
            return new Vector3d(a[0] * v.X + a[1] * v.Y + a[2] * v.Z,
                                a[4] * v.X + a[5] * v.Y + a[6] * v.Z,
                                a[8] * v.X + a[9] * v.Y + a[10] * v.Z);
        }
        /// <summary>Uniform scale factor of the matrix (length of the transformed unit X).</summary>
        internal double ScaleFactor => ApplyVector(Vector3d.XAxis).Length;
        internal bool IsMirror => Determinant3() < 0;
        private double Determinant3()
        {
            var a = M;
            return a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;
        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;

        public Matrix3d Inverse()
        {
            var a = M;
            double det = Determinant3();
            if (Math.Abs(det) < 1e-300) throw new InvalidOperationException("singular matrix");
            var r = new double[16];
            r[0] = (a[5] * a[10] - a[6] * a[9]) / det; r[1] = (a[2] * a[9] - a[1] * a[10]) / det; r[2] = (a[1] * a[6] - a[2] * a[5]) / det;
            r[4] = (a[6] * a[8] - a[4] * a[10]) / det; r[5] = (a[0] * a[10] - a[2] * a[8]) / det; r[6] = (a[2] * a[4] - a[0] * a[6]) / det;
            r[8] = (a[4] * a[9] - a[5] * a[8]) / det; r[9] = (a[1] * a[8] - a[0] * a[9]) / det; r[10] = (a[0] * a[5] - a[1] * a[4]) / det;
            r[3] = -(r[0] * a[3] + r[1] * a[7] + r[2] * a[11]);
            r[7] = -(r[4] * a[3] + r[5] * a[7] + r[6] * a[11]);
            r[11] = -(r[8] * a[3] + r[9] * a[7] + r[10] * a[11]);
            r[15] = 1;
            return new Matrix3d(r);
        }

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Scaling(double s, Point3d center)
        {
            return new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });
        }
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new Matrix3d(new double[] {
                t*x*x + c,   t*x*y - s*z, t*x*z + s*y, 0,
                t*x*y + s*z, t*y*y + c,   t*y*z - s*x, 0,
                t*x*z - s*y, t*y*z + s*x, t*z*z + c,   0,
                0, 0, 0, 1 });
            return Displacement(center.GetAsVector()) * r * Displacement(center.GetAsVector().Negate());
        }
        /// <summary>Mirroring about the plane through the line and the Z axis (AutoCAD's 2D mirror).</summary>
        public static Matrix3d Mirroring(Line3d line)
        {
            var d = line.Direction.GetNormal();
            var n = new Vector3d(-d.Y, d.X, 0).GetNormal();
            return Mirroring(new Plane(line.StartPoint, n));
        }
        public static Matrix3d Mirroring(Plane plane)
        {
            var n = plane.Normal.GetNormal();
            double x = n.X, y = n.Y, z = n.Z;
            var r = new Matrix3d(new double[] {
                1 - 2*x*x, -2*x*y, -2*x*z, 0,
                -2*x*y, 1 - 2*y*y, -2*y*z, 0,
                -2*x*z, -2*y*z, 1 - 2*z*z, 0,
                0, 0, 0, 1 });
            var o = plane.PointOnPlane.GetAsVector();
            return Displacement(o) * r * Displacement(o.Negate());
        }
        public static Matrix3d Mirroring(Point3d p) => Scaling(-1, p);
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromX, Vector3d fromY, Vector3d fromZ,
            Point3d toOrigin, Vector3d toX, Vector3d toY, Vector3d toZ)
        {
            var from = new Matrix3d(new double[] { fromX.X, fromY.X, fromZ.X, fromOrigin.X, fromX.Y, fromY.Y, fromZ.Y, fromOrigin.Y, fromX.Z, fromY.Z, fromZ.Z, fromOrigin.Z, 0, 0, 0, 1 });
            var to = new Matrix3d(new double[] { toX.X, toY.X, toZ.X, toOrigin.X, toX.Y, toY.Y, toZ.Y, toOrigin.Y, toX.Z, toY.Z, toZ.Z, toOrigin.Z, 0, 0, 0, 1 });
            return to * from.Inverse();
        }
        /// <summary>
        /// The normal is ignored and Identity is always returned, whereas AutoCAD builds the
        /// transform from world coordinates into the plane that has this normal.
        /// </summary>
        public static Matrix3d WorldToPlane(Vector3d normal) => Identity;
        /// <summary>
        /// As with WorldToPlane, the normal is ignored and Identity is always returned, unlike
        /// AutoCAD, which builds the transform from that plane back to world coordinates.
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal) => Identity;
        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(Apply(Point3d.Origin), ApplyVector(Vector3d.XAxis), ApplyVector(Vector3d.YAxis));
        public override string ToString() => string.Join(",", M);
    }

    public struct CoordinateSystem3d
    {
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);
        public CoordinateSystem3d(Point3d origin, Vector3d x, Vector3d y) { Origin = origin; Xaxis = x; Yaxis = y; }
    }

    public partial class Plane
    {
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal; }
    }

    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public partial class Line3d
    {
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public Vector3d Direction => StartPoint.GetVectorTo(EndPoint);
        public Line3d(Point3d a, Point3d b) { StartPoint = a; EndPoint = b; }
        public Line3d(Point3d a, Vector3d dir) { StartPoint = a; EndPoint = a + dir; }
    }

    public struct Extents3d
    {
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        public void TransformBy(Matrix3d m)
        {
            var a = MinPoint; var b = MaxPoint;
            var pts = new[] { new Point3d(a.X, a.Y, a.Z), new Point3d(b.X, a.Y, a.Z), new Point3d(a.X, b.Y, a.Z), new Point3d(b.X, b.Y, a.Z),
                              new Point3d(a.X, a.Y, b.Z), new Point3d(b.X, a.Y, b.Z), new Point3d(a.X, b.Y, b.Z), new Point3d(b.X, b.Y, b.Z) };
            var e = new Extents3d(pts[0].TransformBy(m), pts[0].TransformBy(m));
            foreach (var p in pts) e.AddPoint(p.TransformBy(m));
            this = e;
        }
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            bool first = true; var e = new Extents3d();
            foreach (var p in points)
            {
                if (first) { e = new Extents3d(p, p); first = false; } else e.AddPoint(p);
            }
            return e;
        }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public partial class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(points) { }
        public new int Add(Point3d p) { base.Add(p); return Count - 1; }
    }

    public partial class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] points) : base(points) { }
    }

    public partial class Vector3dCollection : List<Vector3d> { }
    public partial class DoubleCollection : List<double>
    {
        public DoubleCollection() { }
        public DoubleCollection(double[] values) : base(values) { }
    }
    public partial class IntegerCollection : List<int> { }
}
