/*
 * Keeps a local, file-backed cache of one search node's Google People contacts in step with the
 * signed-in account. The constructor opens a per-node cache file, and InitService loads that file
 * in the background while it builds the People client and resolves the account email. It then
 * either fetches everything at once or has the timer refresh straight away. Each refresh reloads
 * contact groups, then pages through all connections and attaches photos from an in-memory map or
 * a throttled download. It then replaces the whole cache together with that photo map. Group,
 * email and contact refreshes lock on the instance, so they never overlap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Jallavik.Client.DatabaseAddinCommons;

using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.PeopleService.v1;
using Google.Apis.PeopleService.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;

using NLog;

namespace Jallavik.Client.GoogleConnector
{
    internal partial class ContactsSvc
    {
        private static Logger _log = LogManager.GetCurrentClassLogger();

        private PeopleServiceService _peopleService;
        private Timer _timer;

        private GoogleConnector _owningGoogleConnector;
        private SearchNode _owningSN;
        /// <summary>
        /// Stays null until the first group fetch that returns at least one group; an empty
        /// response keeps the previous list.
        /// </summary>
        private List<ContactGroup> _contactGroups;
        /// <summary>
        /// Maps a photo URI string to its JPEG bytes; it is persisted inside the contacts cache
        /// under "PhotoCache2" and must be assigned before the first contact refresh reads it.
        /// </summary>
        private Dictionary<string, byte[]> _photoCache;
        private AddinContactsCache _contacts;

        public ContactsSvc(GoogleConnector owningGoogleConnector, SearchNode owningSN)
        {
            _owningSN = owningSN;
            _owningGoogleConnector = owningGoogleConnector;
            // The file name carries the search node Id, so each node keeps its own cache. The
            // extra type matches the photo map later stored as additional data.
            _contacts = new AddinContactsCache(Path.Combine(PCObjectModel.GetRegistryString("ClientApplicationLocalDirectory"), $"googleCache{_owningSN.Id}.xml"), new[] { typeof(Dictionary<string, byte[]>) });
            // The handler is added to a static event and closes this instance's cache when that
            // event fires.
            GoogleConnector.ProCallExit += () =>
            {
                _contacts.Close();
            };
        }

        public void InitService(UserCredential creds)
        {
            // Loading the cache file runs on a worker thread while the client is built and the
            // email fetched; its bool result picks the start-up path below.
            Task<bool> localLoad = Task.Factory.StartNew(() => _contacts.Load());
            _peopleService = new PeopleServiceService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = creds,
                ApplicationName = "ProCall People Connector",
            });

            // A Timer built with only a callback has infinite due time and period, so it stays
            // idle until Change is called below.
            _timer = new Timer((x) =>
            {
                GetAllContactGroupsFromGoogle();
                GetContactsFromGoogle();
            });

            // The email is resolved before any contact fetch because GetContactsFromGoogle stamps
            // it into each contact's EntryIDStore.
            UpdateEmail();

            localLoad.Wait();
            // Without a loaded cache, contacts are fetched on this task first and the timer waits
            // one full period; with a rate of 10, the next refresh comes 10 minutes later. With a
            // loaded cache, the stored photo map is reused and the due time of zero refreshes at
            // once while cached contacts stay available.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (!localLoad.Result)
                {
                    _photoCache = new Dictionary<string, byte[]>();
                    GetAllContactGroupsFromGoogle();
                    GetContactsFromGoogle();
                    _timer.Change(TimeSpan.FromMinutes(Statics.GoogleUpdateRate), TimeSpan.FromMinutes(Statics.GoogleUpdateRate));
                }
                else
                {
                    _photoCache = _contacts.GetAdditionalData<Dictionary<string, byte[]>>("PhotoCache2") ?? new Dictionary<string, byte[]>();
                    _timer.Change(TimeSpan.Zero, TimeSpan.FromMinutes(Statics.GoogleUpdateRate));
                }
            });
        }

        internal AddinContactsCache GetCache()
        {
            return _contacts;
        }

        private void GetAllContactGroupsFromGoogle()
        {
            lock (this)
            {
                if (_peopleService == null)
                {
                    _log.Trace("contactsrequest == null");
                    return;
                }

                try
                {
                    ListContactGroupsResponse result = _peopleService.ContactGroups.List().Execute();
                    if (result.ContactGroups.Count() > 0)
                    {
                        _contactGroups = result.ContactGroups.ToList();
                    }
                }
                catch (Exception E)
                {
                    _log.Error("Failed to get ContactLists: {0}", E.Message);
                    _owningSN.HandleError(E);
                }
            }
        }

        internal ContactGroup GetDefaultGroup()
        {
            // Groups are fetched lazily on first use; if that fetch fails, the null-conditional
            // below yields null and the method returns null.
            if (_contactGroups == null)
            {
                GetAllContactGroupsFromGoogle();
            }

            // The default group is the first whose name is "myContacts" or "all".
            var defaultGroup = _contactGroups?.FirstOrDefault(x => x.Name == "myContacts" || x.Name == "all");
            if (defaultGroup == null)
            {
                _log.Warn("Could not get default contact group");
                return null;
            }
            return defaultGroup;
        }

        internal string GetUriForContact(ECtiClientLib.IECOMContact4 contact)
        {
            string id = contact.EntryID;
            id = id.Remove(0, "people/".Length);
            return $"https://contacts.google.com/person/{id}";
        }

        internal Person SaveContactToGoogle(Person contact, byte[] photo)
        {
            try
            {
                // The photo is uploaded only after creation, because UpdateContactPhoto needs the
                // ResourceName the server assigns to the new contact.
                Person result = _peopleService.People.CreateContact(contact).Execute();

                if (photo != null)
                {
                    _peopleService.People.UpdateContactPhoto(new UpdateContactPhotoRequest
                    {
                        PhotoBytes = Convert.ToBase64String(photo),
                    }, result.ResourceName).Execute();
                }

                return result;
            }
            catch (Exception E)
            {
                _log.Error("Failed saving contact: {0}", E.Message);
                _owningSN.HandleError(E);
                return null;
            }
        }

        private void UpdateEmail()
        {
            lock (this)
            {
                // Runs only when the node has no email yet or holds the literal "Default", so a
                // configured address is never overwritten.
                if (string.IsNullOrEmpty(_owningSN._email) || _owningSN._email == "Default")
                {
                    using (new MeasureExecutionTime("UpdateEmail"))
                    {
                        if (_peopleService == null)
                        {
                            _log.Fatal("Cannot get contacts, request == null");
                            return;
                        }

                        try
                        {
                            PeopleResource.GetRequest curReq = _peopleService.People.Get("people/me");
                            curReq.PersonFields = "emailAddresses";
                            Person result = curReq.Execute();
                            if (result.EmailAddresses?.Count > 0)
                            {
                                // Prefers the address whose metadata marks it as source-primary,
                                // falling back to the first address.
                                _owningSN._email = (result.EmailAddresses.FirstOrDefault(x => x.Metadata.SourcePrimary.GetValueOrDefault()) ?? result.EmailAddresses[0]).Value;
                            }
                        }
                        catch (Exception E)
                        {
                            _log.Warn($"Exception in UpdateEmail: {E}");
                        }
                    }
                }
            }
        }

        internal void GetContactsFromGoogle()
        {
            lock (this)
            {
                using (new MeasureExecutionTime("GetContactsFromGoogle"))
                {
                    if (_peopleService == null)
                    {
                        _log.Fatal("Cannot get contacts, request == null");
                        return;
                    }

                    try
                    {
                        var contacts = new List<COMContact>();
                        PeopleResource.ConnectionsResource.ListRequest request = _peopleService.People.Connections.List("people/me");
                        request.PersonFields = Statics.PersonRequestMask;
                        // Requests pages of 2000. The loop ends when a page has no connections or
                        // NextPageToken is empty, and each token is fed back into the same
                        // request.
                        request.PageSize = 2000;

                        do
                        {
                            ListConnectionsResponse response = request.Execute();
                            if (response.Connections == null)
                            {
                                break;
                            }
                            _log.Trace("Got {0} contacts, converting.", response.Connections.Count());
                            // FromGoogleContact may return null for a connection; the nulls stay
                            // in the list and are skipped by the null checks below.
                            contacts.AddRange(response.Connections.Select(x => x.FromGoogleContact()).ToList());
                            request.PageToken = response.NextPageToken;
                        } while (!string.IsNullOrEmpty(request.PageToken));
                        contacts.ForEach(x => { if (x != null) x.EntryIDStore = _owningSN._email; });

                        foreach (COMContact contact in contacts.Where(x => x != null && x.GetPhotoUri() != null))
                        {
                            // Photos are keyed by URI string, so a contact whose photo URI is
                            // unchanged reuses the stored bytes without a download.
                            if (_photoCache.ContainsKey(contact.GetPhotoUri().ToString()))
                            {
                                contact._binaryfields.Add("jpegPhoto", _photoCache[contact.GetPhotoUri().ToString()]);
                            }
                            else
                            {
                                // Each uncached photo download is preceded by a 200 ms pause,
                                // which spaces out requests to the photo host.
                                System.Threading.Thread.Sleep(200);
                                try
                                {
                                    using (WebClient client = new WebClient())
                                    {
                                        byte[] data = ConvertToJpeg(client.DownloadData(contact.GetPhotoUri()));
                                        contact.SetBinaryFieldValue("jpegPhoto", data);
                                        _photoCache[contact.GetPhotoUri().ToString()] = data;
                                    }
                                }
                                catch (WebException E)
                                {
                                    // On the "over quota" message this contact's photo is skipped
                                    // after a 2 second pause. Nothing is cached for it, so the
                                    // next refresh tries again.
                                    if (E.Message != null && E.Message.Contains("The user is over quota."))
                                    {
                                        _log.Warn("Caught in Google spam-protection, waiting...");
                                        Thread.Sleep(2000);
                                    }
                                    else
                                    {
                                        _log.Warn("Error downloading photo: {0} : {1}",  contact.GetPhotoUri(), E.Message);
                                    }
                                }
                                catch (ArgumentException E)
                                {
                                    _log.Warn("Error converting photo: {0} : {1}", contact.GetPhotoUri(), E.Message);
                                }
                            }
                        }

                        // The cache and photo map are replaced together only after every page has
                        // been read. A Google or web failure above jumps to the handlers and
                        // leaves the previous cache in place.
                        _contacts.ReplaceAll(contacts, new Dictionary<string, object>() { { "PhotoCache2", _photoCache } });
                        _log.Trace("# Contacts: {0}", contacts.Count);
                    }
                    catch (GoogleApiException E)
                    {
                        _owningSN.HandleError(E);
                        _log.Error("Failed getting contacts: {0}. ({1})", E.Message, E.ServiceName);
                    }
                    catch (WebException E)
                    {
                        _owningSN.HandleError(E);
                        _log.Error("WebException getting contacts: {0}.", E.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Re-encodes any image format that System.Drawing can decode into JPEG bytes. Undecodable
        /// data makes Image.FromStream throw ArgumentException, which GetContactsFromGoogle catches
        /// and logs.
        /// </summary>
        private static byte[] ConvertToJpeg(byte[] imageData)
        {
            using (var ms = new MemoryStream(imageData))
            {
                using (Image image = Image.FromStream(ms))
                {
                    using (MemoryStream msJpg = new MemoryStream())
                    {
                        image.Save(msJpg, System.Drawing.Imaging.ImageFormat.Jpeg);
                        return msJpg.ToArray();
                    }
                }
            }
        }
    }
}
