// Stand-in only (no AutoCAD API): AutoCAD's command line. It holds the registered commands, takes
// input lines (from the host's console or a test), runs text sent by SendStringToExecute after the
// current command, answers the Lisp toolbox as a stand-in, and has the host's own LIST and SAVEAS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class CommandLine
    {
        private static readonly Dictionary<string, Action> commands = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private static readonly LinkedList<string> pendingInput = new LinkedList<string>();
        private static readonly Queue<string> sent = new Queue<string>();
        private static readonly List<string> lispLoaded = new List<string>();
        private static bool running;

        /// <summary>Where prompts read their next line; null is the end of input.</summary>
        public static Func<string> Input { get; set; } = () => null;
        public static TextWriter Out { get; set; } = Console.Out;
        public static IReadOnlyList<string> LoadedLispFiles => lispLoaded;

        public static void Register(string globalName, Action run) => commands[globalName] = run;
        public static void Reset() { commands.Clear(); pendingInput.Clear(); sent.Clear(); lispLoaded.Clear(); }

        internal static string ReadInput()
        {
            if (pendingInput.Count > 0) { var s = pendingInput.First.Value; pendingInput.RemoveFirst(); return s; }
            return Input();
        }

        internal static void Send(string text)
        {
            sent.Enqueue(text);
            if (!running) RunSent();
        }

        /// <summary>Runs what SendStringToExecute queued.</summary>
        public static void RunSent()
        {
            while (sent.Count > 0)
            {
                var text = sent.Dequeue();
                if (text.TrimStart().StartsWith("("))
                {
                    foreach (Match m in Regex.Matches(text, @"\(\s*vl-load-all\s+""([^""]*)""\s*\)")) LoadLisp(m.Groups[1].Value);
                    continue;
                }
                var tokens = text.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0) continue;
                // Tokens after the command name answer its prompts (a space is Enter).
                var node = pendingInput.First;
                foreach (var t in tokens.Skip(1)) { if (node == null) pendingInput.AddLast(t); else pendingInput.AddBefore(node, t); }
                Execute(tokens[0]);
            }
        }

        private static void LoadLisp(string file)
        {
            if (!File.Exists(file)) { Out.WriteLine("; error: LOAD failed: \"" + file + "\""); return; }
            lispLoaded.Add(file);
            Out.WriteLine("Lisp loaded: " + file);
        }

        internal static ResultBuffer CallLisp(string function)
        {
            if (lispLoaded.Count == 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "; error: no function definition: " + function.ToUpperInvariant());
            Out.WriteLine("Lisp function called: " + function.ToUpperInvariant());
            return new ResultBuffer(new TypedValue(5019));
        }

        /// <summary>Runs one command line. Returns false for QUIT.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return true;
            if (line.StartsWith("(")) { Send(line); return true; }
            var parts = line.Split(new[] { ' ' }, 2);
            var name = parts[0].TrimStart('_', '.', '-', '\'');
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            var doc = Application.DocumentManager.MdiActiveDocument;
            switch (name.ToUpperInvariant())
            {
                case "QUIT": return false;
                case "LIST": List(doc); return true;
                case "SAVEAS":
                    var path = arg.Length > 0 ? arg : ReadInput();
                    if (!string.IsNullOrEmpty(path)) { doc.Database.SaveAs(path, DwgVersion.Current); doc.Name = path; Out.WriteLine("Saved " + path); }
                    return true;
            }
            if (!commands.TryGetValue(name, out var run))
            {
                if (lispLoaded.Count > 0 && Regex.IsMatch(name, "^[A-Za-z0-9_]+$")) { CallLisp("C:" + name); return true; }
                Out.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".");
                return true;
            }
            if (arg.Length > 0) pendingInput.AddFirst(arg);
            doc?.RaiseCommandWillStart(name.ToUpperInvariant());
            running = true;
            try { run(); }
            catch (Exception e)
            {
                var inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Out.WriteLine("Exception in command " + name.ToUpperInvariant() + ": " + inner.GetType().FullName + ": " + inner.Message);
            }
            finally { running = false; }
            doc?.RaiseCommandEnded(name.ToUpperInvariant());
            RunSent();
            return true;
        }

        private static string F(double d) => Math.Round(d, 4).ToString(CultureInfo.InvariantCulture);
        private static string P(Point3d p) => "(" + F(p.X) + "," + F(p.Y) + "," + F(p.Z) + ")";

        /// <summary>The host's LIST: layers with their states, then every entity of the current space.</summary>
        public static void List(Document doc)
        {
            var db = doc.Database;
            var layers = (LayerTable)db.Lookup(db.LayerTableId.handle);
            var current = db.Clayer;
            foreach (var l in layers.Records.OfType<LayerTableRecord>())
                Out.WriteLine("Layer " + l.Name + (l.ObjectId == current ? " current" : "") + (l.IsOff ? " off" : " on") + (l.IsFrozen ? " frozen" : "") + (l.IsLocked ? " locked" : "")
                    + " color=" + l.Color + " linetype=" + ((l.LinetypeObjectId.Object as LinetypeTableRecord)?.Name ?? "") + " lineweight=" + l.LineWeight
                    + " transparency=" + l.Transparency.Alpha + (l.IsPlottable ? "" : " noplot") + (l.Description.Length > 0 ? " description=" + l.Description : ""));
            var space = (BlockTableRecord)db.Lookup(db.CurrentSpaceId.handle);
            foreach (var e in space.Entities) Out.WriteLine(Describe(e, db));
        }

        /// <summary>One line for an entity: handle, type, layer, colour, geometry, text, block and attributes, table cells.</summary>
        public static string Describe(Entity e, Database db)
        {
            var sb = new StringBuilder();
            sb.Append(e.Handle).Append(' ').Append(e.GetType().Name).Append(" layer=").Append(e.Layer);
            if (!e.Color.IsByLayer) sb.Append(" color=").Append(e.Color);
            switch (e)
            {
                case Line l: sb.Append(" from=").Append(P(l.StartPoint)).Append(" to=").Append(P(l.EndPoint)); break;
                case Polyline pl:
                    sb.Append(pl.Closed ? " closed" : "").Append(" vertices=");
                    for (int i = 0; i < pl.NumberOfVertices; i++) sb.Append(i > 0 ? ";" : "").Append(P(pl.GetPoint3dAt(i))).Append(pl.GetBulgeAt(i) != 0 ? "b" + F(pl.GetBulgeAt(i)) : "");
                    break;
                case Circle c: sb.Append(" center=").Append(P(c.Center)).Append(" radius=").Append(F(c.Radius)); break;
                case Arc a: sb.Append(" center=").Append(P(a.Center)).Append(" radius=").Append(F(a.Radius)).Append(" angles=").Append(F(a.StartAngle)).Append(",").Append(F(a.EndAngle)); break;
                case Ellipse el: sb.Append(" center=").Append(P(el.Center)).Append(" major=").Append(el.MajorAxis).Append(" ratio=").Append(F(el.RadiusRatio)); break;
                case Spline sp: sb.Append(" fitpoints=").Append(sp.NumFitPoints).Append(" from=").Append(P(sp.StartPoint)).Append(" to=").Append(P(sp.EndPoint)); break;
                case TextBase t:
                    if (t is AttributeDefinition ad) sb.Append(" tag=").Append(ad.Tag);
                    sb.Append(" at=").Append(P(t.Position)).Append(" height=").Append(F(t.Height)).Append(" rotation=").Append(F(t.Rotation)).Append(" text=\"").Append(t.TextString).Append('"');
                    break;
                case MText m: sb.Append(" at=").Append(P(m.Location)).Append(" height=").Append(F(m.TextHeight)).Append(" text=\"").Append(m.Contents.Replace("\n", "\\P")).Append('"'); break;
                case BlockReference br when !(e is IListable):
                    sb.Append(" block=").Append(br.Name).Append(" at=").Append(P(br.Position)).Append(" rotation=").Append(F(br.Rotation)).Append(" scale=").Append(br.ScaleFactors);
                    foreach (ObjectId id in br.AttributeCollection) if (id.Object is AttributeReference ar) sb.Append(' ').Append(ar.Tag).Append("=\"").Append(ar.TextString).Append('"');
                    foreach (var p in br.DynamicBlockReferencePropertyCollection) sb.Append(" [").Append(p.PropertyName).Append('=').Append(Convert.ToString(p.Value, CultureInfo.InvariantCulture)).Append(']');
                    break;
                case Hatch h: sb.Append(" pattern=").Append(h.PatternName).Append(" scale=").Append(F(h.PatternScale)).Append(" loops=").Append(h.NumberOfLoops); break;
                case Dimension d: sb.Append(" measurement=").Append(F(d.Measurement)).Append(" text=\"").Append(d.ShownText).Append('"'); break;
                case DBPoint pt: sb.Append(" at=").Append(P(pt.Position)); break;
                default:
                    if (e is IListable listable) sb.Append(listable.Describe());
                    break;
            }
            return sb.ToString();
        }
    }

    /// <summary>Stand-in only: an entity that describes itself in LIST.</summary>
    public interface IListable { string Describe(); }
}
