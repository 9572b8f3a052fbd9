// Replacement of the DotNetARX helper library (outside code): plot settings with the device and
// style lists, the plot progress steps and a database's document, only the members the plug-in calls.
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;

namespace DotNetARX
{
    /// <summary>A layout's plot settings; the stand-in's devices are none and the PDF plotter, which plots to a file.</summary>
    public partial class PlotSettingsEx : PlotSettings
    {
        public PlotSettingsEx(Layout layout) : base(layout.ModelType)
        {
            PlotConfigurationName = layout.PlotConfigurationName;
            CurrentStyleSheet = layout.CurrentStyleSheet;
        }
        public List<string> DeviceList => new List<string> { "None", "DWG To PDF.pc3" };
        public List<string> ColorDependentPlotStyles => new List<string> { "acad.ctb", "monochrome.ctb" };
        public bool IsPlotToFile => PlotConfigurationName == "DWG To PDF.pc3";
    }

    public static partial class PlotTools
    {
        public static void StartPlotProgress(PlotProgressDialog plotDlg, bool isPreview) { plotDlg.PlotProgressPos = 0; }
        public static void StartSheetProgress(PlotProgressDialog plotDlg) { plotDlg.SheetProgressPos = 0; }
        public static void EndSheetProgress(PlotProgressDialog plotDlg) { plotDlg.SheetProgressPos = 100; }
        public static void EndPlotProgress(PlotProgressDialog plotDlg)
        {
            plotDlg.PlotProgressPos = 100;
            plotDlg.OnEndPlot();
            plotDlg.Dispose();
        }
    }

    public static partial class Tools
    {
        public static Document GetDocument(this Database db) => Application.DocumentManager.GetDocument(db);
    }
}
