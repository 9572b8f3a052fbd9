/*
 * Placeholder class with no members or behavior yet.
 */
namespace ObraRix.CommonFunction
{
    public class SlidingDoor
    {
    }
}
