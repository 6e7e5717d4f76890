/*
 * Declares the COM interface through which a host drives a database add-in. The host reads its
 * name, IDs, group and icon, starts and stops it, creates or auto-configures search nodes, and
 * saves or restores its settings as XML text. Because the interface derives from IUnknown, each
 * method's position fixes its vtable slot, so reordering members breaks binary compatibility.
 * Strings cross as BSTRs, and the icon and system information come back as VARIANTs.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("332C56A1-FEF5-4487-800B-1265562F92C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMAddInDatabase
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDatabaseName();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDatabaseID();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDatabaseStoreID();

        void Init();
        
        void Exit();

        [return: MarshalAs(UnmanagedType.Interface)]
        ICOMDatabaseSearchNode CreateSearchNode();


        [return: MarshalAs(UnmanagedType.Interface)]
        ICOMDatabaseSearchNode AutoConfigureSearchNode();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDatabaseGroup();


        [return: MarshalAs(UnmanagedType.Struct)]
        object GetIcon();


        /// <summary>
        /// Returns an int rather than a bool; the search-node flags in this document use 1 for yes
        /// and 0 for no.
        /// </summary>
        int IsConfigurable();


        void GetFromXML([In, MarshalAs(UnmanagedType.BStr)] string bstrXMLNode);

        void SetToXML([MarshalAs(UnmanagedType.BStr)] out string pbstrXMLNode);

        void GetAddInSystemInformations([Out, MarshalAs(UnmanagedType.Struct)] out object pvarProperties);
    }
}
