/*
 * Implements a COM add-in that connects the host's contact and calendar database interfaces to
 * Google accounts, with one search node per signed-in account. Init resets state, reads the
 * registry and parses the stored calendar selection; CompleteInit then loads the client
 * credentials and initializes the queued nodes in the background. After that, contact lookups,
 * appointment notifications, folder queries and the calendar picker all work against
 * ValidSearchnodes, matching nodes by their _email. Creating or opening items mostly hands off to
 * the Google web pages in the default browser. Exit cancels the shared CancelToken, shuts down
 * location tracking and fires ProCallExit once.
 */
using ECtiClientDatabaseLib;
using Jallavik.Client.DatabaseAddinCommons;
using Google.Apis.Auth.OAuth2;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NLog;
using Application = System.Windows.Forms.Application;
using File = System.IO.File;
using Microsoft.CSharp.RuntimeBinder;
using System.Xml.Linq;

namespace Jallavik.Client.GoogleConnector
{
    /// <summary>
    /// The class is exposed to COM under a fixed GUID, so registration and every host lookup of the
    /// add-in depend on this value staying the same.
    /// </summary>
    [ComVisible(true)]
    [Guid("9CC7936A-30F4-4315-B95D-6F558A45BF15")]
    public sealed class GoogleConnector : ICOMAddInDatabase, ICOMAddInDatabaseLateInit, ICOMDatabaseAppointmentBase, ICOMDatabaseAppointmentInspector, ICOMDatabaseCalendarFolder, ICOMDatabaseFolderBase, ICOMDatabaseContactBase, ICOMDatabaseContactInspector, ICOMDatabaseContactFolder, ICOMDatabaseFolderChooser, ICOMDatabaseContactSearch, ICOMDatabaseFolderNavigator
    {
        /// <summary>
        /// A static logger shared by all instances; calls log through it even before Init has run.
        /// </summary>
        private static NLog.Logger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in Init and disposed in Exit.
        /// </summary>
        private static ECtiClientLogger _ectilogger = null;
        private LocationManager _locManager = null;
        /// <summary>
        /// The client credential pair from LoadClientIDFromASN; while it is null, InitAsync does
        /// nothing and AddSearchNode refuses to run.
        /// </summary>
        internal Tuple<string, string> ClientID { get; private set; }
        /// <summary>
        /// Static and shared by every instance. Exit cancels it, and EnsureActiveCancelToken swaps
        /// in a new source on the next Init or CompleteInit.
        /// </summary>
        internal static CancellationTokenSource CancelToken = new CancellationTokenSource();
        internal bool HasValidSearchnode = false;
        /// <summary>
        /// Handlers run once at Exit, which clears the event before invoking it.
        /// </summary>
        internal static event Action ProCallExit;
        /// <summary>
        /// Replaces a missing or already cancelled source so work started after a previous Exit
        /// gets a live token.
        /// </summary>
        private static void EnsureActiveCancelToken()
        {
            if (CancelToken == null || CancelToken.IsCancellationRequested)
            {
                CancelToken = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Clears per-session state so that calling Init again does not keep nodes or calendars
        /// from an earlier session.
        /// </summary>
        private void ResetRuntimeState()
        {
            ClientID = null;
            HasValidSearchnode = false;
            NodesToInitialize.Clear();
            ValidSearchnodes.Clear();
            EnabledCalendars.Clear();
        }

        /// <summary>
        /// The host finds the add-in through its component category. regKey starts with
        /// "HKEY_CLASSES_ROOT\", which is 18 characters, so Substring(18) gives the path relative
        /// to ClassesRoot, such as CLSID\{guid}.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(string regKey)
        {
            const string CategoryGUID = "{670679F1-B7B9-4D4B-9206-F6C5F0189CBD}";

            Registry.ClassesRoot.CreateSubKey(regKey.Substring(18) + "\\Implemented Categories\\" + CategoryGUID);
        }

        /// <summary>
        /// Reverses RegisterFunction by deleting the same category subkey.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(string regKey)
        {
            const string CategoryGUID = "{670679F1-B7B9-4D4B-9206-F6C5F0189CBD}";
            Registry.ClassesRoot.DeleteSubKey(regKey.Substring(18) + "\\Implemented Categories\\" + CategoryGUID);
        }

        /// <summary>
        /// Nodes waiting for InitAsync, which runs once CompleteInit has loaded the client ID.
        /// </summary>
        internal List<SearchNode> NodesToInitialize = new List<SearchNode>();
        /// <summary>
        /// Initialized account nodes. Every lookup by store ID matches against their _email.
        /// </summary>
        internal List<SearchNode> ValidSearchnodes = new List<SearchNode>();
        /// <summary>
        /// Pairs of account email and calendar ID, first read in Init and later replaced by the
        /// calendar picker.
        /// </summary>
        internal List<Tuple<string, string>> EnabledCalendars = new List<Tuple<string, string>>();
        public GoogleConnector()
        {
            // Hooks assembly resolution for the whole AppDomain, so any failed load in the host
            // process also reaches the handler.
            System.AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }
        /// <summary>
        /// Loads by simple name, whatever version was asked for. The Primitives and Extensions
        /// checks must stay ahead of the plain System.Net.Http check, because
        /// "System.Net.Http.Primitives" also starts with "System.Net.Http" and would otherwise get
        /// the wrong assembly.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith(@"System.Net.Http.Primitives"))
            {
                return System.Reflection.Assembly.Load(@"System.Net.Http.Primitives");
            }
            if (args.Name.StartsWith(@"System.Net.Http.Extensions"))
            {
                return System.Reflection.Assembly.Load(@"System.Net.Http.Extensions");
            }
            if (args.Name.StartsWith(@"System.Net.Http"))
            {
                return System.Reflection.Assembly.Load(@"System.Net.Http");
            }
            if (args.Name.StartsWith(@"Newtonsoft.Json"))
            {
                return System.Reflection.Assembly.Load(@"Newtonsoft.Json");
            }
            return null;
        }

        /// <summary>
        /// Reads a registry setting made of three parts separated by "§§§": an enable flag that
        /// must parse to 1, then the two parts of the client ID. For example, "1§§§abc§§§xyz" gives
        /// ("abc", "xyz"), and a leading "0" returns null as disabled by the administrator.
        /// </summary>
        private Tuple<string, string> LoadClientIDFromASN()
        {
            _log.Debug("begin");
            var registryString = PCObjectModel.GetRegistryString("GoogleSettings");
            // Any value of 10 characters or fewer is rejected before splitting.
            if (registryString == null || registryString.Length <= 10)
            {
                _log.Debug("Result from ASN: " + registryString);
                return null;
            }

            // RemoveEmptyEntries drops empty parts, so a value such as "1§§§§§§x" leaves only two
            // parts and fails the count check.
            string[] strs = registryString.Split(new string[] { "§§§" }, StringSplitOptions.RemoveEmptyEntries);
            if (strs.Length != 3 || string.IsNullOrEmpty(strs[0]) || string.IsNullOrEmpty(strs[1]) || string.IsNullOrEmpty(strs[2]))
            {
                _log.Warn($"invalid result from ASN: {registryString}");
                return null;
            }
            int val = 0;
            if (!int.TryParse(strs[0], out val))
            {
                _log.Warn($"failed to parse");
                _log.Warn($"invalid result from ASN: {registryString}");
                return null;
            }
            if (val != 1)
            {
                _log.Info("disabled by admin.");
                return null;
            }

            return new Tuple<string, string>(strs[1], strs[2]);
        }

        #region ICOMAddInDatabase

        ICOMDatabaseSearchNode ICOMAddInDatabase.AutoConfigureSearchNode()
        {
            return null;
        }

        /// <summary>
        /// Throws when contacts are disabled by policy. Otherwise it returns a node that starts in
        /// the Invalid state.
        /// </summary>
        ICOMDatabaseSearchNode ICOMAddInDatabase.CreateSearchNode()
        {
            if (!Statics.EnableContacts)
            {
                throw new Exception("Contact support was disabled by your administrator.");
            }
            return new SearchNode(this, GoogleConnectorState.Invalid);
        }

        void ICOMAddInDatabase.Exit()
        {
            // Cancelling the shared token stops work started with it. The next Init or
            // CompleteInit gets a new source through EnsureActiveCancelToken.
            if (CancelToken != null && !CancelToken.IsCancellationRequested) CancelToken.Cancel();
            _locManager?.Exit();

            // The handlers are copied out and the event cleared before invoking, so a second Exit
            // call does not run them again.
            var e = ProCallExit;
            ProCallExit = null;
            e?.Invoke();
            _ectilogger.Dispose();
        }
        string ICOMAddInDatabase.GetDatabaseGroup()
        {
            return "";
        }

        string ICOMAddInDatabase.GetDatabaseID()
        {
            return Statics.DB_ID;
        }

        string ICOMAddInDatabase.GetDatabaseName()
        {
            return Statics.DatabaseName;
        }

        string ICOMAddInDatabase.GetDatabaseStoreID()
        {
            return "";
        }

        void ICOMAddInDatabase.GetFromXML(string bstrXMLNode)
        {
            // Loading from XML is not supported and always throws a COM failure.
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
        }

        object ICOMAddInDatabase.GetIcon()
        {
            // Reads the icon from a manifest resource, so the resource name must match the
            // embedded file's namespace path.
            return DatabaseAddinCommons.SharedFunctions.LoadIconsFromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Jallavik.Client.GoogleConnector.Resources.globe.ico"));
        }

        /// <summary>
        /// Runs fire-and-forget as async void. Any exception, including one thrown after an await,
        /// is logged here and not passed to the caller.
        /// </summary>
        internal async void InitAsync()
        {
            try
            {
                if (ClientID == null) return;
                // Drops null entries and keeps only the last node queued for each Id, so a node
                // added twice is initialized once.
                var list = NodesToInitialize
                    .Where(node => node != null)
                    .GroupBy(node => node.Id)
                    .Select(group => group.Last())
                    .ToList();
                // Nodes are initialized one after another, each awaited before the next starts.
                foreach (var node in list)
                {
                    await node.InitAsync(ClientID);
                }
            }
            catch (Exception ex)
            {
                _log.Fatal("Failed to initialize: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The order matters: the token and state are reset first, and the logger is created before
        /// the enable check, so Exit still has a logger to dispose when Init throws.
        /// </summary>
        void ICOMAddInDatabase.Init()
        {
            EnsureActiveCancelToken();
            ResetRuntimeState();
            _ectilogger = new ECtiClientLogger();
            _log.Info("Init");
            if (!Statics.IsGoogleEnabled)
            {
                throw new Exception("Google disabled in registry!");
            }
            _log.Info(string.Format("Translations.LoadTranslation: {0}", Translations.LoadTranslation()));

            _locManager = new LocationManager();

            // The stored value is a list of "email:calendarId" entries separated by '§', the same
            // format ConfigureCalendarPicker writes.
            string regstring = PCObjectModel.GetRegistryString("CalendarFolderEntryID");
            _log.Info("Calendars: " + regstring);
            try
            {
                if (!string.IsNullOrEmpty(regstring))
                {
                    foreach (string item in regstring.Split(new char[] { '§' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Entries with neither ':' nor '@' are skipped. An entry with '@' but no
                        // ':' is kept with an empty calendar ID.
                        if (!item.Contains(":") && !item.Contains("@"))
                        {
                            _log.Warn("invalid tuple: " + item);
                            continue;
                        }
                        string[] tpl = item.Split(new char[] { ':' });

                        EnabledCalendars.Add(new Tuple<string, string>(tpl[0], string.Join(":", tpl.Skip(1))));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("error loading selected calendars: {0}", ex.Message);
                // On any parsing error the whole selection is thrown away, leaving no enabled
                // calendars.
                EnabledCalendars = new List<Tuple<string, string>>();
            }
        }
        #endregion


        #region ICOMAddInDatabaseLateInit
        /// <summary>
        /// Called after Init. It detaches notifications from the previous nodes before clearing
        /// them, then loads the client ID and starts node initialization on a pool thread.
        /// </summary>
        void ICOMAddInDatabaseLateInit.CompleteInit()
        {
            foreach (var node in ValidSearchnodes)
            {
                if (node.GetCalendarSvc() != null)
                    node.GetCalendarSvc().DetachNotify();
            }
            ValidSearchnodes.Clear();
            EnsureActiveCancelToken();
            ClientID = LoadClientIDFromASN();
            if (ClientID == null)
            {
                // A missing or disabled client ID is reported to the host as a COM error HRESULT,
                // and the background initialization is not started.
                Marshal.ThrowExceptionForHR(unchecked((int)0xE0123456));
            }
            // StartNew returns right away. InitAsync is async void, so neither this task nor the
            // caller waits for the nodes to finish.
            Task.Factory.StartNew(() =>
            {
                InitAsync();
            });
        }
        #endregion


        int ICOMAddInDatabase.IsConfigurable()
        {
            return 1;
        }

        void ICOMAddInDatabase.SetToXML(out string pbstrXMLNode)
        {
            pbstrXMLNode = "";
        }


        #region ICOMDatabaseAppointmentBase
        /// <summary>
        /// Does nothing until at least one node is valid. It then drops calendars of accounts that
        /// no longer exist, falls back to primary calendars when none remain, and attaches the
        /// notify sink to each node's calendar service.
        /// </summary>
        void ICOMDatabaseAppointmentBase.AttachAppointmentNotify(ICOMDatabaseAppointmentNotify pAppointmentNotify, int lDaysSpan, object pAppointments)
        {
            if (ValidSearchnodes.Count == 0) return;

            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = EnabledCalendars.Count - 1; i >= 0; i--)
            {
                if (!ValidSearchnodes.Any(x => x._email == EnabledCalendars[i].Item1))
                {
                    _log.Trace($"enabledCalendar {EnabledCalendars[i].Item1}:{EnabledCalendars[i].Item2} does not exist any more, removing");
                    EnabledCalendars.RemoveAt(i);
                }
            }
            // With two nodes and no selection left, this adds each node's primary calendar, giving
            // two entries keyed by their emails.
            if (EnabledCalendars.Count == 0)
            {
                _log.Info("No calendars enabled, using primaries");
                foreach (var node in ValidSearchnodes)
                {
                    if (node.GetCalendarSvc() != null)
                    {
                        var gcle = node.GetCalendarSvc().GetPrimaryCalendar();
                        if (gcle != null)
                            EnabledCalendars.Add(new Tuple<string, string>(node._email, gcle.Id));
                    }
                }

            }
            foreach (var node in ValidSearchnodes)
            {
                if (node.GetCalendarSvc() != null)
                    node.GetCalendarSvc().AttachNotify(pAppointmentNotify, lDaysSpan, pAppointments);
            }
        }

        /// <summary>
        /// Detaches every valid node's calendar service; the sink argument itself is not used.
        /// </summary>
        void ICOMDatabaseAppointmentBase.DetachAppointmentNotify(ICOMDatabaseAppointmentNotify pAppointmentNotify)
        {
            foreach (var node in ValidSearchnodes)
            {
                if (node.GetCalendarSvc() != null)
                    node.GetCalendarSvc().DetachNotify();
            }
        }
        #endregion

        #region ICOMDatabaseCalendarFolder
        void ICOMDatabaseCalendarFolder.IsCalendarFolderAvailable()
        {
            //Nothing to do
        }

        /// <summary>
        /// Always throws a COM error for every contact.
        /// </summary>
        void ICOMDatabaseCalendarFolder.IsOpenUserCalendarFolderAllowed(object pContact)
        {
            throw Marshal.GetExceptionForHR(-1);
        }

        /// <summary>
        /// Opens the Google Calendar web page in the default browser instead of a local folder.
        /// </summary>
        void ICOMDatabaseCalendarFolder.OpenCalendarFolder()
        {
            //OpenCalendarFolder
            Process.Start("https://calendar.google.com/calendar/render");
        }

        void ICOMDatabaseCalendarFolder.OpenUserCalendarFolder(object pContact)
        {
        }
        #endregion


        #region ICOMDatabaseAppointmentInspector
        /// <summary>
        /// Builds a Google Calendar "eventedit" URL from the appointment and opens it in the
        /// browser. Each text field is escaped and added only when present.
        /// </summary>
        void ICOMDatabaseAppointmentInspector.CreateAppointment(object pAppointment, object bstrListAttendees)
        {
            var appointment = pAppointment as ECtiClientLib.IECOMAppointment;
            string[] attendees = bstrListAttendees as string[];
            string s = $"https://calendar.google.com/calendar/r/eventedit?";
            // Attendees are joined with commas and escaped as one value.
            if (attendees != null && attendees.Count() > 0)
            {
                s += $"add={Uri.EscapeDataString(string.Join(",", attendees))}";
            }
            if (!string.IsNullOrEmpty(appointment.Subject))
            {
                s += $"&text={Uri.EscapeDataString(appointment.Subject)}";
            }

            if (!string.IsNullOrEmpty(appointment.Location))
            {
                s += $"&location={Uri.EscapeDataString(appointment.Location)}";
            }

            // An OLE date of 0.0 counts as unset, so dates are added only when both start and end
            // are set, and both are converted to UTC before formatting.
            if (appointment.Start.ToOADate() != 0.0 && appointment.End.ToOADate() != 0.0)
            {
                // &dates=startTime/endTime
                // Start/end dates in UTC (Coordinated Universal Time) in basic format (YYYYMMDDTHHmmssZ). You may also provide local date and time and the client's browser will convert it to UTC for you.
                // Example: 20180201T130000Z/20180301T130000Z
                s += $"&dates={appointment.Start.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'")}/{appointment.End.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'")}";
            }

            if (!string.IsNullOrEmpty(appointment.Body))
            {
                s += $"&details={Uri.EscapeDataString(appointment.Body)}";
            }

            Process.Start(s);
        }

        /// <summary>
        /// Opening an existing appointment always throws a COM error.
        /// </summary>
        void ICOMDatabaseAppointmentInspector.OpenAppointment(object pAppointment)
        {
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
        }

        void ICOMDatabaseAppointmentInspector.IsAppointmentInspectorAvailable()
        {
        }

        #endregion

        #region ICOMDatabaseFolderBase
        /// <summary>
        /// Type 1 maps to the "contacts" folder and type 3 to "calendar", and any other type
        /// throws. The store ID is the first valid node's email, or empty when no node is valid.
        /// </summary>
        void ICOMDatabaseFolderBase.GetDefaultFolder(int lFolderType, out string pbstrFolderEntryID, out string pbstrFolderStoreID)
        {
            pbstrFolderEntryID = "";
            pbstrFolderStoreID = "";
            if (lFolderType == 1)
            {
                pbstrFolderEntryID = "contacts";
            }
            else if (lFolderType == 3)
            {
                pbstrFolderEntryID = "calendar";
            }
            else
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
            }
            if (this.ValidSearchnodes.Count > 0)
            {
                pbstrFolderStoreID = this.ValidSearchnodes[0]._email;
            }
        }

        /// <summary>
        /// Gives localized names for the two fixed folder IDs. Any other ID is shown under its
        /// store ID, which is the account email.
        /// </summary>
        void ICOMDatabaseFolderBase.GetFolderName(string bstrFolderEntryID, string bstrFolderStoreID, out string pbstrFolderName, out string pbstrStoreName)
        {
            if (bstrFolderEntryID == "contacts")
            {
                pbstrFolderName = Translations.IDS_CONTACTS;
            }
            else if (bstrFolderEntryID == "calendar")
            {
                pbstrFolderName = Translations.IDS_CATEGORY_CALENDAR;
            }
            else
            {
                pbstrFolderName = bstrFolderStoreID;
            }
            pbstrStoreName = bstrFolderStoreID;
        }

        ICOMDatabaseFolderChooser ICOMDatabaseFolderBase.GetFolderChooser()
        {
            return this;
        }

        /// <summary>
        /// The reverse of GetDefaultFolder's mapping. Unknown IDs give 0 and do not throw.
        /// </summary>
        void ICOMDatabaseFolderBase.GetFolderType(string bstrFolderEntryID, string bstrFolderStoreID, out int plFolderType)
        {
            if (bstrFolderEntryID == "contacts")
            {
                plFolderType = 1;
            }
            else if (bstrFolderEntryID == "calendar")
            {
                plFolderType = 3;
            }
            else
            {
                plFolderType = 0;
            }
        }

        #endregion

        #region ICOMDatabaseContactInspector
        /// <summary>
        /// Saves a new contact to the account whose email matches the store ID, falling back to the
        /// first valid node. It copies the photo, opens the saved contact in the browser and
        /// reports the write to the event sink.
        /// </summary>
        void ICOMDatabaseContactInspector.CreateContact(object pContact, string bstrFolderEntryID, string bstrFolderStoreID, ICOMDatabaseItemEvents pEventSinkHandler)
        {
            var sn = ValidSearchnodes.FirstOrDefault(x => x._email == bstrFolderStoreID);
            if (sn == null)
            {
                if (ValidSearchnodes.Count > 0)
                {
                    _log.Error($"could not find sn {bstrFolderStoreID} using {ValidSearchnodes[0]._email} ");
                    sn = ValidSearchnodes[0];
                }
                else
                {
                    _log.Error($"could not find sn {bstrFolderStoreID}, and there is no other");
                    // With no valid node at all, the call fails with a COM error before any
                    // conversion.
                    Marshal.ThrowExceptionForHR(-1);
                }
            }

            var newcontact = (pContact as ECtiClientLib.IECOMContact4).ToGoogleContact();

            byte[] PhotoBytes = null;
            // A failed photo read is only logged. The contact is still saved, with a null photo.
            try
            {
                Byte[] ArrayByte = null; //variable for the picture bytes
                System.Runtime.InteropServices.ComTypes.IStream stream; //Stream
                stream = (System.Runtime.InteropServices.ComTypes.IStream) ((pContact as ECtiClientLib.IECOMContact4).GetBinaryFieldValue("jpegPhoto")); //retrievement from the IECOMContact4 Object
                System.Runtime.InteropServices.ComTypes.STATSTG stat = new System.Runtime.InteropServices.ComTypes.STATSTG(); //the STATSTG class containts some additional informations
                // STATSTG.cbSize gives the stream length. Zero means there is no photo, and
                // PhotoBytes stays null.
                stream.Stat(out stat, 0); //fill the class with information
                int Size = (int)stat.cbSize; //cbSize contains the Streamsize
                if (0 != Size) //if the Size isn't 0 the contact contains a picture
                {
                    ArrayByte = new Byte[Size]; //change the size of the arrayBytes
                    // Read writes the number of bytes actually read through this pointer, so it
                    // needs a 4-byte block that is freed right after.
                    IntPtr IP = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32))); //Pointer for the read method
                    stream.Read(ArrayByte, Size, IP); //read out the stream an fill the array
                    Marshal.FreeCoTaskMem(IP); //release the pointer
                }

                PhotoBytes = ArrayByte; //copy the contactphoto to the new photo
            }
            catch (Exception ex)
            {
                _log.Error("Failed reading picture-bytestream: {0}", ex.Message);
            }
            var response = sn.GetContactsSvc().SaveContactToGoogle(newcontact, PhotoBytes);
            // A null response from the save skips the browser and the OnWrite notification.
            if (response == null)
            {
                return;
            }
            var cont = response.FromGoogleContact();
            Process.Start(sn.GetContactsSvc().GetUriForContact(cont));
            pEventSinkHandler.OnWrite(2, cont);
        }

        void ICOMDatabaseContactInspector.IsContactFieldAvailable(uint ulPropertyTag, string bstrFolderEntryID, string bstrFolderStoreID)
        {

        }
        void ICOMDatabaseContactInspector.IsContactInspectorAvailable()
        {
            //It is available
        }

        /// <summary>
        /// Opens the contact's Google page in the browser, using the node that matches the
        /// contact's store ID or else the first valid node. It throws when no node is valid.
        /// </summary>
        void ICOMDatabaseContactInspector.OpenContact(object pContact, ICOMDatabaseItemEvents pEventSinkHandler)
        {
            var sn = ValidSearchnodes.FirstOrDefault(x => x._email == (pContact as ECtiClientLib.IECOMContact4).EntryIDStore);
            if (sn == null && ValidSearchnodes.Count > 0)
            {
                _log.Debug("cannot find SN with ID " + (pContact as ECtiClientLib.IECOMContact4).EntryIDStore + ", fallback to default");
                sn = ValidSearchnodes.First();
            }
            if (sn == null)
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));

            Process.Start(sn.GetContactsSvc().GetUriForContact(pContact as ECtiClientLib.IECOMContact4));
        }
        #endregion

