/*
 * Wraps an existing find-options object. The constructor copies its search criteria into local
 * properties that can be changed freely, while every method passes straight through to the wrapped
 * object. The local properties and the wrapped object are never synchronized afterwards. Methods
 * such as IsPhoneNumberSearch or GetFindHash therefore work on the wrapped object's state, not on
 * changes made here.
 */
using System;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
	public class COMFindOptions : IFindOptions4
	{
		/// <summary>
		/// Receives every method call; it is set once in the constructor and never replaced.
		/// </summary>
		IFindOptions4 _orgFindOptions;

		/// <summary>
		/// Takes a snapshot of each criterion at construction time, so later changes to the wrapped
		/// object do not show up in these properties. A null argument throws on the first property
		/// read.
		/// </summary>
		public COMFindOptions(IFindOptions4 orgFindOptions)
		{
			this._orgFindOptions = orgFindOptions;
			this.Company = orgFindOptions.Company;
			this.CustomerID = orgFindOptions.CustomerID;
			this.CustomFields = orgFindOptions.CustomFields;
			this.DatabaseName = orgFindOptions.DatabaseName;
			this.Department = orgFindOptions.Department;
			this.DisplayNameFormat = orgFindOptions.DisplayNameFormat;
			this.EMail = orgFindOptions.EMail;
			this.FirstName = orgFindOptions.FirstName;
			this.Flags = orgFindOptions.Flags;
			this.LastName = orgFindOptions.LastName;
			this.MaxNumEntries = orgFindOptions.MaxNumEntries;
			this.PhoneNo = orgFindOptions.PhoneNo;
			this.StreetAddress = orgFindOptions.StreetAddress;
			this.UserName = orgFindOptions.UserName;
			this.ZIPCodeOrCity = orgFindOptions.ZIPCodeOrCity;
		}
		#region Implementation of IFindOptions

		public string Company { get; set; }

		public string CustomerID { get; set; }

		public object CustomFields { get; set; }

		public string DatabaseName { get; set; }

		public string Department { get; set; }

		public int DisplayNameFormat { get; set; }

		public string EMail { get; set; }

		public string FirstName { get; set; }

		public int Flags { get; set; }

		public string LastName { get; set; }

		public int MaxNumEntries { get; set; }

		public string PhoneNo { get; set; }

		public string StreetAddress { get; set; }

		public string UserName { get; set; }

		public string ZIPCodeOrCity { get; set; }

		/// <summary>
		/// Clears the wrapped object only; the copied properties on this instance keep their
		/// values.
		/// </summary>
		public void Clear()
		{
			_orgFindOptions.Clear();
		}

		public void GetAreaCodeAndCity(out string pbstrAreaCode, out string pbstrCity)
		{
			_orgFindOptions.GetAreaCodeAndCity(out pbstrAreaCode, out pbstrCity);
		}

		public string GetFieldValue(string bstrKey)
		{
			return _orgFindOptions.GetFieldValue(bstrKey);
		}

		public string GetFindHash()
		{
			return _orgFindOptions.GetFindHash();
		}

		public void GetStreetNameAndHouseNumber(out string pbstrStreetName, out string pbstrHouseNumber)
		{
			_orgFindOptions.GetStreetNameAndHouseNumber(out pbstrStreetName, out pbstrHouseNumber);
		}

		public int IsDatabaseIncluded(string bstrDatabaseName, int lExactMatch)
		{
			return _orgFindOptions.IsDatabaseIncluded(bstrDatabaseName, lExactMatch);
		}

		public int IsEmpty()
		{
			return _orgFindOptions.IsEmpty();
		}

		public int IsLastNameMultifiedSearch()
		{
			return _orgFindOptions.IsLastNameMultifiedSearch();
		}

		public int IsPhoneNumberSearch()
		{
			return _orgFindOptions.IsPhoneNumberSearch();
		}

		public void SetFieldValue(string bstrKey, string bstrValue)
		{
			_orgFindOptions.SetFieldValue(bstrKey, bstrValue);
		}

		#endregion
	}
}
