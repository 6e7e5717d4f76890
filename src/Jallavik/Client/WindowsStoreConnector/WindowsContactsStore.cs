/*
 * Keeps the AddinContactsCache base filled with contacts read from the Windows contact store, and
 * opens or creates contacts through ms-people URIs. Init must run before anything else: it opens
 * the store read-only, pins launches to one package, sets AreContactsAvailable, subscribes to
 * ContactChanged and starts the first load. Each change event starts a background Update. Update
 * reads every contact in batches, converts each one, then replaces the whole cache. OpenContact
 * and CreateContact throw if the launch fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jallavik.Client.DatabaseAddinCommons;
using ECtiClientLib;
using Windows.ApplicationModel.Contacts;
using Windows.Foundation;
using Windows.System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Jallavik.Client.WindowsStoreConnector
{
    public partial class WindowsContactsStore : AddinContactsCache
    {
        /// <summary>
        /// This package family name pins every launch to one package and is also the handler Init
        /// looks for.
        /// </summary>
        const string msPeoplePFN = "Microsoft.People_8wekyb3d8bbwe";
        ContactStore _contactsStore;
        LauncherOptions _options;
        Task _updateTask;
        internal bool AreContactsAvailable { get; private set; }

        public WindowsContactsStore() : base(null, null)
        {
            this._options = new LauncherOptions();
        }

        public async Task Init()
        {
            _contactsStore = await ContactManager.RequestStoreAsync(ContactStoreAccessType.AllContactsReadOnly);
            _options.TargetApplicationPackageFamilyName = msPeoplePFN;

            var packages = await Windows.System.Launcher.FindUriSchemeHandlersAsync("ms-people");
            // AreContactsAvailable becomes true only if one of the ms-people handlers has this
            // exact family name. Otherwise it stays false.
            foreach (var package in packages)
            {
                if (package.PackageFamilyName == msPeoplePFN)
                    AreContactsAvailable = true;
            }

            _contactsStore.ContactChanged += ContactsStore_ContactChanged;
            // Calling the handler directly with null args triggers the initial load, since the
            // handler never reads its arguments.
            ContactsStore_ContactChanged(_contactsStore, null);
        }

        IEnumerable<COMContact> GetAllContacts()
        {
            var reader = _contactsStore.GetContactReader();
            // Each batch is awaited with blocking .Result, and the loop stops at the first empty
            // batch. Contacts are yielded lazily as they are converted.
            while (true)
            {
                var contacts = ReadContactBatch(reader).Result;
                if (contacts.Count == 0)
                    break;

                foreach (var contact in contacts)
                {
                    yield return WCSConverter.FromWinContact(contact);
                }
            }
        }

        void Update()
        {
            using (new MeasureExecutionTime("Updating WCSStore"))
            {
                // The full list is built before Clear, so if reading throws, the cache keeps its
                // previous contents.
                var contacts = GetAllContacts().ToList();
                this.Clear();
                this.AddRange(contacts);
            }
        }

        void ContactsStore_ContactChanged(ContactStore sender, ContactChangedEventArgs args)
        {
            lock (this)
            {
                // Only one update runs at a time. Change events that arrive while an update is
                // running start no new one.
                if (_updateTask == null || _updateTask.IsCompleted)
                {
                    _updateTask = Task.Run(() => Update());
                }
            }
        }

        async Task<IReadOnlyList<Contact>> ReadContactBatch(ContactReader reader)
        {
            var batch = await reader.ReadBatchAsync();
            return batch.Contacts;
        }

        async Task<IEnumerable<ContactList>> FindContactListsAsync()
        {
            return await _contactsStore.FindContactListsAsync();
        }

        internal IEnumerable<ContactList> GetContactLists()
        {
            var lists = FindContactListsAsync().Result;
            foreach (var list in lists)
                yield return list;
        }

        internal async Task OpenContact(string id)
        {
            // The id is escaped with EscapeUriString and passed as ContactId.
            Uri uri = new Uri($"ms-people:viewcontact?ContactId={Uri.EscapeUriString(id)}");
            bool success = await Launcher.LaunchUriAsync(uri, _options);
            if (!success)
            {
                // The support status is queried only to put it in the exception message.
                LaunchQuerySupportStatus status = await Launcher.QueryUriSupportAsync(uri, LaunchQuerySupportType.Uri);
                throw new Exception(string.Format("Could not launch OpenContactURI, supported:{0}", status));
            }
        }

        internal async Task CreateContact(IECOMContact4 contact)
        {
            // The converted contact is serialized as a vCard capped at 2000 bytes.
            var stream = await ContactManager.ConvertContactToVCardAsync(WCSConverter.ToWinContact(contact), 2000);

            string str;
            using (var ra_stream = await stream.OpenReadAsync())
            using (var reader = new Windows.Storage.Streams.DataReader(ra_stream.GetInputStreamAt(0)))
            {
                // The whole stream length is loaded, then exactly the loaded byte count is read as
                // a string.
                var loaded = await reader.LoadAsync((uint)ra_stream.Size);
                str = reader.ReadString(loaded);
            }

            // The full vCard text goes into the query, escaped with EscapeDataString so its line
            // breaks and reserved characters survive.
            Uri uri = new Uri($"ms-people:viewcontact?Contact={Uri.EscapeDataString(str)}");
            bool success = await Launcher.LaunchUriAsync(uri, _options);
            if (!success)
            {
                LaunchQuerySupportStatus status = await Launcher.QueryUriSupportAsync(uri, LaunchQuerySupportType.Uri);
                throw new Exception(string.Format("Could not launch CreateContactURI, supported:{0}", status));
            }
        }
    }
}
