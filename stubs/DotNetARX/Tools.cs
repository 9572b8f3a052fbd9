// Replacement of the DotNetARX helper library (outside code): only the members the plug-in calls.
namespace DotNetARX
{
}
