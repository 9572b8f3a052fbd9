/*
 * Declares an empty BayWindow class with no members or behaviour.
 */
namespace ObraRix.CommonFunction
{
    public class BayWindow
    {
    }
}
