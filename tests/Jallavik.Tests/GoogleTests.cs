using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Google.Apis.PeopleService.v1.Data;
using Jallavik.Client.DatabaseAddinCommons;
using Jallavik.Client.GoogleConnector;
using Jallavik.Host;
using Microsoft.Win32;
using Xunit;

namespace Jallavik.Tests
{
    /// <summary>The Google add-in as the host starts it, on the Google stand-in.</summary>
    public class GoogleTests : IClassFixture<GoogleFixture>, IDisposable
    {
        readonly GoogleFixture _google;
        /// <summary>
        /// These are the hosts started by this test. xUnit makes a new instance for each test and
        /// calls Dispose afterwards, so a test that exits a host itself removes it from this list
        /// first.
        /// </summary>
        readonly List<Program> _hosts = new List<Program>();

        public GoogleTests(GoogleFixture google)
        {
            _google = google;
        }

        /// <summary>
        /// Only hosts that started are recorded, and null is passed on to tests that expect
        /// start-up to fail.
        /// </summary>
        Program Start(string profile, int contacts)
        {
            var host = GoogleFixture.Start(profile, contacts);
            if (host != null)
                _hosts.Add(host);
            return host;
        }

        Program StartMax(params string[] settings)
        {
            var profile = _google.Profile(GoogleFixture.Settings, "max@example.org");
            // The extra lines are appended after the ones Profile wrote, e.g. a
            // CalendarFolderEntryID choice. The wait is for the four contacts of max.
            File.AppendAllLines(Path.Combine(profile, "settings.ini"), settings);
            return Start(profile, 4);
        }

        public void Dispose()
        {
            foreach (var host in _hosts)
                host.Exit();
        }

        [Fact]
        public void StartUpSignsInSavedAccountsSyncsThemAndExitSavesTheCache()
        {
            var profile = _google.Profile(GoogleFixture.Settings, "max@example.org");
            var host = Start(profile, 4);
            Assert.Equal(4, GoogleFixture.Count(host));
            host.Nodes.Single().Initialize();
            host.AddIn.GetAddInSystemInformations(out var infos);
            // Element [1, 1] of the system informations holds the node's state.
            Assert.Equal("Available", ((Array)infos).GetValue(1, 1));

            host.Exit();
            _hosts.Remove(host);
            // Exit must have written exactly one googleCache*.xml into the profile, and a second
            // start on the same profile finds the four contacts again.
            var cache = Directory.GetFiles(profile, "googleCache*.xml").Single();
            Assert.Contains("Erika", File.ReadAllText(cache));
            Assert.Equal(4, GoogleFixture.Count(Start(profile, 4)));
        }

        [Fact]
        public void StartUpFailsWhenGoogleIsDisabledOrNotConfigured()
        {
            var profile = _google.Profile(GoogleFixture.Settings);
            // A profile without accounts. EnableGoogle=0 comes after the EnableGoogle=1 that
            // Profile wrote, and start-up is expected to fail.
            File.AppendAllLines(Path.Combine(profile, "settings.ini"), new[] { "EnableGoogle=0" });
            Assert.Null(Start(profile, 0));
            Assert.Null(Start(_google.Profile("0§§§client-id.apps.example§§§client-secret"), 0));
            Assert.Null(Start(_google.Profile(""), 0));
        }

        [Fact]
        public void AnAccountWithoutEmailTakesItFromPeopleMe()
        {
            var profile = _google.Profile(GoogleFixture.Settings, "max@example.org");
            // Signing in wrote one nodes file. Setting its Email to Default makes the node look up
            // its address, which must again be the max account.
            var nodes = Directory.GetFiles(profile, "nodes-*.xml").Single();
            File.WriteAllText(nodes, File.ReadAllText(nodes).Replace("<Email>max@example.org</Email>", "<Email>Default</Email>"));
            var host = Start(profile, 4);
            Assert.Equal("max@example.org", host.Nodes.Single().GetName());
        }

        [Fact]
        public void SyncReadsEveryPageAndThePhotosAsJpeg()
        {
            var host = Start(_google.Profile(GoogleFixture.Settings, "many@example.org", "max@example.org"), 1005);
            Assert.Equal(1005, GoogleFixture.Count(host));
            var erika = host.GetContact("people/c101", "max@example.org");
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, erika._binaryfields["jpegPhoto"].Take(2));
        }

