/*
 * Holds one task as plain settable properties for COM callers, plus a linked contact.
 * DatabaseContact has no setter and always returns the COMContact created with the task. Callers
 * fill in the contact through that object's own setters and field methods.
 */
using ECtiClientLib;
using System;
using System.Runtime.InteropServices;

namespace Jallavik.Client.DatabaseAddinCommons
{
	[ComVisible(true)]
	public class COMTask : IECOMTask, ECtiClientLib.ECOMTask
	{
		/// <summary>
		/// Created once per task and never replaced, so DatabaseContact never returns null.
		/// </summary>
		COMContact _databaseContact = new COMContact();

		public COMTask()
		{
		}

		#region Implementation of IECOMTask

		public string Body { get; set; }
		public string CallPhoneNumber { get; set; }
		public string CompletedFrom { get; set; }
		/// <summary>
		/// DateTime properties that are never set hold DateTime.MinValue.
		/// </summary>
		public DateTime CreationTime { get; set; }
		public string Creator { get; set; }
		public string DatabaseName { get; set; }
		public DateTime DateCompleted { get; set; }
		public int DelegationState { get; set; }
		public DateTime DueDate { get; set; }
		public string EntryIDDB { get; set; }
		public string EntryIDStore { get; set; }
		public string InstanceKey { get; set; }
		public object Owners { get; set; }
		public int Priority { get; set; }
		public int Privacy { get; set; }
		public int PrivateCall { get; set; }
		public string ProjectID { get; set; }
		public string ProjectLocation { get; set; }
		public string ProjectName { get; set; }
		public int ReminderActive { get; set; }
		public string ReminderFile { get; set; }
		public DateTime ReminderTime { get; set; }
		public DateTime StartDate { get; set; }
		public int State { get; set; }
		public string Subject { get; set; }
		public string TaskID { get; set; }
		public object DatabaseContact { get { return _databaseContact; } }

		#endregion
	}
}
