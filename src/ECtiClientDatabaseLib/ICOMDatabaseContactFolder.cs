/*
 * COM contract for checking that a contact folder exists and for opening it for a contact passed
 * as IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("5BF5C47C-7902-41E7-A70A-CB29582DE908")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseContactFolder
    {
        void IsContactFolderAvailable();
        void OpenContactFolder([In, MarshalAs(UnmanagedType.IUnknown)] object pContact);
    }
}
