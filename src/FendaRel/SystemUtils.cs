using System.Collections.Generic;

namespace FendaRel
{
    /// <summary>
    /// Device details for iOS builds. Brand and manufacturer are fixed strings, and the rest come
    /// from IOSUtils.
    /// </summary>
    public class SystemUtils
    {
        static public string GetDeviceBrand()
        {
            return "Apple";
        }

        static public string GetDeviceManfacturer()
        {
            return "Apple";
        }

        static public string GetSystemModel()
        {
            return IOSUtils.GetDeviceModel();
        }

        /// <summary>
        /// Returns the version of the system.
        /// </summary>
        static public string GetSystemVersion()
        {
            return IOSUtils.GetOSVersion();
        }

        /// <summary>
        /// Returns the language of the system.
        /// </summary>
        static public string GetSystemLanguage()
        {
            return IOSUtils.GetSystemLanguage();
        }
        /// <summary>
        /// 获取可用sd卡列表，至少大于16M（有的手机读取出来很小的size）
        /// </summary>
        static public List<StorageInfo> getVolume()
        {
            return null;
        }
    }
}
