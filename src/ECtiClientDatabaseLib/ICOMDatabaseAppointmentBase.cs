/*
 * Lets a caller register an appointment-notify sink with a day span and an appointment collection
 * passed as a raw IUnknown. The same sink is later unregistered by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("B792EFB1-C6CD-4B95-B543-3A26AFCFF995")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseAppointmentBase
    {
        void AttachAppointmentNotify([In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseAppointmentNotify pAppointmentNotify, [In] int lDaysSpan, [In, MarshalAs(UnmanagedType.IUnknown)] object pAppointments);
        void DetachAppointmentNotify([In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseAppointmentNotify pAppointmentNotify);
    }
}
