/*
 * Callback interface for the sink handed to AttachAppointmentNotify; it receives each reloaded
 * appointment collection as a raw IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("EAC930E1-3F7E-45DF-8882-D66250119588")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseAppointmentNotify
    {
        void OnAppointmentsReload([In, MarshalAs(UnmanagedType.IUnknown)] object pAppointments);
    }
}
