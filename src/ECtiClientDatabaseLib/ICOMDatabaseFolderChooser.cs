/*
 * Shows a folder choice for a folder type over a parent window; the ID pair is ref, so the
 * caller's values go in and may come back replaced.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("4764DA2C-5F2D-4F70-B706-07CBC0E5638A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseFolderChooser
    {
        void OpenFolderChooser([In] int lFolderType, [In] int lhWndParent, [MarshalAs(UnmanagedType.BStr)] ref string pbstrFolderEntryID, [MarshalAs(UnmanagedType.BStr)] ref string pbstrFolderStoreID);
    }
}