        #region ICOMDatabaseContactFolder
        void ICOMDatabaseContactFolder.IsContactFolderAvailable()
        {
            // Always throws a COM error.
            throw Marshal.GetExceptionForHR(-1);
        }

        void ICOMDatabaseContactFolder.OpenContactFolder(object pContact)
        {
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
        }

        /// <summary>
        /// Contacts (type 1) use the shared folder chooser. Calendars (type 3) use this add-in's
        /// own picker, and other types throw.
        /// </summary>
        void ICOMDatabaseFolderChooser.OpenFolderChooser(int lFolderType, int lhWndParent, ref string pbstrFolderEntryID, ref string pbstrFolderStoreID)
        {
            if (lFolderType == 1)
            {
                PCObjectModel.OpenFolderChooser(this, lhWndParent, ref pbstrFolderEntryID, ref pbstrFolderStoreID, 1, true);
            }
            else if (lFolderType == 3)
            {
                ConfigureCalendarPicker(lhWndParent, ref pbstrFolderEntryID, ref pbstrFolderStoreID);
            }
            else
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
            }
        }

        /// <summary>
        /// Shows the calendar picker. On OK it replaces EnabledCalendars and returns the selection
        /// in pbstrFolderEntryID, in the '§'-separated form that Init parses.
        /// </summary>
        private void ConfigureCalendarPicker(int lhWndParent, ref string pbstrFolderEntryID, ref string pbstrFolderStoreID)
        {
            _log.Debug("Calenders selected : " + string.Join("; ", EnabledCalendars));
            // With nothing selected, each valid node's primary calendar is added first, so the
            // picker opens with those checked.
            if (EnabledCalendars.Count == 0)
            {
                _log.Trace("No calendars enabled");
                foreach (var node in ValidSearchnodes)
                {
                    if (node.GetCalendarSvc() != null)
                    {
                        var gcle = node.GetCalendarSvc().GetPrimaryCalendar();
                        if (gcle != null)
                        {
                            EnabledCalendars.Add(new Tuple<string, string>(node._email, gcle.Id));
                            _log.Debug("Adding primary: " + gcle.Id + " for " + node._email);
                        }
                    }
                }
                _log.Debug("Calenders selected2 : " + string.Join("; ", EnabledCalendars));

            }
            using (CalendarPicker picker = new CalendarPicker(ValidSearchnodes, EnabledCalendars))
            {
                picker.ShowDialog(new WindowWrapper(new IntPtr(lhWndParent)));
                if (picker.DialogResult == DialogResult.OK)
                {
                    EnabledCalendars = picker.GetSelectedItems().ToList();
                    // Two selected pairs ("a@x", "p1") and ("b@y", "p2") become "a@x:p1§b@y:p2".
                    // On cancel, both the list and the ref values stay as they were.
                    pbstrFolderEntryID = string.Join("§", EnabledCalendars.Select(x => x.Item1 + ":" + x.Item2));
                }
            }
        }

