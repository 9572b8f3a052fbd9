// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): entities and layers with
// their real geometry (transforms, extents, explode, curve parameters), only the members the
// plug-in calls. AutoCAD itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Imitates AutoCAD database entities, layers and curves with working 2D geometry. Unlike
    /// AutoCAD, many curve queries here sample the curve into points instead of solving it exactly.
    /// </summary>
    public enum LineWeight
    {
        ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13,
        LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40,
        LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    public partial class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsPlottable { get; set; } = true;
        public bool IsHidden { get; set; }
        public bool IsReconciled { get; set; } = true;
        public bool ViewportVisibilityDefault { get; set; }
        public string Description { get; set; } = "";
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public Transparency Transparency { get; set; } = new Transparency(255);
        [HandleRef] internal long linetype;
        [NonSerialized] internal bool isUsed = true;
        public bool IsUsed => isUsed;
        public ObjectId LinetypeObjectId
        {
            get => linetype != 0 ? new ObjectId(db, linetype) : db == null ? ObjectId.Null : ((LinetypeTable)db.LinetypeTableId.Object)["Continuous"];
            set => linetype = value.handle;
        }
    }

    public abstract partial class Entity : DBObject
    {
        internal string layer = "0";
        internal string linetype = "ByLayer";
        internal Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        internal LineWeight lineWeight = LineWeight.ByLayer;
        internal Transparency transparency = new Transparency(255);
        internal double linetypeScale = 1;
        internal bool visible = true;
        [NonSerialized] internal bool highlighted;

        private Database Db => db ?? HostApplicationServices.WorkingDatabase;
        public string Layer
        {
            get => layer;
            set
            {
                var lt = Db?.LayerTableId.Object as LayerTable;
                if (lt != null && !lt.Has(value)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "layer " + value);
                layer = lt?.Find(value)?.Name ?? value;
            }
        }
        public ObjectId LayerId
        {
            get => (Db?.LayerTableId.Object as LayerTable)?.Find(layer)?.ObjectId ?? ObjectId.Null;
            set => layer = ((LayerTableRecord)value.Object).Name;
        }
        public string Linetype { get => linetype; set => linetype = value; }
        public ObjectId LinetypeId
        {
            get => (Db?.LinetypeTableId.Object as LinetypeTable)?.Find(linetype)?.ObjectId ?? ObjectId.Null;
            set => linetype = ((LinetypeTableRecord)value.Object).Name;
        }
        public Color Color { get => color; set => color = value; }
        public int ColorIndex
        {
            get => color.IsByLayer ? 256 : color.IsByBlock ? 0 : color.ColorIndex;
            set => color = Color.FromColorIndex(value == 256 ? ColorMethod.ByLayer : value == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, (short)value);
        }
        public LineWeight LineWeight { get => lineWeight; set => lineWeight = value; }
        public Transparency Transparency { get => transparency; set => transparency = value; }
        public double LinetypeScale { get => linetypeScale; set => linetypeScale = value; }
        public bool Visible { get => visible; set => visible = value; }
        public ObjectId BlockId => OwnerId;
        public string BlockName => (OwnerId.Object as BlockTableRecord)?.Name ?? "";
        public bool IsHighlighted => highlighted;
        public void Highlight() => highlighted = true;
        /// <summary>
        /// Does nothing here, unlike AutoCAD, where Draw redraws the entity's graphics and
        /// RecordGraphicsModified flags its graphics for update.
        /// </summary>
        public void Draw() { }
        public void RecordGraphicsModified(bool setModified) { }
        public void Unhighlight() => highlighted = false;
        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);
        /// <summary>
        /// Copies only the current layer here, unlike AutoCAD, which also applies the database's
        /// current colour, linetype, linetype scale, lineweight and other defaults.
        /// </summary>
        public void SetDatabaseDefaults(Database d)
        {
            if (d == null) return;
            layer = ((LayerTableRecord)d.Clayer.Object).Name;
        }
        public void SetPropertiesFrom(Entity other)
        {
            layer = other.layer; linetype = other.linetype; color = other.color; lineWeight = other.lineWeight;
            transparency = other.transparency; linetypeScale = other.linetypeScale; visible = other.visible;
        }
        internal bool IsOnLockedLayer() => (LayerId.Object as LayerTableRecord)?.IsLocked == true;

        /// <summary>Points whose box is the entity's extents.</summary>
        internal abstract IEnumerable<Point3d> ExtentPoints();
        public Extents3d GeometricExtents
        {
            get
            {
                var pts = ExtentPoints().ToList();
                if (pts.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "no extents");
                return Extents3d.Of(pts);
            }
        }
        public Extents3d? Bounds { get { var pts = ExtentPoints().ToList(); return pts.Count == 0 ? (Extents3d?)null : Extents3d.Of(pts); } }
        public abstract void TransformBy(Matrix3d transform);
        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded");
        /// <summary>Line segments that stand for the entity in intersections.</summary>
        internal virtual List<Point3d> Outline() => ExtentPoints().ToList();
        internal virtual bool IsClosedOutline => false;

        public void IntersectWith(Entity other, Intersect type, Point3dCollection points, IntPtr thisGsMarker, IntPtr otherGsMarker) =>
            IntersectWith(other, type, new Plane(), points, thisGsMarker, otherGsMarker);
        /// <summary>
        /// Intersects the chords of sampled outlines in the XY plane and ignores the plane and
        /// markers, so results for arcs, circles, ellipses and splines are approximate. Only a Line
        /// is extended. AutoCAD computes exact intersections and extends any curve type that is
        /// asked for.
        /// </summary>
        public void IntersectWith(Entity other, Intersect type, Plane plane, Point3dCollection points, IntPtr thisGsMarker, IntPtr otherGsMarker)
        {
            var a = Outline(); var b = other.Outline();
            if (IsClosedOutline && a.Count > 0) a.Add(a[0]);
            if (other.IsClosedOutline && b.Count > 0) b.Add(b[0]);
            bool extA = (type == Intersect.ExtendThis || type == Intersect.ExtendBoth) && this is Line;
            bool extB = (type == Intersect.ExtendArgument || type == Intersect.ExtendBoth) && other is Line;
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                    if (Geo.SegmentIntersect(a[i], a[i + 1], b[j], b[j + 1], extA, extB, out var p) && !points.Any(q => q.IsEqualTo(p, new Tolerance(1e-6, 1e-6))))
                        points.Add(p);
        }
        /// <summary>Stand-in only: fills what a hand-written drawing leaves out.</summary>
        internal virtual void AfterHandRead(Database d, XElement el) { }
    }

    internal static partial class Geo
    {
        internal static bool SegmentIntersect(Point3d a1, Point3d a2, Point3d b1, Point3d b2, bool extA, bool extB, out Point3d p)
        {
            p = default(Point3d);
            double dx1 = a2.X - a1.X, dy1 = a2.Y - a1.Y, dx2 = b2.X - b1.X, dy2 = b2.Y - b1.Y;
            double den = dx1 * dy2 - dy1 * dx2;
            if (Math.Abs(den) < 1e-12) return false;
            double t = ((b1.X - a1.X) * dy2 - (b1.Y - a1.Y) * dx2) / den;
            double u = ((b1.X - a1.X) * dy1 - (b1.Y - a1.Y) * dx1) / den;
            const double e = 1e-9;
            if (!extA && (t < -e || t > 1 + e) || !extB && (u < -e || u > 1 + e)) return false;
            p = new Point3d(a1.X + t * dx1, a1.Y + t * dy1, a1.Z + t * (a2.Z - a1.Z));
            return true;
        }
        internal static double NormAngle(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        internal static double AngleOf(Vector3d v) => NormAngle(Math.Atan2(v.Y, v.X));
        /// <summary>Points along an arc from a start angle sweeping by sweep (counter-clockwise when positive).</summary>
        internal static IEnumerable<Point3d> ArcPoints(Point3d c, double r, double start, double sweep, int n = 32)
        {
            for (int i = 0; i <= n; i++) { double a = start + sweep * i / n; yield return new Point3d(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a), c.Z); }
        }
    }

    public abstract partial class Curve : Entity
    {
        public virtual Point3d StartPoint { get => GetPointAtParameter(StartParam); set { } }
        public virtual Point3d EndPoint { get => GetPointAtParameter(EndParam); set { } }
        public virtual double StartParam => 0;
        public abstract double EndParam { get; }
        public virtual bool Closed { get => false; set { } }
        public virtual bool IsPeriodic => false;
        public virtual double Area => 0;
        public abstract Point3d GetPointAtParameter(double param);
        public abstract double GetParameterAtPoint(Point3d point);
        public virtual double GetDistanceAtParameter(double param) => Length(StartParam, param);
        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
        /// <summary>
        /// Finds the parameter by bisection over a 200-chord length estimate, so the result is
        /// approximate, unlike AutoCAD, which measures along the exact curve.
        /// </summary>
        public virtual double GetParameterAtDistance(double dist)
        {
            double lo = StartParam, hi = EndParam;
            for (int i = 0; i < 60; i++) { double mid = (lo + hi) / 2; if (Length(StartParam, mid) < dist) lo = mid; else hi = mid; }
            return (lo + hi) / 2;
        }
        public Point3d GetPointAtDist(double dist) => GetPointAtParameter(GetParameterAtDistance(dist));
        public virtual Vector3d GetFirstDerivative(double param)
        {
            double h = Math.Max(1e-7, (EndParam - StartParam) * 1e-7);
            double a = Math.Max(StartParam, param - h), b = Math.Min(EndParam, param + h);
            return GetPointAtParameter(a).GetVectorTo(GetPointAtParameter(b)) / (b - a);
        }
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));
        internal double Length(double from, double to)
        {
            int n = 200; double s = 0; var prev = GetPointAtParameter(from);
            for (int i = 1; i <= n; i++) { var p = GetPointAtParameter(from + (to - from) * i / n); s += prev.DistanceTo(p); prev = p; }
            return s;
        }
        /// <summary>
        /// The extend flag is ignored and the nearest point is searched on the sampled outline,
        /// unlike AutoCAD, which projects onto the exact curve and onto its extension when extend
        /// is true.
        /// </summary>
        public virtual Point3d GetClosestPointTo(Point3d point, bool extend)
        {
            var pts = Outline(); if (IsClosedOutline) pts.Add(pts[0]);
            Point3d best = pts[0]; double bd = double.MaxValue;
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                var a = pts[i]; var v = a.GetVectorTo(pts[i + 1]);
                double t = v.Length == 0 ? 0 : Math.Max(0, Math.Min(1, a.GetVectorTo(point).DotProduct(v) / v.DotProduct(v)));
                var q = a + v * t; double d = q.DistanceTo(point);
                if (d < bd) { bd = d; best = q; }
            }
            return best;
        }
        /// <summary>
        /// The direction is ignored here, while AutoCAD projects the point along that direction
        /// onto the curve.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d point, Vector3d direction, bool extend) => GetClosestPointTo(point, extend);
        internal override List<Point3d> Outline()
        {
            int n = 64; var pts = new List<Point3d>();
            for (int i = 0; i <= n; i++) pts.Add(GetPointAtParameter(StartParam + (EndParam - StartParam) * i / n));
            return pts;
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Outline();
        public virtual DBObjectCollection GetOffsetCurves(double offsetDist) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        public virtual DBObjectCollection GetSplitCurves(DoubleCollection parameters) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        public DBObjectCollection GetSplitCurves(Point3dCollection points) => GetSplitCurves(new DoubleCollection(points.Select(GetParameterAtPoint).OrderBy(x => x).ToArray()));
        public virtual Spline Spline => new Spline(Outline());
        /// <summary>
        /// Always throws here, unlike AutoCAD, which builds a database curve from the geometry
        /// curve.
        /// </summary>
        public static Curve CreateFromGeCurve(object geCurve) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
    }

    public partial class Line : Curve
    {
        internal Point3d start, end;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public Line() { }
        public Line(Point3d start, Point3d end) { this.start = start; this.end = end; }
        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public double Length => start.DistanceTo(end);
        public double Angle => Geo.AngleOf(start.GetVectorTo(end));
        public Vector3d Delta => start.GetVectorTo(end);
        public override double EndParam => Length;
        public override Point3d GetPointAtParameter(double p) => Length == 0 ? start : start + Delta.GetNormal() * p;
        public override double GetParameterAtPoint(Point3d p) => Length == 0 ? 0 : start.GetVectorTo(p).DotProduct(Delta.GetNormal());
        public override double GetDistanceAtParameter(double p) => p;
        public override double GetParameterAtDistance(double d) => d;
        internal override List<Point3d> Outline() => new List<Point3d> { start, end };
        public override void TransformBy(Matrix3d m) { start = m.Apply(start); end = m.Apply(end); }
        public override DBObjectCollection GetOffsetCurves(double d)
        {
            var n = new Vector3d(Delta.Y, -Delta.X, 0).GetNormal() * d;
            var c = new DBObjectCollection(); var l = (Line)Clone(); l.start += n; l.end += n; c.Add(l); return c;
        }
        public override DBObjectCollection GetSplitCurves(DoubleCollection ps)
        {
            var c = new DBObjectCollection(); var all = new List<double> { 0 }; all.AddRange(ps.Where(p => p > 1e-9 && p < Length - 1e-9)); all.Add(Length);
            for (int i = 0; i + 1 < all.Count; i++) { var l = (Line)Clone(); l.start = GetPointAtParameter(all[i]); l.end = GetPointAtParameter(all[i + 1]); c.Add(l); }
            return c;
        }
    }

    public partial class Circle : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }
        public double Circumference => 2 * Math.PI * Radius;
        public override double EndParam => 2 * Math.PI;
        public override bool Closed { get => true; set { } }
        public override double Area => Math.PI * Radius * Radius;
        public override Point3d GetPointAtParameter(double p) => new Point3d(Center.X + Radius * Math.Cos(p), Center.Y + Radius * Math.Sin(p), Center.Z);
        public override double GetParameterAtPoint(Point3d p) => Geo.AngleOf(Center.GetVectorTo(p));
        public override double GetDistanceAtParameter(double p) => p * Radius;
        public override double GetParameterAtDistance(double d) => d / Radius;
        internal override bool IsClosedOutline => true;
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Center + new Vector3d(-Radius, -Radius, 0), Center + new Vector3d(Radius, Radius, 0) };
        public override void TransformBy(Matrix3d m)
        {
            Radius *= m.ScaleFactor; Center = m.Apply(Center);
        }
        public override DBObjectCollection GetOffsetCurves(double d) { var c = (Circle)Clone(); c.Radius += d; return new DBObjectCollection { c }; }
    }

    public partial class Arc : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        internal double startAngle, endAngle;
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) { Center = center; Radius = radius; this.startAngle = Geo.NormAngle(startAngle); this.endAngle = Geo.NormAngle(endAngle); }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) : this(center, radius, startAngle, endAngle) { Normal = normal; }
        public double StartAngle { get => startAngle; set => startAngle = Geo.NormAngle(value); }
        public double EndAngle { get => endAngle; set => endAngle = Geo.NormAngle(value); }
        public double TotalAngle { get { double s = endAngle - startAngle; return s <= 0 ? s + 2 * Math.PI : s; } }
        public double Length => TotalAngle * Radius;
        public override double StartParam => startAngle;
        public override double EndParam => startAngle + TotalAngle;
        public override Point3d GetPointAtParameter(double p) => new Point3d(Center.X + Radius * Math.Cos(p), Center.Y + Radius * Math.Sin(p), Center.Z);
        public override double GetParameterAtPoint(Point3d p) { double a = Geo.AngleOf(Center.GetVectorTo(p)); return a < startAngle - 1e-9 ? a + 2 * Math.PI : a; }
        public override double GetDistanceAtParameter(double p) => (p - startAngle) * Radius;
        public override double GetParameterAtDistance(double d) => startAngle + d / Radius;
        public override void TransformBy(Matrix3d m)
        {
            var s = m.Apply(StartPoint); var e = m.Apply(EndPoint);
            Center = m.Apply(Center); Radius *= m.ScaleFactor;
            if (m.IsMirror) { var t = s; s = e; e = t; }
            startAngle = Geo.AngleOf(Center.GetVectorTo(s)); endAngle = Geo.AngleOf(Center.GetVectorTo(e));
        }
        public override DBObjectCollection GetOffsetCurves(double d) { var c = (Arc)Clone(); c.Radius += d; return new DBObjectCollection { c }; }
    }

    public partial class Ellipse : Curve
    {
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; }
        public double RadiusRatio { get; set; } = 1;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        { Center = center; Normal = unitNormal; MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle; }
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis) * RadiusRatio;
        /// <summary>
        /// StartAngle is used directly as the parameter here, while in AutoCAD an ellipse's angles
        /// and parameters differ whenever RadiusRatio is not 1.
        /// </summary>
        public override double StartParam => StartAngle;
        public override double EndParam => EndAngle > StartAngle ? EndAngle : EndAngle + 2 * Math.PI;
        public override bool Closed { get => Math.Abs(EndParam - StartParam - 2 * Math.PI) < 1e-9; set { } }
        internal override bool IsClosedOutline => Closed;
        public override Point3d GetPointAtParameter(double p) => Center + MajorAxis * Math.Cos(p) + MinorAxis * Math.Sin(p);
        public override double GetParameterAtPoint(Point3d p)
        {
            var v = Center.GetVectorTo(p);
            double a = Math.Atan2(v.DotProduct(MinorAxis) / MinorAxis.DotProduct(MinorAxis), v.DotProduct(MajorAxis) / MajorAxis.DotProduct(MajorAxis));
            a = Geo.NormAngle(a); return a < StartParam - 1e-9 ? a + 2 * Math.PI : a;
        }
        public override double Area => Math.PI * MajorAxis.Length * MinorAxis.Length;
        public override void TransformBy(Matrix3d m)
        {
            Center = m.Apply(Center); MajorAxis = m.ApplyVector(MajorAxis); Normal = m.ApplyVector(Normal).GetNormal();
        }
    }

    public partial class Spline : Curve
    {
        internal List<Point3d> fitPoints = new List<Point3d>();
        public int Degree { get; set; } = 3;
        public Spline() { }
        /// <summary>
        /// Order, fit tolerance and tangents are ignored and the fit points are kept as given,
        /// unlike AutoCAD, which fits a curve of that order within the tolerance.
        /// </summary>
        public Spline(Point3dCollection fitPoints, int order, double fitTolerance) { this.fitPoints = fitPoints.ToList(); }
        public Spline(Point3dCollection fitPoints, Vector3d startTangent, Vector3d endTangent, int order, double fitTolerance) : this(fitPoints, order, fitTolerance) { }
        internal Spline(IEnumerable<Point3d> points) { fitPoints = points.ToList(); }
        public int NumFitPoints => fitPoints.Count;
        /// <summary>
        /// Control points are the fit points here, while in AutoCAD a fitted spline's control
        /// points generally differ from its fit points.
        /// </summary>
        public int NumControlPoints => fitPoints.Count;
        public Point3d GetFitPointAt(int i) => fitPoints[i];
        public Point3d GetControlPointAt(int i) => fitPoints[i];
        public override bool Closed { get => fitPoints.Count > 2 && fitPoints[0].IsEqualTo(fitPoints[fitPoints.Count - 1]); set { } }
        public override double EndParam => Math.Max(0, fitPoints.Count - 1);
        /// <summary>Catmull-Rom interpolation through the fit points; the parameter counts spans.</summary>
        public override Point3d GetPointAtParameter(double p)
        {
            if (fitPoints.Count == 1) return fitPoints[0];
            int n = fitPoints.Count - 1;
            p = Math.Max(0, Math.Min(n, p));
            int i = Math.Min(n - 1, (int)Math.Floor(p)); double t = p - i;
            Point3d P(int k) => fitPoints[Math.Max(0, Math.Min(n, k))];
            var p0 = P(i - 1); var p1 = P(i); var p2 = P(i + 1); var p3 = P(i + 2);
            double t2 = t * t, t3 = t2 * t;
            double C(double a, double b, double c, double d) => 0.5 * (2 * b + (-a + c) * t + (2 * a - 5 * b + 4 * c - d) * t2 + (-a + 3 * b - 3 * c + d) * t3);
            return new Point3d(C(p0.X, p1.X, p2.X, p3.X), C(p0.Y, p1.Y, p2.Y, p3.Y), C(p0.Z, p1.Z, p2.Z, p3.Z));
        }
        public override double GetParameterAtPoint(Point3d point)
        {
            double best = 0, bd = double.MaxValue;
            for (int i = 0; i <= 400; i++) { double p = EndParam * i / 400; double d = GetPointAtParameter(p).DistanceTo(point); if (d < bd) { bd = d; best = p; } }
            return best;
        }
        /// <summary>A polyline of straight segments through points sampled evenly along the spline.</summary>
        public Curve ToPolyline() => ToPolyline(Math.Max(2, fitPoints.Count * 8));
        internal Polyline ToPolyline(int vertices)
        {
            var pl = new Polyline(); pl.SetPropertiesFrom(this);
            for (int i = 0; i < vertices; i++) { var p = GetPointAtParameter(EndParam * i / (vertices - 1)); pl.AddVertexAt(i, new Point2d(p.X, p.Y), 0, 0, 0); }
            return pl;
        }
        /// <summary>
        /// Both flags are ignored and the result is always straight segments, unlike AutoCAD, which
        /// can give arc segments when convertAsArcs is true.
        /// </summary>
        public Curve ToPolyline(bool convertAsArcs, bool forceConvert) => ToPolyline();
        public override void TransformBy(Matrix3d m) { fitPoints = fitPoints.Select(m.Apply).ToList(); }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }
    public enum Poly2dType { SimplePoly = 0, FitCurvePoly = 1, QuadSplinePoly = 2, CubicSplinePoly = 3 }

    public partial class Polyline : Curve
    {
        internal struct Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        internal List<Vertex> vertices = new List<Vertex>();
        internal bool closed;
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public bool Plinegen { get; set; }
        public Polyline() { }
        public Polyline(int vertices) { }
        public int NumberOfVertices => vertices.Count;
        public override bool Closed { get => closed; set => closed = value; }
        public bool HasBulges => vertices.Any(v => v.Bulge != 0);
        public bool IsOnlyLines => !HasBulges;
        public double ConstantWidth
        {
            get => vertices.Count == 0 ? 0 : vertices[0].StartWidth;
            set { for (int i = 0; i < vertices.Count; i++) { var v = vertices[i]; v.StartWidth = v.EndWidth = value; vertices[i] = v; } }
        }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        public void RemoveVertexAt(int index) => vertices.RemoveAt(index);
        public Point2d GetPoint2dAt(int i) => vertices[i].Point;
        public Point3d GetPoint3dAt(int i) => new Point3d(vertices[i].Point.X, vertices[i].Point.Y, Elevation);
        public void SetPointAt(int i, Point2d p) { var v = vertices[i]; v.Point = p; vertices[i] = v; }
        public double GetBulgeAt(int i) => vertices[i].Bulge;
        public void SetBulgeAt(int i, double b) { var v = vertices[i]; v.Bulge = b; vertices[i] = v; }
        public double GetStartWidthAt(int i) => vertices[i].StartWidth;
        public double GetEndWidthAt(int i) => vertices[i].EndWidth;
        public void SetStartWidthAt(int i, double w) { var v = vertices[i]; v.StartWidth = w; vertices[i] = v; }
        public void SetEndWidthAt(int i, double w) { var v = vertices[i]; v.EndWidth = w; vertices[i] = v; }
        private int Segments => closed ? vertices.Count : Math.Max(0, vertices.Count - 1);
        public SegmentType GetSegmentType(int i)
        {
            if (i >= Segments) return SegmentType.Empty;
            var a = vertices[i].Point; var b = vertices[(i + 1) % vertices.Count].Point;
            if (a.IsEqualTo(b)) return SegmentType.Coincident;
            return vertices[i].Bulge == 0 ? SegmentType.Line : SegmentType.Arc;
        }
        public LineSegment3d GetLineSegmentAt(int i) => new LineSegment3d(GetPoint3dAt(i), GetPoint3dAt((i + 1) % vertices.Count));
        public CircularArc3d GetArcSegmentAt(int i)
        {
            Arc(i, out var c, out var r, out var s, out var sw);
            return new CircularArc3d(c, r, s, sw);
        }
        /// <summary>Centre, radius, start angle and signed sweep of the bulged segment i.</summary>
        internal void Arc(int i, out Point3d center, out double radius, out double start, out double sweep)
        {
            var a = GetPoint3dAt(i); var b = GetPoint3dAt((i + 1) % vertices.Count); double bulge = vertices[i].Bulge;
            sweep = 4 * Math.Atan(bulge);
            double chord = a.DistanceTo(b);
            radius = chord / (2 * Math.Abs(Math.Sin(sweep / 2)));
            var mid = new Point3d((a.X + b.X) / 2, (a.Y + b.Y) / 2, a.Z);
            var dir = a.GetVectorTo(b).GetNormal();
            var left = new Vector3d(-dir.Y, dir.X, 0);
            double h = radius * Math.Cos(sweep / 2);
            center = mid + left * (h * Math.Sign(bulge));
            start = Math.Atan2(a.Y - center.Y, a.X - center.X);
        }
        public override double EndParam => Segments;
        public override Point3d GetPointAtParameter(double p)
        {
            if (vertices.Count == 0) return Point3d.Origin;
            if (Segments == 0) return GetPoint3dAt(0);
            int i = Math.Min(Segments - 1, Math.Max(0, (int)Math.Floor(p))); double t = p - i;
            if (vertices[i].Bulge == 0)
            {
                var a = GetPoint3dAt(i); var b = GetPoint3dAt((i + 1) % vertices.Count);
                return a + a.GetVectorTo(b) * t;
            }
            Arc(i, out var c, out var r, out var s, out var sw);
            double ang = s + sw * t;
            return new Point3d(c.X + r * Math.Cos(ang), c.Y + r * Math.Sin(ang), c.Z);
        }
        public override double GetParameterAtPoint(Point3d point)
        {
            double best = 0, bd = double.MaxValue;
            for (int i = 0; i < Segments; i++)
            {
                double t;
                if (vertices[i].Bulge == 0)
                {
                    var a = GetPoint3dAt(i); var v = a.GetVectorTo(GetPoint3dAt((i + 1) % vertices.Count));
                    t = v.Length == 0 ? 0 : Math.Max(0, Math.Min(1, a.GetVectorTo(point).DotProduct(v) / v.DotProduct(v)));
                }
                else
                {
                    Arc(i, out var c, out var r, out var s, out var sw);
                    double ang = Math.Atan2(point.Y - c.Y, point.X - c.X) - s;
                    while (sw > 0 && ang < 0) ang += 2 * Math.PI;
                    while (sw < 0 && ang > 0) ang -= 2 * Math.PI;
                    t = Math.Max(0, Math.Min(1, ang / sw));
                }
                double d = GetPointAtParameter(i + t).DistanceTo(point);
                if (d < bd) { bd = d; best = i + t; }
            }
            return best;
        }
        public override double GetDistanceAtParameter(double p)
        {
            double s = 0;
            for (int i = 0; i < Segments && i < p; i++) s += SegmentLength(i) * Math.Min(1, p - i);
            return s;
        }
        private double SegmentLength(int i)
        {
            if (vertices[i].Bulge == 0) return GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % vertices.Count));
            Arc(i, out _, out var r, out _, out var sw);
            return Math.Abs(sw) * r;
        }
        public double Length => GetDistanceAtParameter(Segments);
        public override double Area
        {
            get
            {
                var pts = Outline(); double a = 0;
                for (int i = 0; i < pts.Count; i++) { var p = pts[i]; var q = pts[(i + 1) % pts.Count]; a += p.X * q.Y - q.X * p.Y; }
                return Math.Abs(a) / 2;
            }
        }
        internal override bool IsClosedOutline => closed;
        internal override List<Point3d> Outline()
        {
            var pts = new List<Point3d>();
            for (int i = 0; i < Segments; i++)
            {
                int n = vertices[i].Bulge == 0 ? 1 : 16;
                for (int k = 0; k < n; k++) pts.Add(GetPointAtParameter(i + (double)k / n));
            }
            if (!closed && vertices.Count > 0) pts.Add(GetPoint3dAt(vertices.Count - 1));
            return pts;
        }
        public override void TransformBy(Matrix3d m)
        {
            bool mirror = m.IsMirror;
            for (int i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i]; var p = m.Apply(new Point3d(v.Point.X, v.Point.Y, Elevation));
                v.Point = new Point2d(p.X, p.Y); if (mirror) v.Bulge = -v.Bulge; vertices[i] = v;
            }
            if (vertices.Count > 0) Elevation = m.Apply(new Point3d(0, 0, Elevation)).Z;
        }
        public override void Explode(DBObjectCollection set)
        {
            for (int i = 0; i < Segments; i++)
            {
                Entity e;
                if (vertices[i].Bulge == 0) e = new Line(GetPoint3dAt(i), GetPoint3dAt((i + 1) % vertices.Count));
                else
                {
                    Arc(i, out var c, out var r, out var s, out var sw);
                    e = sw > 0 ? new Arc(c, r, s, s + sw) : new Arc(c, r, s + sw, s);
                }
                e.SetPropertiesFrom(this); set.Add(e);
            }
        }
        /// <summary>
        /// Bulged segments are offset as straight chords and the result keeps the source bulges,
        /// unlike AutoCAD, which offsets arc segments as concentric arcs.
        /// </summary>
        public override DBObjectCollection GetOffsetCurves(double d)
        {
            // Offsets each straight segment and joins neighbours at their intersections.
            var pl = (Polyline)Clone(); int n = vertices.Count;
            var segs = new List<Point3d[]>();
            for (int i = 0; i < Segments; i++)
            {
                var a = GetPoint3dAt(i); var b = GetPoint3dAt((i + 1) % n); var dir = a.GetVectorTo(b).GetNormal();
                var off = new Vector3d(dir.Y, -dir.X, 0) * d; segs.Add(new[] { a + off, b + off });
            }
            for (int i = 0; i < n; i++)
            {
                Point3d p;
                int prev = i - 1 < 0 ? (closed ? segs.Count - 1 : -1) : i - 1, next = i < segs.Count ? i : -1;
                if (prev >= 0 && next >= 0 && Geo.SegmentIntersect(segs[prev][0], segs[prev][1], segs[next][0], segs[next][1], true, true, out p)) { }
                else p = next >= 0 ? segs[next][0] : segs[prev][1];
                pl.SetPointAt(i, new Point2d(p.X, p.Y));
            }
            return new DBObjectCollection { pl };
        }
        public override DBObjectCollection GetSplitCurves(DoubleCollection ps)
        {
            var c = new DBObjectCollection(); var all = new List<double> { 0 }; all.AddRange(ps.Where(p => p > 1e-9 && p < EndParam - 1e-9)); all.Add(EndParam);
            for (int k = 0; k + 1 < all.Count; k++)
            {
                var pl = new Polyline(); pl.SetPropertiesFrom(this); pl.Elevation = Elevation;
                var pts = new List<double> { all[k] };
                for (int i = (int)Math.Floor(all[k]) + 1; i < all[k + 1]; i++) pts.Add(i);
                pts.Add(all[k + 1]);
                for (int j = 0; j < pts.Count; j++)
                {
                    var p = GetPointAtParameter(pts[j]); double bulge = 0;
                    if (j + 1 < pts.Count) { int seg = Math.Min(Segments - 1, (int)Math.Floor(pts[j])); bulge = Math.Tan(Math.Atan(vertices[seg].Bulge) * (pts[j + 1] - pts[j])); }
                    pl.AddVertexAt(j, new Point2d(p.X, p.Y), bulge, 0, 0);
                }
                c.Add(pl);
            }
            return c;
        }
        public void JoinEntities(Entity[] entities)
        {
            foreach (var e in entities) JoinEntity(e);
        }
        public void JoinEntity(Entity e)
        {
            var c = (Curve)e; var end = EndPoint;
            var s = c.StartPoint; var t = c.EndPoint;
            bool forward = s.IsEqualTo(end, new Tolerance(1e-6, 1e-6));
            if (!forward && !t.IsEqualTo(end, new Tolerance(1e-6, 1e-6))) throw new Runtime.Exception(ErrorStatus.InvalidInput, "not connected");
            if (c is Polyline p) { var parts = new DBObjectCollection(); p.Explode(parts); if (!forward) parts.Reverse(); foreach (Entity x in parts) JoinEntity(x); return; }
            double bulge = 0;
            if (c is Arc a) bulge = Math.Tan(a.TotalAngle / 4) * (forward ? 1 : -1);
            var last = vertices[vertices.Count - 1]; last.Bulge = bulge; vertices[vertices.Count - 1] = last;
            var next = forward ? t : s;
            AddVertexAt(vertices.Count, new Point2d(next.X, next.Y), 0, 0, 0);
        }
    }

    public partial class LineSegment3d
    {
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        public LineSegment3d(Point3d a, Point3d b) { StartPoint = a; EndPoint = b; }
        public Point3d MidPoint => new Point3d((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2, (StartPoint.Z + EndPoint.Z) / 2);
    }

    public partial class CircularArc3d
    {
        public Point3d Center { get; }
        public double Radius { get; }
        internal double start, sweep;
        public CircularArc3d(Point3d c, double r, double start, double sweep) { Center = c; Radius = r; this.start = start; this.sweep = sweep; }
        public Point3d StartPoint => new Point3d(Center.X + Radius * Math.Cos(start), Center.Y + Radius * Math.Sin(start), Center.Z);
        public Point3d EndPoint => new Point3d(Center.X + Radius * Math.Cos(start + sweep), Center.Y + Radius * Math.Sin(start + sweep), Center.Z);
        public Vector3d Normal => sweep >= 0 ? Vector3d.ZAxis : -Vector3d.ZAxis;
        public double StartAngle => Geo.NormAngle(start);
        public double EndAngle => Geo.NormAngle(start + sweep);
    }

    public partial class DBPoint : Entity
    {
        public Point3d Position { get; set; }
        public DBPoint() { }
        public DBPoint(Point3d p) { Position = p; }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        public override void TransformBy(Matrix3d m) => Position = m.Apply(Position);
    }
}
