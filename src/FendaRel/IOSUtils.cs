/*
 * Exposes three native functions that return the device model, OS version and system language as
 * strings, bound through Unity's __Internal import for statically linked code.
 */
using System.Runtime.InteropServices;

namespace FendaRel
{
    /// <summary>
    /// Device details from the native plugin.
    /// </summary>
    public class IOSUtils
    {
        [DllImport("__Internal")]
        public static extern string GetDeviceModel();

        [DllImport("__Internal")]
        public static extern string GetOSVersion();

        [DllImport("__Internal")]
        public static extern string GetSystemLanguage();
    }
}
