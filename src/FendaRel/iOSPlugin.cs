using System.Runtime.InteropServices;

namespace FendaRel
{
    public class iOSPlugin
    {
        /// <summary>
        /// Writes the line to the native log.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void NSLog(string message);
    }
}
