// Replacement of the DotNetARX helper library (outside code): the application's preferences.
using Autodesk.AutoCAD.ApplicationServices;

namespace DotNetARX
{
    public static class Preferences
    {
        public static AcadPreferencesDisplay Display => ((AcadPreferences)Application.Preferences).Display;
    }
}
