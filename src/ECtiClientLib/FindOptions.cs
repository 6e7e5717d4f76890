/*
 * Declares the dual COM interface through which the host describes a contact search. It offers
 * text criteria per field, int settings for format, flags and limit, VARIANT-typed custom fields,
 * and methods that clear, split or test the criteria. DispIds 1 to 15 follow the properties and 16
 * to 25 the methods, and declaration order also fixes the vtable.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ECtiClientLib
{
	/// <summary>
	/// What the host searches for
	/// </summary>
	[ComImport()]
	[Guid("FBF0F4B2-F766-4347-B829-7F834EF540FA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IFindOptions4
	{
		[DispId(1)]
		string Company { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(2)]
		string CustomerID { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// CustomFields crosses as a VARIANT in both directions, so its managed runtime type
		/// depends on what the host stored.
		/// </summary>
		[DispId(3)]
		object CustomFields { [DispId(3)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(3)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
		[DispId(4)]
		string DatabaseName { [DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(5)]
		string Department { [DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// DisplayNameFormat, Flags and MaxNumEntries are plain ints with no enum declared for them
		/// here, so callers pass and read raw numbers.
		/// </summary>
		[DispId(6)]
		int DisplayNameFormat { [DispId(6)] get; [DispId(6)] [param: In] set; }
		[DispId(7)]
		string EMail { [DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(8)]
		string FirstName { [DispId(8)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(8)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(9)]
		int Flags { [DispId(9)] get; [DispId(9)] [param: In] set; }
		[DispId(10)]
		string LastName { [DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(11)]
		int MaxNumEntries { [DispId(11)] get; [DispId(11)] [param: In] set; }
		[DispId(12)]
		string PhoneNo { [DispId(12)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(13)]
		string StreetAddress { [DispId(13)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(13)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(14)]
		string UserName { [DispId(14)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(14)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(15)]
		string ZIPCodeOrCity { [DispId(15)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(15)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(16)]
		void Clear();
		/// <summary>
		/// GetAreaCodeAndCity and GetStreetNameAndHouseNumber each return two values through out
		/// BSTRs, so a single call sets both.
		/// </summary>
		[DispId(17)]
		void GetAreaCodeAndCity([MarshalAs(UnmanagedType.BStr)] out string pbstrAreaCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrCity);
		[DispId(18)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
		[DispId(19)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFindHash();
		[DispId(20)]
		void GetStreetNameAndHouseNumber([MarshalAs(UnmanagedType.BStr)] out string pbstrStreetName, [MarshalAs(UnmanagedType.BStr)] out string pbstrHouseNumber);
		/// <summary>
		/// The match flag and the result are ints, not bools; under the default signature rewriting
		/// the int is the logical return value, and a failing HRESULT becomes an exception.
		/// </summary>
		[DispId(21)]
		int IsDatabaseIncluded([In, MarshalAs(UnmanagedType.BStr)] string bstrDatabaseName, [In] int lExactMatch);
		/// <summary>
		/// IsEmpty, IsLastNameMultifiedSearch and IsPhoneNumberSearch likewise return ints, so
		/// callers test the number rather than a bool.
		/// </summary>
		[DispId(22)]
		int IsEmpty();
		[DispId(23)]
		int IsLastNameMultifiedSearch();
		[DispId(24)]
		int IsPhoneNumberSearch();
		/// <summary>
		/// Pairs with GetFieldValue at DispId 18; both are keyed by a string.
		/// </summary>
		[DispId(25)]
		void SetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.BStr)] string bstrValue);
	}
}
