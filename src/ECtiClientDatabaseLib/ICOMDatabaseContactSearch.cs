/*
 * COM contract that adds a search node for a parent window given as an int and returns it as an
 * ICOMDatabaseSearchNode.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("C08A2FAB-048E-4FF3-871D-A8C6D962232E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseContactSearch
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        ICOMDatabaseSearchNode AddSearchNode([In] int lWndParent);
    }
}
