/*
 * Runs the Windows store add-in inside the test host against a data folder built from scratch for
 * each test. The folder holds vCards in contact folders, a photo beside one of them, calendar
 * files and a settings.ini profile. The constructor writes the folder and, through environment
 * variables, points the add-in at it, at a launch log and at stub programs. Start loads the add-in
 * and waits until both contacts are searchable, and Dispose exits the host and removes the folder.
 * Tests drive the host by searches, contact lookups, text commands through Run and the add-in's
 * interfaces, and check what reaches the host, the launch log or the Outbox folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using Jallavik.Client.WindowsStoreConnector;
using Jallavik.Host;
using Xunit;

namespace Jallavik.Tests
{
    /// <summary>The Windows add-in as the host starts it, on a data folder of its own.</summary>
    public class WindowsStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder
        /// and its own host.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "jallavik-windows-" + Guid.NewGuid());
        readonly Program _host = new Program();

        public WindowsStoreTests()
        {
            var stubs = Path.Combine(GoogleFixture.Repository, "stubs", "bin");
            // The stub programs go first on PATH, joined with ":" as on Unix, so they are found
            // before any others of the same name.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("JALLAVIK_WINDOWS_DATA", _root);
            // Each launch of the People app is written here as one line, which
            // ContactsOpenAndCreateThroughThePeopleApp reads back.
            Environment.SetEnvironmentVariable("JALLAVIK_LAUNCH_LOG", Path.Combine(_root, "launched.log"));
            // This vCard has four EMAIL lines for three e-mail fields, one TEL per phone kind plus
            // one without a type, and three ADR kinds. Together they exercise the mapping checked
            // in VCardPhoneAndAddressKindsMapToTheirFields.
            Write("Contacts/Work/max.vcf",
                "BEGIN:VCARD", "VERSION:3.0", "FN:Max Muster", "N:Muster;Max;;;",
                "EMAIL:max@example.org", "EMAIL:max2@example.org", "EMAIL:max3@example.org", "EMAIL:max4@example.org",
                "TEL;TYPE=WORK,VOICE:02302 9800-12", "TEL;TYPE=CELL:0171 1234567", "TEL;TYPE=HOME:0231 1", "TEL;TYPE=WORK,FAX:0231 2",
                "TEL;TYPE=HOME,FAX:0231 3", "TEL;TYPE=PAGER:0231 4", "TEL;TYPE=X-COMPANY:02302 9800-0", "TEL;TYPE=X-ASSISTANT:0231 5",
                "TEL;TYPE=X-RADIO:0231 6", "TEL:0231 7",
                "ADR;TYPE=WORK:;;Musterweg 1;Witten;NRW;58453;Germany", "ADR;TYPE=HOME:;;Heim 2;Bochum;;44787;Germany", "ADR:;;Anders 3;Hagen;;58095;",
                "ORG:Jallavik GmbH;Sales", "URL:https://example.org/max", "END:VCARD");
            // A .jpg with the vCard's base name becomes that contact's jpegPhoto binary field.
            File.WriteAllBytes(Path.Combine(_root, "Contacts/Work/max.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            Write("Contacts/Family/erika.vcf", "BEGIN:VCARD", "VERSION:4.0", "FN:Erika Mustermann", "N:Mustermann;Erika;;;", "TEL;TYPE=home:+49 30 123456", "END:VCARD");
            // The store switch enables the add-in, and location 1 (country code 49, area code
            // 2302) is what the phone searches format numbers against.
            Write("profile/settings.ini", "EnableWindowsStore=1", "Location=1", "Location.1=CountryCode=49;AreaCode=2302;InternationalPrefix=00;NationalPrefix=0");
        }

        void Write(string path, params string[] lines)
        {
            var file = Path.Combine(_root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }

        void Start()
        {
            Assert.True(_host.Start(typeof(WindowsStoreConnector).Assembly, Path.Combine(_root, "profile")));
            // Contacts are still loading after Start returns, so this polls every 50 ms, for up to
            // about five seconds, until both vCards are searchable. If they never appear, it
            // simply falls through.
            for (int i = 0; i < 100 && _host.Search(new FindOptions { MultifieldSearch = true }, new string[0]).Count < 2; i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            // Stops the host before the data folder it reads is deleted recursively.
            _host.Exit();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void StartUpLoadsEveryContactAndFollowsTheFolder()
        {
            var console = Console.Out;
            var output = new StringWriter();
            // The captured writer is synchronized because log lines may come from other threads
            // while the add-in loads.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                Start();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("log info [Jallavik.Client.WindowsStoreConnector.WindowsStoreConnector] Translations.LoadTranslation: ", output.ToString());
            // A contact is addressed by its folder and file base name, "Work/max", plus the folder
            // name.
            var max = _host.GetContact("Work/max", "Work");
            Assert.Equal("Max Muster", max.DisplayName);
            // DB38 is the ID that the store-name lookup maps to the WindowsContacts add-in.
            Assert.Equal("DB38", max.EntryIDDB);
            // The fourth e-mail address has no field of its own and is dropped.
            Assert.Equal(new[] { "max@example.org", "max2@example.org", "max3@example.org" }, new[] { max.EMail, max.EMail2, max.EMail3 });
            Assert.Equal(new[] { "Jallavik GmbH", "Sales" }, new[] { max.Company, max.Department });
            Assert.Equal("https://example.org/max", max.WebPageURL);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, max._binaryfields["jpegPhoto"]);

            // A new file in an existing folder must show up without a restart, so the loop polls
            // until a third contact is found.
            Write("Contacts/Family/neu.vcf", "BEGIN:VCARD", "FN:Neu Kontakt", "N:Kontakt;Neu;;;", "END:VCARD");
            ContactList all = null;
            for (int i = 0; i < 100 && (all == null || all.Count < 3); i++)
            {
                Thread.Sleep(50);
                all = _host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new string[0]);
            }
            Assert.Equal(3, all.Count);
        }

        [Fact]
        public void DisabledSettingsRefuseInit()
        {
            // EnableWCS=0 refuses initialization even with the store enabled, and
            // EnableWindowsStore=0 refuses it too.
            Write("profile/settings.ini", "EnableWindowsStore=1", "EnableWCS=0");
            Assert.False(_host.Start(typeof(WindowsStoreConnector).Assembly, Path.Combine(_root, "profile")));
            Write("profile/settings.ini", "EnableWindowsStore=0");
            Assert.False(_host.Start(typeof(WindowsStoreConnector).Assembly, Path.Combine(_root, "profile")));
        }

        [Fact]
        public void SearchesFindByNameDetailAndPhoneWithinTheLimit()
        {
            Start();
            Assert.Equal(2, _host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new string[0]).Count);
            // The string arguments are extra search terms. "max=1" caps the result at one and
            // "db=Google" names another database and yields nothing. "Field=pattern" entries act
            // as a detail search in which all must match.
            Assert.Equal(1, _host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new[] { "max=1" }).Count);
            Assert.Equal(0, _host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new[] { "db=Google" }).Count);
            // Result lists are one-based. The words of "erika muster" match the first name and the
            // start of the last name.
            Assert.Equal("Erika Mustermann", ((IECOMContact4)_host.Search(new FindOptions { MultifieldSearch = true, LastName = "erika muster" }, new string[0])[1]).DisplayName);
            Assert.Equal(1, _host.Search(new FindOptions(), new[] { "LastName=Muster*", "Company=jallavik*" }).Count);
            Assert.Equal(0, _host.Search(new FindOptions(), new[] { "LastName=Muster*", "Company=other*" }).Count);
            // "+49 30 123456" already carries the country code, so it formats to "+4930123456".
            Assert.Equal("Erika Mustermann", ((IECOMContact4)_host.Search(new FindOptions { PhoneSearch = true, PhoneNo = "+4930123456" }, new string[0])[1]).DisplayName);
            // Company search matches Max's X-COMPANY number "02302 9800-0" through its part before
            // the dash.
            Assert.Equal(1, _host.Search(new FindOptions { PhoneSearch = true, PhoneNo = "+492302980077", Flags = SearchHelpers.ENDBF_COMPANYSEARCH }, new string[0]).Count);
        }

        [Fact]
        public void ContactsOpenAndCreateThroughThePeopleApp()
        {
            Start();
            ((ICOMDatabaseContactInspector)_host.AddIn).IsContactInspectorAvailable();
            // open-contact logs an ms-people view URI with the contact ID, and create-contact logs
            // a URI that carries the new contact as a vCard.
            _host.Run("open-contact Work/max Work");
            _host.Run("create-contact FirstName=Anna LastName=Neu Company=Neu & Co EMail=anna@example.org PhoneMobile=0172 555 PrivateAddressCity=Bochum");
            var launched = File.ReadAllLines(Path.Combine(_root, "launched.log"));
            Assert.Equal("ms-people:viewcontact?ContactId=Work/max", launched[0]);
            // the People app reads the vCard as the query's Contact value
            var vcard = System.Web.HttpUtility.ParseQueryString(new Uri(launched[1]).Query)["Contact"];
            Assert.StartsWith("BEGIN:VCARD", vcard);
            Assert.Contains("N:Neu;Anna;;;", vcard);
            Assert.Contains("ORG:Neu & Co;", vcard);
            // The mobile number goes out formatted for location 1, so "0172 555" becomes
            // "+49172555". The "&" in the company name survives URL encoding of the query.
            Assert.Contains("TEL;TYPE=CELL:+49172555", vcard);
            Assert.Contains("ADR;TYPE=HOME:;;;Bochum;;;", vcard);

            // a People app that cannot be launched fails the host's call
            Write("failing/xdg-open", "#!/bin/sh", "exit 3");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(_root, "failing", "xdg-open")).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(_root, "failing") + ":" + path);
            try
            {
                Assert.ThrowsAny<Exception>(() => ((ICOMDatabaseContactInspector)_host.AddIn).CreateContact(new HostContact { LastName = "Neu" }, "", "", new ItemEvents()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AppointmentsAndMailReachTheHost()
        {
            // Two events fall tomorrow in UTC and so lie in the future. The one in 2000 lies in
            // the past and must be left out.
            var day = DateTime.UtcNow.AddDays(1).ToString("yyyyMMdd");
            Write("Appointments/cal.ics", "BEGIN:VCALENDAR",
                "BEGIN:VEVENT", "UID:ev1", "DTSTART:" + day + "T090000Z", "DTEND:" + day + "T100000Z", "SUMMARY:Team", "CLASS:PRIVATE", "X-MICROSOFT-CDO-BUSYSTATUS:OOF", "END:VEVENT",
                "BEGIN:VEVENT", "UID:ev2", "DTSTART;VALUE=DATE:" + day, "DURATION:P1D", "SUMMARY:Holiday", "TRANSP:TRANSPARENT", "CLASS:PUBLIC", "END:VEVENT",
                "BEGIN:VEVENT", "UID:ev3", "DTSTART:20000101T090000Z", "DTEND:20000101T100000Z", "SUMMARY:Past", "END:VEVENT",
                "END:VCALENDAR");
            Start();
            var list = new COMAppointmentsList();
            var notify = new AppointmentNotify();
            ((ICOMDatabaseAppointmentBase)_host.AddIn).AttachAppointmentNotify(notify, 3, list);
            Assert.Equal(1, notify.Reloads);
            Assert.Equal(2, list.Count);
            var holiday = (IECOMAppointment)list[1];
            // The all-day holiday comes first. Its one-day DURATION gives 1440 minutes,
            // TRANSPARENT gives status 0 and PUBLIC gives sensitivity 0.
            Assert.Equal(new object[] { "Holiday", 1, 0, 0, 1440 }, new object[] { holiday.Subject, holiday.AllDay, holiday.Status, holiday.Sensitivity, holiday.Duration });
            var team = (IECOMAppointment)list[2];
            // For the timed event, OOF busy status maps to 3 and CLASS PRIVATE to sensitivity 2.
            // The UID becomes the entry ID.
            Assert.Equal(new object[] { "Team", 3, 2, "ev1" }, new object[] { team.Subject, team.Status, team.Sensitivity, team.EntryID });

            // A new calendar file written while attached is appended to the list, and the loop
            // waits for the third entry.
            Write("Appointments/more.ics", "BEGIN:VCALENDAR", "BEGIN:VEVENT", "UID:ev4", "DTSTART:" + day + "T120000Z", "DTEND:" + day + "T130000Z", "SUMMARY:Lunch", "END:VEVENT", "END:VCALENDAR");
            for (int i = 0; i < 100 && list.Count < 3; i++)
                Thread.Sleep(50);
            ((ICOMDatabaseAppointmentBase)_host.AddIn).DetachAppointmentNotify(notify);
            Assert.Equal("Lunch", ((IECOMAppointment)list[3]).Subject);
            // After detaching, deleting a calendar file must neither trigger a reload nor change
            // the list. The 500 ms sleep gives any such change time to arrive.
            var reloads = notify.Reloads;
            File.Delete(Path.Combine(_root, "Appointments/more.ics"));
            Thread.Sleep(500);
            Assert.Equal(new[] { reloads, 3 }, new[] { notify.Reloads, list.Count });

            // The mail command splits recipients on ";" and writes one message file into Outbox,
            // with addresses joined by ", " and CRLF header line ends.
            _host.Run("mail Subject=Hello To=a@x.org;b@x.org Cc=c@x.org Bcc=d@x.org BodyHTML=<p>Hi</p>");
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(_root, "Outbox")).Single());
            Assert.Contains("To: a@x.org, b@x.org\r\nCc: c@x.org\r\nBcc: d@x.org\r\nSubject: Hello", mail);
            Assert.Contains("<p>Hi</p>", mail);
        }

        [Fact]
        public void TheNodeDescribesTheStore()
        {
            Start();
            var node = _host.Nodes.Single();
            Assert.Equal("Contacts", node.GetName());
            Assert.Equal("Windows/Contacts", node.GetFolderPath());
            // The tooltip lists the contact folders in sorted order, one per line.
            Assert.Equal("Contact lists:\n- Family\n- Work", node.GetToolTipText());
            node.SetToXML(out var xml);
            // The node carries no settings of its own, so its XML is an empty element.
            Assert.Equal("<WindowsStoreSearchNode />", xml);
            Assert.Equal("DB38", _host.AddIn.GetDatabaseID());
            Assert.Equal("Windows", _host.AddIn.GetDatabaseName());
            // Starting the host saves the nodes to a file in the profile named after the add-in's
            // type.
            Assert.True(File.Exists(Path.Combine(_root, "profile", "nodes-Jallavik.Client.WindowsStoreConnector.WindowsStoreConnector.xml")));
        }

        [Fact]
        public void ALocationChangeReformatsTheNumbersSearched()
        {
            // MyEMail and a second location (country code 43, area code 1) are added to the
            // settings before starting.
            File.AppendAllLines(Path.Combine(_root, "profile", "settings.ini"), new[] { "MyEMail=me@example.org", "Location.2=CountryCode=43;AreaCode=1;InternationalPrefix=00;NationalPrefix=0" });
            Start();
            Assert.Equal("me@example.org", PCObjectModel.GetCurrentUserEmail(out var error));
            Assert.Null(error);
            var phone = new FindOptions { PhoneSearch = true, PhoneNo = "+492302980012" };
            Assert.Equal(1, _host.Search(phone, new string[0]).Count);
            // After the switch to location 2, the stored "02302 9800-12" is formatted with country
            // code 43. The +49 number then no longer matches, while "+4323029800*" does.
            _host.Run("location 2");
            Assert.Equal(0, _host.Search(phone, new string[0]).Count);
            Assert.Equal(1, _host.Search(new FindOptions { PhoneSearch = true, PhoneNo = "+4323029800*" }, new string[0]).Count);
            _host.Run("location 1");
        }

        [Fact]
        public void VCardPhoneAndAddressKindsMapToTheirFields()
        {
            Start();
            var max = _host.GetContact("Work/max", "Work");
            // Each TEL type maps to its own field, and the TEL line without a type lands in
            // OtherTelephoneNumber.
            Assert.Equal(new[] { "02302 9800-12", "0171 1234567", "0231 1", "0231 2", "0231 3", "0231 4", "02302 9800-0", "0231 5", "0231 6", "0231 7" },
                new[] { max.PhoneBusiness, max.PhoneMobile, max.PhoneHome, max.FaxBusiness, max.FaxHome, max.PagerTelephoneNumber, max.CompanyMainTelephoneNumber, max.AssistantTelephoneNumber, max.RadioTelephoneNumber, max.OtherTelephoneNumber });
            Assert.Equal(new[] { "Musterweg 1", "Witten", "NRW", "58453", "Germany" }, new[] { max.BusinessAddressStreet, max.BusinessAddressCity, max.BusinessAddressState, max.BusinessAddressPostalCode, max.BusinessAddressCountry });
            // ADR;TYPE=HOME fills the private address, and the untyped ADR fills the other
            // address.
            Assert.Equal(new[] { "Heim 2", "Bochum", "44787" }, new[] { max.PrivateAddressStreet, max.PrivateAddressCity, max.PrivateAddressPostalCode });
            Assert.Equal(new[] { "Anders 3", "Hagen", "58095" }, new[] { max.OtherAddressStreet, max.OtherAddressCity, max.OtherAddressPostalCode });
        }
    }
}
