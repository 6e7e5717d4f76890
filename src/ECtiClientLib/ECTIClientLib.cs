/*
 * Declares managed views of COM interfaces for two collections (contacts and tasks), a location
 * manager with its change notifications, and a single task record. The runtime forwards each call
 * on these interfaces to the underlying COM object and converts the arguments: strings to and from
 * BSTR, objects to IUnknown or VARIANT, and enumerators from the COM enumeration protocol. Callers
 * get a COM object elsewhere, cast it to one of these interfaces, and then read properties or
 * iterate. Member order and each Guid must match the COM definitions, because calls are dispatched
 * by vtable slot and interface ID.
 */
namespace ECtiClientLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the interface ID that QueryInterface receives when a COM object is cast to this
    /// type. If it is changed, the cast fails with InvalidCastException.
    /// </summary>
    [Guid("A8AC4DC0-59B3-46EC-9CC1-AA0C166DAFAA"), ComImport]
    public interface IECOMContacts4 : IEnumerable
    {
        /// <summary>
        /// DispId -4 marks the standard new-enumerator member. The custom marshaler wraps the
        /// returned COM enumerator so foreach yields managed objects. The new modifier hides
        /// IEnumerable.GetEnumerator, so iterating through this interface uses the marshaled
        /// version.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes this the default member for late-bound callers. Each item comes back as a
        /// bare IUnknown, so callers must cast it to a concrete interface before use.
        /// </summary>
        [DispId(0)]
        object this[[In] int Index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        /// <summary>
        /// Add and Remove pass the contact as a COM interface pointer rather than as a VARIANT, so
        /// the argument must be an object that can be marshaled as IECOMContact4.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] IECOMContact4 pContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.Interface)] IECOMContact4 pContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Clear();
    }

    [Guid("925A196E-23A6-41A8-A19B-B4C58D869932"), ComImport]
    public interface IECOMLocationManager
    {
        /// <summary>
        /// The location ID goes across as a BSTR that the interop layer allocates for the call and
        /// frees afterwards. The returned BSTR is converted to a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLocationInformationData([In, MarshalAs(UnmanagedType.BStr)] string bstrLocationID);
        /// <summary>
        /// Takes and returns BSTRs like the method above. Only the conversion is visible here; the
        /// formatting rules belong to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FormatNumberToDisplay([In, MarshalAs(UnmanagedType.BStr)] string bstrPhoneNumber);
    }

    [Guid("E11CA9C9-C8AC-4916-B8DB-5A2F204CC85D"), ComImport]
    public interface IECOMLocationManagerEvents
    {
        /// <summary>
        /// Both notifications carry only the location ID. A handler that needs the details can pass
        /// that ID to GetLocationInformationData on the location manager.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void OnLocationChanged([In, MarshalAs(UnmanagedType.BStr)] string bstrLocationID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void OnLocationInformationChanged([In, MarshalAs(UnmanagedType.BStr)] string bstrLocationID);
    }

    [Guid("A936C995-6449-41AB-BDCF-10A82EC9A386"), ComImport]
    public interface IECOMTask
    {
        /// <summary>
        /// Each property uses the same DispId on its getter and setter, so late-bound callers see
        /// one read-write member. The ids run without gaps from 1 to 0x1b (27); 0x10 to 0x13 and
        /// 0x15 onward are written in hex, and 20 is written in decimal.
        /// </summary>
        [DispId(1)]
        string DatabaseName { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        string EntryIDDB { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(3)]
        string EntryIDStore { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(4)]
        string InstanceKey { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(5)]
        string TaskID { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(6)]
        string Subject { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// The only read-only property. It returns a bare IUnknown that callers must cast to a
        /// concrete interface.
        /// </summary>
        [DispId(7)]
        object DatabaseContact { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(8)]
        string CallPhoneNumber { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(9)]
        string ProjectID { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(10)]
        string ProjectName { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(11)]
        string ProjectLocation { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(12)]
        int PrivateCall { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] [param: In] set; }
        /// <summary>
        /// DateTime properties use the default marshaling to the COM DATE type, a day count with a
        /// fractional time part. Values convert by the same rules as DateTime.ToOADate and
        /// FromOADate.
        /// </summary>
        [DispId(13)]
        DateTime StartDate { [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] [param: In] set; }
        [DispId(14)]
        DateTime DueDate { [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] [param: In] set; }
        [DispId(15)]
        int State { [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] [param: In] set; }
        [DispId(0x10)]
        int Priority { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] [param: In] set; }
        [DispId(0x11)]
        int DelegationState { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] [param: In] set; }
        [DispId(0x12)]
        int ReminderActive { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] [param: In] set; }
        [DispId(0x13)]
        DateTime ReminderTime { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)] [param: In] set; }
        [DispId(20)]
        string ReminderFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(20)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(20)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Owners crosses as a VARIANT, so its runtime type depends on what the COM object stores.
        /// Callers should test the type before casting.
        /// </summary>
        [DispId(0x15)]
        object Owners { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(0x16)]
        string Creator { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x17)]
        DateTime CreationTime { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] [param: In] set; }
        [DispId(0x18)]
        string Body { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x19)]
        DateTime DateCompleted { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] [param: In] set; }
        [DispId(0x1a)]
        string CompletedFrom { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x1b)]
        int Privacy { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)] [param: In] set; }
    }

    [Guid("EFFC5488-AA38-41AE-B1BC-DBC041EE7650"), ComImport]
    public interface IECOMTasks : IEnumerable
    {
        /// <summary>
        /// Enumerates through DispId -4 and the same custom marshaler as the contacts collection.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// Items come back as IUnknown, just as in the contacts collection, and must be cast before
        /// use.
        /// </summary>
        [DispId(0)]
        object this[[In] int Index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        /// <summary>
        /// Unlike the contacts collection, Add and Remove here are typed with ECOMTask rather than
        /// an interface. The argument still crosses as an interface pointer, because of the
        /// Interface marshaling on the parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] ECOMTask pTask);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.Interface)] ECOMTask pTask);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Clear();
    }
}