        [Fact]
        public void AFailingCallIsReportedByInitialize()
        {
            // The failing account has no contacts, so Start does not wait. Initialize is then
            // retried every 100 ms, up to 100 times, until it throws the 403 message set in the
            // fixture.
            var host = Start(_google.Profile(GoogleFixture.Settings, "failing@example.org"), 0);
            Exception error = null;
            for (int i = 0; i < 100 && error == null; i++)
            {
                Thread.Sleep(100);
                error = Record.Exception(() => host.Nodes.Single().Initialize());
            }
            Assert.Contains("Denied by the stand-in", error.Message);
        }

        [Fact]
        public void SearchesFindByNameDetailAndPhoneForGoogleOnly()
        {
            var host = StartMax();
            // Search results are read from index 1. With max=2 the count is 2 of the four
            // contacts, and db=Windows finds none.
            Assert.Equal("Erika Mustermann", ((IECOMContact4)host.Search(new FindOptions { MultifieldSearch = true, LastName = "erika" }, new string[0])[1]).DisplayName);
            Assert.Equal(2, host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new[] { "max=2" }).Count);
            Assert.Equal(0, host.Search(new FindOptions { MultifieldSearch = true, LastName = "*" }, new[] { "db=Windows" }).Count);
            // Company jallavik* and ZIP 58453 fit only c101's work address.
            Assert.Equal(1, host.Search(new FindOptions(), new[] { "Company=jallavik*", "ZIPCodeOrCity=58453" }).Count);
            // +4930123456 matches c102's +49 30 123456. +492302980077 shares +4923029800 with
            // c101's work number 02302 9800-12, which is +492302980012 under country code 49 and
            // national prefix 0. The extension differs, yet the company-search flag still counts
            // one hit.
            Assert.Equal("Hans Meier", ((IECOMContact4)host.Search(new FindOptions { PhoneSearch = true, PhoneNo = "+4930123456" }, new string[0])[1]).DisplayName);
            Assert.Equal(1, host.Search(new FindOptions { PhoneSearch = true, PhoneNo = "+492302980077", Flags = SearchHelpers.ENDBF_COMPANYSEARCH }, new string[0]).Count);
        }

        [Fact]
        public void AContactByEntryIdFillsTheHostsContact()
        {
            // The 4 contacts of max plus 1 of ole. Both accounts hold people/c101, and only
            // EntryIDStore, the account, tells them apart.
            var host = Start(_google.Profile(GoogleFixture.Settings, "max@example.org", "ole@example.org"), 5);
            var found = (IECOMContact4)host.Search(new FindOptions { MultifieldSearch = true, LastName = "berg" }, new string[0])[1];
            var ole = host.GetContact(found.EntryID, found.EntryIDStore);
            Assert.Equal(new[] { "Ole Berg", "people/c101", "ole@example.org" }, new[] { ole.DisplayName, ole.EntryID, ole.EntryIDStore });
            Assert.False(ole._binaryfields.ContainsKey("jpegPhoto")); // a photo that is no picture is left out
            var erika = host.GetContact("people/c101", "max@example.org");
            Assert.Equal(new[] { "Erika Mustermann", "erika@example.org", "erika2@example.org", "erika3@example.org", "DB39" },
                new[] { erika.DisplayName, erika.EMail, erika.EMail2, erika.EMail3, erika.EntryIDDB });
            // An unknown id throws, and so does a contact that carries another database ID such as
            // DB38.
            Assert.ThrowsAny<Exception>(() => host.GetContact("people/c999", "max@example.org"));
            Assert.ThrowsAny<Exception>(() => ((ICOMDatabaseContactBase)host.AddIn).IsContactFromOwnInformationStore(new HostContact { EntryIDDB = "DB38" }));
        }

        /// <summary>A node is Available before it joins the valid nodes, which the system informations list.</summary>
        static void WaitForValidNodes(Program host, int nodes)
        {
            object infos = null;
            // Polls every 100 ms, up to 100 times, until the second dimension has nodes + 1
            // entries, e.g. 2 for one node. It returns without failing when the time runs out.
            for (int i = 0; i < 100 && (infos as Array)?.GetLength(1) != nodes + 1; i++)
            {
                Thread.Sleep(100);
                host.AddIn.GetAddInSystemInformations(out infos);
            }
        }

        [Fact]
        public void ACreatedContactAndItsPhotoReachTheServer()
        {
            var host = Start(_google.Profile(GoogleFixture.Settings, "anna@example.org"), 0);
            // anna has no contacts, so Start waits for none, and the wait for the node to become
            // valid comes before CreateContact.
            WaitForValidNodes(host, 1);
            var contact = new HostContact { FirstName = "Anna", LastName = "Neu", DisplayName = "Anna Neu", EMail = "anna@example.org", Company = "Neu AG", PhoneMobile = "0172 555" };
            contact.SetBinaryFieldValue("jpegPhoto", File.ReadAllBytes(Path.Combine(_google.Root, "photo.png")));
            // the contact is then opened in the browser, which Mono cannot start
            Assert.Throws<System.ComponentModel.Win32Exception>(() => ((ICOMDatabaseContactInspector)host.AddIn).CreateContact(contact, "", "anna@example.org", new ItemEvents()));

            // A fresh profile has no cache, so finding one contact shows the server kept it. 0172
            // 555 comes back as +49172555 under country code 49 and national prefix 0, and the PNG
            // comes back as a JPEG.
            var again = Start(_google.Profile(GoogleFixture.Settings, "anna@example.org"), 1);
            var anna = (COMContact)again.Search(new FindOptions { MultifieldSearch = true, LastName = "anna" }, new string[0])[1];
            Assert.Equal(new[] { "Neu AG", "+49172555" }, new[] { anna.Company, anna.PhoneMobile });
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, anna._binaryfields["jpegPhoto"].Take(2));
        }

        [Fact]
        public void BrowserJobsComputeTheirUrls()
        {
            var profile = _google.Profile(GoogleFixture.Settings, "max@example.org", "ole@example.org");
            var start = new ProcessStartInfo("mono", Path.Combine(GoogleFixture.Repository, "stubs", "Host", "bin", "Debug", "Host.exe") + " " + typeof(GoogleConnector).Assembly.Location + " " + profile)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Mono's debug log for process starts writes a "Couldn't find executable" line with
            // each URL the host tries to open, and the asserts read those lines.
            start.EnvironmentVariables["MONO_LOG_LEVEL"] = "debug";
            start.EnvironmentVariables["MONO_LOG_MASK"] = "io-layer-process";
            string output;
            using (var host = Process.Start(start))
            {
                // Standard error is read from the start, so neither pipe fills while standard
                // output is read line by line.
                var error = host.StandardError.ReadToEndAsync();
                host.StandardInput.WriteLine("wait 5");
                host.StandardInput.WriteLine("search berg");
                var ole = Match.Empty;
                // Reads output until the result line of the ole contact appears. Each "found: 0"
                // counts a try and sends another wait and search, up to 20 tries.
                for (int tries = 0; tries < 20 && !ole.Success;)
                {
                    var line = host.StandardOutput.ReadLine();
                    ole = Regex.Match(line, @"^  Ole Berg \[(\S+) / (\S+) /");
                    if (line == "found: 0" && ++tries < 20)
                        host.StandardInput.WriteLine("wait 0.5\nsearch berg");
                }
                // Groups 1 and 2 are the entry and store IDs, here people/c101 and the ole
                // account.
                host.StandardInput.WriteLine("open-contact " + ole.Groups[1] + " " + ole.Groups[2]);
                // In the asserted URL the attendee list is percent-encoded, with @ as %40 and the
                // comma as %2C. "Lunch talk" becomes Lunch%20talk, and 2030-01-02T12:00:00Z
                // becomes 20300102T120000Z.
                host.StandardInput.WriteLine("create-appointment Subject=Lunch talk Location=Cafe Start=2030-01-02T12:00:00Z End=2030-01-02T13:00:00Z Body=Plans attendees=a@x.org,b@x.org");
                host.StandardInput.WriteLine("open-calendar");
                host.StandardInput.WriteLine("exit");
                // The output is read to its end after the exit command, with the collected error
                // text appended.
                output = host.StandardOutput.ReadToEnd() + error.Result;
                host.WaitForExit();
            }
            Assert.Contains("own store: yes", output);
            Assert.DoesNotContain("fallback to default", output);
            Assert.Contains("Couldn't find executable https://contacts.google.com/person/c101", output);
            Assert.Contains("Couldn't find executable https://calendar.google.com/calendar/r/eventedit?add=a%40x.org%2Cb%40x.org&text=Lunch%20talk&location=Cafe&dates=20300102T120000Z/20300102T130000Z&details=Plans", output);
            Assert.Contains("Couldn't find executable https://calendar.google.com/calendar/render", output);
        }

        /// <summary>The appointments once each of the given number of nodes has loaded its calendars.</summary>
        static List<IECOMAppointment> Appointments(Program host, int nodes = 1)
        {
            // Attaches a notify with a fresh list and polls every 100 ms, up to 100 times, until
            // one reload per node has been counted. It detaches before the list is read.
            var list = new COMAppointmentsList();
            var n = new AppointmentNotify();
            ((ICOMDatabaseAppointmentBase)host.AddIn).AttachAppointmentNotify(n, 5, list);
            for (int i = 0; i < 100 && n.Reloads < nodes; i++)
                Thread.Sleep(100);
            ((ICOMDatabaseAppointmentBase)host.AddIn).DetachAppointmentNotify(n);
            return list.Cast<IECOMAppointment>().ToList();
        }

        [Fact]
        public void AppointmentsComeFromTheEnabledCalendarsElseThePrimary()
        {
            var primary = Appointments(StartMax());
            // Only the primary calendar is read here, giving ev1 and ev2 but not the past event
            // old. ev1 is private with no transparency and gives Status 2 and Sensitivity 2. ev2
            // is transparent and all-day from +2 to +3, which gives Status 0, Sensitivity 0 and a
            // Duration of 1440 minutes, one day.
            Assert.Equal(new[] { "ev1", "ev2" }, primary.Select(a => a.EntryID));
            Assert.Equal(new object[] { 0, 2, 2, "max@example.org" }, new object[] { primary[0].AllDay, primary[0].Status, primary[0].Sensitivity, primary[0].OwnerName });
            Assert.Equal(new object[] { 1, 0, 0, 1440 }, new object[] { primary[1].AllDay, primary[1].Status, primary[1].Sensitivity, primary[1].Duration });

            // Naming account:calendar in CalendarFolderEntryID reads only the team calendar. Its
            // confidential, opaque ev3 gives Status 2 and Sensitivity 2 as well.
            var team = Appointments(StartMax("CalendarFolderEntryID=max@example.org:team@group.calendar.google.com"));
            Assert.Equal(new object[] { "ev3", 2, 2, "Room ev3" }, new object[] { team.Single().EntryID, team.Single().Status, team.Single().Sensitivity, team.Single().Location });

            // an account without a primary calendar adds none and keeps the others'
            var withFailing = Start(_google.Profile(GoogleFixture.Settings, "max@example.org", "failing@example.org"), 4);
            // Both nodes must be valid first, and then one reload per node is awaited.
            WaitForValidNodes(withFailing, 2);
            Assert.Equal(new[] { "ev1", "ev2" }, Appointments(withFailing, 2).Select(a => a.EntryID));
        }

        /// <summary>Plays the user of the dialog that the add-in shows next.</summary>
        static Thread Answer(string dialog, Action<Form> answer)
        {
            // Looks every 100 ms, up to 200 times (20 s), for an open form whose type has the
            // given name and a created handle. It then runs answer on the form's own UI thread
            // through Invoke, as WinForms requires. If no such form appears, the thread just ends,
            // and the caller joins the returned thread.
            var user = new Thread(() =>
            {
                for (int i = 0; i < 200; i++)
                {
                    Thread.Sleep(100);
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == dialog);
                    if (form != null && form.IsHandleCreated)
                    {
                        form.Invoke((Action)(() => answer(form)));
                        return;
                    }
                }
            });
            user.Start();
            return user;
        }

        [Fact]
        public void AddingAnAccountShowsTheSignInDialogUntilTheSignInFails()
        {
            var host = StartMax();
            // a user who never answers closes the dialog after 20 s
            var done = new ManualResetEvent(false);
            var user = new Thread(() =>
            {
                if (!done.WaitOne(20000))
                    foreach (var form in Application.OpenForms.OfType<WaitForBrowserMsgBox>().ToList())
                        form.Invoke((Action)form.Close);
            });
            user.Start();
            // Mono cannot start the browser, so the sign-in fails
            Assert.Null(((ICOMDatabaseContactSearch)host.AddIn).AddSearchNode(0));
            // Once AddSearchNode has returned, the closing thread is released and joined.
            done.Set();
            user.Join();
            // The static _instance still holds the dialog after it has closed.
            var dialog = WaitForBrowserMsgBox._instance;
            Assert.Equal(DialogResult.Abort, dialog.DialogResult);
            Assert.Equal("Your browser opens now. Sign in to your Google account and allow access.", dialog.Controls.OfType<Label>().Single().Text);
        }

        [Fact]
        public void FolderChoosersSaveWhatIsChosen()
        {
            var host = StartMax();
            host.Run("choose-folder 1 max@example.org");

            // This thread starts before the command that shows the picker and is joined after it.
            // Item 1 is the team calendar, and the saved value lists both calendars, each as
            // account:calendar, joined by §.
            var picker = Answer("CalendarPicker", form =>
            {
                form.Controls.OfType<CheckedListBox>().Single().SetItemChecked(1, true);
                form.AcceptButton.PerformClick();
            });
            host.Run("choose-folder 3");
            picker.Join();
            Assert.Equal("max@example.org:max@example.org§max@example.org:team@group.calendar.google.com", host.Settings["CalendarFolderEntryID"]);

            host.Exit();
            _hosts.Remove(host);
            // ClientApplicationLocalDirectory gives the profile folder, so the restarted host
            // reads the saved choice and now sees ev3 too.
            var next = Start(host.Settings["ClientApplicationLocalDirectory"], 4);
            Assert.Equal(new[] { "ev1", "ev2", "ev3" }, Appointments(next).Select(a => a.EntryID));
        }

        [Fact]
        public void InfoFoldersAndNodesDescribeTheAccounts()
        {
            var host = StartMax();
            Assert.Equal(new[] { "DB39", "Google" }, new[] { host.AddIn.GetDatabaseID(), host.AddIn.GetDatabaseName() });
            Assert.Equal((byte)16, ((Array)host.AddIn.GetIcon()).GetValue(0, 0));
            var folders = (ICOMDatabaseFolderBase)host.AddIn;
            // Folder type 3 is the calendar, as the asserts show, and type 2 is not implemented.
            folders.GetDefaultFolder(3, out var entry, out var store);
            folders.GetFolderName(entry, store, out var name, out var storeName);
            folders.GetFolderType(entry, store, out var type);
            Assert.Equal(new object[] { "calendar", "max@example.org", "Calendar", 3 }, new object[] { entry, store, name, type });
            Assert.Throws<NotImplementedException>(() => folders.GetDefaultFolder(2, out entry, out store));
            Assert.Equal("max@example.org", ((Array)((ICOMDatabaseFolderNavigator)host.AddIn).GetRootFolders()).GetValue(0, 1));
            var node = host.Nodes.Single();
            Assert.Equal(new[] { "max@example.org", "Google/max@example.org" }, new[] { node.GetName(), node.GetFolderPath() });
            Assert.StartsWith("Contact groups:", node.GetToolTipText());
        }

        [Fact]
        public void RegistrationWritesAndRemovesTheCategoryKey()
        {
            // A random CLSID keeps runs apart. RegisterFunction must create the Implemented
            // Categories subkey for this category GUID, and UnregisterFunction must remove it.
            var clsid = "CLSID\\{" + Guid.NewGuid() + "}";
            GoogleConnector.RegisterFunction("HKEY_CLASSES_ROOT\\" + clsid);
            var key = clsid + "\\Implemented Categories\\{670679F1-B7B9-4D4B-9206-F6C5F0189CBD}";
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey(key));
            GoogleConnector.UnregisterFunction("HKEY_CLASSES_ROOT\\" + clsid);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
        }

        [Fact]
        public void GoogleContactsFallBackForNamesAndPhones()
        {
            // FromGoogleContact takes the display name from the primary mail, else from the
            // primary organization's title, else from the primary phone. A car phone lands in
            // PhoneBusiness.
            var onlyMail = new Person { EmailAddresses = new[] { new EmailAddress { Value = "a@x.org", Metadata = new FieldMetadata { Primary = true } } } }.FromGoogleContact();
            Assert.Equal("a@x.org", onlyMail.DisplayName);
            var company = new Person { Organizations = new[] { new Organization { Title = "Chef", Metadata = new FieldMetadata { Primary = true } } } }.FromGoogleContact();
            Assert.Equal("Chef", company.DisplayName);
            var phone = new Person { PhoneNumbers = new List<PhoneNumber> { new PhoneNumber { Value = "0231 9", Type = "car", Metadata = new FieldMetadata { Primary = true } } } }.FromGoogleContact();
            Assert.Equal(new[] { "0231 9", "0231 9" }, new[] { phone.DisplayName, phone.PhoneBusiness });
            var kinds = new Person
            {
                PhoneNumbers = new List<PhoneNumber> { new PhoneNumber { Value = "1", Type = "work" }, new PhoneNumber { Value = "2", Type = "work" }, new PhoneNumber { Value = "3", Type = "home" }, new PhoneNumber { Value = "4", Type = "home" }, new PhoneNumber { Value = "5", Type = "homeFax" }, new PhoneNumber { Value = "6", Type = "mobile" } },
                Addresses = new[] { new Address { Type = "other", City = "Hagen" }, new Address { Type = "home", City = "Bochum" } },
            }.FromGoogleContact();
            // Two numbers of one kind fill the first and second field, e.g. work 1 and 2 go to
            // PhoneBusiness and PhoneBusiness2, and homeFax goes to FaxHome. Address type other
            // fills the other address and home fills the private one, while the missing business
            // address stays null.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, new[] { kinds.PhoneBusiness, kinds.PhoneBusiness2, kinds.PhoneHome, kinds.PhoneHome2, kinds.FaxHome, kinds.PhoneMobile });
            Assert.Equal(new[] { "Hagen", "Bochum", null }, new[] { kinds.OtherAddressCity, kinds.PrivateAddressCity, kinds.BusinessAddressCity });
        }

        [Fact]
        public void HostContactsBecomeGooglePeople()
        {
            // A host is started first. The expected numbers, e.g. 0231 1 as +492311, match the
            // profile's location with country code 49 and national prefix 0.
            StartMax();
            var person = new COMContact { FirstName = "Anna", LastName = "Neu", EMail = "a@x.org", EMail3 = "c@x.org", PhoneHome = "0231 1", FaxBusiness = "0231 2", PrivateAddressCity = "Bochum", Company = "Neu AG", SIPAddress = "sip:anna@x.org" }.ToGoogleContact();
            Assert.Equal(new[] { "Anna", "Neu" }, new[] { person.Names[0].GivenName, person.Names[0].FamilyName });
            // The empty EMail2 is left out, so two addresses remain, and FaxBusiness becomes
            // workFax.
            Assert.Equal(new[] { "a@x.org", "c@x.org" }, person.EmailAddresses.Select(e => e.Value));
            Assert.Equal(new[] { "home:+492311", "workFax:+492312" }, person.PhoneNumbers.Select(p => p.Type + ":" + p.Value));
            Assert.Equal("home:Bochum", person.Addresses.Single().Type + ":" + person.Addresses.Single().City);
            Assert.Equal(new[] { "Neu AG", "sip:anna@x.org" }, new[] { person.Organizations.Single().Name, person.SipAddresses.Single().Value });
        }

        [Fact]
        public void NodesRoundTripTheirXmlAndReportTheirState()
        {
            var host = StartMax();
            var node = host.AddIn.CreateSearchNode();
            node.GetFromXML("<GOOGLESEARCHNODE><Email>x@example.org</Email><ID>" + Guid.NewGuid() + "</ID></GOOGLESEARCHNODE>");
            node.SetToXML(out var xml);
            var copy = host.AddIn.CreateSearchNode();
            // The XML written by SetToXML must restore the Email, which serves as the name, in a
            // new node.
            copy.GetFromXML(xml);
            Assert.Equal("x@example.org", copy.GetName());
            // The call only has to not throw, because its result is not asserted.
            copy.IsNodeEqual(node);
            // The account x was never signed in, so Initialize fails with this message.
            Assert.Equal("Waiting for authorization.", Assert.ThrowsAny<Exception>(() => node.Initialize()).Message);
            var broken = host.AddIn.CreateSearchNode();
            // Empty XML gives an empty name, and comparing such a node throws a COMException.
            broken.GetFromXML("<GOOGLESEARCHNODE/>");
            Assert.Equal("", broken.GetName());
            Assert.ThrowsAny<COMException>(() => broken.IsNodeEqual(node));
        }
    }
}
