/*
 * Converts a Windows appointment into a COM-visible appointment whose fields are plain integers,
 * strings and dates. FromWinAppointment builds each instance: it copies the text fields, stamps
 * the data source with the translated database name, works out duration and end time, and maps the
 * Windows sensitivity and busy-status enums onto integer codes. GetFieldValue returns an empty
 * string for every key.
 */
using NLog;
using System;
using System.Runtime.InteropServices;
using Windows.ApplicationModel.Appointments;
using ECtiClientLib;
using ECtiClientDatabaseLib;
using Jallavik.Client.DatabaseAddinCommons;

namespace Jallavik.Client.WindowsStoreConnector
{
    /// <summary>
    /// Provides access to a COM object containing Appointment data.<br />
    /// <seealso cref="ECtiClientLib.ECOMAppointment" />
    /// </summary>
    [ComVisible(true)]
    class COMAppointment : IECOMAppointment, ECOMAppointment
    {
        public int AllDay { get; set; }
        public string Body { get; set; }
        public string Category { get; set; }
        public string DataSource { get; set; }
        public int Duration { get; set; }
        public DateTime End { get; set; }
        public string EntryID { get; set; }
        public int Importance { get; set; }
        public string InstanceKey { get; set; }
        public string Location { get; set; }
        public string OwnerName { get; set; }
        public int Sensitivity { get; set; }
        public DateTime Start { get; set; }
        public int Status { get; set; }
        public string Subject { get; set; }

        public string GetFieldValue(string bstrKey)
        {
            return "";
        }

        public static COMAppointment FromWinAppointment(Windows.ApplicationModel.Appointments.Appointment app)
        {
            COMAppointment result = new COMAppointment();
            // True becomes 1 and false becomes 0.
            result.AllDay = (app.AllDay == true ? 1 : 0);
            result.Body = app.Details;
            // This reads the translated name at call time, so it stays "Windows" unless
            // Translations.LoadTranslation has already replaced it.
            result.DataSource = Translations.IDS_WCS_DATABASENAME;
            // Rounds up to whole minutes; a 90-second appointment has TotalMinutes 1.5, so
            // Duration is 2.
            result.Duration = (int)Math.Ceiling(app.Duration.TotalMinutes);
            // End uses the exact duration, not the rounded one, so with 90 seconds End is Start
            // plus 1.5 minutes while Duration reports 2.
            result.End = app.StartTime.UtcDateTime.Add(app.Duration);
            // EntryID and InstanceKey both take the RoamingId.
            result.EntryID = app.RoamingId;
            result.Importance = 1;
            result.InstanceKey = app.RoamingId;
            result.Location = app.Location;
            // When there is no organizer, OwnerName stays null.
            result.OwnerName = app.Organizer?.DisplayName;
            // Public maps to 0 and Private to 2; any other sensitivity maps to 1.
            switch (app.Sensitivity)
            {
                case AppointmentSensitivity.Public:
                    result.Sensitivity = 0;
                    break;
                case AppointmentSensitivity.Private:
                    result.Sensitivity = 2;
                    break;
                default:
                    result.Sensitivity = 1;
                    break;
            }
            // Start and End are both given in UTC.
            result.Start = app.StartTime.UtcDateTime;
            // The codes are Free 0, Tentative 1, Busy 2, OutOfOffice 3 and WorkingElsewhere 4; an
            // unrecognised status gives -1.
            switch (app.BusyStatus)
            {
                case AppointmentBusyStatus.Busy:
                    result.Status = 2;
                    break;
                case AppointmentBusyStatus.Tentative:
                    result.Status = 1;
                    break;
                case AppointmentBusyStatus.Free:
                    result.Status = 0;
                    break;
                case AppointmentBusyStatus.OutOfOffice:
                    result.Status = 3;
                    break;
                case AppointmentBusyStatus.WorkingElsewhere:
                    result.Status = 4;
                    break;
                default:
                    result.Status = -1;
                    break;
            }
            result.Subject = app.Subject;
            return result;
        }
    }
}
