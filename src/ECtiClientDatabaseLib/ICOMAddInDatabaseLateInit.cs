/*
 * Adds a single CompleteInit step to the add-in contract as a separate COM interface with its own
 * IID.
 */
using System.Runtime.InteropServices;

namespace ECtiClientDatabaseLib
{
    [ComImport]
    [Guid("BE8D0909-308C-466D-9F2C-AFE9B2EB1CD3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMAddInDatabaseLateInit
    {
        void CompleteInit();
    }
}
