using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcadHost;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObraRix.Tests
{
    /// <summary>Starts the plug-in once in the host, as AutoCAD would; each test then works on a drawing of its own.</summary>
    public static class Cad
    {
        private static readonly StringWriter startOutput = new StringWriter();
        private static bool started;

        public static string StartOutput { get { Start(); return startOutput.ToString(); } }

        public static void Start()
        {
            if (started) return;
            started = true;
            CommandLine.Out = startOutput;
            Host.Start(typeof(ObraRix.App).Assembly.Location, null);
        }

        /// <summary>Opens a drawing (hand-written XML text, or a new one when null) and makes it active.</summary>
        public static Document Open(string drawingXml = null)
        {
            Start();
            string path = null;
            if (drawingXml != null)
            {
                path = Path.Combine(Path.GetTempPath(), "obrarix-" + Guid.NewGuid().ToString("N") + ".dwg");
                File.WriteAllText(path, drawingXml);
            }
            return Application.DocumentManager.Open(path);
        }

        /// <summary>Runs the lines through the host's command loop and returns what it printed.</summary>
        public static string Run(params string[] lines)
        {
            Start();
            var output = new StringWriter();
            CommandLine.Out = output;
            var queue = new Queue<string>(lines);
            Host.Run(() => queue.Count > 0 ? queue.Dequeue() : null);
            return output.ToString();
        }

        /// <summary>The entities of the active drawing's model space.</summary>
        public static List<Entity> Entities()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                return ms.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
            }
        }

        public static LayerTableRecord Layer(string name)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
                return (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
        }
    }
}
