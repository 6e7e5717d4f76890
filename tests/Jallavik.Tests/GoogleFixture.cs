using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Jallavik.Host;
using Newtonsoft.Json;

namespace Jallavik.Tests
{
    /// <summary>The Google stand-in on loopback with the tests' accounts; the process reaches it as its proxy.</summary>
    public class GoogleFixture : IDisposable
    {
        /// <summary>
        /// This is four folders up from the test assembly's folder, e.g. from
        /// &lt;repo&gt;/tests/Jallavik.Tests/bin/Debug to &lt;repo&gt;. The server script, the
        /// sample photo and the host executable are all found from here.
        /// </summary>
        public static readonly string Repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(GoogleFixture).Assembly.Location), "..", "..", "..", ".."));
        /// <summary>
        /// A new GUID keeps each fixture's data and profiles apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "jallavik-google-" + Guid.NewGuid());
        public readonly string Proxy;
        readonly Process _server;
        /// <summary>
        /// Holds the server's standard error lines, which are added from the thread that raises
        /// ErrorDataReceived. A ConcurrentBag keeps no order.
        /// </summary>
        public readonly System.Collections.Concurrent.ConcurrentBag<string> Log = new System.Collections.Concurrent.ConcurrentBag<string>();

        /// <summary>
        /// Builds a People API person as a dictionary, so only the fields that are given appear in
        /// the JSON. A null given name leaves names out, and the first mail is the primary one.
        /// extra holds key/value pairs at even/odd positions, e.g. { "organizations", [...] } sets
        /// person["organizations"]; an odd length throws IndexOutOfRangeException.
        /// </summary>
        static object Person(string id, string given, string family, string[] mails = null, object[] phones = null, object[] extra = null)
        {
            var person = new Dictionary<string, object> { { "resourceName", "people/" + id } };
            var primary = new { primary = true };
            if (given != null)
                person["names"] = new[] { new { displayName = given + " " + family, givenName = given, familyName = family, metadata = primary } };
            if (mails != null)
                person["emailAddresses"] = mails.Select((m, i) => new { value = m, metadata = new { primary = i == 0 } });
            if (phones != null)
                person["phoneNumbers"] = phones;
            for (int i = 0; extra != null && i < extra.Length; i += 2)
                person[(string)extra[i]] = extra[i + 1];
            return person;
        }

        static object Phone(string value, string type, bool primary = false)
        {
            return new { value, type, metadata = new { primary } };
        }

        /// <summary>
        /// Start and end strings such as +1T09:00:00 or -3 go into the JSON unchanged. An all-day
        /// event gets them as date, any other event as dateTime.
        /// </summary>
        static object Event(string id, string start, string end, string visibility, string transparency, bool allDay = false)
        {
            return new { id, summary = "Event " + id, location = "Room " + id, description = "About " + id, visibility, transparency,
                start = allDay ? (object)new { date = start } : new { dateTime = start }, end = allDay ? (object)new { date = end } : new { dateTime = end } };
        }

        public GoogleFixture()
        {
            Directory.CreateDirectory(Root);
            File.WriteAllBytes(Path.Combine(Root, "photo.png"), File.ReadAllBytes(Path.Combine(Repository, "stubs", "Google", "example", "max.png")));
            // The max account has four contacts, c101 to c104, which is why StartMax waits for 4.
            // The ole account reuses the id c101 in another store, many has 1001 generated
            // contacts, failing answers the connections call with 403, and anna has no contacts
            // but a primary calendar. photos/ole points to data.json, a file that is no picture.
            var data = new
            {
                accounts = new object[]
                {
                    new
                    {
                        email = "max@example.org",
                        contactGroups = new[] { new { resourceName = "contactGroups/myContacts", name = "myContacts" } },
                        contacts = new[]
                        {
                            Person("c101", "Erika", "Mustermann", new[] { "erika@example.org", "erika2@example.org", "erika3@example.org" },
                                new[] { Phone("02302 9800-12", "work", true), Phone("0171 1234567", "mobile"), Phone("0231 1", "home"), Phone("0231 2", "home"), Phone("0231 3", "workFax"), Phone("0231 4", "pager") },
                                new object[] { "organizations", new[] { new { name = "Jallavik GmbH", title = "Sales", department = "Vertrieb", metadata = new { primary = true } } },
                                    "addresses", new[] { new { type = "work", streetAddress = "Musterweg 1", city = "Witten", postalCode = "58453" }, new { type = "home", streetAddress = "Heim 2", city = "Bochum", postalCode = "44787" } },
                                    "photos", new[] { new { url = "https://lh3.googleusercontent.com/photos/erika", metadata = new { primary = true } } },
                                    "urls", new[] { new { value = "https://example.org/erika", metadata = new { primary = true } } } }),
                            Person("c102", "Hans", "Meier", null, new[] { Phone("+49 30 123456", "home", true) }),
                            Person("c103", null, null, null, new[] { Phone("0231 5550", "main", true) },
                                new object[] { "organizations", new[] { new { name = "Example AG", metadata = new { primary = true } } } }),
                            Person("c104", null, null, new[] { "only@example.org" }),
                        },
                        calendars = new object[]
                        {
                            new { id = "max@example.org", summary = "Max", primary = true, events = new[] {
                                Event("ev1", "+1T09:00:00", "+1T10:00:00", "private", null),
                                Event("ev2", "+2", "+3", null, "transparent", true),
                                Event("old", "-3T09:00:00", "-3T10:00:00", null, null) } },
                            new { id = "team@group.calendar.google.com", summary = "Team", events = new[] {
                                Event("ev3", "+1T14:00:00", "+1T15:00:00", "confidential", "opaque") } },
                        },
                    },
                    new { email = "ole@example.org", contacts = new[] { Person("c101", "Ole", "Berg", new[] { "ole@berg.test" }, null,
                        new object[] { "photos", new[] { new { url = "https://lh3.googleusercontent.com/photos/ole", metadata = new { primary = true } } } }) } },
                    new { email = "many@example.org", contacts = Enumerable.Range(1, 1001).Select(i => Person("m" + i, "Person", "Number" + i)).ToArray() },
                    new { email = "failing@example.org", failing = new[] { new { api = "people", path = "/connections", status = 403, message = "Denied by the stand-in" } } },
                    new { email = "anna@example.org", contacts = new object[0], calendars = new[] { new { id = "anna@example.org", summary = "Anna", primary = true } } },
                },
                photos = new Dictionary<string, string> { { "photos/erika", "photo.png" }, { "photos/ole", "data.json" } },
            };
            File.WriteAllText(Path.Combine(Root, "data.json"), JsonConvert.SerializeObject(data));

            _server = Process.Start(new ProcessStartInfo("python3", Script + " serve --data " + Path.Combine(Root, "data.json"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Standard error is drained asynchronously into Log, so a full pipe cannot stall the
            // server.
            _server.ErrorDataReceived += (s, e) => Log.Add(e.Data);
            _server.BeginErrorReadLine();
            var line = _server.StandardOutput.ReadLine();
            Proxy = line.Substring(line.IndexOf("http://"));
            Environment.SetEnvironmentVariable("https_proxy", Proxy);
            Environment.SetEnvironmentVariable("http_proxy", Proxy);
        }

        static string Script { get { return Path.Combine(Repository, "stubs", "Google", "server.py"); } }

        /// <summary>A host profile with the Google settings and the given accounts signed in.</summary>
        public string Profile(string googleSettings, params string[] accounts)
        {
            // Each profile gets its own GUID folder under Root and a settings.ini with Google
            // enabled, the given settings and one location (country code 49, area code 2302,
            // national prefix 0). Each account then gets one synchronous signin run of server.py,
            // and the exit codes are not checked.
            var profile = Path.Combine(Root, "profile-" + Guid.NewGuid());
            Directory.CreateDirectory(profile);
            File.WriteAllLines(Path.Combine(profile, "settings.ini"), new[] { "EnableGoogle=1", "GoogleSettings=" + googleSettings,
                "Location=1", "Location.1=CountryCode=49;AreaCode=2302;InternationalPrefix=00;NationalPrefix=0" });
            foreach (var account in accounts)
                using (var signin = Process.Start(new ProcessStartInfo("python3", Script + " signin " + account + " --data " + Path.Combine(Root, "data.json") + " --profile " + profile) { UseShellExecute = false }))
                    signin.WaitForExit();
            return profile;
        }

        /// <summary>
        /// The fields are separated by §§§. The tests start with 1 as the first field, and they
        /// expect start-up to fail with 0 there or with an empty string.
        /// </summary>
        public const string Settings = "1§§§client-id.apps.example§§§client-secret";

        /// <summary>Starts the add-in in a host and waits until the accounts' contacts arrived.</summary>
        public static Program Start(string profile, int contacts)
        {
            // Returns null when the host refuses to start. Otherwise it polls Count every 100 ms,
            // up to 300 times (about 30 s), and returns the host even if fewer contacts arrived,
            // so callers assert the count themselves. With 0 contacts it does not wait at all.
            var host = new Program();
            if (!host.Start(typeof(Client.GoogleConnector.GoogleConnector).Assembly, profile))
                return null;
            for (int i = 0; i < 300 && Count(host) < contacts; i++)
                Thread.Sleep(100);
            return host;
        }

        public static int Count(Program host)
        {
            // A wildcard last-name search whose MaxNumEntries of 5000 stays above the 1005
            // contacts of the largest test.
            return host.Search(new FindOptions { MultifieldSearch = true, LastName = "*", MaxNumEntries = 5000 }, new string[0]).Count;
        }

        public void Dispose()
        {
            // Root is deleted recursively, and the profiles made by Profile go with it.
            _server.Kill();
            Directory.Delete(Root, true);
        }
    }
}
