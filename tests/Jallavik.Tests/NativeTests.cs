/*
 * Tests the number, search, OEM and credential helpers against a fixed location. It covers number
 * formatting, wildcard and multi-field matching, and detail and phone searches on single contacts
 * and on the contacts cache. It also covers OEM strings read from a file named by an environment
 * variable, and the credential store and prompts. The static constructor sets location 7 (country
 * code 49, area code 2302) once before any test in the class runs, and every phone expectation
 * below depends on it. The OEM and credential-prompt tests steer the code through environment
 * variables and clear them in finally blocks.
 */
using System;
using System.IO;
using System.Net;
using Jallavik.Client.DatabaseAddinCommons;
using Jallavik.Host;
using Jallavik.Shared;
using Xunit;

namespace Jallavik.Tests
{
    public class NativeTests
    {
        static NativeTests()
        {
            NativeMethods.SetLocationData("7", "CountryCode=49;AreaCode=2302;InternationalPrefix=00;NationalPrefix=0");
            NativeMethods.SetCurrentLocationID("7");
        }

        /// <summary>
        /// Every contact built here gets the postal code 58453 and city Witten, which the
        /// ZIPCodeOrCity search relies on.
        /// </summary>
        static COMContact Contact(string first, string last, string company, string mail, string phone)
        {
            return new COMContact { FirstName = first, LastName = last, Company = company, DisplayName = first + " " + last, EMail = mail, PhoneBusiness = phone, BusinessAddressPostalCode = "58453", BusinessAddressCity = "Witten" };
        }

        [Fact]
        public void NumbersAreFormattedSupercanonicallyForTheCurrentLocation()
        {
            // The national prefix 0 is dropped, +49 is put in front, and spaces and the dash are
            // removed, so "02302 9800-12" becomes "+492302980012". With 1 as second argument the
            // dash stays.
            Assert.Equal("+492302980012", LocationManager.FormatNumberSuperCanonic("02302 9800-12"));
            Assert.Equal("+4923029800-12", LocationManager.FormatNumberSuperCanonic("02302 9800-12", 1));
            // The international prefix 00 turns into "+". A number without an area code, such as
            // "980012", gets 2302 from the current location, and an empty input stays empty.
            Assert.Equal("+492302980012", LocationManager.FormatNumberSuperCanonic("0049 2302 980012"));
            Assert.Equal("+4923029800-12", LocationManager.FormatNumberSuperCanonic("+49 (2302) 9800-12", 1));
            Assert.Equal("+492302980012", LocationManager.FormatNumberSuperCanonic("980012"));
            Assert.Equal("", LocationManager.FormatNumberSuperCanonic(""));
        }

        [Fact]
        public void WildcardsMatchCaseInsensitivelyFromTheStartUntilAStar()
        {
            // Matching ignores case and is anchored at the start. "?" stands for one character and
            // "*" for any run. Without a trailing star the pattern must reach the end, so
            // "Müllers" fails "*müller" and "Hans Müller" fails "müller".
            Assert.True(SearchHelpers.WildcardCompare("MÜLLER", "müller*"));
            Assert.True(SearchHelpers.WildcardCompare("Hans-Peter Müller", "*mül?er"));
            Assert.False(SearchHelpers.WildcardCompare("Hans Müller", "müller"));
            Assert.False(SearchHelpers.WildcardCompare("Müll", "müller"));
            Assert.False(SearchHelpers.WildcardCompare("Müllers", "*müller"));
            // Each word of the query must match the start of some field, and null fields are
            // allowed. In the next call "otto" matches no field, so the result is false.
            Assert.True(SearchHelpers.MultifieldWildcardCompare("max mus", "Muster", "Max", null));
            Assert.False(SearchHelpers.MultifieldWildcardCompare("max otto", "Muster", "Max"));
            // The "SMTP:" prefix is stripped before comparing.
            Assert.True(SearchHelpers.EmailCompare("SMTP:max@example.org", "max@*"));
        }

