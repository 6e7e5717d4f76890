/*
 * Holds one contact record that is passed across COM and serialized with a data contract. Fixed
 * contact details live in plain properties, while extra fields live in two dictionaries keyed by
 * name, one for strings and one for byte arrays. GetFieldValue looks a name up in the string
 * dictionary before falling back to the fixed properties. CustomFields and CustomBinaryFields
 * expose the dictionaries to COM callers as two-row arrays. CopyTo pushes every fixed property to
 * another contact and then replays both dictionaries through the target's setter methods.
 */
using ECtiClientLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Jallavik.Client.DatabaseAddinCommons
{
	[ComVisible(true)]
	[DataContract]
	public class COMContact : IECOMContact, IECOMContact4
	{

		#region Properties

		/// <summary>
		/// EmitDefaultValue = false leaves a member out of the serialized output when it holds its
		/// default, so null strings and int properties equal to 0 are omitted, while an empty
		/// string is still written. On reading, an omitted member keeps its default, so such values
		/// round-trip unchanged.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string AssistantTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Body { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string BusinessAddressCity { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string BusinessAddressCountry { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string BusinessAddressPostalCode { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string BusinessAddressState { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string BusinessAddressStreet { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string CallbackTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string CarTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Company { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string CompanyMainTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public int CopyProtected { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public int CtiServerUser { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string CtiServerUserName { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string CustomerID { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string DatabaseName { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Department { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string DirectWebLink { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string DisplayName { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EMail { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EMail2 { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EMail3 { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EntryID { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EntryIDDB { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string EntryIDStore { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string FaxBusiness { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string FaxHome { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string FirstName { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string ISDNTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string JobTitle { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string LastName { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OfficeRoomNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherAddressCity { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherAddressCountry { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherAddressPostalCode { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherAddressState { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherAddressStreet { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string OtherTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PagerTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PhoneBusiness { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PhoneBusiness2 { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PhoneHome { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PhoneHome2 { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PhoneMobile { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrimaryTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrivateAddressCity { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrivateAddressCountry { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrivateAddressPostalCode { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrivateAddressState { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string PrivateAddressStreet { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public int PrivateContact { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string RadioTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string SIPAddress { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string TTYTTDTelephoneNumber { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string WebPageURL { get; set; }

		#region CustomFields

		/// <summary>
		/// Builds a fresh object[2, n] snapshot of the binary dictionary on each read, with one
		/// column per entry in dictionary enumeration order. Row 0 holds the keys and row 1 the
		/// byte arrays. An empty dictionary yields null rather than a zero-width array. The setter
		/// discards the assigned value, so binary fields change only through SetBinaryFieldValue.
		/// </summary>
		[IgnoreDataMember]
		public object CustomBinaryFields {
			get
			{
				if (_binaryfields.Count == 0)
					return null;

				var result = Array.CreateInstance(typeof(object), 2, _binaryfields.Count);

				var index = 0;
				foreach (var item in _binaryfields)
				{
					result.SetValue(item.Key, 0, index);
					result.SetValue(item.Value, 1, index);
					index++;
				}
				return result;
			}
			set
			{
			}
		}

		/// <summary>
		/// Backing store for string custom fields, filled only by SetFieldValue. It is serialized
		/// under the member name _fields, so renaming it changes the serialized form.
		/// </summary>
		[DataMember]
		public Dictionary<string, string> _fields = new Dictionary<string, string>();

		/// <summary>
		/// Backing store for binary custom fields; a key can map to null when SetBinaryFieldValue
		/// was given null.
		/// </summary>
		[DataMember]
		public Dictionary<string, byte[]> _binaryfields = new Dictionary<string, byte[]>();

		/// <summary>
		/// Same layout as CustomBinaryFields but typed string[2, n]. For example, entries A=1 and
		/// B=2 give [0,0]=A, [1,0]=1, [0,1]=B and [1,1]=2. Returns null when there are no entries,
		/// and assignments are ignored.
		/// </summary>
		[IgnoreDataMember]
		public object CustomFields
		{
			get
			{
				if (_fields.Count == 0)
					return null;

				var result = Array.CreateInstance(typeof(string), 2, _fields.Count);

				var index = 0;
				foreach (var item in _fields)
				{
					result.SetValue(item.Key, 0, index);
					result.SetValue(item.Value, 1, index);
					index++;
				}
				return result;
			}
			set
			{
			}
		}

		#endregion

		#region InternalAdditionalProperties

		[DataMember]
		public Dictionary<object, object> InternalAdditionalProperties = new Dictionary<object, object> {};

		#endregion

		#endregion

		#region Implementation of IECOMContact

		/// <summary>
		/// Returns the stored array itself, not a copy, so a caller that edits it alters the stored
		/// bytes. Unknown keys and keys stored with null both return null, so the two cases cannot
		/// be told apart here. A null key throws from ContainsKey.
		/// </summary>
		public object GetBinaryFieldValue(string bstrKey)
		{
			return _binaryfields.ContainsKey(bstrKey) ? _binaryfields[bstrKey] : null;
		}

		/// <summary>
		/// Null adds or overwrites the key with a null entry, which still counts as a column in
		/// CustomBinaryFields and is replayed by CopyTo. Any value that is not a byte array, such
		/// as a string, leaves the dictionary unchanged without raising an error.
		/// </summary>
		public void SetBinaryFieldValue(string bstrKey, object varValue)
		{
			if (varValue == null)
			{
				_binaryfields[bstrKey] = null;
			}
			else if (varValue is byte[])
			{
				_binaryfields[bstrKey] = (byte[])varValue;
			}
		}

		/// <summary>
		/// Custom entries take priority, so a name set through SetFieldValue shadows the fixed
		/// property of the same name. For example, after SetFieldValue("Company", "X") this returns
		/// X whatever the Company property holds.
		/// </summary>
		public string GetFieldValue(string bstrKey)
		{
			if (_fields.ContainsKey(bstrKey))
				return _fields[bstrKey];

			#region switch

			// Key matching is exact and case-sensitive. The int properties come back as decimal
			// text, so CopyProtected = 1 returns "1". A string property that was never set returns
			// null.
			switch (bstrKey)
			{
				case "BusinessAddressCity": return BusinessAddressCity;
				case "BusinessAddressCountry": return BusinessAddressCountry;
				case "BusinessAddressPostalCode": return BusinessAddressPostalCode;
				case "BusinessAddressState": return BusinessAddressState;
				case "BusinessAddressStreet": return BusinessAddressStreet;
				case "Company": return Company;
				case "CompanyMainTelephoneNumber": return CompanyMainTelephoneNumber;
				case "CopyProtected": return CopyProtected.ToString();
				case "CtiServerUser": return CtiServerUser.ToString();
				case "CtiServerUserName": return CtiServerUserName;
				case "CustomerID": return CustomerID;
				case "DatabaseName": return DatabaseName;
				case "Department": return Department;
				case "DirectWebLink": return DirectWebLink;
				case "DisplayName": return DisplayName;
				case "EMail": return EMail;
				case "EMail2": return EMail2;
				case "EMail3": return EMail3;
				case "EntryID": return EntryID;
				case "EntryIDDB": return EntryIDDB;
				case "EntryIDStore": return EntryIDStore;
				case "FaxBusiness": return FaxBusiness;
				case "FaxHome": return FaxHome;
				case "FirstName": return FirstName;
				case "JobTitle": return JobTitle;
				case "LastName": return LastName;
				case "OfficeRoomNumber": return OfficeRoomNumber;
				case "OtherAddressCity": return OtherAddressCity;
				case "OtherAddressCountry": return OtherAddressCountry;
				case "OtherAddressPostalCode": return OtherAddressPostalCode;
				case "OtherAddressState": return OtherAddressState;
				case "OtherAddressStreet": return OtherAddressStreet;
				case "PagerTelephoneNumber": return PagerTelephoneNumber;
				case "PhoneBusiness": return PhoneBusiness;
				case "PhoneBusiness2": return PhoneBusiness2;
				case "PhoneHome": return PhoneHome;
				case "PhoneHome2": return PhoneHome2;
				case "PhoneMobile": return PhoneMobile;
				case "PrimaryTelephoneNumber": return PrimaryTelephoneNumber;
				case "PrivateAddressCity": return PrivateAddressCity;
				case "PrivateAddressCountry": return PrivateAddressCountry;
				case "PrivateAddressPostalCode": return PrivateAddressPostalCode;
				case "PrivateAddressState": return PrivateAddressState;
				case "PrivateAddressStreet": return PrivateAddressStreet;
				case "PrivateContact": return PrivateContact.ToString();
				case "RadioTelephoneNumber": return RadioTelephoneNumber;
				case "SIPAddress": return SIPAddress;
				case "WebPageURL": return WebPageURL;
				case "Body": return Body;
				case "TTYTTDTelephoneNumber": return TTYTTDTelephoneNumber;
				case "AssistantTelephoneNumber": return AssistantTelephoneNumber;
				case "CallbackTelephoneNumber": return CallbackTelephoneNumber;
				case "CarTelephoneNumber": return CarTelephoneNumber;
				case "ISDNTelephoneNumber": return ISDNTelephoneNumber;
				case "OtherTelephoneNumber": return OtherTelephoneNumber;
			}

			#endregion

			// Names that match neither a custom entry nor a fixed property yield an empty string
			// rather than null.
			return "";
		}

		/// <summary>
		/// Always writes to the custom dictionary, never to a fixed property, and overwrites any
		/// earlier value for the same key. A null value is stored and later returned as null by
		/// GetFieldValue. A null key throws ArgumentNullException from the dictionary indexer.
		/// </summary>
		public void SetFieldValue(string bstrKey, string bstrValue)
		{
			_fields[bstrKey] = bstrValue;
		}

		#endregion

		#region Implementation of IECOMContact4

		/// <summary>
		/// Copies every fixed property to target first, then the custom fields, binary ones before
		/// string ones. Custom entries are added through the target's setters, so this method
		/// removes none of the entries the target already holds under other keys.
		/// InternalAdditionalProperties is not copied. A null target throws on the first
		/// assignment.
		/// </summary>
		public void CopyTo(IECOMContact4 target)
		{
			target.AssistantTelephoneNumber = AssistantTelephoneNumber;
			target.Body = Body;
			target.BusinessAddressCity = BusinessAddressCity;
			target.BusinessAddressCountry = BusinessAddressCountry;
			target.BusinessAddressPostalCode = BusinessAddressPostalCode;
			target.BusinessAddressState = BusinessAddressState;
			target.BusinessAddressStreet = BusinessAddressStreet;
			target.CallbackTelephoneNumber = CallbackTelephoneNumber;
			target.CarTelephoneNumber = CarTelephoneNumber;
			target.Company = Company;
			target.CompanyMainTelephoneNumber = CompanyMainTelephoneNumber;
			target.CopyProtected = CopyProtected;
			target.CtiServerUser = CtiServerUser;
			target.CtiServerUserName = CtiServerUserName;
			target.CustomerID = CustomerID;
			target.DatabaseName = DatabaseName;
			target.Department = Department;
			target.DirectWebLink = DirectWebLink;
			target.DisplayName = DisplayName;
			target.EMail = EMail;
			target.EMail2 = EMail2;
			target.EMail3 = EMail3;
			target.EntryID = EntryID;
			target.EntryIDDB = EntryIDDB;
			target.EntryIDStore = EntryIDStore;
			target.FaxBusiness = FaxBusiness;
			target.FaxHome = FaxHome;
			target.FirstName = FirstName;
			target.ISDNTelephoneNumber = ISDNTelephoneNumber;
			target.JobTitle = JobTitle;
			target.LastName = LastName;
			target.OfficeRoomNumber = OfficeRoomNumber;
			target.OtherAddressCity = OtherAddressCity;
			target.OtherAddressCountry = OtherAddressCountry;
			target.OtherAddressPostalCode = OtherAddressPostalCode;
			target.OtherAddressState = OtherAddressState;
			target.OtherAddressStreet = OtherAddressStreet;
			target.OtherTelephoneNumber = OtherTelephoneNumber;
			target.PagerTelephoneNumber = PagerTelephoneNumber;
			target.PhoneBusiness = PhoneBusiness;
			target.PhoneBusiness2 = PhoneBusiness2;
			target.PhoneHome = PhoneHome;
			target.PhoneHome2 = PhoneHome2;
			target.PhoneMobile = PhoneMobile;
			target.PrimaryTelephoneNumber = PrimaryTelephoneNumber;
			target.PrivateAddressCity = PrivateAddressCity;
			target.PrivateAddressCountry = PrivateAddressCountry;
			target.PrivateAddressPostalCode = PrivateAddressPostalCode;
			target.PrivateAddressState = PrivateAddressState;
			target.PrivateAddressStreet = PrivateAddressStreet;
			target.PrivateContact = PrivateContact;
			target.RadioTelephoneNumber = RadioTelephoneNumber;
			target.SIPAddress = SIPAddress;
			target.TTYTTDTelephoneNumber = TTYTTDTelephoneNumber;
			target.WebPageURL = WebPageURL;

			// Reads the snapshot array rather than the dictionary. The property returns null when
			// there are no entries, and the null check turns that into no calls. Column i pairs
			// the key in row 0 with the value in row 1.
			var array = CustomBinaryFields as Array;

			if (array != null && array.Rank == 2)
			{
				for (var i = 0; i < array.GetLength(1); i++)
				{
					target.SetBinaryFieldValue((string)array.GetValue(0, i), array.GetValue(1, i));
				}
			}

			// String fields are replayed after binary ones. On a COMContact target they land in
			// its custom dictionary and so shadow any fixed property of the same name in its
			// GetFieldValue.
			array = CustomFields as Array;

			if (array != null && array.Rank == 2)
			{
				for (var i = 0; i < array.GetLength(1); i++)
				{
					target.SetFieldValue((string)array.GetValue(0, i), (string)array.GetValue(1, i));
				}
			}

		}

		#endregion
	}
}
