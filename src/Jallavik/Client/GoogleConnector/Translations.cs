/*
 * Supplies the connector's user-visible strings. The static constructor fills English defaults,
 * and LoadTranslation can replace them with localized resources from an already running COM helper
 * object. Callers read the properties when they build messages, so text built before a successful
 * LoadTranslation stays English. If the helper cannot be reached, the defaults stay in place.
 */
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using System;
using System.Runtime.InteropServices;

namespace Jallavik.Client.GoogleConnector
{
    class Translations
    {
        /// <summary>
        /// Ensures every property is non-null even if LoadTranslation is never called or fails.
        /// </summary>
        static Translations()
        {
            IDS_GOOGLEADDIN_AUTHMSGBOX = "ProCall will now launch your default browser. To allow ProCall to access your Google account you need to log in and authorize the access.";
            ID_CANCEL = "Cancel";
            IDS_CONTACTGROUPS = "Contact groups:";
            IDS_GOOGLE_E_DECLINED = "User refused to authorize GoogleConnector.";
            IDS_GOOGLE_E_DISABLED = "Disabled by your system administrator.";
            IDS_GOOGLE_E_UNKNOWN = "Waiting for authorization.";
            IDS_GOOGLE_CALENDARPICKER_TITLE = "Select your calendars";
            IDS_GOOGLE_CALENDARPICKER_TEXT = "Select which calendars should be imported and used:";
            IDS_CONTACTS = "Contacts";
            IDS_CATEGORY_CALENDAR = "Calendar";
            IDS_UNKNOWN = "Unknown";
        }

        internal static string IDS_GOOGLEADDIN_AUTHMSGBOX { get; private set; }

        internal static string ID_CANCEL { get; private set; }

        internal static string IDS_CONTACTGROUPS { get; private set; }

        internal static string IDS_GOOGLE_E_DECLINED { get; private set; }
        internal static string IDS_GOOGLE_E_UNKNOWN { get; private set; }
        internal static string IDS_GOOGLE_E_DISABLED { get; private set; }
        internal static string IDS_GOOGLE_CALENDARPICKER_TITLE { get; private set; }
        internal static string IDS_GOOGLE_CALENDARPICKER_TEXT { get; private set; }
        internal static string IDS_CONTACTS { get; private set; }
        internal static string IDS_CATEGORY_CALENDAR { get; private set; }
        internal static string IDS_UNKNOWN { get; private set; }

        /// <summary>
        /// Passes the helper's class ID to GetActiveObject; on success it overwrites all eleven
        /// strings and releases the object. Returns the lookup HRESULT, which is non-negative on
        /// success, or the HRESULT of any exception thrown while loading.
        /// </summary>
        internal static int LoadTranslation()
        {
            try
            {
                Guid clsid = new Guid("7582084B-6445-4FC4-82BA-952A6036309A");
                object obj;

                var hresult = NativeMethods.GetActiveObject(ref clsid, new IntPtr(), out obj);
                // A non-negative HRESULT is the COM success test, so success codes other than zero
                // also proceed.
                if (hresult >= 0)
                {
                    var cUIHelper = (IUIHelper)obj;

                    // An exception partway through leaves the earlier strings translated and the
                    // later ones in English.
                    IDS_GOOGLEADDIN_AUTHMSGBOX = cUIHelper.LoadResString((int)ResourceID.ID_GOOGLEADDIN_AUTHMSGBOX);
                    IDS_CONTACTGROUPS = cUIHelper.LoadResString((int)ResourceID.IDS_CONTACTGROUPS);
                    ID_CANCEL = cUIHelper.LoadResString((int)ResourceID.ID_CANCEL);
                    IDS_GOOGLE_E_DECLINED = cUIHelper.LoadResString((int)ResourceID.IDS_GOOGLE_E_DECLINED);
                    IDS_GOOGLE_E_UNKNOWN = cUIHelper.LoadResString((int)ResourceID.IDS_GOOGLE_E_UNKNOWN);
                    IDS_GOOGLE_E_DISABLED = cUIHelper.LoadResString((int)ResourceID.IDS_GOOGLE_E_DISABLED);
                    IDS_GOOGLE_CALENDARPICKER_TITLE = cUIHelper.LoadResString((int)ResourceID.IDS_GOOGLE_CALENDARPICKER_TITLE);
                    IDS_GOOGLE_CALENDARPICKER_TEXT = cUIHelper.LoadResString((int)ResourceID.IDS_GOOGLE_CALENDARPICKER_TEXT);
                    IDS_CONTACTS = cUIHelper.LoadResString((int)ResourceID.IDS_CONTACTS);
                    IDS_CATEGORY_CALENDAR = cUIHelper.LoadResString((int)ResourceID.IDS_CATEGORY_CALENDAR);
                    IDS_UNKNOWN = cUIHelper.LoadResString((int)ResourceID.IDS_UNKNOWN);

                    Marshal.ReleaseComObject(obj);
                }
                obj = null;
                return hresult;
            }
            catch (Exception ex)
            {
                // Turns the exception into a negative HRESULT, so a failure is reported the same
                // way as a failed lookup.
                return Marshal.GetHRForException(ex);
            }
        }
    }
}