        /// <summary>
        /// Wraps the host's raw window handle so WinForms dialogs can be shown modally over it.
        /// </summary>
        private class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            public IntPtr Handle { get; private set; }
            public WindowWrapper(IntPtr hwnd)
            {
                Handle = hwnd;
            }
        }
        #endregion

        /// <summary>
        /// Returns one row per valid node, with the account email as both folder ID and name, in a
        /// [count, 2] array.
        /// </summary>
        public object GetRootFolders()
        {
            var ret = new List<Tuple<string, string>>();
            foreach (var sn in ValidSearchnodes)
            {
                ret.Add(new Tuple<string, string>(sn._email, sn._email));
            }
            return ConvertTo2DSafearrayOfRows(ret.ToArray());
        }

        public object GetChildFolders(string bstrFolderID, string bstrFolderStoreID)
        {
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
        }

        public void GetParentFolder(string bstrFolderEntryID, string bstrFolderStoreID, out string pbstrParentFolderEntryID, out string pbstrParentFolderStoreID)
        {
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004001));
        }

        /// <summary>
        /// Column layout: the array is [2, n], with the first items in row 0 and the second items
        /// in row 1. Three tuples give a 2×3 array.
        /// </summary>
        public static Array ConvertTo2DSafearray(Tuple<string, string>[] infos)
        {
            Array array = Array.CreateInstance(typeof(string), new Int32[] { 2, infos.Length });
            Int32 i = 0;
            foreach (Tuple<string, string> info in infos)
            {
                array.SetValue(info.Item1, 0, i);
                array.SetValue(info.Item2, 1, i);
                i++;
            }
            return array;
        }
        /// <summary>
        /// Row layout: the array is [n, 2], one tuple per row. Three tuples give a 3×2 array.
        /// </summary>
        public static Array ConvertTo2DSafearrayOfRows(Tuple<string, string>[] infos)
        {
            Array array = Array.CreateInstance(typeof(string), new Int32[] { infos.Length, 2 });
            Int32 i = 0;
            foreach (Tuple<string, string> info in infos)
            {
                array.SetValue(info.Item1, i, 0);
                array.SetValue(info.Item2, i, 1);
                i++;
            }
            return array;
        }

        #region ICOMAddInDatabase
        /// <summary>
        /// Reports the update rate first, then one entry per valid node with its email and state,
        /// using the two-row column layout.
        /// </summary>
        void ICOMAddInDatabase.GetAddInSystemInformations(out object pvarProperties)
        {
            var infoList = new List<Tuple<string, string>>() {
                new Tuple<string, string>("GoogleUpdateRate", Statics.GoogleUpdateRate.ToString())
            };
            infoList.AddRange(ValidSearchnodes.Select(x => new Tuple<string, string>(x._email, x.State.ToString())));
            pvarProperties = ConvertTo2DSafearray(infoList.ToArray());
        }
        #endregion
        /// <summary>
        /// Adds an account interactively. It needs a loaded client ID and enabled contacts, then
        /// shows a wait dialog that runs the node's InitAsync with the client ID.
        /// </summary>
        ICOMDatabaseSearchNode ICOMDatabaseContactSearch.AddSearchNode(int lWndParent)
        {
            if (ClientID == null) throw new Exception("clientid == null");

            if (!Statics.EnableContacts)
            {
                throw new Exception("Contact support was disabled by your administrator.");
            }

            var node = new SearchNode(this, GoogleConnectorState.Unknown);
            // The flag is set as soon as a node is created, before the dialog result is known.
            HasValidSearchnode = true;
            // A placeholder email until the node's initialization has run.
            node._email = "Default";
            var wait = new WaitForBrowserMsgBox(node.InitAsync, ClientID);
            // Any result other than OK returns null, so the host gets no node.
            if (wait.ShowDialog(new WindowWrapper((IntPtr)lWndParent)) != DialogResult.OK)
                return null;

            return node;
        }

        /// <summary>
        /// Looks the contact up only in the matching node's contact cache and copies it into the
        /// caller's object. Any miss ends in a COM error.
        /// </summary>
        void ICOMDatabaseContactBase.GetContactByEntryID(string bstrEntryID, string bstrEntryIDStore, object pContact)
        {
            var sn = ValidSearchnodes.FirstOrDefault(x => x._email == bstrEntryIDStore);
            if (sn != null)
            {
                if (sn.GetContactsSvc() != null)
                {
                    var cont = sn.GetContactsSvc().GetCache().FirstOrDefault(x => x.EntryID == bstrEntryID);
                    if (cont != null)
                    {
                        cont.CopyTo((ECtiClientLib.IECOMContact4)pContact);
                        return;
                    }
                }
            }
            throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
        }

        /// <summary>
        /// Returns normally only when the contact's database ID equals this add-in's DB_ID;
        /// otherwise it throws a COM error.
        /// </summary>
        void ICOMDatabaseContactBase.IsContactFromOwnInformationStore(object pContact)
        {
            if ((pContact as ECtiClientLib.IECOMContact4).EntryIDDB != Statics.DB_ID)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
            }
        }
    }
}
