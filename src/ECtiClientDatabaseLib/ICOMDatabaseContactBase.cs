/*
 * COM contract that resolves an entry ID plus store ID against a contact object supplied by the
 * caller, and checks whether a given contact comes from the own information store.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("89639050-D9D6-4492-B1E5-AFF893369A8B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseContactBase
    {
        void GetContactByEntryID([In, MarshalAs(UnmanagedType.BStr)] string bstrEntryID, [In, MarshalAs(UnmanagedType.BStr)] string bstrEntryIDStore, [In, MarshalAs(UnmanagedType.IUnknown)] object pContact);
        void IsContactFromOwnInformationStore([In, MarshalAs(UnmanagedType.IUnknown)] object pContact);
    }
}
