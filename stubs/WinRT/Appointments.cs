// Stand-in for the Windows Runtime calendar (Windows.ApplicationModel.Appointments) on Linux,
// backed by iCalendar files: <data folder>/Appointments/*.ics, watched for changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Contacts;
using Windows.Foundation;

namespace Windows.ApplicationModel.Appointments
{
    public enum AppointmentStoreAccessType
    {
        AppCalendarsReadWrite,
        AllCalendarsReadOnly,
        AllCalendarsReadWrite,
    }

    public enum AppointmentSensitivity { Public, Private }

    public enum AppointmentBusyStatus { Busy, Tentative, Free, OutOfOffice, WorkingElsewhere }

    public class AppointmentOrganizer
    {
        public string DisplayName { get; set; }
        public string Address { get; set; }
    }

    public class Appointment
    {
        public bool AllDay { get; set; }
        public string Details { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public string RoamingId { get; set; }
        public string Location { get; set; }
        public AppointmentOrganizer Organizer { get; set; }
        public AppointmentSensitivity Sensitivity { get; set; }
        public AppointmentBusyStatus BusyStatus { get; set; }
        public string Subject { get; set; }
    }

    public class AppointmentStoreChangedEventArgs
    {
    }

    public class AppointmentStore
    {
        readonly FileSystemWatcher _watcher;

        internal AppointmentStore()
        {
            _watcher = StandInFolder.Watch(Folder, () => StoreChanged?.Invoke(this, new AppointmentStoreChangedEventArgs()));
        }

        static string Folder { get { return StandInFolder.Of("Appointments"); } }

        /// <summary>Raised for every change of a file in the Appointments folder.</summary>
        public event TypedEventHandler<AppointmentStore, AppointmentStoreChangedEventArgs> StoreChanged;

        /// <summary>The appointments that overlap the range, in start order.</summary>
        public Task<IReadOnlyList<Appointment>> FindAppointmentsAsync(DateTimeOffset rangeStart, TimeSpan rangeLength)
        {
            IReadOnlyList<Appointment> found = Directory.GetFiles(Folder, "*.ics").SelectMany(f => Read(File.ReadAllText(f)))
                .Where(a => a.StartTime < rangeStart + rangeLength && a.StartTime + a.Duration > rangeStart)
                .OrderBy(a => a.StartTime).ToList();
            return Task.FromResult(found);
        }

        internal static IEnumerable<Appointment> Read(string text)
        {
            Appointment a = null;
            DateTimeOffset? end = null;
            foreach (var line in VCard.Unfold(text))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                var head = line.Substring(0, colon).Split(';');
                var name = head[0].ToUpperInvariant();
                var parameters = string.Join(";", head.Skip(1));
                var value = line.Substring(colon + 1);
                if (line == "BEGIN:VEVENT")
                {
                    a = new Appointment { BusyStatus = AppointmentBusyStatus.Busy };
                    end = null;
                }
                else if (a == null)
                    continue;
                else if (line == "END:VEVENT")
                {
                    if (end.HasValue)
                        a.Duration = end.Value - a.StartTime;
                    yield return a;
                    a = null;
                }
                else if (name == "DTSTART")
                {
                    a.StartTime = Date(value);
                    a.AllDay = value.Length == 8;
                }
                else if (name == "DTEND") end = Date(value);
                else if (name == "DURATION") a.Duration = global::System.Xml.XmlConvert.ToTimeSpan(value);
                else if (name == "SUMMARY") a.Subject = VCard.Unescape(value);
                else if (name == "LOCATION") a.Location = VCard.Unescape(value);
                else if (name == "DESCRIPTION") a.Details = VCard.Unescape(value);
                else if (name == "UID") a.RoamingId = value;
                else if (name == "CLASS") a.Sensitivity = value == "PUBLIC" ? AppointmentSensitivity.Public : AppointmentSensitivity.Private;
                else if (name == "TRANSP" && value == "TRANSPARENT") a.BusyStatus = AppointmentBusyStatus.Free;
                else if (name == "X-MICROSOFT-CDO-BUSYSTATUS") a.BusyStatus = Status(value);
                else if (name == "ORGANIZER")
                {
                    var cn = head.Skip(1).FirstOrDefault(p => p.StartsWith("CN="));
                    a.Organizer = new AppointmentOrganizer { DisplayName = cn?.Substring(3).Trim('"'), Address = value.Replace("mailto:", "") };
                }
            }
        }

        static AppointmentBusyStatus Status(string value)
        {
            switch (value)
            {
                case "FREE": return AppointmentBusyStatus.Free;
                case "TENTATIVE": return AppointmentBusyStatus.Tentative;
                case "OOF": return AppointmentBusyStatus.OutOfOffice;
                case "WORKINGELSEWHERE": return AppointmentBusyStatus.WorkingElsewhere;
                default: return AppointmentBusyStatus.Busy;
            }
        }

        /// <summary>yyyyMMdd, yyyyMMddTHHmmss (local) or yyyyMMddTHHmmssZ (UTC), in the local offset as Windows gives them.</summary>
        static DateTimeOffset Date(string value)
        {
            if (value.Length == 8)
                return new DateTimeOffset(DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal));
            var utc = value.EndsWith("Z");
            var time = DateTime.ParseExact(value.TrimEnd('Z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal);
            return utc ? new DateTimeOffset(time, TimeSpan.Zero).ToLocalTime() : new DateTimeOffset(time);
        }
    }

    public static class AppointmentManager
    {
        public static Task<AppointmentStore> RequestStoreAsync(AppointmentStoreAccessType options)
        {
            // The access type is ignored here and every call gives a new store over the same
            // folder, unlike Windows, where the access type limits which calendars the store may
            // read or write.
            return Task.FromResult(new AppointmentStore());
        }
    }
}
