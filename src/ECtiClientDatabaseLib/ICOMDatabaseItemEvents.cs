/*
 * Callback sink a caller implements and passes to the contact inspector; OnWrite delivers flags
 * and the item as IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("D77FC766-E1F2-4526-8DEC-14338B9D7152")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseItemEvents
    {
        void OnWrite([In] int lFlags, [In, MarshalAs(UnmanagedType.IUnknown)] object pItem);
    }
}
