/*
 * Converts contacts in both directions between the Google People API Person model and the
 * application's contact types. FromGoogleContact reads a Person into a new COMContact, taking the
 * primary entry of most lists and mapping typed phone numbers and addresses onto fixed fields. It
 * stores the photo URL through SetPhotoUri, which writes to the contact's
 * InternalAdditionalProperties under the key PhotoUri, where GetPhotoUri reads it back.
 * ToGoogleContact builds a Person from an IECOMContact4, always adding one name entry and adding
 * the other entries only for non-empty values; it appends each phone through AddPhoneNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Google.Apis.PeopleService.v1.Data;
using Jallavik.Client.DatabaseAddinCommons;
using Microsoft.Win32;
using System.Drawing;

namespace Jallavik.Client.GoogleConnector
{
	/// <summary>
	/// Extensions for COMContact
	/// </summary>
	public static class COMContactExtensions
	{
		static Logger _log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Gets the photo uri for a COMContact (defined in additional properties)
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static Uri GetPhotoUri(this COMContact c)
		{
			// Returns null both when the key is missing and when the stored value is not a Uri,
			// because the as-cast yields null instead of throwing.
			if (c.InternalAdditionalProperties.ContainsKey("PhotoUri"))
			{
				return c.InternalAdditionalProperties["PhotoUri"] as Uri;
			}
			return null;
		}

		/// <summary>
		/// Sets the photo uri for a COMContact (define it in additional properties)
		/// </summary>
		/// <param name="c"></param>
		/// <param name="uri"></param>
		public static void SetPhotoUri(this COMContact c, Uri uri)
		{
			// The indexer adds or overwrites the entry; storing null leaves the key present, and
			// GetPhotoUri then returns null.
			c.InternalAdditionalProperties["PhotoUri"] = uri;
		}

		/// <summary>
		/// Maps a Person onto a new COMContact. Each Single call throws unless exactly one entry in
		/// its list is marked primary; the empty catch then ends the mapping early, and the
		/// returned contact keeps only the fields set before the throw. Matched phone numbers are
		/// removed from input.PhoneNumbers, so the caller's Person is changed.
		/// </summary>
		public static COMContact FromGoogleContact(this Person input)
		{
			COMContact c = new COMContact();
			try
			{
				c.EntryIDDB = Statics.DB_ID;
				c.EntryID = input.ResourceName;
				c.EntryIDStore = "google";
				c.DatabaseName = "google";
				if (input.Names != null && input.Names.Count > 0)
				{
					// Primary names fill the name fields; when Names is empty, later blocks fall
					// back to email, organization or phone for DisplayName.
					c.FirstName = input.Names.Single(x => x.Metadata.Primary == true).GivenName;
					c.LastName = input.Names.Single(x => x.Metadata.Primary == true).FamilyName;
					c.DisplayName = input.Names.Single(x => x.Metadata.Primary == true).DisplayName;
				}
				if (input.EmailAddresses != null && input.EmailAddresses.Count > 0)
				{
					c.EMail = input.EmailAddresses.Single(x => x.Metadata.Primary == true).Value;
					if (input.EmailAddresses.Count > 1)
					{
						// EMail2 is the first non-primary address and EMail3 the last. With one
						// primary address and three others A, B, C, EMail2 gets A, EMail3 gets C,
						// and B is dropped.
						c.EMail2 = input.EmailAddresses.First(x => x.Metadata.Primary != true).Value;
					}
					if (input.EmailAddresses.Count > 2)
					{
						c.EMail3 = input.EmailAddresses.Last(x => x.Metadata.Primary != true).Value;
					}
					if (input.Names == null || input.Names.Count == 0)
					{
						c.DisplayName = c.EMail;
					}
				}
				if (input.Organizations != null && input.Organizations.Count > 0)
				{
					Organization primaryOrga = input.Organizations.Single(x => x.Metadata.Primary == true);
					c.Company = primaryOrga.Name;
					c.JobTitle = primaryOrga.Title;
					c.Department = primaryOrga.Department;
					// Without names, the organization replaces the email-based DisplayName, trying
					// company, then title, then department; if all three are empty, the email
					// value stays.
					if (input.Names == null || input.Names.Count == 0)
					{
						if (!string.IsNullOrEmpty(c.Company))
						{
							c.DisplayName = c.Company;
						}
						else if (!string.IsNullOrEmpty(c.JobTitle))
						{
							c.DisplayName = c.JobTitle;
						}
						else if (!string.IsNullOrEmpty(c.Department))
						{
							c.DisplayName = c.Department;
						}
					}
				}
				if (input.PhoneNumbers != null && input.PhoneNumbers.Count > 0)
				{
					// The first phone number becomes DisplayName only when no earlier step set one
					// and Names is empty.
					if (string.IsNullOrEmpty(c.DisplayName))
					{
						if (input.Names == null || input.Names.Count == 0)
						{
							c.DisplayName = input.PhoneNumbers.First().Value;
						}
					}
					// The count is taken before any removal. Each matched number is removed, so a
					// repeated lookup of the same type finds the next entry; for example, two home
					// numbers fill PhoneHome and then PhoneHome2.
					int before = input.PhoneNumbers.Count;
					// business 1
					PhoneNumber n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "work");
					if (n != null)
					{
						c.PhoneBusiness = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// business 2
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "workMobile");
					if (n != null)
					{
						c.PhoneBusiness2 = n.Value;
						input.PhoneNumbers.Remove(n);
					}
					// A second work number goes to PhoneBusiness2 only when no workMobile number
					// has already filled it.
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "work");
					if (n != null && string.IsNullOrEmpty(c.PhoneBusiness2))
					{
						c.PhoneBusiness2 = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// home 1
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "home");
					if (n != null)
					{
						c.PhoneHome = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// home 2
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "home");
					if (n != null)
					{
						c.PhoneHome2 = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// mobile (sadly there is no second mobile option)
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "mobile");
					if (n != null)
					{
						c.PhoneMobile = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// pager
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "pager");
					if (n != null)
					{
						c.PagerTelephoneNumber = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// fax
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "homeFax");
					if (n != null)
					{
						c.FaxHome = n.Value;
						input.PhoneNumbers.Remove(n);
					}
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "workFax");
					if (n != null)
					{
						c.FaxBusiness = n.Value;
						input.PhoneNumbers.Remove(n);
					}
					n = input.PhoneNumbers.FirstOrDefault(x => x.Type == "pager");
					if (n != null)
					{
						c.PagerTelephoneNumber = n.Value;
						input.PhoneNumbers.Remove(n);
					}

					// everything else put it to the first we can get
					if (before == input.PhoneNumbers.Count)
					{
						// Reached only when no number matched a known type. The primary number,
						// whatever its type, goes to PhoneBusiness; if no number is primary,
						// Single throws into the catch.
						c.PhoneBusiness = input.PhoneNumbers.Single(x => x.Metadata.Primary == true).Value;
					}
				}
				if (input.Photos != null && input.Photos.Count > 0)
				{
					// An unparsable or relative photo URL is skipped, so no PhotoUri entry is
					// written.
					if (Uri.TryCreate(input.Photos.Single(x => x.Metadata.Primary == true).Url, UriKind.Absolute, out Uri uri))
					{
						c.SetPhotoUri(uri);
					}
				}

				if (input.Addresses != null && input.Addresses.Count > 0)
				{
					// Only the first address of each type is used; later addresses of the same
					// type are ignored.
					Address addr = input.Addresses.FirstOrDefault(x => x.Type == "home");
					if (addr != null)
					{
						c.PrivateAddressCity = addr.City;
						c.PrivateAddressCountry = addr.Country;
						c.PrivateAddressPostalCode = addr.PostalCode;
						c.PrivateAddressState = addr.Region;
						c.PrivateAddressStreet = addr.StreetAddress;
					}

					addr = input.Addresses.FirstOrDefault(x => x.Type == "work");
					if (addr != null)
					{
						c.BusinessAddressCity = addr.City;
						c.BusinessAddressCountry = addr.Country;
						c.BusinessAddressPostalCode = addr.PostalCode;
						c.BusinessAddressState = addr.Region;
						c.BusinessAddressStreet = addr.StreetAddress;
					}

					addr = input.Addresses.FirstOrDefault(x => x.Type == "other");
					if (addr != null)
					{
						c.OtherAddressCity = addr.City;
						c.OtherAddressCountry = addr.Country;
						c.OtherAddressPostalCode = addr.PostalCode;
						c.OtherAddressState = addr.Region;
						c.OtherAddressStreet = addr.StreetAddress;
					}
				}
				if (input.Urls != null && input.Urls.Count > 0)
				{
					c.WebPageURL = input.Urls.Single(x => x.Metadata.Primary == true).Value;
				}
			}
			catch (Exception)
			{
			}
			return c;
		}

		/// <summary>
		/// Appends a phone entry with the given type, creating the list on first use. Null or empty
		/// numbers add nothing, and the value passes through LocationManager.FormatNumberToDisplay
		/// before it is stored.
		/// </summary>
		public static void AddPhoneNumber(Person person, string number, string type)
		{
			if (!string.IsNullOrEmpty(number))
			{
				if (person.PhoneNumbers == null)
				{
					person.PhoneNumbers = new List<PhoneNumber>();
				}
				person.PhoneNumbers.Add(new PhoneNumber() { Value = LocationManager.FormatNumberToDisplay(number), Type = type });
			}
		}

		/// <summary>
		/// Builds a Person that always has exactly one name entry; that entry has no metadata set,
		/// so it carries no primary flag.
		/// </summary>
		public static Person ToGoogleContact(this ECtiClientLib.IECOMContact4 contact)
		{
			Person c = new Person();

			c.Names = new List<Name>()
			{
				new Name()
				{
					GivenName = contact.FirstName,
					FamilyName = contact.LastName,
					DisplayName = contact.DisplayName,
				}
			};
			if (!string.IsNullOrEmpty(contact.EMail))
			{
				if (c.EmailAddresses == null)
				{
					c.EmailAddresses = new List<EmailAddress>();
				}
				// All three email slots are typed work, so the type does not show which slot an
				// address came from; present addresses are listed in the order EMail, EMail2,
				// EMail3.
				c.EmailAddresses.Add(new EmailAddress() { Value = contact.EMail, Type = "work" });
			}
			if (!string.IsNullOrEmpty(contact.EMail2))
			{
				if (c.EmailAddresses == null)
				{
					c.EmailAddresses = new List<EmailAddress>();
				}
				c.EmailAddresses.Add(new EmailAddress() { Value = contact.EMail2, Type = "work" });
			}
			if (!string.IsNullOrEmpty(contact.EMail3))
			{
				if (c.EmailAddresses == null)
				{
					c.EmailAddresses = new List<EmailAddress>();
				}
				c.EmailAddresses.Add(new EmailAddress() { Value = contact.EMail3, Type = "work" });
			}
			// An address is added when any of its five parts is non-empty; entries are added in
			// the order work, home, other.
			if (!string.IsNullOrEmpty(contact.BusinessAddressStreet)
				|| !string.IsNullOrEmpty(contact.BusinessAddressCity)
				|| !string.IsNullOrEmpty(contact.BusinessAddressPostalCode)
				|| !string.IsNullOrEmpty(contact.BusinessAddressCountry)
				|| !string.IsNullOrEmpty(contact.BusinessAddressState))
			{
				if (c.Addresses == null)
				{
					c.Addresses = new List<Address>();
				}
				c.Addresses.Add(new Address()
				{
					StreetAddress = contact.BusinessAddressStreet,
					City = contact.BusinessAddressCity,
					PostalCode = contact.BusinessAddressPostalCode,
					Country = contact.BusinessAddressCountry,
					Region = contact.BusinessAddressState,
					Type = "work"
				}
				);
			}
			if (!string.IsNullOrEmpty(contact.PrivateAddressStreet)
				|| !string.IsNullOrEmpty(contact.PrivateAddressCity)
				|| !string.IsNullOrEmpty(contact.PrivateAddressPostalCode)
				|| !string.IsNullOrEmpty(contact.PrivateAddressCountry)
				|| !string.IsNullOrEmpty(contact.PrivateAddressState))
			{
				if (c.Addresses == null)
				{
					c.Addresses = new List<Address>();
				}
				c.Addresses.Add(new Address()
				{
					StreetAddress = contact.PrivateAddressStreet,
					City = contact.PrivateAddressCity,
					PostalCode = contact.PrivateAddressPostalCode,
					Country = contact.PrivateAddressCountry,
					Region = contact.PrivateAddressState,
					Type = "home"
				}
				);
			}

			if (!string.IsNullOrEmpty(contact.OtherAddressStreet)
				|| !string.IsNullOrEmpty(contact.OtherAddressCity)
				|| !string.IsNullOrEmpty(contact.OtherAddressPostalCode)
				|| !string.IsNullOrEmpty(contact.OtherAddressCountry)
				|| !string.IsNullOrEmpty(contact.OtherAddressState))
			{
				if (c.Addresses == null)
				{
					c.Addresses = new List<Address>();
				}
				c.Addresses.Add(new Address()
				{
					StreetAddress = contact.OtherAddressStreet,
					City = contact.OtherAddressCity,
					PostalCode = contact.OtherAddressPostalCode,
					Country = contact.OtherAddressCountry,
					Region = contact.OtherAddressState,
					Type = "other"
				}
				);
			}
			// The list keeps this call order, and several sources share the types work and home.
			// That order decides the slots FromGoogleContact gives them: the first two work
			// numbers go to PhoneBusiness and PhoneBusiness2, and the first two home numbers go to
			// PhoneHome and PhoneHome2.
			AddPhoneNumber(c, contact.PhoneBusiness, "work");
			AddPhoneNumber(c, contact.PhoneBusiness2, "work");
			AddPhoneNumber(c, contact.CompanyMainTelephoneNumber, "work");
			AddPhoneNumber(c, contact.AssistantTelephoneNumber, "AssistantTelephoneNumber");
			AddPhoneNumber(c, contact.PhoneHome, "home");
			AddPhoneNumber(c, contact.PhoneHome2, "home");
			AddPhoneNumber(c, contact.PrimaryTelephoneNumber, "main");
			AddPhoneNumber(c, contact.PhoneMobile, "mobile");
			AddPhoneNumber(c, contact.CarTelephoneNumber, "car");
			AddPhoneNumber(c, contact.RadioTelephoneNumber, "radio");
			AddPhoneNumber(c, contact.OtherTelephoneNumber, "other");
			AddPhoneNumber(c, contact.CallbackTelephoneNumber, "callback");
			AddPhoneNumber(c, contact.ISDNTelephoneNumber, "isdn");
			AddPhoneNumber(c, contact.TTYTTDTelephoneNumber, "ttyttd");
			AddPhoneNumber(c, contact.FaxBusiness, "workFax");
			AddPhoneNumber(c, contact.FaxHome, "homeFax");
			// The URL, the SIP address and the organization each get a new single-entry list typed
			// work.
			if (!string.IsNullOrEmpty(contact.WebPageURL))
			{
				c.Urls = new List<Url>();
				c.Urls.Add(new Url() { Value = contact.WebPageURL, Type = "work" });
			}
			if (!string.IsNullOrEmpty(contact.SIPAddress))
			{
				c.SipAddresses = new List<SipAddress>();
				c.SipAddresses.Add(new SipAddress() { Value = contact.SIPAddress, Type = "work" });
			}

			// One organization is created when any of department, company or job title is set.
			if (!string.IsNullOrEmpty(contact.Department) || !string.IsNullOrEmpty(contact.Company) || !string.IsNullOrEmpty(contact.JobTitle))
			{
				c.Organizations = new List<Organization>();
				c.Organizations.Add(new Organization()
				{
					Type = "work",
					Department = contact.Department,
					Name = contact.Company,
					Title = contact.JobTitle
				});
			}

			return c;
		}
	}
}
