/*
 * COM contract through which the host asks a database add-in whether a calendar folder exists, and
 * opens either its own calendar or the calendar of a contact passed as IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("C4652F6E-A4EC-44DA-8CD4-7AB74750A724")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseCalendarFolder
    {
        void IsCalendarFolderAvailable();
        void IsOpenUserCalendarFolderAllowed([In, MarshalAs(UnmanagedType.IUnknown)] object pContact);
        void OpenCalendarFolder();
        void OpenUserCalendarFolder([In, MarshalAs(UnmanagedType.IUnknown)] object pContact);
    }
}
