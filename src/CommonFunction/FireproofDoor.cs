/*
 * Declares an empty public class with no fields or methods.
 */
using System.Security.Policy;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace ObraRix.CommonFunction
{
    public class FireproofDoor
    {

    }
}
