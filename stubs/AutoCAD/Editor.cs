// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput): the command-line editor. Each
// prompt prints its message and takes one input line (see CommandLine): a point "x,y[,z]", an
// entity as its handle (a nested one as "reference>entity"), a selection as ALL or handles, a
// keyword, a string or a number; an empty line is Enter, "*Cancel*" or the end of input is Cancel.
// Jigs take their point from the input. AutoCAD itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    public enum DragStatus { Normal = 0, Modeless = 5027, Keyword = -5005, NoChange = -6, Cancel = -5002, Other = 5028 }
    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 128, AcceptMouseUpAsPoint = 256, AcceptOtherInputString = 2048, AnyBlankTerminatesInput = 512,
        DoNotEchoCancelForCtrlC = 4, DoNotUpdateLastPoint = 8, GovernedByOrthoMode = 16384, GovernedByUCSDetect = 32768, InitialBlankTerminatesInput = 1024,
        NoDwgLimitsChecking = 16, NoNegativeResponseAccepted = 64, NoZDirectionOrtho = 8192, NoZeroResponseAccepted = 32, NullResponseAccepted = 1, UseBasePointElevation = 4096
    }
    public enum CursorType { Crosshair = 0, RubberBand = 2, Invisible = 5 }

    public partial class Keyword
    {
        public string GlobalName { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public partial class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> list = new List<Keyword>();
        public string Default { get; set; }
        public int Count => list.Count;
        public Keyword this[int i] => list[i];
        public void Add(string globalName) => Add(globalName, globalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        public void Add(string globalName, string localName, string displayName) => Add(globalName, localName, displayName, true, true);
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) =>
            list.Add(new Keyword { GlobalName = globalName, LocalName = localName, DisplayName = displayName, Visible = visible, Enabled = enabled });
        public void Clear() => list.Clear();
        /// <summary>
        /// Both display names and the default are handled differently than in AutoCAD: this stub
        /// ignores showNoDefault and Visible, listing every keyword's display name and never adding
        /// the default. AutoCAD leaves hidden keywords out of the list and can show the default in
        /// angle brackets.
        /// </summary>
        public string GetDisplayString(bool showNoDefault) => list.Count == 0 ? "" : "[" + string.Join("/", list.Select(k => k.DisplayName)) + "]";
        /// <summary>The global name of the keyword the input names: its global or local name, or a unique beginning of a display name.</summary>
        internal string Match(string input)
        {
            var exact = list.FirstOrDefault(k => k.Enabled && (string.Equals(k.GlobalName, input, StringComparison.OrdinalIgnoreCase) || string.Equals(k.LocalName, input, StringComparison.OrdinalIgnoreCase)));
            if (exact != null) return exact.GlobalName;
            var starts = list.Where(k => k.Enabled && (k.DisplayName ?? "").StartsWith(input, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0].GlobalName : null;
        }
        public IEnumerator<Keyword> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class PromptOptions
    {
        public string Message { get; set; } = "";
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool IsReadOnly => false;
        protected PromptOptions(string message) { Message = message ?? ""; }
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            int b = messageAndKeywords.IndexOf('[');
            Message = b >= 0 ? messageAndKeywords.Substring(0, b) : messageAndKeywords;
            var locals = b >= 0 ? messageAndKeywords.Substring(b + 1, messageAndKeywords.IndexOf(']') - b - 1).Split('/') : new string[0];
            var globals = globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < globals.Length; i++) Keywords.Add(globals[i], globals[i], i < locals.Length ? locals[i] : globals[i]);
        }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
        public PromptStringOptions(string message) : base(message) { }
    }
    public partial class PromptKeywordOptions : PromptOptions
    {
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base("") { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
    }
    public partial class PromptPointOptions : PromptOptions
    {
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool LimitsChecked { get; set; }
        public PromptPointOptions(string message) : base(message) { }
    }
    public partial class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
    }
    public partial class PromptNumericalOptions : PromptOptions
    {
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public bool AllowArbitraryInput { get; set; }
        public bool UseDefaultValue { get; set; }
        protected PromptNumericalOptions(string message) : base(message) { }
    }
    public partial class PromptIntegerOptions : PromptNumericalOptions
    {
        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
        public PromptIntegerOptions(string message) : base(message) { }
    }
    public partial class PromptDoubleOptions : PromptNumericalOptions
    {
        public double DefaultValue { get; set; }
        public PromptDoubleOptions(string message) : base(message) { }
    }
    public partial class PromptDistanceOptions : PromptDoubleOptions
    {
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public PromptDistanceOptions(string message) : base(message) { }
    }
    public partial class PromptEntityOptions : PromptOptions
    {
        private readonly List<Type> allowed = new List<Type>();
        private string reject = "";
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) => reject = message;
        /// <summary>
        /// The exactMatch argument is ignored here, so subclasses of an allowed type always pass
        /// Check; in AutoCAD, exactMatch set to true rejects subclasses.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(type);
        public void RemoveAllowedClass(Type type) => allowed.Remove(type);
        internal string Check(DBObject o) => allowed.Count == 0 || allowed.Any(t => t.IsInstanceOfType(o)) ? null : reject;
    }
    public partial class PromptNestedEntityOptions : PromptOptions
    {
        public bool AllowNone { get; set; }
        public Point3d NonInteractivePickPoint { get; set; }
        public bool UseNonInteractivePickPoint { get; set; }
        public PromptNestedEntityOptions(string message) : base(message) { }
    }
    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "";
        public string MessageForRemoval { get; set; } = "";
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool AllowSubSelections { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }
    public partial class JigPromptOptions : PromptOptions
    {
        public UserInputControls UserInputControls { get; set; }
        public CursorType Cursor { get; set; }
        protected JigPromptOptions(string message) : base(message) { }
    }
    public partial class JigPromptPointOptions : JigPromptOptions
    {
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public JigPromptPointOptions() : base("") { }
        public JigPromptPointOptions(string message) : base(message) { }
    }
    public partial class JigPromptDistanceOptions : JigPromptOptions
    {
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public JigPromptDistanceOptions(string message) : base(message) { }
    }

    public partial class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; } = "";
        internal PromptResult(PromptStatus status, string s = "") { Status = status; StringResult = s ?? ""; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }
    public partial class PromptPointResult : PromptResult
    {
        public Point3d Value { get; internal set; }
        internal PromptPointResult(PromptStatus s, Point3d p = default(Point3d), string str = "") : base(s, str) { Value = p; }
    }
    public partial class PromptIntegerResult : PromptResult
    {
        public int Value { get; internal set; }
        internal PromptIntegerResult(PromptStatus s, int v = 0, string str = "") : base(s, str) { Value = v; }
    }
    public partial class PromptDoubleResult : PromptResult
    {
        public double Value { get; internal set; }
        internal PromptDoubleResult(PromptStatus s, double v = 0, string str = "") : base(s, str) { Value = v; }
    }
    public partial class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; internal set; }
        public Point3d PickedPoint { get; internal set; }
        internal PromptEntityResult(PromptStatus s, ObjectId id = default(ObjectId), string str = "") : base(s, str) { ObjectId = id; }
    }
    public partial class PromptNestedEntityResult : PromptEntityResult
    {
        internal ObjectId[] containers = new ObjectId[0];
        public Matrix3d Transform { get; internal set; } = Matrix3d.Identity;
        public ObjectId[] GetContainers() => containers;
        internal PromptNestedEntityResult(PromptStatus s, ObjectId id = default(ObjectId), string str = "") : base(s, id, str) { }
    }
    public partial class PromptSelectionResult
    {
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
        internal PromptSelectionResult(PromptStatus s, SelectionSet v) { Status = s; Value = v; }
    }

    public partial class SelectedObject
    {
        public ObjectId ObjectId { get; }
        public SelectedObject(ObjectId id) { ObjectId = id; }
    }

    public partial class SelectionSet : IEnumerable<SelectedObject>, IEnumerable
    {
        private readonly List<ObjectId> ids;
        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToList(); }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);
        public int Count => ids.Count;
        public SelectedObject this[int i] => new SelectedObject(ids[i]);
        public ObjectId[] GetObjectIds() => ids.ToArray();
        public IEnumerator<SelectedObject> GetEnumerator() => ids.Select(i => new SelectedObject(i)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A selection filter of DXF group codes: 0 type, 8 layer, 2 block name, 62 colour, with -4 &lt;OR / &lt;AND / &lt;NOT groups.</summary>
    public partial class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] values) { this.values = values ?? new TypedValue[0]; }
        public TypedValue[] GetFilter() => values;
        internal bool Matches(Entity e)
        {
            int i = 0;
            return Group(e, ref i, "AND", null);
        }
        private bool Group(Entity e, ref int i, string op, string close)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var tv = values[i++];
                if (tv.TypeCode == -4)
                {
                    var s = ((string)tv.Value).Trim().ToUpperInvariant();
                    if (s.StartsWith("<")) results.Add(Group(e, ref i, s.Substring(1), s.Substring(1) + ">"));
                    else if (s == close) break;
                    continue;
                }
                results.Add(Test(e, tv));
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                case "NOT": return !results.All(r => r);
                case "XOR": return results.Count(r => r) == 1;
                default: return results.All(r => r);
            }
        }
        private static bool Wild(string pattern, string value)
        {
            foreach (var p in pattern.Split(','))
            {
                var rx = "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (System.Text.RegularExpressions.Regex.IsMatch(value, rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return true;
            }
            return false;
        }
        private static bool Test(Entity e, TypedValue tv)
        {
            switch (tv.TypeCode)
            {
                case 0: return Wild(Convert.ToString(tv.Value), RXClass.GetClass(e.GetType()).DxfName);
                case 8: return Wild(Convert.ToString(tv.Value), e.Layer);
                case 2: return e is BlockReference br && (Wild(Convert.ToString(tv.Value), br.Name) || Wild(Convert.ToString(tv.Value), (br.DynamicBlockTableRecord.Object as BlockTableRecord)?.Name ?? ""));
                case 62: return e.ColorIndex == Convert.ToInt32(tv.Value);
                case 6: return Wild(Convert.ToString(tv.Value), e.Linetype);
                case 1: return e is TextBase t ? Wild(Convert.ToString(tv.Value), t.TextString) : e is MText m && Wild(Convert.ToString(tv.Value), m.Contents);
                default: return true;
            }
        }
    }

    public abstract partial class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
    }
    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        public Entity Entity { get; }
        protected Entity GetEntity() => Entity;
        protected internal abstract bool Update();
    }
    public abstract partial class DrawJig : Jig
    {
        protected internal abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);
    }

    /// <summary>Takes the jig's input from the command line.</summary>
    public partial class JigPrompts
    {
        private readonly Editor ed;
        internal PromptStatus last = PromptStatus.OK;
        internal string keyword;
        internal JigPrompts(Editor ed) { this.ed = ed; }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            // Only NullResponseAccepted is read from the input controls. BasePoint, UseBasePoint
            // and Cursor have no effect, unlike AutoCAD, where they shape the rubber-band feedback
            // during the drag.
            var r = ed.ReadPoint(options.Message, options.Keywords, (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0);
            last = r.Status; keyword = r.StringResult;
            return r;
        }
        public PromptPointResult AcquirePoint(string message) => AcquirePoint(new JigPromptPointOptions(message));
        public PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options)
        {
            // This stub reads a plain number and drops BasePoint and the keywords, so a keyword
            // typed here is refused. In AutoCAD, the distance comes from the cursor's offset from
            // the base point, and keywords are accepted.
            var r = ed.GetDouble(new PromptDoubleOptions(options.Message));
            last = r.Status; return r;
        }
        public PromptDoubleResult AcquireAngle(JigPromptOptions options)
        {
            // The angle is read as a typed number only; there is no cursor-driven angle as in
            // AutoCAD.
            var r = ed.GetDouble(new PromptDoubleOptions(options.Message));
            last = r.Status; return r;
        }
    }

    public partial class Editor
    {
        private readonly Document doc;
        private ObjectId[] implied = new ObjectId[0];
        private ObjectId[] previous = new ObjectId[0];
        private DatabaseServices.ViewTableRecord view = new ViewTableRecord();
        internal Editor(Document doc) { this.doc = doc; }
        public Document Document => doc;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>
        /// This stub always reports true; in AutoCAD, the value is false while a command or prompt
        /// is active.
        /// </summary>
        public bool IsQuiescent => true;
        public bool UseCommandLineInterface => true;

        public void WriteMessage(string message) => CommandLine.Out.Write(message);
        public void WriteMessage(string format, params object[] args) => CommandLine.Out.Write(args == null || args.Length == 0 ? format : string.Format(format, args));
        /// <summary>
        /// These three calls do nothing in this stub; in AutoCAD, they regenerate or refresh the
        /// drawing display.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public void UpdateTiledViewportsFromDatabase() { }
        public DatabaseServices.ViewTableRecord GetCurrentView() => view;
        public void SetCurrentView(DatabaseServices.ViewTableRecord v) => view = v;

        private string Ask(string message)
        {
            // Only Message is printed. Keywords are never appended even when
            // AppendKeywordsToMessage is true, unlike AutoCAD, which shows them in brackets after
            // the prompt.
            CommandLine.Out.Write(message.TrimStart('\n') + (message.EndsWith(" ") || message.EndsWith(":") || message.EndsWith("：") ? "" : ": "));
            var line = CommandLine.ReadInput();
            CommandLine.Out.WriteLine(line ?? "*Cancel*");
            return line;
        }
        private static bool IsCancel(string line) => line == null || line.Trim().Equals("*Cancel*", StringComparison.OrdinalIgnoreCase);

        internal static bool TryPoint(string s, out Point3d p)
        {
            p = default(Point3d);
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var n = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) return false;
            p = new Point3d(n[0], n[1], n[2]);
            return true;
        }

        internal PromptPointResult ReadPoint(string message, KeywordCollection keywords, bool allowNone)
        {
            while (true)
            {
                var line = Ask(message);
                if (IsCancel(line)) return new PromptPointResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0)
                {
                    // The allowNone argument is not consulted, so an empty line without a default
                    // keyword gives None whatever the options say.
                    if (!string.IsNullOrEmpty(keywords.Default)) return new PromptPointResult(PromptStatus.Keyword, default(Point3d), keywords.Default);
                    return new PromptPointResult(PromptStatus.None);
                }
                if (TryPoint(line, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                var k = keywords.Match(line);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, default(Point3d), k);
                WriteMessage("Point or option keyword required.\n");
            }
        }
        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options) => ReadPoint(options.Message, options.Keywords, options.AllowNone);
        public PromptPointResult GetCorner(PromptCornerOptions options) => ReadPoint(options.Message, options.Keywords, options.AllowNone);
        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetCorner(new PromptCornerOptions(message, basePoint));

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var line = Ask(options.Message);
            if (IsCancel(line)) return new PromptResult(PromptStatus.Cancel);
            if (!options.AllowSpaces) { int sp = line.IndexOf(' '); if (sp >= 0) line = line.Substring(0, sp); }
            if (line.Length == 0 && options.UseDefaultValue) line = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (var k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var line = Ask(options.Message);
                if (IsCancel(line)) return new PromptResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None);
                }
                else
                {
                    var k = options.Keywords.Match(line);
                    if (k != null) return new PromptResult(PromptStatus.OK, k);
                    if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, line);
                }
                WriteMessage("Invalid option keyword.\n");
            }
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                var line = Ask(options.Message);
                if (IsCancel(line)) return new PromptIntegerResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, options.DefaultValue);
                    if (options.AllowNone) return new PromptIntegerResult(PromptStatus.None);
                }
                else if (int.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v))
                {
                    if (v < options.LowerLimit || v > options.UpperLimit) WriteMessage("Value out of range.\n");
                    else if (v < 0 && !options.AllowNegative) WriteMessage("Value must be positive.\n");
                    else if (v == 0 && !options.AllowZero) WriteMessage("Value must be nonzero.\n");
                    else return new PromptIntegerResult(PromptStatus.OK, v);
                    continue;
                }
                else if (options.Keywords.Match(line) is string k) return new PromptIntegerResult(PromptStatus.Keyword, 0, k);
                WriteMessage("Requires an integer value.\n");
            }
        }
        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                var line = Ask(options.Message);
                if (IsCancel(line)) return new PromptDoubleResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, options.DefaultValue);
                    if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None);
                }
                else if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                {
                    if (v < 0 && !options.AllowNegative) WriteMessage("Value must be positive.\n");
                    else if (v == 0 && !options.AllowZero) WriteMessage("Value must be nonzero.\n");
                    else return new PromptDoubleResult(PromptStatus.OK, v);
                    continue;
                }
                else if (options.Keywords.Match(line) is string k) return new PromptDoubleResult(PromptStatus.Keyword, 0, k);
                WriteMessage("Requires numeric value.\n");
            }
        }
        /// <summary>
        /// Only a typed number is accepted, and BasePoint is ignored. In AutoCAD, a distance prompt
        /// also accepts two picked points, or one point measured from the base point.
        /// </summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options) => GetDouble(options);

        private Entity Resolve(string handle)
        {
            if (!long.TryParse(handle.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return null;
            var o = doc.Database.Lookup(h) as Entity;
            return o == null || o.erased ? null : o;
        }
        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var line = Ask(options.Message);
                if (IsCancel(line)) return new PromptEntityResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.AllowNone) return new PromptEntityResult(PromptStatus.None);
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, options.Keywords.Default);
                    return new PromptEntityResult(PromptStatus.Error);
                }
                var k = options.Keywords.Count > 0 ? options.Keywords.Match(line) : null;
                if (k != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, k);
                var e = Resolve(line);
                if (e == null) { WriteMessage("Nothing selected.\n"); continue; }
                var reject = options.Check(e);
                if (reject != null) { WriteMessage(reject + "\n"); continue; }
                if (e.IsOnLockedLayer() && !options.AllowObjectOnLockedLayer) { WriteMessage("The object is on a locked layer.\n"); continue; }
                // PickedPoint is set to the lower-left corner of the entity's extents, or the
                // origin when it has none, rather than to the point actually clicked as in
                // AutoCAD.
                return new PromptEntityResult(PromptStatus.OK, e.ObjectId) { PickedPoint = Extents(e) };
            }
        }
        private static Point3d Extents(Entity e) { var b = e.Bounds; return b.HasValue ? b.Value.MinPoint : Point3d.Origin; }
        public PromptNestedEntityResult GetNestedEntity(string message) => GetNestedEntity(new PromptNestedEntityOptions(message));
        /// <summary>Takes "handle" or "reference>...>entity": the entity inside the block references named before it.</summary>
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            while (true)
            {
                var line = Ask(options.Message);
                if (IsCancel(line)) return new PromptNestedEntityResult(PromptStatus.Cancel);
                line = line.Trim();
                if (line.Length == 0) return new PromptNestedEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error);
                var k = options.Keywords.Count > 0 ? options.Keywords.Match(line) : null;
                if (k != null) return new PromptNestedEntityResult(PromptStatus.Keyword, ObjectId.Null, k);
                var path = line.Split('>').Select(Resolve).ToList();
                if (path.Any(p => p == null)) { WriteMessage("Nothing selected.\n"); continue; }
                var m = Matrix3d.Identity; bool ok = true;
                for (int i = 0; i + 1 < path.Count; i++)
                {
                    if (!(path[i] is BlockReference br) || path[i + 1].OwnerId != br.BlockTableRecord) { ok = false; break; }
                    m = m * br.BlockTransform;
                }
                if (!ok) { WriteMessage("Nothing selected.\n"); continue; }
                var target = path[path.Count - 1];
                var containers = path.Take(path.Count - 1).Reverse().Select(p => p.ObjectId).ToArray();
                return new PromptNestedEntityResult(PromptStatus.OK, target.ObjectId) { containers = containers, Transform = m, PickedPoint = Extents(target).TransformBy(m) };
            }
        }

        // ---- selection ----
        internal IEnumerable<Entity> Candidates()
        {
            var db = doc.Database;
            var space = (BlockTableRecord)db.Lookup(db.CurrentSpaceId.handle);
            var layers = (LayerTable)db.Lookup(db.LayerTableId.handle);
            return space.Entities.Where(e => !((layers.Find(e.Layer) as LayerTableRecord)?.IsFrozen ?? false));
        }
        private PromptSelectionResult Result(IEnumerable<Entity> ents, SelectionFilter filter)
        {
            var ids = ents.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToList();
            if (ids.Count == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            previous = ids.ToArray();
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        /// <summary>Takes ALL, or handles separated by spaces or commas; the pickfirst set is taken first when there is one.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            // The pickfirst set is used and then cleared on any call. AutoCAD uses it only for
            // commands flagged to accept a pickfirst set.
            if (implied.Length > 0)
            {
                var pick = implied.Select(i => i.Object as Entity).Where(e => e != null && !e.erased).ToList();
                implied = new ObjectId[0];
                if (pick.Count > 0) return Result(pick, filter);
            }
            while (true)
            {
                var line = Ask(string.IsNullOrEmpty(options.MessageForAdding) ? "Select objects" : options.MessageForAdding);
                if (IsCancel(line)) return new PromptSelectionResult(PromptStatus.Cancel, null);
                line = line.Trim();
                if (line.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
                if (line.Equals("ALL", StringComparison.OrdinalIgnoreCase)) return Result(Candidates(), filter);
                var ents = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Resolve).ToList();
                if (ents.Any(e => e == null)) { WriteMessage("Nothing selected.\n"); continue; }
                // A line that names several handles is cut to its first entity. In AutoCAD,
                // SingleOnly ends the prompt after one pick.
                if (options.SingleOnly) ents = ents.Take(1).ToList();
                return Result(ents.Distinct(), filter);
            }
        }
        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var db = doc.Database;
            var all = db.AllObjects.OfType<Entity>().Where(e => !e.erased && db.Lookup(e.ownerHandle) is BlockTableRecord b && b.IsLayout);
            return Result(all, filter);
        }
        public PromptSelectionResult SelectImplied() => implied.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(implied));
        public void SetImpliedSelection(ObjectId[] ids) => implied = ids ?? new ObjectId[0];
        public void SetImpliedSelection(SelectionSet set) => implied = set?.GetObjectIds() ?? new ObjectId[0];
        public PromptSelectionResult SelectPrevious() => previous.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(previous));
        public PromptSelectionResult SelectLast()
        {
            var last = Candidates().LastOrDefault();
            return last == null ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(new[] { last.ObjectId }));
        }

        private static bool Inside(Point3d p, IList<Point3d> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) inside = !inside;
            return inside;
        }
        private static bool Crosses(IList<Point3d> outline, IList<Point3d> path)
        {
            for (int i = 0; i + 1 < outline.Count; i++)
                for (int j = 0; j + 1 < path.Count; j++)
                    if (Geo.SegmentIntersect(outline[i], outline[i + 1], path[j], path[j + 1], false, false, out _)) return true;
            return false;
        }
        private static List<Point3d> OutlineOf(Entity e) { var o = e.Outline(); if (e.IsClosedOutline && o.Count > 0) o.Add(o[0]); return o.Count == 0 ? e.ExtentPoints().ToList() : o; }
        private static List<Point3d> Box(Point3d a, Point3d b) => new List<Point3d> { new Point3d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), 0), new Point3d(Math.Max(a.X, b.X), Math.Min(a.Y, b.Y), 0), new Point3d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), 0), new Point3d(Math.Min(a.X, b.X), Math.Max(a.Y, b.Y), 0) };
        private PromptSelectionResult ByPolygon(IList<Point3d> poly, bool crossing, SelectionFilter filter)
        {
            var closed = poly.Concat(new[] { poly[0] }).ToList();
            return Result(Candidates().Where(e =>
            {
                var o = OutlineOf(e);
                return crossing ? o.Any(p => Inside(p, poly)) || Crosses(o, closed) || poly.Any(p => e.IsClosedOutline && Inside(p, o)) : o.All(p => Inside(p, poly) || poly.Any(q => q.IsEqualTo(p)));
            }), filter);
        }
        public PromptSelectionResult SelectWindow(Point3d a, Point3d b) => SelectWindow(a, b, null);
        public PromptSelectionResult SelectWindow(Point3d a, Point3d b, SelectionFilter filter)
        {
            double x0 = Math.Min(a.X, b.X), x1 = Math.Max(a.X, b.X), y0 = Math.Min(a.Y, b.Y), y1 = Math.Max(a.Y, b.Y);
            return Result(Candidates().Where(e => e.ExtentPoints().All(p => p.X >= x0 - 1e-9 && p.X <= x1 + 1e-9 && p.Y >= y0 - 1e-9 && p.Y <= y1 + 1e-9)), filter);
        }
        public PromptSelectionResult SelectCrossingWindow(Point3d a, Point3d b) => SelectCrossingWindow(a, b, null);
        public PromptSelectionResult SelectCrossingWindow(Point3d a, Point3d b, SelectionFilter filter)
        {
            double x0 = Math.Min(a.X, b.X), x1 = Math.Max(a.X, b.X), y0 = Math.Min(a.Y, b.Y), y1 = Math.Max(a.Y, b.Y);
            return Result(Candidates().Where(e =>
            {
                var o = OutlineOf(e);
                return o.Any(p => p.X >= x0 && p.X <= x1 && p.Y >= y0 && p.Y <= y1) || Crosses(o, Box(a, b).Concat(new[] { Box(a, b)[0] }).ToList());
            }), filter);
        }
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon) => SelectCrossingPolygon(polygon, null);
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) => ByPolygon(polygon, true, filter);
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon) => SelectWindowPolygon(polygon, null);
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter) => ByPolygon(polygon, false, filter);
        public PromptSelectionResult SelectFence(Point3dCollection fence) => SelectFence(fence, null);
        public PromptSelectionResult SelectFence(Point3dCollection fence, SelectionFilter filter) => Result(Candidates().Where(e => Crosses(OutlineOf(e), fence)), filter);

        /// <summary>Runs the jig: its sampler takes a point from the input, then the jig updates.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sampler(prompts);
            if (prompts.last == PromptStatus.Cancel || status == SamplerStatus.Cancel) return new PromptResult(PromptStatus.Cancel);
            if (prompts.last == PromptStatus.Keyword) return new PromptResult(PromptStatus.Keyword, prompts.keyword);
            if (prompts.last == PromptStatus.None) return new PromptResult(PromptStatus.None);
            if (jig is EntityJig ej) ej.Update();
            else if (jig is DrawJig dj) dj.WorldDraw(new GraphicsInterface.WorldDraw());
            return new PromptPointResult(PromptStatus.OK);
        }
        /// <summary>
        /// The selection set and callback are never used: this stub only asks for a point, whereas
        /// AutoCAD calls the callback on each cursor move to transform the dragged objects.
        /// </summary>
        public PromptResult Drag(SelectionSet set, string message, DragCallback callback)
        {
            var r = GetPoint(message);
            return r;
        }
    }
    public delegate SamplerStatus DragCallback(Point3d current, ref Matrix3d transformation);
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Stand-in of the viewport drawing context: nothing is drawn.</summary>
    public partial class WorldDraw
    {
        public Geometry Geometry { get; } = new Geometry();
        /// <summary>
        /// This stub always reports false; in AutoCAD, it turns true when the user interrupts a
        /// regeneration.
        /// </summary>
        public bool RegenAbort => false;
    }
    public partial class Geometry
    {
        /// <summary>
        /// Nothing is drawn, and each call reports success.
        /// </summary>
        public bool Draw(DatabaseServices.Entity e) => true;
        public bool WorldLine(Autodesk.AutoCAD.Geometry.Point3d a, Autodesk.AutoCAD.Geometry.Point3d b) => true;
    }
    public partial class FontDescriptor
    {
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        { TypeFace = typeFace ?? ""; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class ViewTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 300;
        public double Width { get; set; } = 500;
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
    }

    public static partial class EntityDrawExtensions
    {
        /// <summary>Stand-in: an entity drawn into a jig's view draws nothing.</summary>
        public static bool WorldDraw(this Entity e, GraphicsInterface.WorldDraw draw) => true;
    }
}
