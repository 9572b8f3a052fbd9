// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.PlottingServices, .DatabaseServices, .Geometry):
// plot settings, the layout manager, the plot progress dialog, the publish engine and the 2d point
// arithmetic of a plot window, only the members the plug-in calls. AutoCAD itself is not rebuilt:
// a plot to file writes a small text file (a name without extension gets ".pdf") listing each
// sheet's device, style and window.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Geometry
{
    public static partial class PointArrays
    {
        public static double[] ToArray(this Point3d p) => new[] { p.X, p.Y, p.Z };
    }
    public partial struct Point2d
    {
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    }
    public partial struct Vector2d
    {
        public static Vector2d operator /(Vector2d v, double d) => new Vector2d(v.X / d, v.Y / d);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents2d
    {
        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
        public Extents2d(double minX, double minY, double maxX, double maxY) { MinPoint = new Point2d(minX, minY); MaxPoint = new Point2d(maxX, maxY); }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public enum PlotType { Display = 0, Extents = 1, Limits = 2, View = 3, Window = 4, Layout = 5 }

    public partial class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType) { ModelType = modelType; }
        public bool ModelType { get; }
        public string PlotConfigurationName { get; set; } = "None";
        public string CurrentStyleSheet { get; set; } = "";
        public PlotType PlotType { get; set; } = PlotType.Layout;
        public Extents2d PlotWindowArea { get; set; }
    }

    public partial class ResultBuffer
    {
        public IntPtr UnmanagedObject => IntPtr.Zero;
    }

    /// <summary>The layouts of the working drawing; the current one is that of the current space.</summary>
    public partial class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();
        private static Database Db => HostApplicationServices.WorkingDatabase;
        public string CurrentLayout => ((Layout)((BlockTableRecord)Db.CurrentSpaceId.Object).LayoutId.Object).LayoutName;
        public ObjectId GetLayoutId(string name) => ((DBDictionary)Db.LayoutDictionaryId.Object).GetAt(name);
    }
}

namespace Autodesk.AutoCAD.PlottingServices
{
    public enum PlotMessageIndex { DialogTitle = 0, CancelJobButtonMessage = 1, CancelSheetButtonMessage = 2, SheetSetProgressCaption = 3, SheetProgressCaption = 4, Status = 5 }
    public enum PreviewEndPlotStatus { Normal = 0, Plot = 1, Cancel = 2, Next = 3, Previous = 4 }
    public enum MatchingPolicy { MatchDisabled = 1, MatchEnabled = 2, MatchEnabledCustom = 3, MatchEnabledTmpCustom = 4 }

    /// <summary>The progress dialog: its title goes to the command line.</summary>
    public partial class PlotProgressDialog : Runtime.DisposableWrapper
    {
        public PlotProgressDialog(bool isPreview, int numberOfSheets, bool showCancelSheetButton) { }
        public void set_PlotMsgString(PlotMessageIndex index, string message) { if (index == PlotMessageIndex.DialogTitle) CommandLine.Out.WriteLine(message); }
        public int PlotProgressPos { get; set; }
        public int SheetProgressPos { get; set; }
        public void OnEndPlot() { }
    }

    public partial class PlotInfo
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
    }

    public partial class PlotInfoValidator
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }
        public void Validate(PlotInfo info) { }
    }

    public partial class PlotPageInfo { }
    public partial class PreviewEndPlotInfo { public PreviewEndPlotStatus Status { get; set; } }

    public static partial class PlotFactory
    {
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
    }

    /// <summary>Collects the document's sheets and, when it plots to a file, writes them there at EndDocument.</summary>
    public partial class PlotEngine : Runtime.DisposableWrapper
    {
        private string fileName;
        private readonly List<string> sheets = new List<string>();
        public void BeginPlot(PlotProgressDialog dialog, object parameters) { }
        public void BeginDocument(PlotInfo info, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            this.fileName = plotToFile ? fileName : null;
            sheets.Add("plot of " + documentName + ", copies " + copies);
        }
        public void BeginPage(PlotPageInfo pageInfo, PlotInfo info, bool lastPage, object parameters)
        {
            var s = info.OverrideSettings;
            sheets.Add("sheet " + sheets.Count + ": " + s.PlotConfigurationName + " " + s.CurrentStyleSheet + " " + s.PlotType + " " + s.PlotWindowArea);
        }
        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }
        public void EndDocument(object parameters)
        {
            if (fileName != null) File.WriteAllLines(Path.HasExtension(fileName) ? fileName : fileName + ".pdf", sheets);
        }
        public void EndPlot(object parameters) { }
        public void Destroy() { }
    }
}
