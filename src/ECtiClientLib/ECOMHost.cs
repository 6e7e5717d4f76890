/*
 * Declares the host-side COM interfaces an add-in calls back into. They cover a dual log with four
 * severity levels, keyed settings lookup, resource strings with a folder chooser dialog, and
 * read-only access to a mail to be composed, plus an enum of resource-string IDs. The MSDAOSP part
 * declares an OLE DB simple provider reduced to getVariant, together with one format value.
 */
using System;
using System.Runtime.InteropServices;
using ECtiClientDatabaseLib;

#pragma warning disable 1591

namespace ECtiClientLib
{
	/// <summary>
	/// The host's contact collection
	/// </summary>
	[ComImport()]
	[Guid("3A62A9AC-AE85-44A2-A826-8BE53F70D1A2")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMContacts
	{
	}

	/// <summary>
	/// Coclass interface of an appointment
	/// </summary>
	[ComImport()]
	[Guid("855E0F93-F890-45E6-B3E6-4FDB2FEA1148")]
	public interface ECOMAppointment : IECOMAppointment
	{
	}

	/// <summary>
	/// Coclass interface of a task
	/// </summary>
	[ComImport()]
	[Guid("A936C995-6449-41AB-BDCF-10A82EC9A386")]
	public interface ECOMTask : IECOMTask
	{
	}

	/// <summary>
	/// The host's log
	/// </summary>
	[ComImport()]
	[Guid("68C1B181-28D5-4E8D-81CE-5F13D65EA280")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ILogHelper
	{
		/// <summary>
		/// Section and message both cross as BSTRs; the four methods differ only in DispId 1 to 4,
		/// which is how a dispatch caller picks the level.
		/// </summary>
		[DispId(1)]
		void Debug([In, MarshalAs(UnmanagedType.BStr)] string bstrSection, [In, MarshalAs(UnmanagedType.BStr)] string bstrMessage);
		[DispId(2)]
		void Info([In, MarshalAs(UnmanagedType.BStr)] string bstrSection, [In, MarshalAs(UnmanagedType.BStr)] string bstrMessage);
		[DispId(3)]
		void Warn([In, MarshalAs(UnmanagedType.BStr)] string bstrSection, [In, MarshalAs(UnmanagedType.BStr)] string bstrMessage);
		[DispId(4)]
		void Error([In, MarshalAs(UnmanagedType.BStr)] string bstrSection, [In, MarshalAs(UnmanagedType.BStr)] string bstrMessage);
	}

	/// <summary>
	/// The host's settings
	/// </summary>
	[ComImport()]
	[Guid("CBB76D8A-058E-42E8-9C4C-6E9437B3D1DC")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IMainSettings
	{
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetSettingsString([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.BStr)] string bstrDefault, [In] bool bUserValue);
		/// <summary>
		/// The default, the bounds and the result are declared as int, so a stored value at or
		/// above 2^31 appears negative on the managed side; 4294967295, for example, reads as -1.
		/// </summary>
		[DispId(2)]
		int GetSettingsDWORD([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In] int dwDefault, [In] bool bUserValue, [In] int dwMinValue, [In] int dwMaxValue);
	}

	/// <summary>
	/// The host's strings and dialogs
	/// </summary>
	[ComImport()]
	[Guid("B13D6272-A317-4250-B02A-B9EAA1C7F8B5")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IUIHelper
	{
		/// <summary>
		/// lResourceID is a plain int, so an enum value such as ResourceID.IDS_CONTACTS needs an
		/// explicit cast to int to be passed.
		/// </summary>
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string LoadResString([In] int lResourceID);
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string LoadOEMString([In] int lStringID);
		/// <summary>
		/// Folder ID and store ID are ref BSTRs, so the caller's strings go in and may come back
		/// replaced; the navigator argument is the ICOMDatabaseFolderNavigator declared for folder
		/// trees.
		/// </summary>
		[DispId(3)]
		void OpenFolderChooser([In, MarshalAs(UnmanagedType.Interface)] ICOMDatabaseFolderNavigator pFolderChooserNavigator, [In] int lhWndParent, [MarshalAs(UnmanagedType.BStr)] ref string pbstrFolderID, [MarshalAs(UnmanagedType.BStr)] ref string pbstrFolderStoreID, [In] int lFolderType, [In] bool bAllowStores);
	}

	/// <summary>
	/// A mail the host wants composed
	/// </summary>
	[ComImport()]
	[Guid("FA2E244A-F820-4B42-977E-009BCC05A126")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMMail
	{
		/// <summary>
		/// Subject and BodyHTML have getters only, so the add-in can read the mail but cannot
		/// change it through this interface.
		/// </summary>
		[DispId(1)]
		string Subject { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(2)]
		string BodyHTML { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// The three recipient lists come from separate methods, each returning one BSTR, so any
		/// splitting into single addresses is left to the caller.
		/// </summary>
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetRecipients();
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetRecipientsCc();
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetRecipientsBcc();
	}

	/// <summary>
	/// Ids of the host's resource strings
	/// </summary>
	public enum ResourceID
	{
		/// <summary>
		/// The values are fixed integers shared with the host, while the names exist only in
		/// managed code, so changing a number points at a different host string.
		/// </summary>
		IDS_UNKNOWN = 1627,
		IDS_CATEGORY_CALENDAR = 1792,
		IDS_CONTACTS = 2000,
		ID_CANCEL = 2001,
		IDS_CONTACTGROUPS = 2002,
		ID_GOOGLEADDIN_AUTHMSGBOX = 39000,
		IDS_GOOGLE_E_DECLINED = 39001,
		IDS_GOOGLE_E_UNKNOWN = 39002,
		IDS_GOOGLE_E_DISABLED = 39003,
		IDS_GOOGLE_CALENDARPICKER_TITLE = 39004,
		IDS_GOOGLE_CALENDARPICKER_TEXT = 39005,
	}
}

namespace MSDAOSP
{
	/// <summary>
	/// Only the zero value is declared; it is the kind of value getVariant takes as its format
	/// argument.
	/// </summary>
	public enum OSPFORMAT
	{
		OSPFORMAT_RAW = 0,
	}

	/// <summary>
	/// OLE DB simple provider: a table of rows and columns
	/// </summary>
	[ComImport()]
	[Guid("E0E270C0-C0BE-11D0-8FE4-00A0C90A6341")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface OLEDBSimpleProvider
	{
		/// <summary>
		/// Returns the cell at the given row and column as a VARIANT mapped to object, so the
		/// caller checks its runtime type.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object getVariant([In] int iRow, [In] int iColumn, [In] OSPFORMAT format);
	}
}
