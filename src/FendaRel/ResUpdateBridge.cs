/*
 * Each getter calls the Bridger handler registered under its own name, passes the language name,
 * then returns a static field. The value is current only if that handler writes the field before
 * Call returns. With no handler registered, the last stored value or the field's default is
 * returned.
 */
namespace FendaRel
{
    public class ResUpdateBridge
    {
        public static float fLanguageDownloadProgress;
        public static long lLanguageDownloadRemainder;
        public static long lLanguageDownloadTotalSize;
        public static bool bIsNationLangValid;

        public static void GoAppStore()
        {
            Bridger.Call("GoAppStore", null);
        }

        public static float GetLanguageDownloadProgress(string languageName)
        {
            Bridger.Call("GetLanguageDownloadProgress", languageName);
            return fLanguageDownloadProgress;
        }

        public static long GetLanguageDownloadRemainder(string languageName)
        {
            Bridger.Call("GetLanguageDownloadRemainder", languageName);
            return lLanguageDownloadRemainder;
        }

        public static long GetLanguageDownloadTotalSize(string languageName)
        {
            Bridger.Call("GetLanguageDownloadTotalSize", languageName);
            return lLanguageDownloadTotalSize;
        }

        public static bool IsNationLangValid(string languageName)
        {
            Bridger.Call("IsNationLangValid", languageName);
            return bIsNationLangValid;
        }
    }
}
