/*
 * A COM add-in that bridges the host to the Windows contact store, the Windows calendar and the
 * mail app. Init must succeed first, because contact lookups, node creation and appointment
 * loading all use the store it creates. Contacts are found by EntryID and copied into host
 * objects, or opened and created through the store. Attaching an appointment sink subscribes to
 * the calendar store's change event, and each change clears and refills the host's collection.
 * Asynchronous Windows calls are waited on synchronously, so each COM call blocks until its
 * operation finishes.
 */
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using NLog;
using System;
using System.Runtime.InteropServices;
using Windows.ApplicationModel.Appointments;
using Windows.ApplicationModel.Email;

namespace Jallavik.Client.WindowsStoreConnector
{
    /// <summary>
    /// The add-in the host creates: contacts of the Windows contact store, opened and created in the
    /// People app, the Windows calendar's appointments and mail composed in the mail app.
    /// </summary>
    [ComVisible(true)]
    [Guid("4F0B8E2A-7C1D-4E5B-9F36-2A8D5C1E7B94")]
    public sealed class WindowsStoreConnector : ICOMAddInDatabase, ICOMDatabaseContactBase, ICOMDatabaseContactInspector, ICOMDatabaseAppointmentBase, ICOMDatabaseMail
    {
        static Logger _log = LogManager.GetCurrentClassLogger();
        static ECtiClientLogger _ectilogger;
        LocationManager _locManager;
        WindowsContactsStore _store;
        AppointmentStore _calendar;
        ICOMDatabaseAppointmentNotify _notify;
        int _daysSpan;
        IECOMAppointments _appointments;

        #region ICOMAddInDatabase
        public string GetDatabaseName()
        {
            return Translations.IDS_WCS_DATABASENAME;
        }

        public string GetDatabaseID()
        {
            return Statics.DB_ID;
        }

        public string GetDatabaseStoreID()
        {
            return "";
        }

        /// <summary>
        /// The logger and translations load before the enable check. When the check fails it throws
        /// before the store exists, and the null-conditional calls in Exit still work.
        /// </summary>
        public void Init()
        {
            _ectilogger = new ECtiClientLogger();
            _log.Info("Translations.LoadTranslation: {0}", Translations.LoadTranslation());
            if (!Statics.IsWindowsStoreEnabled || !Helper.IsWCSRegistryKeyEnabled())
            {
                throw new Exception("Windows contact store disabled in registry!");
            }

            _locManager = new LocationManager();
            _store = new WindowsContactsStore();
            // Blocks until the store is ready. A failure arrives wrapped in an AggregateException.
            _store.Init().Wait();
        }

        public void Exit()
        {
            _locManager?.Exit();
            _store?.Close();
            _ectilogger?.Dispose();
        }

        public ICOMDatabaseSearchNode CreateSearchNode()
        {
            // Both node factories return a new node over the same shared store.
            return new SearchNode(_store);
        }

        public ICOMDatabaseSearchNode AutoConfigureSearchNode()
        {
            return new SearchNode(_store);
        }

        public string GetDatabaseGroup()
        {
            return "";
        }

        public object GetIcon()
        {
            return null;
        }

        public int IsConfigurable()
        {
            return 0;
        }

        public void GetFromXML(string bstrXMLNode)
        {
        }

        public void SetToXML(out string pbstrXMLNode)
        {
            pbstrXMLNode = "";
        }

        public void GetAddInSystemInformations(out object pvarProperties)
        {
            pvarProperties = null;
        }
        #endregion

        #region ICOMDatabaseContactBase
        public void GetContactByEntryID(string bstrEntryID, string bstrEntryIDStore, object pContact)
        {
            var contact = _store.Find(x => x.EntryID == bstrEntryID);
            if (contact == null)
            {
                // An unknown EntryID is reported to the host as E_FAIL.
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
            }
            contact.CopyTo((IECOMContact4)pContact);
        }

        public void IsContactFromOwnInformationStore(object pContact)
        {
            // A normal return means the contact belongs to this database. A different EntryIDDB
            // throws E_FAIL.
            if (((IECOMContact4)pContact).EntryIDDB != Statics.DB_ID)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
            }
        }
        #endregion

        #region ICOMDatabaseContactInspector
        public void CreateContact(object pContact, string bstrFolderEntryID, string bstrFolderStoreID, ICOMDatabaseItemEvents pEventSinkHandler)
        {
            // GetAwaiter().GetResult blocks like Wait but rethrows the original exception rather
            // than an AggregateException.
            _store.CreateContact((IECOMContact4)pContact).GetAwaiter().GetResult();
        }

        public void IsContactFieldAvailable(uint ulPropertyTag, string bstrFolderEntryID, string bstrFolderStoreID)
        {
        }

        public void IsContactInspectorAvailable()
        {
            if (!_store.AreContactsAvailable)
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
            }
        }

        public void OpenContact(object pContact, ICOMDatabaseItemEvents pEventSinkHandler)
        {
            _store.OpenContact(((IECOMContact4)pContact).EntryID).GetAwaiter().GetResult();
        }
        #endregion

        #region ICOMDatabaseAppointmentBase
        public void AttachAppointmentNotify(ICOMDatabaseAppointmentNotify pAppointmentNotify, int lDaysSpan, object pAppointments)
        {
            // Unsubscribes from any previously attached store first, so only one subscription
            // stays active.
            DetachAppointmentNotify(pAppointmentNotify);
            lock (this)
            {
                // Blocks until read-only access to all calendars is granted or the request fails.
                _calendar = AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AllCalendarsReadOnly).Result;
                _notify = pAppointmentNotify;
                _daysSpan = lDaysSpan;
                _appointments = (IECOMAppointments)pAppointments;
                _calendar.StoreChanged += Calendar_StoreChanged;
            }
            // Runs the first load right away, instead of waiting for the store to change.
            Calendar_StoreChanged(_calendar, null);
        }

        void Calendar_StoreChanged(AppointmentStore sender, AppointmentStoreChangedEventArgs args)
        {
            lock (this)
            {
                // Drops events from a store that a later attach or a detach has replaced, as well
                // as any that arrive after detach.
                if (_notify == null || sender != _calendar)
                {
                    return;
                }
                // The whole collection is cleared and refilled. The window runs from now for
                // _daysSpan days, so with 14 it covers the next two weeks.
                _appointments.Clear();
                foreach (var appointment in sender.FindAppointmentsAsync(DateTimeOffset.Now, TimeSpan.FromDays(_daysSpan)).Result)
                {
                    _appointments.Add(COMAppointment.FromWinAppointment(appointment));
                }
                _notify.OnAppointmentsReload(_appointments);
            }
        }

        public void DetachAppointmentNotify(ICOMDatabaseAppointmentNotify pAppointmentNotify)
        {
            lock (this)
            {
                if (_calendar != null)
                {
                    _calendar.StoreChanged -= Calendar_StoreChanged;
                }
                // Clearing _notify makes any change event still in flight return without touching
                // the collection.
                _calendar = null;
                _notify = null;
            }
        }
        #endregion

        public void ComposeMail(object pMail)
        {
            // Blocks until the compose window has been shown.
            EmailManager.ShowComposeNewEmailAsync(((IECOMMail)pMail).ToEmail()).Wait();
        }
    }
}
