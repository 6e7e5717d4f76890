/*
 * Declares two dual COM interfaces for a host contact. IECOMContact offers only keyed text and
 * binary field access. IECOMContact4 adds a string or int property for each standard field,
 * VARIANT-typed custom field sets, the same four keyed calls, and CopyTo onto another
 * IECOMContact4. Every member carries an explicit DispId for late-bound callers, while early-bound
 * calls go through vtable slots fixed by declaration order, so members must keep both their place
 * and their numbers.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ECtiClientLib
{
	/// <summary>
	/// A contact's named and binary fields
	/// </summary>
	[ComImport()]
	[Guid("243FC480-B794-43E7-BE04-33322C5B26FD")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMContact
	{
		/// <summary>
		/// DispIds 1 to 4 on this interface; the same four calls sit at 58 to 61 on IECOMContact4,
		/// which does not derive from this one, so a dispatch caller must use the numbers of the
		/// interface it holds.
		/// </summary>
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
		/// <summary>
		/// Key and value both cross as BSTRs; a null managed string becomes a null BSTR.
		/// </summary>
		[DispId(2)]
		void SetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.BStr)] string bstrValue);
		/// <summary>
		/// The value returns as a VARIANT mapped to object, so its runtime type follows the
		/// VARIANT; one holding a SAFEARRAY of bytes arrives as byte[].
		/// </summary>
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetBinaryFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
		/// <summary>
		/// The managed runtime type of varValue decides the VARIANT the host gets; a byte[] goes
		/// out as a SAFEARRAY of bytes.
		/// </summary>
		[DispId(4)]
		void SetBinaryFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.Struct)] object varValue);
	}

	/// <summary>
	/// A contact of the host
	/// </summary>
	[ComImport()]
	[Guid("48CC1759-4420-4780-89A1-9A31EBE07F0B")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IECOMContact4
	{
		/// <summary>
		/// DispIds 1 to 55 follow the alphabetical order of the property names, then come 56 and 57
		/// for the custom sets and 58 to 62 for the methods. Adding a property in its alphabetical
		/// place keeps late binding intact through the explicit numbers, but it moves every later
		/// vtable slot.
		/// </summary>
		[DispId(1)]
		string AssistantTelephoneNumber { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// Each property read or write is a separate call into the host, so code that uses one
		/// field several times should keep it in a local rather than read it again.
		/// </summary>
		[DispId(2)]
		string Body { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// City, Country, PostalCode, State and Street of the business address take DispIds 3 to 7;
		/// the Other and Private address groups repeat the same five fields at 33 to 37 and 46 to
		/// 50.
		/// </summary>
		[DispId(3)]
		string BusinessAddressCity { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(3)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(4)]
		string BusinessAddressCountry { [DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(5)]
		string BusinessAddressPostalCode { [DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(6)]
		string BusinessAddressState { [DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(6)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(7)]
		string BusinessAddressStreet { [DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// Telephone and fax numbers are not contiguous: AssistantTelephoneNumber is 1, Callback 8,
		/// Car 9, CompanyMain 11, the two fax fields 26 and 27, ISDN 29, Other 38, Pager 39, the
		/// Phone fields and Primary 40 to 45, Radio 52 and TTYTTD 54.
		/// </summary>
		[DispId(8)]
		string CallbackTelephoneNumber { [DispId(8)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(8)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(9)]
		string CarTelephoneNumber { [DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(10)]
		string Company { [DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(11)]
		string CompanyMainTelephoneNumber { [DispId(11)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(11)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// CopyProtected, CtiServerUser and PrivateContact are typed int, not bool, so the integer
		/// the host stores passes through unchanged, with no boolean conversion on either side.
		/// </summary>
		[DispId(12)]
		int CopyProtected { [DispId(12)] get; [DispId(12)] [param: In] set; }
		[DispId(13)]
		int CtiServerUser { [DispId(13)] get; [DispId(13)] [param: In] set; }
		[DispId(14)]
		string CtiServerUserName { [DispId(14)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(14)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(15)]
		string CustomerID { [DispId(15)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(15)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(16)]
		string DatabaseName { [DispId(16)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(16)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(17)]
		string Department { [DispId(17)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(17)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(18)]
		string DirectWebLink { [DispId(18)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(18)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(19)]
		string DisplayName { [DispId(19)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(19)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// EMail, EMail2 and EMail3 are three separate properties at 20 to 22 with no indexed
		/// access, so code that handles every address must name each one.
		/// </summary>
		[DispId(20)]
		string EMail { [DispId(20)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(20)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(21)]
		string EMail2 { [DispId(21)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(21)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(22)]
		string EMail3 { [DispId(22)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(22)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(23)]
		string EntryID { [DispId(23)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(23)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(24)]
		string EntryIDDB { [DispId(24)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(24)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(25)]
		string EntryIDStore { [DispId(25)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(25)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(26)]
		string FaxBusiness { [DispId(26)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(26)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(27)]
		string FaxHome { [DispId(27)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(27)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(28)]
		string FirstName { [DispId(28)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(28)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(29)]
		string ISDNTelephoneNumber { [DispId(29)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(29)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(30)]
		string JobTitle { [DispId(30)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(30)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(31)]
		string LastName { [DispId(31)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(31)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(32)]
		string OfficeRoomNumber { [DispId(32)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(32)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(33)]
		string OtherAddressCity { [DispId(33)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(33)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(34)]
		string OtherAddressCountry { [DispId(34)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(34)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(35)]
		string OtherAddressPostalCode { [DispId(35)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(35)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(36)]
		string OtherAddressState { [DispId(36)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(36)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(37)]
		string OtherAddressStreet { [DispId(37)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(37)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(38)]
		string OtherTelephoneNumber { [DispId(38)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(38)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(39)]
		string PagerTelephoneNumber { [DispId(39)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(39)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(40)]
		string PhoneBusiness { [DispId(40)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(40)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(41)]
		string PhoneBusiness2 { [DispId(41)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(41)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(42)]
		string PhoneHome { [DispId(42)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(42)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(43)]
		string PhoneHome2 { [DispId(43)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(43)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(44)]
		string PhoneMobile { [DispId(44)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(44)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(45)]
		string PrimaryTelephoneNumber { [DispId(45)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(45)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(46)]
		string PrivateAddressCity { [DispId(46)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(46)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(47)]
		string PrivateAddressCountry { [DispId(47)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(47)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(48)]
		string PrivateAddressPostalCode { [DispId(48)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(48)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(49)]
		string PrivateAddressState { [DispId(49)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(49)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(50)]
		string PrivateAddressStreet { [DispId(50)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(50)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(51)]
		int PrivateContact { [DispId(51)] get; [DispId(51)] [param: In] set; }
		[DispId(52)]
		string RadioTelephoneNumber { [DispId(52)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(52)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(53)]
		string SIPAddress { [DispId(53)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(53)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(54)]
		string TTYTTDTelephoneNumber { [DispId(54)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(54)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(55)]
		string WebPageURL { [DispId(55)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(55)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// CustomFields and CustomBinaryFields cross as VARIANTs both ways. The getter returns
		/// whatever the host's VARIANT holds, and the setter's argument type decides what the host
		/// receives, so reader and writer must agree on the shape.
		/// </summary>
		[DispId(56)]
		object CustomFields { [DispId(56)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(56)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
		[DispId(57)]
		object CustomBinaryFields { [DispId(57)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(57)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
		/// <summary>
		/// These four repeat IECOMContact's keyed calls. Because IECOMContact4 does not inherit
		/// IECOMContact, casting a runtime callable wrapper from one to the other performs a
		/// QueryInterface, which throws InvalidCastException if the host object lacks the requested
		/// interface.
		/// </summary>
		[DispId(58)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
		[DispId(59)]
		void SetFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.BStr)] string bstrValue);
		[DispId(60)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetBinaryFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey);
		[DispId(61)]
		void SetBinaryFieldValue([In, MarshalAs(UnmanagedType.BStr)] string bstrKey, [In, MarshalAs(UnmanagedType.Struct)] object varValue);
		/// <summary>
		/// target crosses as an IECOMContact4 interface pointer, so it must be a COM object or a
		/// managed object implementing that interface; null is passed as a null pointer.
		/// </summary>
		[DispId(62)]
		void CopyTo([In, MarshalAs(UnmanagedType.Interface)] IECOMContact4 target);
	}
}
