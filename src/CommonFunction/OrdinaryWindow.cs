/*
 * Declares an empty window-settings class with no members.
 */
using System.Web;
//图纸中普通窗标高属性
namespace ObraRix.CommonFunction
{
    public class OrdinaryWindow
    {
    }
}
