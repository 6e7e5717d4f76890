/*
 * Reads the EnableWCS setting from a running application object looked up by class id, and treats
 * the feature as enabled when that object cannot be found.
 */
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using System;
using System.Runtime.InteropServices;

namespace Jallavik.Client.WindowsStoreConnector
{
    static class Helper
    {
        internal static bool IsWCSRegistryKeyEnabled()
        {
            Guid ECtiAppCLSID = new Guid("1E8D5966-7D0A-4444-AAE2-BBD08B58579F");

            object app;
            var hr = NativeMethods.GetActiveObject(ref ECtiAppCLSID, IntPtr.Zero, out app);
            bool result = true;
            // The setting is only read when the lookup returns a non-negative HRESULT; otherwise
            // result keeps its default of true.
            if (hr >= 0)
            {
                result = ((IMainSettings)app).GetSettingsDWORD("EnableWCS", 1, true, 0, 1) != 0;
                Marshal.ReleaseComObject(app);
            }

            app = null;
            return result;
        }
    }
}