        [Fact]
        public void DetailEmailAndPhoneSearchesCheckEveryGivenField()
        {
            var max = Contact("Max", "Muster", "Jallavik GmbH", "max@example.org", "02302 9800-12");
            // Every given option must match, so "Otto" against first name Max fails the whole
            // search. ZIPCodeOrCity accepts postal code and city together.
            Assert.True(SearchHelpers.DoDetailSearch(max, new FindOptions { LastName = "mus*", Company = "jallavik*", ZIPCodeOrCity = "58453 Witten" }));
            Assert.False(SearchHelpers.DoDetailSearch(max, new FindOptions { LastName = "mus*", FirstName = "Otto" }));
            // This contact has no CtiServerUserName, so the user name matches its e-mail address.
            Assert.True(SearchHelpers.DoDetailSearch(max, new FindOptions { UserName = "max@example.org" }));
            Assert.False(SearchHelpers.DoDetailSearch(max, new FindOptions { EMail = "otto*" }));
            max.SetFieldValue("Nickname", "Maxi");
            // CustomFields is a two-row array: the first row names the fields, separated by ";",
            // and the second holds the pattern. Nickname matching is enough even though JobTitle
            // is not set.
            Assert.True(SearchHelpers.DoDetailSearch(max, new FindOptions { CustomFields = new[,] { { "Nickname;JobTitle" }, { "max*" } } }));
            Assert.False(SearchHelpers.DoDetailSearch(max, new FindOptions { CustomFields = new[,] { { "Nickname" }, { "otto*" } } }));

            // The business number is formatted for the location before comparing. A pattern
            // without a star must match the whole number, so the shorter "+4923029800" fails.
            Assert.True(SearchHelpers.DoPhoneSearch(max, new FindOptions { PhoneNo = "+492302980012" }));
            Assert.True(SearchHelpers.DoPhoneSearch(max, new FindOptions { PhoneNo = "+49230298*" }));
            Assert.False(SearchHelpers.DoPhoneSearch(max, new FindOptions { PhoneNo = "+4923029800" }));

            // a call from any extension matches the company's number through its '-'
            var company = new COMContact { CompanyMainTelephoneNumber = "02302 9800-0" };
            Assert.False(SearchHelpers.DoPhoneSearch(company, new FindOptions { PhoneNo = "+492302980077" }));
            // With ENDBF_COMPANYSEARCH the part of the company number before its "-" works as a
            // prefix. "02302 9800-0" gives "+4923029800", which "+492302980077" starts with and
            // "+492302981077" does not.
            Assert.True(SearchHelpers.DoPhoneSearch(company, new FindOptions { PhoneNo = "+492302980077", Flags = SearchHelpers.ENDBF_COMPANYSEARCH }));
            Assert.False(SearchHelpers.DoPhoneSearch(company, new FindOptions { PhoneNo = "+492302981077", Flags = SearchHelpers.ENDBF_COMPANYSEARCH }));
        }

        [Fact]
        public void CacheSearchesStopAtMaxNumEntries()
        {
            var cache = new AddinContactsCache(null, null);
            // The null entry is passed over, so the phone search below still finds three contacts.
            cache.AddRange(new[] { Contact("Max", "Muster", "A", "a@x.org", "02302 1"), null, Contact("Moritz", "Muster", "B", "b@x.org", "02302 2"), Contact("Otto", "Other", "C", "c@x.org", "02302 3") });

            var found = new ContactList();
            cache.DoMultifieldSearch(new FindOptions { LastName = "muster" }, found);
            Assert.Equal(2, found.Count);
            found = new ContactList();
            cache.DoMultifieldSearch(new FindOptions { LastName = "muster", MaxNumEntries = 1 }, found);
            // ContactList is one-based. With MaxNumEntries 1, the first matching contact in cache
            // order is the one kept.
            Assert.Equal("Max", ((COMContact)found[1]).FirstName);
            Assert.Equal(1, found.Count);

            found = new ContactList();
            cache.DoDetailSearch(new FindOptions { LastName = "M*", MaxNumEntries = 1 }, found);
            Assert.Equal(1, found.Count);

            found = new ContactList();
            cache.DoPhoneSearch(new FindOptions { PhoneNo = "+492302*" }, found);
            Assert.Equal(3, found.Count);
            found = new ContactList();
            cache.DoPhoneSearch(new FindOptions { PhoneNo = "+492302*", MaxNumEntries = 2 }, found);
            Assert.Equal(2, found.Count);
        }

