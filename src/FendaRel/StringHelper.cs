/*
 * Registers a managed callback with native code through an "__Internal" import, for statically
 * linked native code. Constructing a StringHelper performs the registration. When native code
 * calls back, the string is stored in strTemp and returned unchanged. The delegate is held in a
 * static field so it stays reachable while native code holds it.
 */
using System;
using System.Runtime.InteropServices;

namespace FendaRel
{
    public class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute()
        {

        }
    }

    public class StringHelper
    {
        public delegate string StringDelegate(string message);

        [DllImport("__Internal")]
        public static extern void RegisterStringCallback(StringDelegate stringDelegate);

        [MonoPInvokeCallback]
        private static string CreateString(string cString)
        {
            strTemp = cString;
            return cString;
        }
        private static StringDelegate stringDelegate = new StringDelegate(CreateString);
        public static string strTemp;

        public StringHelper()
        {
            RegisterStringCallback(stringDelegate);
        }
    }
}
