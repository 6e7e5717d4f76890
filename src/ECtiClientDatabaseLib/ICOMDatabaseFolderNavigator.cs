/*
 * COM contract for walking a folder tree: the root folders, the children of an entry ID plus store
 * ID, and a folder's parent pair returned through out BSTRs.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("1AC7F060-2ADF-4648-8974-EBCDB46BE5A0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseFolderNavigator
    {
        /// <summary>
        /// Struct marshalling returns a VARIANT as object, so the caller checks its runtime type; a
        /// VARIANT holding a SAFEARRAY arrives as an array.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRootFolders();
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetChildFolders([In, MarshalAs(UnmanagedType.BStr)] string bstrFolderID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID);
        void GetParentFolder([In, MarshalAs(UnmanagedType.BStr)] string bstrFolderEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID, [MarshalAs(UnmanagedType.BStr)] out string pbstrParentFolderEntryID, [MarshalAs(UnmanagedType.BStr)] out string pbstrParentFolderStoreID);
    }
}
