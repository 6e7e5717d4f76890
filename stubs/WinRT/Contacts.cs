// Stand-in for the Windows Runtime contact store (Windows.ApplicationModel.Contacts) on Linux,
// backed by vCard files: <data folder>/Contacts/<contact list>/*.vcf, one contact list a subfolder,
// photos as PHOTO lines or as an image file of the same name beside the vCard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.ApplicationModel.Contacts
{
    public enum ContactStoreAccessType
    {
        AppContactsReadWrite,
        AllContactsReadOnly,
        AllContactsReadWrite,
    }

    public enum ContactAddressKind { Home, Work, Other }

    public enum ContactPhoneKind { Home, Mobile, Work, Other, Pager, BusinessFax, HomeFax, Company, Assistant, Radio }

    public class ContactEmail
    {
        public string Address { get; set; }
    }

    public class ContactAddress
    {
        public ContactAddressKind Kind { get; set; }
        public string StreetAddress { get; set; }
        public string Locality { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class ContactPhone
    {
        public ContactPhoneKind Kind { get; set; }
        public string Number { get; set; }
    }

    public class ContactJobInfo
    {
        public string CompanyName { get; set; }
        public string Department { get; set; }
    }

    public class ContactWebsite
    {
        public Uri Uri { get; set; }
    }

    public class Contact
    {
        public string Id { get; internal set; }
        public string ContactListId { get; internal set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayNameOverride { get; set; }
        internal string FormattedName;
        public string DisplayName
        {
            get { return !string.IsNullOrEmpty(FormattedName) ? FormattedName : string.Join(" ", new[] { FirstName, LastName }.Where(x => !string.IsNullOrEmpty(x))); }
        }
        public IList<ContactEmail> Emails { get; } = new List<ContactEmail>();
        public IList<ContactAddress> Addresses { get; } = new List<ContactAddress>();
        public IList<ContactPhone> Phones { get; } = new List<ContactPhone>();
        public IList<ContactJobInfo> JobInfo { get; } = new List<ContactJobInfo>();
        public IList<ContactWebsite> Websites { get; } = new List<ContactWebsite>();
        public IRandomAccessStreamReference SourceDisplayPicture { get; internal set; }
    }

    public class ContactList
    {
        public string Id { get; internal set; }
        public string SourceDisplayName { get; internal set; }
    }

    public class ContactChangedEventArgs
    {
    }

    public class ContactBatch
    {
        public IReadOnlyList<Contact> Contacts { get; internal set; }
    }

    public class ContactReader
    {
        readonly Queue<Contact> _contacts;

        internal ContactReader(IEnumerable<Contact> contacts)
        {
            _contacts = new Queue<Contact>(contacts);
        }

        public Task<ContactBatch> ReadBatchAsync()
        {
            var batch = new List<Contact>();
            while (batch.Count < 100 && _contacts.Count > 0)
                batch.Add(_contacts.Dequeue());
            return Task.FromResult(new ContactBatch { Contacts = batch });
        }
    }

    public class ContactStore
    {
        readonly FileSystemWatcher _watcher;

        internal ContactStore()
        {
            _watcher = StandInFolder.Watch(Folder, () => ContactChanged?.Invoke(this, new ContactChangedEventArgs()));
        }

        internal static string Folder { get { return StandInFolder.Of("Contacts"); } }

        public event TypedEventHandler<ContactStore, ContactChangedEventArgs> ContactChanged;

        public ContactReader GetContactReader()
        {
            var contacts = new List<Contact>();
            foreach (var list in Directory.GetDirectories(Folder).OrderBy(d => d))
                foreach (var file in Directory.GetFiles(list, "*.vcf").OrderBy(f => f))
                    contacts.AddRange(VCard.Read(file, Path.GetFileName(list)));
            return new ContactReader(contacts);
        }

        public Task<IReadOnlyList<ContactList>> FindContactListsAsync()
        {
            IReadOnlyList<ContactList> lists = Directory.GetDirectories(Folder).OrderBy(d => d)
                .Select(d => new ContactList { Id = Path.GetFileName(d), SourceDisplayName = Path.GetFileName(d) }).ToList();
            return Task.FromResult(lists);
        }
    }

    public static class ContactManager
    {
        public static Task<ContactStore> RequestStoreAsync(ContactStoreAccessType accessType)
        {
            // The access type is ignored here and every call gives a new store over the same
            // folder, unlike Windows, where the access type limits which contacts the store may
            // read or write.
            return Task.FromResult(new ContactStore());
        }

        public static Task<RandomAccessStreamReference> ConvertContactToVCardAsync(Contact contact, uint maxBytes)
        {
            var bytes = Encoding.UTF8.GetBytes(VCard.Write(contact));
            if (bytes.Length > maxBytes)
                throw new ArgumentException("The vCard is larger than " + maxBytes + " bytes");
            return Task.FromResult(RandomAccessStreamReference.CreateFromBytes(bytes));
        }
    }

    /// <summary>Reads and writes vCard 3.0 / 4.0 text.</summary>
    static class VCard
    {
        static readonly string[] ImageEndings = { ".jpg", ".jpeg", ".png" };

        internal static IEnumerable<Contact> Read(string file, string listName)
        {
            var lines = Unfold(File.ReadAllText(file));
            Contact contact = null;
            int index = 0;
            foreach (var line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                var head = line.Substring(0, colon).Split(';');
                var name = head[0].ToUpperInvariant();
                if (name.Contains("."))
                    name = name.Substring(name.IndexOf('.') + 1);
                var parameters = string.Join(";", head.Skip(1)).ToUpperInvariant();
                var value = line.Substring(colon + 1);
                var parts = value.Split(';').Select(Unescape).ToArray();
                if (contact == null && name != "BEGIN")
                    continue;
                switch (name)
                {
                    case "BEGIN":
                        contact = new Contact { ContactListId = listName, Id = listName + "/" + Path.GetFileNameWithoutExtension(file) + (index > 0 ? "~" + index : "") };
                        break;
                    case "END":
                        if (contact != null)
                        {
                            var image = ImageEndings.Select(e => Path.ChangeExtension(file, e)).FirstOrDefault(File.Exists);
                            if (contact.SourceDisplayPicture == null && image != null && index == 0)
                                contact.SourceDisplayPicture = RandomAccessStreamReference.CreateFromBytes(File.ReadAllBytes(image));
                            yield return contact;
                        }
                        contact = null;
                        index++;
                        break;
                    case "UID": contact.Id = listName + "/" + value; break;
                    case "FN": contact.FormattedName = Unescape(value); break;
                    case "N":
                        contact.LastName = parts[0];
                        contact.FirstName = parts.Length > 1 ? parts[1] : null;
                        break;
                    case "EMAIL": contact.Emails.Add(new ContactEmail { Address = value }); break;
                    case "TEL": contact.Phones.Add(new ContactPhone { Kind = PhoneKind(parameters), Number = value.StartsWith("tel:") ? value.Substring(4) : value }); break;
                    case "ADR":
                        contact.Addresses.Add(new ContactAddress
                        {
                            Kind = parameters.Contains("HOME") ? ContactAddressKind.Home : parameters.Contains("WORK") ? ContactAddressKind.Work : ContactAddressKind.Other,
                            StreetAddress = parts.ElementAtOrDefault(2),
                            Locality = parts.ElementAtOrDefault(3),
                            Region = parts.ElementAtOrDefault(4),
                            PostalCode = parts.ElementAtOrDefault(5),
                            Country = parts.ElementAtOrDefault(6),
                        });
                        break;
                    case "ORG": contact.JobInfo.Add(new ContactJobInfo { CompanyName = parts[0], Department = parts.ElementAtOrDefault(1) }); break;
                    case "URL": contact.Websites.Add(new ContactWebsite { Uri = new Uri(value) }); break;
                    case "PHOTO":
                        var data = value.StartsWith("data:") ? value.Substring(value.IndexOf(',') + 1) : value;
                        if (parameters.Contains("B") || value.StartsWith("data:"))
                            contact.SourceDisplayPicture = RandomAccessStreamReference.CreateFromBytes(Convert.FromBase64String(data));
                        break;
                }
            }
        }

        static ContactPhoneKind PhoneKind(string types)
        {
            if (types.Contains("FAX")) return types.Contains("HOME") ? ContactPhoneKind.HomeFax : ContactPhoneKind.BusinessFax;
            if (types.Contains("CELL")) return ContactPhoneKind.Mobile;
            if (types.Contains("PAGER")) return ContactPhoneKind.Pager;
            if (types.Contains("COMPANY") || types.Contains("MAIN")) return ContactPhoneKind.Company;
            if (types.Contains("ASSISTANT")) return ContactPhoneKind.Assistant;
            if (types.Contains("RADIO")) return ContactPhoneKind.Radio;
            if (types.Contains("HOME")) return ContactPhoneKind.Home;
            if (types.Contains("WORK")) return ContactPhoneKind.Work;
            return ContactPhoneKind.Other;
        }

        static readonly Dictionary<ContactPhoneKind, string> PhoneTypes = new Dictionary<ContactPhoneKind, string>
        {
            { ContactPhoneKind.Home, "HOME,VOICE" }, { ContactPhoneKind.Mobile, "CELL" }, { ContactPhoneKind.Work, "WORK,VOICE" },
            { ContactPhoneKind.Other, "VOICE" }, { ContactPhoneKind.Pager, "PAGER" }, { ContactPhoneKind.BusinessFax, "WORK,FAX" },
            { ContactPhoneKind.HomeFax, "HOME,FAX" }, { ContactPhoneKind.Company, "WORK,X-COMPANY" }, { ContactPhoneKind.Assistant, "X-ASSISTANT" },
            { ContactPhoneKind.Radio, "X-RADIO" },
        };

        internal static string Write(Contact c)
        {
            var sb = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            var name = !string.IsNullOrEmpty(c.DisplayNameOverride) ? c.DisplayNameOverride : c.DisplayName;
            sb.Append("FN:").Append(Escape(name)).Append("\r\n");
            sb.Append("N:").Append(Escape(c.LastName)).Append(';').Append(Escape(c.FirstName)).Append(";;;\r\n");
            foreach (var mail in c.Emails)
                sb.Append("EMAIL;TYPE=INTERNET:").Append(mail.Address).Append("\r\n");
            foreach (var phone in c.Phones)
                sb.Append("TEL;TYPE=").Append(PhoneTypes[phone.Kind]).Append(':').Append(phone.Number).Append("\r\n");
            foreach (var a in c.Addresses)
                sb.Append("ADR;TYPE=").Append(a.Kind.ToString().ToUpperInvariant()).Append(":;;")
                  .Append(string.Join(";", new[] { a.StreetAddress, a.Locality, a.Region, a.PostalCode, a.Country }.Select(Escape))).Append("\r\n");
            foreach (var job in c.JobInfo)
                sb.Append("ORG:").Append(Escape(job.CompanyName)).Append(';').Append(Escape(job.Department)).Append("\r\n");
            foreach (var site in c.Websites)
                sb.Append("URL:").Append(site.Uri).Append("\r\n");
            return sb.Append("END:VCARD\r\n").ToString();
        }

        /// <summary>Lines of the text with folded continuation lines joined.</summary>
        internal static List<string> Unfold(string text)
        {
            var lines = new List<string>();
            foreach (var raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                if ((raw.StartsWith(" ") || raw.StartsWith("\t")) && lines.Count > 0)
                    lines[lines.Count - 1] += raw.Substring(1);
                else if (raw.Length > 0)
                    lines.Add(raw);
            }
            return lines;
        }

        internal static string Unescape(string s)
        {
            return s.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\");
        }

        static string Escape(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\n", "\\n");
        }
    }
}
