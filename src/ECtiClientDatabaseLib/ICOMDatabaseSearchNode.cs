/*
 * COM contract for one search node. It runs contact searches from find options, a contacts object
 * and a response object, and reports its name, folder path and tooltip. It round-trips its
 * settings as XML through SetToXML and GetFromXML, while Clone and IsNodeEqual work from node to
 * node.
 */
using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("F274E559-FAC1-4092-B13C-EF4755EFC972")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseSearchNode
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        ICOMDatabaseSearchNode Clone();
        void FindContacts([In, MarshalAs(UnmanagedType.IUnknown)] object pFindOptions, [In, MarshalAs(UnmanagedType.IUnknown)] object pContacts, [In, MarshalAs(UnmanagedType.IUnknown)] object pFindResponse);
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFolderPath();
        void GetFromXML([In, MarshalAs(UnmanagedType.BStr)] string bstrXMLNode);
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetPropertyPages([In] int lFlags);
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetToolTipText();
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetXMLNodeName();
        void Initialize();
        void IsNodeEqual([In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseSearchNode pSearchNode);
        /// <summary>
        /// IsPhoneBook and IsRemovable return plain ints, so the answer is the value itself;
        /// IsNodeEqual returns void and answers only through its HRESULT, where a failure becomes a
        /// COMException.
        /// </summary>
        int IsPhoneBook();
        int IsRemovable();
        void SetToXML([MarshalAs(UnmanagedType.BStr)] out string pbstrXMLNode);
    }
}
