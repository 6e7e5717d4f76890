/*
 * Appointment data object exposed to COM, with plain settable properties and a lookup that returns
 * any field as a string by its name.
 */
using System;
using System.Runtime.InteropServices;
using ECtiClientLib;

namespace Jallavik.Client.DatabaseAddinCommons
{
	[ComVisible(true)]
	public class COMAppointment : IECOMAppointment, ECOMAppointment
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

	    /// <summary>
	    /// Keys must match a property name exactly, including case; an unknown key gives an empty
	    /// string, not null. Integers use ToString, and both dates are converted to UTC and written
	    /// in the round-trip "o" format. A value whose Kind is Unspecified is treated as local time
	    /// before conversion.
	    /// </summary>
	    public string GetFieldValue(string bstrKey)
	    {
	        switch (bstrKey)
	        {
	            case "AllDay": return AllDay.ToString();
	            case "Status": return Status.ToString();
	            case "Category": return Category;
	            case "Duration": return Duration.ToString();
	            case "Location": return Location;
	            case "DataSource": return DataSource;
	            case "Importance": return Importance.ToString();
	            case "EntryID": return EntryID;
	            case "Subject": return Subject;
	            case "InstanceKey": return InstanceKey;
	            case "Sensitivity": return Sensitivity.ToString();
	            case "Body": return Body;
	            case "End": return End.ToUniversalTime().ToString("o");
                case "OwnerName": return OwnerName;
	            case "Start": return Start.ToUniversalTime().ToString("o");
	        }
            return "";
        }
	}
}
