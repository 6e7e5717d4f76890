/*
 * Holds the connector's database id. It reports the Windows Store connector as enabled only when
 * the EnableWindowsStore registry value is exactly 1, and returns false if the read throws.
 */
using Jallavik.Client.DatabaseAddinCommons;
using NLog;
using System;

namespace Jallavik.Client.WindowsStoreConnector
{
    static class Statics
    {
        internal const string DB_ID = "DB38";
        public static bool IsWindowsStoreEnabled
        {
            get
            {
                try
                {
                    return PCObjectModel.GetRegistryDWORD("EnableWindowsStore", 0, true, 0, 0) == 1;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
