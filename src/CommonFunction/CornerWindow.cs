/*
 * Empty class; DWStandard holds one as its corner-window setting.
 */
namespace ObraRix.CommonFunction
{
    public class CornerWindow
    {
    }
}
