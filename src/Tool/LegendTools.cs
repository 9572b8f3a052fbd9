/*
 * Registers four AutoCAD commands, each creating a GalleryControl for a different fixed subfolder
 * of the legend library under the configured root path. All of them share one configuration,
 * loaded once for the class.
 */
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using ObraRix.CommonFunction;
using ObraRix.Forms.UserControls;
using Application = System.Windows.Forms.Application;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ObraRix.Tool
{
    public class LegendTools
    {
        /// <summary>
        /// Loaded when the class is first used. The subfolder text is appended directly with no
        /// separator, so Path must end with a backslash.
        /// </summary>
        static PeltetixConfig config = XMLFileComFun.LoadXML(true);
        #region BIM命令
        /// <summary>
        /// The string given to CommandMethod is the command name typed in AutoCAD.
        /// </summary>
        [CommandMethod("ArchGallery")]
        public void  ArchGallery()
        {
            GalleryControl uc = new GalleryControl(config.Path + "图例库\\建筑");
        }

        [CommandMethod("StructGallery")]
        public void StructGallery()
        {
            GalleryControl uc = new GalleryControl(config.Path +  "图例库\\结构");
        }
        [CommandMethod("MachineGallery")]
        public void MachineGallery()
        {
            GalleryControl uc = new GalleryControl(config.Path +  "图例库\\机电");
        }
        [CommandMethod("OtherGallery")]
        public void OtherGallery()
        {
            GalleryControl uc = new GalleryControl(config.Path +  "图例库\\其他");
        }

        #endregion
    }
}
