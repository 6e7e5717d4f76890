/*
 * Wraps a Google Calendar API client for one account: it reads the account's calendar list and,
 * while a host sink is attached, keeps the host's appointment collection filled with upcoming
 * events. InitService must run first, because every request goes through the client it builds.
 * AttachNotify starts a timer whose callback, Reload, pages through events of each enabled
 * calendar belonging to this node's email, converts them with ToAppointment and swaps them into
 * the shared collection. The attach, detach and reload steps share the notify sink, the timer and
 * the loaded list, all guarded by lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using ECtiClientDatabaseLib;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;

using NLog;

namespace Jallavik.Client.GoogleConnector
{
    /// <summary>
    /// The calendars of one Google account: its calendar list, and the events of its enabled
    /// calendars as the host's appointments, reloaded every GoogleUpdateRate minutes while attached.
    /// </summary>
    internal class CalendarSvc
    {
        private static Logger _log = LogManager.GetCurrentClassLogger();

        private CalendarService _calendarService;
        private Timer _timer;

        private GoogleConnector _owningGoogleConnector;
        private SearchNode _owningSN;
        private ICOMDatabaseAppointmentNotify _notify;
        private int _daysSpan;
        private IECOMAppointments _appointments;
        /// <summary>
        /// The appointments this instance added on the last reload, so the next reload removes
        /// exactly these from the shared collection and leaves other entries alone.
        /// </summary>
        private List<COMAppointment> _loaded = new List<COMAppointment>();

        public CalendarSvc(GoogleConnector owningGoogleConnector, SearchNode owningSN)
        {
            _owningSN = owningSN;
            _owningGoogleConnector = owningGoogleConnector;
        }

        public void InitService(UserCredential creds)
        {
            _calendarService = new CalendarService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = creds,
                ApplicationName = "Calendar Connector",
            });
        }

        internal CalendarListEntry GetPrimaryCalendar()
        {
            try
            {
                // On failure the error is logged and handed to the search node, and the caller
                // gets null instead of an exception.
                return _calendarService.CalendarList.Get("primary").Execute();
            }
            catch (Exception E)
            {
                _log.Error("Failed to get the primary calendar: {0}", E.Message);
                _owningSN.HandleError(E);
                return null;
            }
        }

        internal List<CalendarListEntry> GetCalendars()
        {
            var calendars = new List<CalendarListEntry>();
            try
            {
                var request = _calendarService.CalendarList.List();
                // Each response's NextPageToken is copied onto the request, and an empty or null
                // token ends the loop. If a later page fails, the pages already collected are
                // still returned.
                do
                {
                    var response = request.Execute();
                    calendars.AddRange(response.Items ?? new List<CalendarListEntry>());
                    request.PageToken = response.NextPageToken;
                } while (!string.IsNullOrEmpty(request.PageToken));
            }
            catch (Exception E)
            {
                _log.Error("Failed to get calendars: {0}", E.Message);
                _owningSN.HandleError(E);
            }
            return calendars;
        }

        internal void AttachNotify(ICOMDatabaseAppointmentNotify notify, int lDaysSpan, object pAppointments)
        {
            // Disposes any earlier timer first, so at most one reload timer runs per instance.
            DetachNotify();
            lock (this)
            {
                _notify = notify;
                _daysSpan = lDaysSpan;
                _appointments = (IECOMAppointments)pAppointments;
                // A due time of zero queues the first reload at once on a pool thread, which then
                // waits for this lock to be released. It repeats every GoogleUpdateRate minutes.
                _timer = new Timer(x => Reload(), null, TimeSpan.Zero, TimeSpan.FromMinutes(Statics.GoogleUpdateRate));
            }
        }

        internal void DetachNotify()
        {
            lock (this)
            {
                // A callback already queued still runs, but it finds _notify null and returns
                // without touching the collection.
                _timer?.Dispose();
                _timer = null;
                _notify = null;
            }
        }

        private void Reload()
        {
            lock (this)
            {
                if (_notify == null)
                {
                    return;
                }

                try
                {
                    var loaded = new List<COMAppointment>();
                    // Item1 is matched against this account's email and Item2 is used as the
                    // calendar id. ToList takes a snapshot before any requests are made.
                    foreach (var calendar in _owningGoogleConnector.EnabledCalendars.Where(x => x.Item1 == _owningSN._email).ToList())
                    {
                        var request = _calendarService.Events.List(calendar.Item2);
                        request.TimeMin = DateTime.Now;
                        request.TimeMax = DateTime.Now.AddDays(_daysSpan);
                        // SingleEvents expands recurring events into separate instances, which the
                        // Calendar API requires before results can be ordered by start time.
                        request.SingleEvents = true;
                        request.OrderBy = EventsResource.ListRequest.OrderByEnum.StartTime;
                        do
                        {
                            var response = request.Execute();
                            loaded.AddRange((response.Items ?? new List<Event>()).Select(ToAppointment));
                            request.PageToken = response.NextPageToken;
                        } while (!string.IsNullOrEmpty(request.PageToken));
                    }

                    // The new list is complete before the collection is touched, so a failed fetch
                    // leaves the previous appointments and _loaded as they were.
                    foreach (var appointment in _loaded)
                    {
                        _appointments.Remove(appointment);
                    }
                    foreach (var appointment in loaded)
                    {
                        _appointments.Add(appointment);
                    }
                    _loaded = loaded;
                    _notify.OnAppointmentsReload(_appointments);
                }
                catch (Exception E)
                {
                    _log.Error("Failed getting appointments: {0}", E.Message);
                    _owningSN.HandleError(E);
                }
            }
        }

        internal COMAppointment ToAppointment(Event ev)
        {
            var appointment = new COMAppointment();
            appointment.AllDay = ev.Start?.Date != null ? 1 : 0;
            // All-day events carry only date strings, which parse to midnight. A one-day event
            // whose End date is the next day gives 1440 minutes.
            appointment.Start = ev.Start?.DateTime ?? DateTime.Parse(ev.Start.Date);
            appointment.End = ev.End?.DateTime ?? DateTime.Parse(ev.End.Date);
            // Partial minutes round up, so 90.5 minutes becomes 91.
            appointment.Duration = (int)Math.Ceiling((appointment.End - appointment.Start).TotalMinutes);
            appointment.Subject = ev.Summary;
            appointment.Location = ev.Location;
            appointment.Body = ev.Description;
            appointment.EntryID = ev.Id;
            appointment.InstanceKey = ev.ICalUID ?? ev.Id;
            appointment.OwnerName = _owningSN._email;
            appointment.DataSource = Statics.DatabaseName;
            appointment.Category = Translations.IDS_CATEGORY_CALENDAR;
            appointment.Importance = 1;
            // free when the event does not block time, else busy
            appointment.Status = ev.Transparency == "transparent" ? 0 : 2;
            // Private and confidential events map to 2. Every other value, including null, maps to
            // 0.
            switch (ev.Visibility)
            {
                case "private":
                case "confidential":
                    appointment.Sensitivity = 2;
                    break;
                default:
                    appointment.Sensitivity = 0;
                    break;
            }
            return appointment;
        }
    }
}