        [Fact]
        public void OemStringsComeFromTheOemFile()
        {
            // The OEM file holds KEY=VALUE lines and is found through JALLAVIK_OEM_FILE.
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "OEMID=2", "PN_CTICLIENT_SHORT=Jallavik Client", "COMPANYNAME=Jällavik" });
            Environment.SetEnvironmentVariable("JALLAVIK_OEM_FILE", file);
            try
            {
                Assert.Equal("Jällavik", Pcoem.OEMGetString(Pcoem.Constants.PCOEM_NameCompany));
                // An unknown key gives null. In OEMConvertString, placeholders with no matching
                // key, such as %NONE%, stay in the text as written.
                Assert.Null(Pcoem.OEMGetString("UNKNOWN"));
                Assert.Equal(Pcoem.PCOEMID.PCOEMID_CYNONEX, Pcoem.OEMGetOEMID());
                Assert.Equal("About Jallavik Client by Jällavik %NONE%", Pcoem.OEMConvertString("About %PN_CTICLIENT_SHORT% by %COMPANYNAME% %NONE%", 100));
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALLAVIK_OEM_FILE", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void CredentialsAreStoredReadBackAndDeleted()
        {
            // A fresh target name keeps this entry apart from any other stored credential.
            var target = "jallavik-test-" + Guid.NewGuid();
            // Storing and deleting return 1 on success. Deleting a target that is gone returns 0,
            // and reading it gives null.
            Assert.Equal(1, WinAPICredentialManager.SafeCredentialsToStore(new NetworkCredential("max", "geheim"), target));
            var read = WinAPICredentialManager.GetCredentialsFromStore(target);
            Assert.Equal("max", read.UserName);
            Assert.Equal("geheim", read.Password);
            Assert.Equal(1, WinAPICredentialManager.DeleteCredentialsFromStore(target));
            Assert.Null(WinAPICredentialManager.GetCredentialsFromStore(target));
            Assert.Equal(0, WinAPICredentialManager.DeleteCredentialsFromStore(target));
        }

        [Fact]
        public void CredentialPromptsGiveWhatWasEnteredOrNullWhenCancelled()
        {
            // This password is 201 characters, so the check below shows that a password longer
            // than 200 characters comes back whole, in both Password and SecurePassword.
            var password = new string('x', 200) + "!";
            // The prompt takes the entered user and password from these variables. Once they are
            // cleared, the call below returns null as if the prompt were cancelled.
            Environment.SetEnvironmentVariable("JALLAVIK_CREDUI_USER", "max");
            Environment.SetEnvironmentVariable("JALLAVIK_CREDUI_PASSWORD", password);
            try
            {
                var entered = WinAPICredentialManager.GetCredentialsFromUserVista("Sign in", "Your password", "max", IntPtr.Zero);
                Assert.Equal(new object[] { "max", password, password.Length }, new object[] { entered.UserName, entered.Password, entered.SecurePassword.Length });
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALLAVIK_CREDUI_USER", null);
                Environment.SetEnvironmentVariable("JALLAVIK_CREDUI_PASSWORD", null);
            }
            Assert.Null(WinAPICredentialManager.GetCredentialsFromUserVista("Sign in", "Your password", "max", IntPtr.Zero));
#pragma warning disable 612
            // Running on a task with a five-second wait makes a prompt that blocks fail the test
            // instead of hanging it. The callback returns true only for a non-empty user name.
            var xp = System.Threading.Tasks.Task.Run(() => { bool save = false; return WinAPICredentialManager.GetCredentialsFromUserXP("jallavik", "Sign in", "Your password", ref save, c => c.UserName != ""); });
#pragma warning restore 612
            Assert.True(xp.Wait(5000));
            Assert.Null(xp.Result);
        }
    }
}
