/*
 * Holds the connector's user-visible strings, each starting with an English default.
 * LoadTranslation swaps them for resource strings taken from a running application object looked
 * up by class id. When that object is not found, or the method is never called, the defaults stay
 * in use. COMAppointment reads the database name from here.
 */
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using NLog;
using System;
using System.Runtime.InteropServices;

namespace Jallavik.Client.WindowsStoreConnector
{
    class Translations
    {
        internal static string IDS_WCS_DATABASENAME { get; private set; } = "Windows";
        internal static string IDS_CONTACTS { get; private set; } = "Contacts";
        internal static string IDS_CATEGORY_CALENDAR { get; private set; } = "Calendar";
        internal static string IDS_WCS_KONTAKTLISTE { get; private set; } = "Contactlist";
        /// <summary>
        /// The text takes one format argument at {0}.
        /// </summary>
        internal static string IDS_WCS_KONTAKTLISTEN_FORMATSTRING { get; private set; } = "Contactlists:\n{0}";
        internal static string IDS_SERVER { get; private set; } = "Server";
        internal static string IDS_PATH { get; private set; } = "Path";
        internal static string IDS_EMAIL { get; private set; } = "E-Mail";
        internal static string IDS_UNKNOWN { get; private set; } = "Unknown";
        /// <summary>
        /// Returns the HRESULT of the lookup: a negative value means the defaults were kept. If
        /// anything throws, it returns that exception's HResult.
        /// </summary>
        internal static int LoadTranslation()
        {
            try
            {
                Guid ECtiAppCLSID = new Guid("7582084B-6445-4FC4-82BA-952A6036309A");
                object obj;
                int hr = NativeMethods.GetActiveObject(ref ECtiAppCLSID, IntPtr.Zero, out obj);
                // Strings are replaced only when the lookup succeeds.
                if (hr >= 0)
                {
                    IDS_WCS_DATABASENAME = ((IUIHelper)obj).LoadResString(38000);
                    IDS_CONTACTS = ((IUIHelper)obj).LoadResString((int)ResourceID.IDS_CONTACTS);
                    IDS_CATEGORY_CALENDAR = ((IUIHelper)obj).LoadResString((int)ResourceID.IDS_CATEGORY_CALENDAR);
                    IDS_WCS_KONTAKTLISTE = ((IUIHelper)obj).LoadResString(38001);
                    IDS_WCS_KONTAKTLISTEN_FORMATSTRING = ((IUIHelper)obj).LoadResString(38002);
                    IDS_SERVER = ((IUIHelper)obj).LoadResString(1261);
                    IDS_PATH = ((IUIHelper)obj).LoadResString(1343);
                    IDS_EMAIL = ((IUIHelper)obj).LoadResString(1175);
                    IDS_UNKNOWN = ((IUIHelper)obj).LoadResString((int)ResourceID.IDS_UNKNOWN);
                    Marshal.ReleaseComObject(obj);
                }
                obj = null;
                return hr;
            }
            catch (Exception ex)
            {
                // If a load throws partway through, the strings already set keep their new values
                // and the rest keep their defaults.
                return ex.HResult;
            }
        }
    }
}
