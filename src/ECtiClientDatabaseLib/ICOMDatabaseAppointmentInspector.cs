/*
 * Declares calls that create an appointment from a raw COM object plus an attendee list passed as
 * a VARIANT, open an appointment, and check inspector availability.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("134D3753-1F6B-4F41-8199-EA1C459CD84B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseAppointmentInspector
    {
        void CreateAppointment([In, MarshalAs(UnmanagedType.IUnknown)] object pAppointment, [In, MarshalAs(UnmanagedType.Struct)] object bstrListAttendees);
        void OpenAppointment([In, MarshalAs(UnmanagedType.IUnknown)] object pAppointment);
        /// <summary>
        /// Returns nothing, so availability can only be signalled by a success or failure HRESULT.
        /// </summary>
        void IsAppointmentInspectorAvailable();
    }
}
