using System.Runtime.InteropServices;
using ECtiClientDatabaseLib;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public static class PCObjectModel
    {
        const string UIHelperCLSID = "CLSID:432FED4F-B413-4040-A10F-ED92969A2AC0:!UIHelper";

        static object _ptrUIHelper = null;

        /// <summary>
        /// Gets a string from the client settings
        /// </summary>
        /// <param name="key">the address of string in the registry</param>
        /// <returns>the stored string</returns>
        public static string GetRegistryString(string key)
        {
            object instance;
            System.Guid rclsid = new System.Guid("1E8D5966-7D0A-4444-AAE2-BBD08B58579F");

            if (NativeMethods.GetActiveObject(ref rclsid, System.IntPtr.Zero, out instance) >= 0)
            {
                return ((IMainSettings)instance).GetSettingsString(key, "", true);
            }
            return "";
        }

        /// <summary>
        /// Gets a DWORD from the client settings
        /// </summary>
        /// <param name="key">Registry path</param>
        /// <param name="dwDefault">The default value</param>
        /// <param name="bUserValue">Saved in the user profile</param>
        /// <param name="dwMinValue">The minimum value </param>
        /// <param name="dwMaxValue">The maximum value</param>
        /// <returns>the stored value or the default</returns>
        public static int GetRegistryDWORD(string key, int dwDefault, bool bUserValue = true, int dwMinValue = 0, int dwMaxValue = 0)
        {
            object instance;
            System.Guid rclsid = new System.Guid("1E8D5966-7D0A-4444-AAE2-BBD08B58579F");
            if (NativeMethods.GetActiveObject(ref rclsid, System.IntPtr.Zero, out instance) >= 0)
            {
                return ((IMainSettings)instance).GetSettingsDWORD(key, dwDefault, bUserValue, dwMinValue, dwMaxValue);
            }
            return dwDefault;
        }

        /// <summary>
        /// Opens the folder selector
        /// </summary>
        /// <param name="pFolderChooserNavigator">The folder chooser navigator</param>
        /// <param name="lhWndParent">The parent window handle</param>
        /// <param name="pbstrFolderID">Folder ID</param>
        /// <param name="pbstrFolderStoreID">Store ID of Folder</param>
        /// <param name="lFolderType">Type of folder</param>
        /// <param name="bAllowStores">Whether stores may be selected</param>
        public static void OpenFolderChooser(ICOMDatabaseFolderNavigator pFolderChooserNavigator, int lhWndParent, ref string pbstrFolderID, ref string pbstrFolderStoreID, int lFolderType, bool bAllowStores)
        {
            System.Runtime.InteropServices.ComTypes.BIND_OPTS bind_Opts = default(System.Runtime.InteropServices.ComTypes.BIND_OPTS);

            if (_ptrUIHelper == null)
                _ptrUIHelper = NativeMethods.CoGetObject(UIHelperCLSID, ref bind_Opts, typeof(IUIHelper).GUID);

            if (_ptrUIHelper == null)
                throw Marshal.GetExceptionForHR(-1);

            try
            {
                ((IUIHelper)_ptrUIHelper).OpenFolderChooser(pFolderChooserNavigator, lhWndParent, ref pbstrFolderID, ref pbstrFolderStoreID, lFolderType, bAllowStores);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                if (e.ErrorCode == unchecked((int)0x80004004) /*E_ABORT*/)
                    return;
                else
                    throw;
            }
        }

        public static string GetOEMString(int id)
        {
            System.Runtime.InteropServices.ComTypes.BIND_OPTS bind_Opts = default(System.Runtime.InteropServices.ComTypes.BIND_OPTS);

            object ptrUIHelper = NativeMethods.CoGetObject(UIHelperCLSID, ref bind_Opts, typeof(IUIHelper).GUID);

            if (ptrUIHelper == null)
                throw Marshal.GetExceptionForHR(-1);

            string result = ((IUIHelper)ptrUIHelper).LoadOEMString(id);

            Marshal.ReleaseComObject(ptrUIHelper);

            return result;
        }

        public static string GetCurrentUserEmail(out string error)
        {
            error = null;
            try
            {
                System.Runtime.InteropServices.ComTypes.BIND_OPTS bind_Opts = default(System.Runtime.InteropServices.ComTypes.BIND_OPTS);

                MSDAOSP.OLEDBSimpleProvider osp = (MSDAOSP.OLEDBSimpleProvider)NativeMethods.CoGetObject("CLSID:432FED4F-B413-4040-A10F-ED92969A2AC0:!Contact:Me:", ref bind_Opts, typeof(IECOMContacts).GUID);
                return osp.getVariant(1, 29, MSDAOSP.OSPFORMAT.OSPFORMAT_RAW) as string;
            }
            catch (System.Exception ex)
            {
                error = ex.Message;
            }
            return null;
        }

    }

}
