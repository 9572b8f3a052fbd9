// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): texts (and another program's TCH_TEXT), mtexts, block
// references with attributes and dynamic properties, hatches and dimensions, only the members the
// plug-in calls. AutoCAD itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AttachmentPoint { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12 }
    public enum FlowDirection { LeftToRight = 1, RightToLeft = 2, TopToBottom = 3, BottomToTop = 4, ByStyle = 5, TopDown = 3 }

    /// <summary>Text placement shared by texts and attributes.</summary>
    public abstract partial class TextBase : Entity
    {
        internal string textString = "";
        [HandleRef] internal long textStyle;
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public double Oblique { get; set; }
        public bool IsMirroredInX { get; set; }
        public bool IsMirroredInY { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public virtual string TextString { get => textString; set => textString = value ?? ""; }
        public ObjectId TextStyleId
        {
            get => textStyle != 0 ? new ObjectId(db ?? HostApplicationServices.WorkingDatabase, textStyle) : (db ?? HostApplicationServices.WorkingDatabase)?.Textstyle ?? ObjectId.Null;
            set => textStyle = value.handle;
        }
        public string TextStyleName => (TextStyleId.Object as TextStyleTableRecord)?.Name ?? "Standard";
        public AttachmentPoint Justify
        {
            get => (AttachmentPoint)(VerticalMode == TextVerticalMode.TextBase ? 10 + Math.Min(2, (int)HorizontalMode) : (3 - (int)VerticalMode) * 3 + 1 + Math.Min(2, (int)HorizontalMode));
            set
            {
                int v = (int)value;
                if (v >= 10) { VerticalMode = TextVerticalMode.TextBase; HorizontalMode = (TextHorizontalMode)(v - 10); }
                else { VerticalMode = (TextVerticalMode)(3 - (v - 1) / 3); HorizontalMode = (TextHorizontalMode)((v - 1) % 3); }
            }
        }
        public bool IsDefaultAlignment => HorizontalMode == TextHorizontalMode.TextLeft && VerticalMode == TextVerticalMode.TextBase;
        public void AdjustAlignment(Database d) { if (IsDefaultAlignment) AlignmentPoint = Position; }
        internal double Width => Math.Max(1, textString.Length) * Height * WidthFactor * 0.8;
        /// <summary>Box corners of the text from its insertion point, rotation, height and width.</summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var basePt = IsDefaultAlignment ? Position : AlignmentPoint;
            double w = Width, h = Height;
            double dx = HorizontalMode == TextHorizontalMode.TextCenter || HorizontalMode == TextHorizontalMode.TextMid ? -w / 2 : HorizontalMode == TextHorizontalMode.TextRight ? -w : 0;
            double dy = VerticalMode == TextVerticalMode.TextTop ? -h : VerticalMode == TextVerticalMode.TextVerticalMid || HorizontalMode == TextHorizontalMode.TextMid ? -h / 2 : 0;
            var m = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, basePt);
            return new[] { new Point3d(basePt.X + dx, basePt.Y + dy, basePt.Z), new Point3d(basePt.X + dx + w, basePt.Y + dy, basePt.Z),
                           new Point3d(basePt.X + dx + w, basePt.Y + dy + h, basePt.Z), new Point3d(basePt.X + dx, basePt.Y + dy + h, basePt.Z) }.Select(m.Apply);
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = m.ApplyVector(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0));
            Position = m.Apply(Position); AlignmentPoint = m.Apply(AlignmentPoint);
            Height *= m.ScaleFactor; Rotation = Geo.AngleOf(x);
            if (m.IsMirror) { IsMirroredInX = !IsMirroredInX; }
        }
        internal override void AfterHandRead(Database d, XElement el) { if (el.Attribute("AlignmentPoint") == null) AlignmentPoint = Position; }
    }

    public partial class DBText : TextBase
    {
        public DBText() { }
    }

    /// <summary>Stand-in only: another program's custom text (DXF name TCH_TEXT), as its object enabler shows it; it is not a DBText.</summary>
    public partial class TchText : TextBase { }

    public partial class MText : Entity
    {
        internal string contents = "";
        [HandleRef] internal long textStyle;
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public double LineSpacingFactor { get; set; } = 1;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public FlowDirection FlowDirection { get; set; } = FlowDirection.LeftToRight;
        public Vector3d Direction => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
        public string Contents { get => contents; set => contents = value ?? ""; }
        /// <summary>The contents without format codes.</summary>
        public string Text
        {
            get
            {
                var s = System.Text.RegularExpressions.Regex.Replace(contents, @"\\[A-Za-z][^;\\{}]*;|\\[A-Za-z]", m => m.Value == "\\P" ? "\n" : "");
                return s.Replace("{", "").Replace("}", "");
            }
        }
        public ObjectId TextStyleId
        {
            get => textStyle != 0 ? new ObjectId(db ?? HostApplicationServices.WorkingDatabase, textStyle) : (db ?? HostApplicationServices.WorkingDatabase)?.Textstyle ?? ObjectId.Null;
            set => textStyle = value.handle;
        }
        public string TextStyleName => (TextStyleId.Object as TextStyleTableRecord)?.Name ?? "Standard";
        public double ActualWidth => Width > 0 ? Width : Text.Split('\n').Max(l => l.Length) * TextHeight * 0.8;
        public double ActualHeight => Text.Split('\n').Length * TextHeight * 1.667 * LineSpacingFactor;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            double w = ActualWidth, h = ActualHeight; int a = (int)Attachment;
            double dx = (a - 1) % 3 == 1 ? -w / 2 : (a - 1) % 3 == 2 ? -w : 0;
            double dy = a <= 3 ? -h : a <= 6 ? -h / 2 : 0;
            var m = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Location); var p = Location;
            return new[] { new Point3d(p.X + dx, p.Y + dy, p.Z), new Point3d(p.X + dx + w, p.Y + dy + h, p.Z), new Point3d(p.X + dx + w, p.Y + dy, p.Z), new Point3d(p.X + dx, p.Y + dy + h, p.Z) }.Select(m.Apply);
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = m.ApplyVector(Direction);
            Location = m.Apply(Location); TextHeight *= m.ScaleFactor; Width *= m.ScaleFactor; Rotation = Geo.AngleOf(x);
        }
        public override void Explode(DBObjectCollection set)
        {
            int i = 0;
            foreach (var line in Text.Split('\n'))
            {
                var t = new DBText { TextString = line, Height = TextHeight, Rotation = Rotation, Position = Location - new Vector3d(0, TextHeight * (1 + 1.667 * i++), 0), textStyle = textStyle };
                t.AlignmentPoint = t.Position; t.SetPropertiesFrom(this); set.Add(t);
            }
        }
    }

    public partial class AttributeDefinition : TextBase
    {
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool Verifiable { get; set; }
        public bool Preset { get; set; }
        public bool LockPositionInBlock { get; set; }
        public bool IsMTextAttributeDefinition => false;
        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        { Position = position; AlignmentPoint = position; TextString = text; Tag = tag; Prompt = prompt; textStyle = style.handle; }
    }

    public partial class AttributeReference : TextBase
    {
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        public bool IsConstant { get; set; }
        public bool LockPositionInBlock { get; set; }
        public bool IsMTextAttribute => false;
        public AttributeReference() { }
        public AttributeReference(Point3d position, string text, string tag, ObjectId style) { Position = position; AlignmentPoint = position; TextString = text; Tag = tag; textStyle = style.handle; }
        public void SetAttributeFromBlock(Matrix3d blockTransform) { }
        /// <summary>Copies the definition's text and placement, transformed into the reference.</summary>
        public void SetAttributeFromBlock(AttributeDefinition def, Matrix3d blockTransform)
        {
            Tag = def.Tag; TextString = def.TextString; Position = def.Position; AlignmentPoint = def.AlignmentPoint;
            Height = def.Height; Rotation = def.Rotation; WidthFactor = def.WidthFactor; HorizontalMode = def.HorizontalMode; VerticalMode = def.VerticalMode;
            Invisible = def.Invisible; textStyle = def.textStyle; SetPropertiesFrom(def);
            TransformBy(blockTransform);
        }
    }

    public partial class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        private IEnumerable<ObjectId> Live => owner.attributes.Where(h => owner.db?.Lookup(h) is DBObject o && !o.erased).Select(h => new ObjectId(owner.db, h));
        public int Count => Live.Count();
        public ObjectId this[int i] => Live.ElementAt(i);
        public ObjectId AppendAttribute(AttributeReference att)
        {
            if (owner.db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            owner.db.TransactionManager.TopTransaction?.Snapshot(owner);
            owner.db.AddObject(att, owner.handle);
            owner.attributes.Add(att.handle);
            return att.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum DynamicBlockReferencePropertyUnitsType { NoUnits = 0, Angular = 1, Distance = 2, Area = 3 }

    public partial class DynamicBlockReferenceProperty
    {
        private readonly BlockReference owner;
        internal readonly DynamicProperty def;
        internal DynamicBlockReferenceProperty(BlockReference owner, DynamicProperty def) { this.owner = owner; this.def = def; }
        public string PropertyName => def.Name;
        public string Description => def.Name;
        public bool ReadOnly => def.ReadOnly;
        public bool Show => true;
        public short PropertyTypeCode => (short)(def.Value is double ? 1 : def.Value is string ? 4 : 3);
        public DynamicBlockReferencePropertyUnitsType UnitsType => DynamicBlockReferencePropertyUnitsType.Distance;
        public object Value
        {
            get { var v = owner.dynamicValues.FirstOrDefault(d => d.Name == def.Name); return v != null ? v.Value : def.Value; }
            set
            {
                if (def.ReadOnly) throw new Runtime.Exception(ErrorStatus.NotApplicable, def.Name + " is read-only");
                owner.db?.TransactionManager.TopTransaction?.Snapshot(owner);
                var converted = def.Value is double ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : def.Value is short ? (object)Convert.ToInt16(value) : value;
                owner.dynamicValues.RemoveAll(d => d.Name == def.Name);
                owner.dynamicValues.Add(new DynamicProperty { Name = def.Name, Value = converted });
            }
        }
        public object[] GetAllowedValues() => def.Allowed?.Cast<object>().ToArray() ?? new object[0];
    }

    /// <summary>Stand-in only: a dynamic property of a block definition, or a reference's value of it.</summary>
    public partial class DynamicProperty
    {
        public string Name = "";
        public object Value;
        public bool ReadOnly;
        public List<string> Allowed;
    }

    public partial class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        private readonly List<DynamicBlockReferenceProperty> props;
        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> props) { this.props = props; }
        public int Count => props.Count;
        public DynamicBlockReferenceProperty this[int i] => props[i];
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => props.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class BlockReference : Entity
    {
        [HandleRef] internal long blockHandle;
        [HandleRef] internal List<long> attributes = new List<long>();
        internal List<DynamicProperty> dynamicValues = new List<DynamicProperty>();
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; blockHandle = blockTableRecord.handle; }
        private Database Db => db ?? HostApplicationServices.WorkingDatabase;
        public ObjectId BlockTableRecord { get => blockHandle == 0 ? ObjectId.Null : new ObjectId(Db, blockHandle); set => blockHandle = value.handle; }
        internal BlockTableRecord Definition => Db?.Lookup(blockHandle) as BlockTableRecord;
        public string Name => Definition?.Name ?? "";
        public ObjectId DynamicBlockTableRecord => Definition != null && Definition.dynamicOwner != 0 ? new ObjectId(Db, Definition.dynamicOwner) : BlockTableRecord;
        public bool IsDynamicBlock => (Db?.Lookup(DynamicBlockTableRecord.handle) as BlockTableRecord)?.IsDynamicBlock == true;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public Matrix3d BlockTransform
        {
            get
            {
                var origin = Definition?.Origin ?? Point3d.Origin;
                var scale = new Matrix3d(new double[] { ScaleFactors.X, 0, 0, 0, 0, ScaleFactors.Y, 0, 0, 0, 0, ScaleFactors.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * scale * Matrix3d.Displacement(origin.GetVectorTo(Point3d.Origin));
            }
        }
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection
        {
            get
            {
                var def = Db?.Lookup(DynamicBlockTableRecord.handle) as BlockTableRecord;
                var list = (def?.dynamicProperties ?? new List<DynamicProperty>()).Select(p => new DynamicBlockReferenceProperty(this, p)).ToList();
                return new DynamicBlockReferencePropertyCollection(list);
            }
        }
        /// <summary>A copy outside the drawing: its attributes stay with the original.</summary>
        public override object Clone() { var c = (BlockReference)base.Clone(); c.attributes = new List<long>(); return c; }
        public void ResetBlock() => dynamicValues.Clear();
        public void ConvertToStaticBlock() { }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var def = Definition; if (def == null) return new[] { Position };
            var m = BlockTransform; var pts = new List<Point3d>();
            foreach (var e in def.Entities) if (!(e is AttributeDefinition)) pts.AddRange(e.ExtentPoints().Select(m.Apply));
            foreach (ObjectId a in AttributeCollection) pts.AddRange(((Entity)a.Object).ExtentPoints());
            return pts.Count == 0 ? new[] { Position } : (IEnumerable<Point3d>)pts;
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = m.ApplyVector(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0));
            double s = m.ScaleFactor;
            Position = m.Apply(Position); Rotation = Geo.AngleOf(x);
            ScaleFactors = new Scale3d(ScaleFactors.X * s * (m.IsMirror ? -1 : 1), ScaleFactors.Y * s, ScaleFactors.Z * s);
            if (m.IsMirror) Rotation = Geo.NormAngle(Rotation + Math.PI);
            foreach (var h in attributes) if (db?.Lookup(h) is AttributeReference a) { db.TransactionManager.TopTransaction?.Snapshot(a); a.TransformBy(m); }
        }
        /// <summary>Copies of the definition's entities (attribute definitions included), placed by the block transform.</summary>
        public override void Explode(DBObjectCollection set)
        {
            var def = Definition; if (def == null) return;
            var m = BlockTransform;
            foreach (var e in def.Entities)
            {
                if (e is AttributeDefinition ad && ad.Constant == false && attributes.Count > 0) continue;
                var c = (Entity)DwgFiler.CloneObject(e);
                c.TransformBy(m);
                if (c.layer == "0") c.layer = layer;
                if (c.color.IsByBlock) c.color = color;
                set.Add(c);
            }
        }
        public void ExplodeToOwnerSpace()
        {
            var set = new DBObjectCollection(); Explode(set);
            var owner = (BlockTableRecord)OwnerId.Object;
            foreach (Entity e in set) owner.AppendEntity(e);
        }
        /// <summary>Attributes of a hand-written reference: &lt;Attribute Tag="..." TextString="..."/&gt; children.</summary>
        internal override void AfterHandRead(Database d, XElement el)
        {
            foreach (var a in el.Elements("Attribute"))
            {
                var att = new AttributeReference { Position = Position, AlignmentPoint = Position, layer = layer };
                DwgFiler.ReadInto(att, a, h => new ObjectId(d, h), true);
                if (a.Attribute("AlignmentPoint") == null) att.AlignmentPoint = att.Position;
                AttributeCollection.AppendAttribute(att);
            }
        }
    }

    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }
    public enum HatchStyle { Normal = 0, Outer = 1, Ignore = 2 }

    public partial class Hatch : Entity
    {
        internal partial class Loop { public HatchLoopTypes Type; [HandleRef] public List<long> Ids = new List<long>(); public List<Point3d> Points = new List<Point3d>(); }
        internal List<Loop> loops = new List<Loop>();
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        public string PatternName { get; private set; } = "SOLID";
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public double PatternSpace { get; set; } = 1;
        public bool Associative { get; set; }
        public HatchStyle HatchStyle { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Elevation { get; set; }
        public int NumberOfLoops => loops.Count;
        public bool IsSolidFill => PatternName.Equals("SOLID", StringComparison.OrdinalIgnoreCase);
        public void SetHatchPattern(HatchPatternType type, string name) { PatternType = type; PatternName = name; }
        public void AppendLoop(HatchLoopTypes type, ObjectIdCollection ids)
        {
            var loop = new Loop { Type = type };
            foreach (ObjectId id in ids)
            {
                loop.Ids.Add(id.handle);
                if (id.Object is Entity e) { var o = e.Outline(); loop.Points.AddRange(o); }
            }
            loops.Add(loop);
        }
        public void AppendLoop(HatchLoopTypes type, Point2dCollection vertices, DoubleCollection bulges) =>
            loops.Add(new Loop { Type = type, Points = vertices.Select(p => new Point3d(p.X, p.Y, Elevation)).ToList() });
        public void EvaluateHatch(bool underEstimateNumLines) { }
        public ObjectIdCollection GetAssocObjIds() => new ObjectIdCollection(loops.SelectMany(l => l.Ids).Select(h => new ObjectId(db, h)).ToArray());
        public double Area
        {
            get
            {
                double total = 0;
                foreach (var l in loops) { double a = 0; var p = l.Points; for (int i = 0; i < p.Count; i++) { var q = p[(i + 1) % p.Count]; a += p[i].X * q.Y - q.X * p[i].Y; } total += Math.Abs(a) / 2; }
                return total;
            }
        }
        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l.Points);
        public override void TransformBy(Matrix3d m)
        {
            foreach (var l in loops) l.Points = l.Points.Select(m.Apply).ToList();
            PatternScale *= m.ScaleFactor;
        }
    }

    public abstract partial class Dimension : Entity
    {
        public string DimensionText { get; set; } = "";
        public Point3d TextPosition { get; set; }
        public double TextRotation { get; set; }
        public double Dimscale { get; set; } = 1;
        public double Dimtxt { get; set; } = 2.5;
        public double Dimasz { get; set; } = 2.5;
        public double Dimexe { get; set; } = 1.25;
        public double Dimexo { get; set; } = 0.625;
        public double Dimgap { get; set; } = 0.625;
        public int Dimdec { get; set; } = 0;
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        [HandleRef] internal long dimStyle;
        public ObjectId DimensionStyle { get => new ObjectId(db ?? HostApplicationServices.WorkingDatabase, dimStyle); set => dimStyle = value.handle; }
        public string DimensionStyleName => (DimensionStyle.Object as DimStyleTableRecord)?.Name ?? "Standard";
        public abstract double Measurement { get; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public bool UsingDefaultTextPosition => true;
        /// <summary>The text that is shown: the override, with "&lt;&gt;" standing for the measured value.</summary>
        internal string ShownText
        {
            get
            {
                var value = Math.Round(Measurement, Dimdec).ToString(CultureInfo.InvariantCulture);
                return string.IsNullOrEmpty(DimensionText) ? Prefix + value + Suffix : DimensionText.Replace("<>", value);
            }
        }
        public void RecomputeDimensionBlock(bool forceUpdate) { }
    }

    public partial class AlignedDimension : Dimension
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public double Oblique { get; set; }
        public AlignedDimension() { }
        public AlignedDimension(Point3d x1, Point3d x2, Point3d dimLine, string text, ObjectId style)
        { XLine1Point = x1; XLine2Point = x2; DimLinePoint = dimLine; DimensionText = text ?? ""; dimStyle = style.handle; }
        public override double Measurement => XLine1Point.DistanceTo(XLine2Point);
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { XLine1Point, XLine2Point, DimLinePoint };
        public override void TransformBy(Matrix3d m) { XLine1Point = m.Apply(XLine1Point); XLine2Point = m.Apply(XLine2Point); DimLinePoint = m.Apply(DimLinePoint); TextPosition = m.Apply(TextPosition); }
    }

    public partial class RotatedDimension : Dimension
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public double Rotation { get; set; }
        public RotatedDimension() { }
        public RotatedDimension(double rotation, Point3d x1, Point3d x2, Point3d dimLine, string text, ObjectId style)
        { Rotation = rotation; XLine1Point = x1; XLine2Point = x2; DimLinePoint = dimLine; DimensionText = text ?? ""; dimStyle = style.handle; }
        public override double Measurement => Math.Abs(XLine1Point.GetVectorTo(XLine2Point).DotProduct(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0)));
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { XLine1Point, XLine2Point, DimLinePoint };
        public override void TransformBy(Matrix3d m)
        {
            var x = m.ApplyVector(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0)); Rotation = Geo.AngleOf(x);
            XLine1Point = m.Apply(XLine1Point); XLine2Point = m.Apply(XLine2Point); DimLinePoint = m.Apply(DimLinePoint); TextPosition = m.Apply(TextPosition);
        }
    }
}
