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
            Application.ShowModelessDialog(hf);
        }

        [CommandMethod("StructuralFloorHeightSetting")]
        public void StructuralFloorHeightSetting()
        {
            StructuralFloorHeightTable hf = new StructuralFloorHeightTable();
            Application.ShowModelessDialog(hf);

        }
    }

}
