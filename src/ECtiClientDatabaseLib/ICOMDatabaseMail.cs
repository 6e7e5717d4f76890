using System;
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("6D1A3C52-0E8B-4F5D-9A27-3B8C41E7D2F6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMDatabaseMail
    {
        /// <summary>
        /// Opens the host's mail (an IECOMMail) for composing in the database's mail program.
        /// </summary>
        void ComposeMail([In, MarshalAs(UnmanagedType.IUnknown)] object pMail);
    }
}
