/*
 * COM contract for folder lookups keyed by an entry ID plus store ID pair: the default folder of a
 * numeric type, folder and store names, the folder type, and a chooser object.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("9E4FFF21-D778-43AA-8D99-F8BABA630BB7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseFolderBase
    {
        /// <summary>
        /// Both IDs come back as out BSTRs and together name the folder; the later calls, such as
        /// GetFolderName, need both strings.
        /// </summary>
        void GetDefaultFolder([In] int lFolderType, [MarshalAs(UnmanagedType.BStr)] out string pbstrFolderEntryID, [MarshalAs(UnmanagedType.BStr)] out string pbstrFolderStoreID);
        void GetFolderName([In, MarshalAs(UnmanagedType.BStr)] string bstrFolderEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID, [MarshalAs(UnmanagedType.BStr)] out string pbstrFolderName, [MarshalAs(UnmanagedType.BStr)] out string pbstrStoreName);
        [return: MarshalAs(UnmanagedType.Interface)]
        ICOMDatabaseFolderChooser GetFolderChooser();
        void GetFolderType([In, MarshalAs(UnmanagedType.BStr)] string bstrFolderEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID, out int plFolderType);
    }
}
