/*
 * Registers four AutoCAD commands, each opening a tool window without blocking the editor. Two
 * commands pass a form to AutoCAD's modeless dialog call. The other two place a control inside a
 * new WPF window that is centered and sized in code. No state is kept, so every run builds a fresh
 * window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ObraRix.Forms;

// This line is not mandatory, but improves loading performances
[assembly: CommandClass(typeof(ObraRix.Tool.SheetTools))]
[assembly: ExtensionApplication(null)]
namespace ObraRix.Tool
{
    public class SheetTools{
        [CommandMethod("FloorHeightSetting")]
        public void FloorHeightSetting()
        {
            FloorHeightForm hf = new FloorHeightForm();
            // Being modeless, the command returns at once and the drawing stays editable, so
            // repeated runs open extra copies.
            Application.ShowModelessDialog(hf);
        }

        [CommandMethod("StructuralFloorHeightSetting")]
        public void StructuralFloorHeightSetting()
        {
            StructuralFloorHeightTable hf = new StructuralFloorHeightTable();
            Application.ShowModelessDialog(hf);

        }

        //批量打印
        [CommandMethod("BatchPlot")]
        public void BatchPlot()
        {
            BatchPlotControl batchPlotControl = new BatchPlotControl();
            // Show, not ShowDialog, keeps this plain host window non-blocking like the dialogs
            // above.
            System.Windows.Window window = new System.Windows.Window();
            window.Content = batchPlotControl;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 500d;
            window.Width = 500d;
            window.Show();
        }

        //自定义命令简称
        [CommandMethod("CustomCommand")]
        public void CustomCommand()
        {
            CustomCommandControl customCommandControl = new CustomCommandControl();
            System.Windows.Window window = new System.Windows.Window();
            window.Content = customCommandControl;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 500d;
            // Width and Height are device-independent units, so this window is narrower than the
            // batch-plot one.
            window.Width = 420d;
            window.Show();
        }
    }

}
