/*
 * Keeps the add-in's per-user settings in the registry under
 * HKEY_CURRENT_USER\Software\FormworkDesignAssist. soft_root opens that key or creates it, and
 * host does the same for its host subkey. The accessors read and write string values there, such
 * as select_name and OAName, always through the host key. A value that is missing or not a string
 * comes back as null, because of the as string cast.
 */
using Microsoft.Win32;

namespace ObraRix.CommonFunction
{
    class RegistryEditor
    {

        public static string select_host_name()
        {
            RegistryKey rk = host(true);
            return rk.GetValue("select_name") as string;
        }

        public static Microsoft.Win32.RegistryKey soft_root(bool writeable)
        {
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\FormworkDesignAssist", writeable);
            if (rk != null)
                return rk;

            RegistryKey parent = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            // When the product key does not exist yet, it is created under Software, and the new
            // key is returned.
            return parent.CreateSubKey("FormworkDesignAssist");
        }

        public static Microsoft.Win32.RegistryKey host(bool writeable)
        {
            RegistryKey rk = soft_root(true);
            RegistryKey host = rk.OpenSubKey("host", writeable);
            if (host != null)
                return host;
            // A host subkey that is missing is created on first use, so the accessors always get a
            // key.
            return rk.CreateSubKey("host");
        }


        public static string GetOAName(bool writeable)
        {
            RegistryKey rk = host(true);
            return rk.GetValue("OAName") as string;
        }

        public static void SetOAName(string OAName)
        {
            RegistryKey rk = host(true);
            rk.SetValue("OAName", OAName);
        }


    }
}
