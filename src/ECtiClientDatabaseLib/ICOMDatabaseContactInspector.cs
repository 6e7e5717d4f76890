/*
 * COM contract for creating or opening a contact in the database's own editor; the caller hands in
 * an ICOMDatabaseItemEvents sink whose OnWrite carries flags and the item.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("1549E219-B49F-47F2-B4C8-BDADFF20C8CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseContactInspector
    {
        void CreateContact([In, MarshalAs(UnmanagedType.IUnknown)] object pContact, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID, [In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseItemEvents pEventSinkHandler);
        /// <summary>
        /// The result is void, so the answer is the HRESULT alone: a failing code surfaces as a
        /// COMException, and any success code, S_FALSE included, returns normally.
        /// </summary>
        void IsContactFieldAvailable([In] uint ulPropertyTag, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrFolderStoreID);
        void IsContactInspectorAvailable();
        void OpenContact([In, MarshalAs(UnmanagedType.IUnknown)] object pContact, [In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseItemEvents pEventSinkHandler);
    }
}
