// Stand-in for the telephony client that hosts the add-ins: it loads one add-in assembly, serves
// the host's running objects through the native stand-in, starts the add-in as the host does and
// runs its jobs from typed commands (one per line on standard input; see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;

namespace Jallavik.Host
{
    public class Program
    {
        [DllImport("libjallavikwin.so")]
        static extern void JallavikRegisterActiveObject(ref Guid clsid, IntPtr obj);

        [DllImport("libjallavikwin.so", CharSet = CharSet.Unicode)]
        static extern void JallavikRegisterNamedObject(string displayName, IntPtr obj);

        [DllImport("libjallavikwin.so")]
        static extern IntPtr JallavikForward(IntPtr inner);

        public Settings Settings;
        public HostLocationManager Locations;
        public ICOMAddInDatabase AddIn;
        public readonly List<ICOMDatabaseSearchNode> Nodes = new List<ICOMDatabaseSearchNode>();
        readonly AppointmentNotify _notify = new AppointmentNotify();
        string _nodesFile;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono Host.exe <add-in assembly> [profile folder]");
                return 2;
            }
            var profile = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("JALLAVIK_PROFILE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jallavik-host");
            var host = new Program();
            if (!host.Start(Assembly.LoadFrom(args[0]), profile))
                return 1;
            string line;
            while ((line = Console.ReadLine()) != null && host.Run(line))
            {
            }
            host.Exit();
            return 0;
        }

        /// <summary>A real COM object around a managed one, for what the add-in releases.</summary>
        public static object AsComObject(object o)
        {
            var unk = Marshal.GetIUnknownForObject(o);
            var forwarder = JallavikForward(unk);
            Marshal.Release(unk);
            var rcw = Marshal.GetObjectForIUnknown(forwarder);
            Marshal.Release(forwarder);
            return rcw;
        }

        static void Register(string clsid, object o)
        {
            var guid = new Guid(clsid);
            var unk = Marshal.GetIUnknownForObject(o);
            JallavikRegisterActiveObject(ref guid, unk);
            Marshal.Release(unk);
        }

        static void RegisterNamed(string name, object o)
        {
            var unk = Marshal.GetIUnknownForObject(o);
            JallavikRegisterNamedObject(name, unk);
            Marshal.Release(unk);
        }

        /// <summary>Serves the host's objects, creates the add-in and starts it with its saved nodes.</summary>
        public bool Start(Assembly assembly, string profile)
        {
            Directory.CreateDirectory(profile);
            Settings = new Settings(profile);
            Locations = new HostLocationManager(Settings);
            foreach (var key in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }.Where(k => Settings["Location." + k] != null))
                NativeMethods.SetLocationData(key, Settings["Location." + key]);
            NativeMethods.SetCurrentLocationID(Settings["Location"] ?? "1");

            var ui = new UIHelper();
            Register("1E8D5966-7D0A-4444-AAE2-BBD08B58579F", Settings);
            Register("7582084B-6445-4FC4-82BA-952A6036309A", ui);
            Register("7f215712-536c-4857-aab2-c7f69969e31b", new LogHelper());
            Register("76E46409-B944-4717-A9D9-6A665FE1AD72", Locations);
            RegisterNamed("CLSID:432FED4F-B413-4040-A10F-ED92969A2AC0:!UIHelper", ui);
            RegisterNamed("CLSID:432FED4F-B413-4040-A10F-ED92969A2AC0:!Contact:Me:", new MeContact(Settings));

            var type = assembly.GetExportedTypes().First(t => typeof(ICOMAddInDatabase).IsAssignableFrom(t) && !t.IsAbstract);
            AddIn = (ICOMAddInDatabase)Activator.CreateInstance(type);
            _nodesFile = Path.Combine(profile, "nodes-" + type.FullName + ".xml");
            try
            {
                AddIn.Init();
                Console.WriteLine("init: " + AddIn.GetDatabaseName() + " started");
                if (File.Exists(_nodesFile))
                {
                    foreach (var saved in XElement.Load(_nodesFile).Elements())
                    {
                        var node = AddIn.CreateSearchNode();
                        node.GetFromXML(saved.ToString());
                        Nodes.Add(node);
                    }
                }
                else
                {
                    var node = AddIn.AutoConfigureSearchNode();
                    if (node != null)
                    {
                        Nodes.Add(node);
                        SaveNodes();
                    }
                }
                (AddIn as ICOMAddInDatabaseLateInit)?.CompleteInit();
                Console.WriteLine("nodes: " + Nodes.Count);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("init failed: " + e.Message);
                return false;
            }
        }

        public void SaveNodes()
        {
            var root = new XElement("Nodes");
            foreach (var node in Nodes)
            {
                node.SetToXML(out var xml);
                root.Add(XElement.Parse(xml));
            }
            root.Save(_nodesFile);
        }

        public void Exit()
        {
            try
            {
                AddIn.Exit();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            SaveNodes();
            Console.WriteLine("exit");
        }

        /// <summary>Runs one command line; false ends the host.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            var rest = words.Skip(1).ToArray();
            try
            {
                switch (words[0])
                {
                    case "exit": return false;
                    case "info": Info(); break;
                    case "nodes": ListNodes(); break;
                    case "add-node": AddNode(); break;
                    case "search": Search(new FindOptions { MultifieldSearch = true, LastName = string.Join(" ", rest.Where(w => !w.Contains("="))) }, rest); break;
                    case "phone": Search(new FindOptions { PhoneSearch = true, PhoneNo = rest.FirstOrDefault() ?? "", Flags = rest.Contains("company") ? SearchHelpers.ENDBF_COMPANYSEARCH : 0 }, rest); break;
                    case "detail": Search(new FindOptions(), rest); break;
                    case "get": Print(GetContact(rest[0], rest[1])); break;
                    case "create-contact": CreateContact(rest); break;
                    case "open-contact": OpenContact(rest[0], rest[1]); break;
                    case "appointments": ((ICOMDatabaseAppointmentBase)AddIn).AttachAppointmentNotify(_notify, int.Parse(rest[0]), new COMAppointmentsList()); break;
                    case "stop-appointments": ((ICOMDatabaseAppointmentBase)AddIn).DetachAppointmentNotify(_notify); break;
                    case "create-appointment": CreateAppointment(rest); break;
                    case "open-calendar": ((ICOMDatabaseCalendarFolder)AddIn).OpenCalendarFolder(); break;
                    case "folder": Folder(int.Parse(rest[0])); break;
                    case "choose-folder": ChooseFolder(int.Parse(rest[0]), rest.Length > 1 ? rest[1] : ""); break;
                    case "mail": Mail(rest); break;
                    case "location": Locations.ChangeLocation(rest[0]); Console.WriteLine("location: " + rest[0]); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest[0], System.Globalization.CultureInfo.InvariantCulture))); break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
            }
            return true;
        }

        /// <summary>Field=value pairs; a word without '=' continues the previous value.</summary>
        public static Dictionary<string, string> Fields(IEnumerable<string> words)
        {
            var fields = new Dictionary<string, string>();
            string last = null;
            foreach (var word in words)
            {
                int eq = word.IndexOf('=');
                if (eq > 0)
                    fields[last = word.Substring(0, eq)] = word.Substring(eq + 1);
                else if (last != null)
                    fields[last] += " " + word;
            }
            return fields;
        }

        static void SetProperties(object target, Dictionary<string, string> fields)
        {
            foreach (var field in fields)
            {
                var property = target.GetType().GetProperty(field.Key);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert.ChangeType(field.Value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        void Info()
        {
            Console.WriteLine("name: " + AddIn.GetDatabaseName());
            Console.WriteLine("id: " + AddIn.GetDatabaseID());
            Console.WriteLine("store id: " + AddIn.GetDatabaseStoreID());
            Console.WriteLine("group: " + AddIn.GetDatabaseGroup());
            Console.WriteLine("configurable: " + AddIn.IsConfigurable());
            var icons = AddIn.GetIcon() as Array;
            Console.WriteLine("icon sizes: " + (icons == null ? "none" : string.Join(",", Enumerable.Range(0, icons.GetLength(1)).Select(i => icons.GetValue(0, i)))));
            AddIn.GetAddInSystemInformations(out var infos);
            var a = infos as Array;
            for (int i = 0; a != null && i < a.GetLength(1); i++)
                Console.WriteLine("system information: " + a.GetValue(0, i) + " = " + a.GetValue(1, i));
        }

        void ListNodes()
        {
            foreach (var node in Nodes)
            {
                Console.WriteLine("node: " + node.GetName());
                Console.WriteLine("  folder path: " + node.GetFolderPath());
                Console.WriteLine("  tooltip: " + node.GetToolTipText().Replace("\n", " | "));
                Console.WriteLine("  property pages: " + string.Join(",", ((Array)node.GetPropertyPages(0)).Cast<object>()));
                node.SetToXML(out var xml);
                Console.WriteLine("  xml: " + xml.Replace(Environment.NewLine, ""));
                try
                {
                    node.Initialize();
                    Console.WriteLine("  initialize: ok");
                }
                catch (Exception e)
                {
                    Console.WriteLine("  initialize: " + e.Message);
                }
            }
        }

        void AddNode()
        {
            var node = ((ICOMDatabaseContactSearch)AddIn).AddSearchNode(0);
            if (node == null)
            {
                Console.WriteLine("add-node: cancelled");
                return;
            }
            Nodes.Add(node);
            SaveNodes();
            Console.WriteLine("node added: " + node.GetName());
        }

        public ContactList Search(FindOptions options, string[] words)
        {
            var fields = Fields(words);
            if (fields.TryGetValue("max", out var max))
                options.MaxNumEntries = int.Parse(max);
            if (fields.TryGetValue("db", out var db))
                options.IncludedDatabases = db;
            var custom = fields.Where(f => f.Key.StartsWith("Custom.")).ToList();
            if (custom.Count > 0)
            {
                var array = new string[2, custom.Count];
                for (int i = 0; i < custom.Count; i++)
                {
                    array[0, i] = custom[i].Key.Substring(7);
                    array[1, i] = custom[i].Value;
                }
                options.CustomFields = array;
            }
            SetProperties(options, fields.Where(f => f.Key != "max" && f.Key != "db").ToDictionary(f => f.Key, f => f.Value));
            var results = new ContactList();
            foreach (var node in Nodes)
                node.FindContacts(AsComObject(options), AsComObject(results), null);
            Console.WriteLine("found: " + results.Count);
            foreach (var contact in results.Items)
                Print(contact);
            return results;
        }

        public HostContact GetContact(string entryID, string storeID)
        {
            var contact = new HostContact();
            ((ICOMDatabaseContactBase)AddIn).GetContactByEntryID(entryID, storeID, contact);
            try
            {
                ((ICOMDatabaseContactBase)AddIn).IsContactFromOwnInformationStore(contact);
                Console.WriteLine("own store: yes");
            }
            catch (Exception)
            {
                Console.WriteLine("own store: no");
            }
            return contact;
        }

        void CreateContact(string[] words)
        {
            var fields = Fields(words);
            var contact = new HostContact();
            if (fields.TryGetValue("photo", out var photo))
                contact.SetBinaryFieldValue("jpegPhoto", File.ReadAllBytes(photo));
            fields.TryGetValue("folder", out var folder);
            fields.TryGetValue("store", out var store);
            SetProperties(contact, fields);
            ((ICOMDatabaseContactInspector)AddIn).CreateContact(contact, folder ?? "", store ?? "", new ItemEvents());
            Console.WriteLine("create-contact: done");
        }

        void OpenContact(string entryID, string storeID)
        {
            HostContact contact;
            try
            {
                contact = GetContact(entryID, storeID);
            }
            catch (Exception)
            {
                contact = new HostContact { EntryID = entryID, EntryIDStore = storeID };
            }
            ((ICOMDatabaseContactInspector)AddIn).OpenContact(contact, new ItemEvents());
            Console.WriteLine("open-contact: done");
        }

        void CreateAppointment(string[] words)
        {
            var fields = Fields(words);
            var appointment = new COMAppointment();
            fields.TryGetValue("attendees", out var attendees);
            SetProperties(appointment, fields);
            ((ICOMDatabaseAppointmentInspector)AddIn).CreateAppointment(appointment, attendees?.Split(','));
            Console.WriteLine("create-appointment: done");
        }

        void Mail(string[] words)
        {
            var mail = new HostMail();
            SetProperties(mail, Fields(words));
            ((ICOMDatabaseMail)AddIn).ComposeMail(mail);
            Console.WriteLine("mail: done");
        }

        void Folder(int type)
        {
            var folders = (ICOMDatabaseFolderBase)AddIn;
            folders.GetDefaultFolder(type, out var entryID, out var storeID);
            folders.GetFolderName(entryID, storeID, out var name, out var storeName);
            folders.GetFolderType(entryID, storeID, out var folderType);
            Console.WriteLine("default folder: " + entryID + " in " + storeID + ", name: " + name + ", store: " + storeName + ", type: " + folderType);
        }

        void ChooseFolder(int type, string choice)
        {
            UIHelper.Choice = choice;
            string entryID = "", storeID = "";
            ((ICOMDatabaseFolderBase)AddIn).GetFolderChooser().OpenFolderChooser(type, 0, ref entryID, ref storeID);
            if (type == 3)
                Settings["CalendarFolderEntryID"] = entryID;
            Console.WriteLine("chosen folder: " + entryID + " in " + storeID);
        }

        public static string Describe(IECOMContact4 c)
        {
            var phones = new[] { "PhoneBusiness", "PhoneBusiness2", "PhoneHome", "PhoneHome2", "PhoneMobile", "CompanyMainTelephoneNumber", "FaxBusiness", "FaxHome", "OtherTelephoneNumber", "PagerTelephoneNumber", "PrimaryTelephoneNumber" }
                .Select(p => Tuple.Create(p, (string)typeof(IECOMContact4).GetProperty(p).GetValue(c))).Where(p => !string.IsNullOrEmpty(p.Item2)).Select(p => p.Item1 + " " + p.Item2);
            var addresses = new[] { "Business", "Private", "Other" }
                .Select(k => Tuple.Create(k, string.Join(", ", new[] { "Street", "PostalCode", "City", "State", "Country" }.Select(f => (string)typeof(IECOMContact4).GetProperty(k + "Address" + f).GetValue(c)).Where(v => !string.IsNullOrEmpty(v)))))
                .Where(a => a.Item2 != "").Select(a => a.Item1 + ": " + a.Item2);
            return c.DisplayName + " [" + c.EntryID + " / " + c.EntryIDStore + " / " + c.EntryIDDB + "]"
                + " mail: " + string.Join(", ", new[] { c.EMail, c.EMail2, c.EMail3 }.Where(m => !string.IsNullOrEmpty(m)))
                + " phones: " + string.Join(", ", phones)
                + " company: " + c.Company
                + " addresses: " + string.Join("; ", addresses)
                + (string.IsNullOrEmpty(c.WebPageURL) ? "" : " web: " + c.WebPageURL);
        }

        public static string Describe(IECOMAppointment a)
        {
            return a.Start.ToString("yyyy-MM-dd HH:mm") + " - " + a.End.ToString("yyyy-MM-dd HH:mm") + " " + a.Subject
                + " at " + a.Location + " status " + a.Status + " sensitivity " + a.Sensitivity + " allday " + a.AllDay + " owner " + a.OwnerName + " [" + a.EntryID + "]";
        }

        static void Print(IECOMContact4 c)
        {
            Console.WriteLine("  " + Describe(c));
        }
    }
}
